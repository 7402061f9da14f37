/*
 * Declares the engine operations for an in-process database: create, open, destroy, keyed and
 * sequential reads, load and unload, statistics, and error text. Methods that take parameters
 * report status through an out code, except GetLastComError, which returns an HRESULT, and
 * IsEngineConnected. Record, list and statistics output goes into caller-owned unmanaged buffers
 * given as a pointer plus a capacity, so the caller must keep that memory pinned or allocated for
 * the call. File and machine names marshal as ANSI null-terminated strings.
 */
namespace LANNOLOR.DB4CLR 
{
using System;
using System.Runtime.InteropServices;

//-------------------------------------------------------
// IDB4 is the 'Database Engine' portion of an in-process
// database, and its interface
//-------------------------------------------------------
internal interface IDB4
{

//-------------------------------------------------------
// Database portion of the DLL.  Database stuff for wide variety of
// functions.
//-------------------------------------------------------
void Add();
/// <summary>
/// Status arrives only through poutRC; no exception signals a failed close.
/// </summary>
void Close(out short poutRC);
void Compress();
unsafe void CompressNext([In] byte *pOutInfo, [In] UInt16 wOutLth, out Int16 pRet);
void CopyDatabase();
/// <summary>
/// DB4COMPRESSTYPE marshals as its underlying int, so NORMAL is 0 and EXTENDED_RUN is 1.
/// </summary>
void CreateDatabase([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] uint dwKeyLth, [In] uint dwMaxRecLth, [In] byte bDataCompress, [In] byte bKeyCompress, [In] uint dwBlkSize, [In] uint dwMaxDataCache, [In] uint dwMaxIndexCache, [In] byte nSizeLenFld, [In] DB4COMPRESSTYPE cfCompression, out short pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// pFileList must hold dwOutLen bytes. The out values report bytes written, the length reported as
/// needed, and the entry count, which lets a caller compare the needed length against its buffer.
/// </summary>
unsafe void DatabaseList([In][MarshalAs(UnmanagedType.LPStr)] string strFileName, [In] byte *pFileList, [In] uint dwOutLen, out uint pdwActual, out uint pdwNeededLen, out Int16 pnEntriesReturned, [In] byte bWantDir, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
void DatabaseListCount();
void Delete();
void Destroy([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
unsafe void GetDatabaseStats([In][MarshalAs(UnmanagedType.LPStr)] string strFileName, [In] byte *pStatOutput, [In] UInt16 wOutLth, [In] Int16 nVersion, [In] byte bClear, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// pOut points at 16-bit C# chars, so the buffer behind it must be sized in chars rather than
/// bytes.
/// </summary>
unsafe void GetErrorText([In] Int16 rc, [In] char *pOut, [In] uint wMaxLth, [In] Int16 nLCID, out Int16 pRet);
void GetFileInfo();
unsafe void GetHiSpeedRollBackDate([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, out uint pdwTime, [In] char *pstrDate, [In] UInt16 nMaxLth, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
unsafe void GetOpenDatabaseStats([In] byte *pStatOutput, [In] UInt16 wOutLth, [In] Int16 nVersion, [In] byte bClear, out Int16 pRet);
unsafe void GetShortErrorText([In] Int16 rc, [In] char *pOut, [In] uint wMaxLth, [In] Int16 nLCID, out Int16 pRet);
unsafe void GetStatus([In] byte *pStatus, [In] UInt16 wOutLth, [In] Int16 nVersion, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
void HiSpeed([In] byte bCopy, out Int16 pRet);
unsafe void Load([In] byte *pInBuffer, [In] uint dwInBufferLth, [In] byte bCopy, [In] Int16 nPercFreeData, [In] Int16 nPercFreeIndex, [In] byte *pLoadResp, [In] UInt16 wRespLth, [In] byte nSizeLthFld, out Int16 pRet);
void LockServer([In] byte bLock, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
void LoSpeed(out Int16 pRet);
void MarkReadOnly([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] byte bMark, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// The record is written into dwMaxLth bytes at pOutRecord, and pdwOutLth receives its length. Prev
/// has the same shape.
/// </summary>
unsafe void Next([In] byte *pOutRecord, out uint pdwOutLth, [In] uint dwMaxLth, [In] byte bProtect, out Int16 pRet);
void Open([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] byte bReadOnly, [In] uint dwMaxDataCache, [In] uint dwMaxIndexCache, [In] uint dwInitDataCache, [In] uint dwInitIndexCache, [In] UInt16 wKeyVerPairs, [In] Int16 nStaleSeconds, out uint pdwKeyLth, out Int16 pOutRC, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
unsafe void Prev([In] byte *pOutRecord, out uint pdwOutLth, [In] uint dwMaxLth, [In] byte bProtect, out Int16 pRet);
/// <summary>
/// SizeParamIndex=0 declares dwKeyLth as the element count of pKey, so the two must agree.
/// </summary>
unsafe void Read([In] uint dwKeyLth, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1, SizeParamIndex=0)] byte[] pKey, [In] byte *pOutRecord, out uint pdwOutLth, [In] uint dwMaxLth, [In] byte bProtect, out Int16 pRet);
void RebuildIndex();
void RebuildIndexNext();
void RecoverCompress([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, out byte pbCompressed, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
void RecoverHiSpeed([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
void RenameDatabase();
unsafe void ServerStats([In] byte *pStatOutput, [In] uint dwOutLen, out uint pdwNeededLen, out Int16 pnEntriesReturned, [In] Int16 nVersion, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// Writes up to dwMaxOutLth bytes and reports both the bytes written and the number of records in
/// them.
/// </summary>
unsafe void Unload([In] byte *pOutBuffer, out uint pdwOutLth, [In] uint dwMaxOutLth, [In] byte nSizeLthFld, out uint pdwOutNumbRecs, [In] uint dwNewKeyLth, out Int16 pRet);
void Update();
/// <summary>
/// Returns an HRESULT as a plain int, not as an exception.
/// </summary>
void GetLastComError(out int pHR);
void IsEngineConnected(out byte pConnected);

}
}
