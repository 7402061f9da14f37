/*
 * Opens a database through a separate entry point whose parameters match IDB4Encrypt.Open exactly.
 */
namespace LANNOLOR.DB4CLR 
{
using System;
using System.Runtime.InteropServices;

//-------------------------------------------------------
// IDB4OpenTemp contains database pointer operations to 
// open the database without check the status.
//-------------------------------------------------------
internal interface IDB4OpenTemp
{
	/// <summary>
	/// Status comes back in pOutRC, with the key length in pdwKeyLth.
	/// </summary>
	void OpenTemp([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] byte bReadOnly, [In] uint dwMaxDataCache, [In] uint dwMaxIndexCache, [In] uint dwInitDataCache, [In] uint dwInitIndexCache, [In] UInt16 wKeyVerPairs, [In] Int16 nStaleSeconds, out uint pdwKeyLth, [In] byte bExclusive, [In][MarshalAs(UnmanagedType.LPStr)] string pSecToken, out Int16 pOutRC, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
}
}
