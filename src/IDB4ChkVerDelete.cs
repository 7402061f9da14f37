namespace LANNOLOR.DB4CLR 
{
using System;
using System.Runtime.InteropServices;

//-------------------------------------------------------
// IDB4ChkVerDelete holds functions 
// for delete record of given key with check for record version,
//-------------------------------------------------------
internal interface IDB4ChkVerDelete
{
       /// <summary>
       /// SizeParamIndex=0 makes dwKeyLth the key byte count marshalled from pKey.
       /// </summary>
       void ChkVerDelete([In] uint dwKeyLth, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1, SizeParamIndex=0)] byte[] pKey, [In] byte bSuppressRecordLog, [In] byte bNonUpdateRange, [Out] out Int16 pRet);
}
}
