namespace LANNOLOR.DB4CLR 
{
using System;
using System.Runtime.InteropServices;

//-------------------------------------------------------
// IDB4Exclusive contains database pointer operations 
// used for exclusively disconnected from database,
//-------------------------------------------------------
internal interface IDB4Exclusive
{
	/// <summary>
	/// pdwClosed returns how many users were closed.
	/// </summary>
	void CloseAllUsers([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine, out uint pdwClosed, out Int16 pRet);
}
}
