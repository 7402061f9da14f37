/*
 * Deletes records between two keys and reports how many were removed.
 */
namespace LANNOLOR.DB4CLR 
{
using System;
using System.Runtime.InteropServices;

//-------------------------------------------------------
// IDB4RangeDelete contains database pointer operations 
// used for range delete record operation. 
//-------------------------------------------------------
internal interface IDB4RangeDelete
{
	/// <summary>
	/// Both key arrays declare dwKeyLth as their element count, so both must have that length.
	/// </summary>
	void RangeDelete([In] uint dwKeyLth, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1, SizeParamIndex=0)] byte[] pKey1, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1, SizeParamIndex=0)] byte[] pKey2, [In] byte bSuppressRecordLog, out uint pdwRecsDeleted, out Int16 pRet);
}
}
