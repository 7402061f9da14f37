/*
 * Declares the engine operations for encrypted databases. It can create a file with a password, a
 * backdoor flag and record-log settings. GetSecToken takes the challenge and six time fields that
 * GetChallenge returns, plus a response value, and writes a token into a char buffer. Open, the
 * record-log openers, Compress and the token-change calls then accept a token as an ANSI string.
 * Every method reports status through an out code rather than an exception.
 */
namespace LANNOLOR.DB4CLR 
{
using System;
using System.Runtime.InteropServices;

//-------------------------------------------------------
// IDB4Encrypt make database file encrypt after creation
// and read, update operation verified with security token key.
//-------------------------------------------------------
internal interface IDB4Encrypt
{

//-------------------------------------------------------
// Database portion of the DLL.  Database stuff for wide variety of
// functions.
//-------------------------------------------------------
void CreateDatabaseEncrypt([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] uint dwKeyLth, [In] uint dwMaxRecLth, [In] byte bDataCompress, [In] byte bKeyCompress, [In] byte bAllowBackDoor, [In] uint dwBlkSize, [In] uint dwMaxDataCache, [In] uint dwMaxIndexCache, [In] byte nSizeLenFld, [In] DB4COMPRESSTYPE cfCompression, [In][MarshalAs(UnmanagedType.LPStr)] string strPassword, [In][MarshalAs(UnmanagedType.LPStr)] string strRecLogFile, [In] uint dwMaxRecLog, out short pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// The challenge and its six time parts are returned separately so they can be passed unchanged to
/// GetSecToken or GetSecTokenLogFile.
/// </summary>
void GetChallenge([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, out uint pdwChallenge, out Int16 pnYear, out Int16 pnMonth, out Int16 pnDay, out Int16 pnHour, out Int16 pnMinute, out Int16 pnSecond, out Int16 pRet);
/// <summary>
/// pSecToken must hold nMaxSecTokenChars 16-bit chars, and pnSecTokenChars receives the count
/// actually written.
/// </summary>
unsafe void GetSecToken([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] uint dwChallenge, [In] Int16 nYear, [In] Int16 nMonth, [In] Int16 nDay, [In] Int16 nHour, [In] Int16 nMinute, [In] Int16 nSecond, [In] uint dwResp, [In] char *pSecToken, out Int16 pnSecTokenChars, [In] Int16 nMaxSecTokenChars, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
void ChangeSecToken([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In][MarshalAs(UnmanagedType.LPStr)] string pCurrentSecToken, [In][MarshalAs(UnmanagedType.LPStr)] string pNewSecToken, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
void ChangeSecTokenLogFile([In][MarshalAs(UnmanagedType.LPStr)] string pLogFileName, [In][MarshalAs(UnmanagedType.LPStr)] string pCurrentSecToken, [In][MarshalAs(UnmanagedType.LPStr)] string pNewSecToken, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
unsafe void GetSecTokenLogFile([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] uint dwChallenge, [In] Int16 nYear, [In] Int16 nMonth, [In] Int16 nDay, [In] Int16 nHour, [In] Int16 nMinute, [In] Int16 nSecond, [In] uint dwResp, [In] char *pSecToken, out Int16 pnSecTokenChars, [In] Int16 nMaxSecTokenChars, out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// Extends the plain open with an exclusive flag and a security token, placed before the status and
/// machine arguments.
/// </summary>
void Open([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] byte bReadOnly, [In] uint dwMaxDataCache, [In] uint dwMaxIndexCache, [In] uint dwInitDataCache, [In] uint dwInitIndexCache, [In] UInt16 wKeyVerPairs, [In] Int16 nStaleSeconds, out uint pdwKeyLth, [In] byte bExclusive, [In][MarshalAs(UnmanagedType.LPStr)] string pSecToken, out Int16 pOutRC, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// The SDateTime values are passed by pointer, so the caller supplies memory for both the start
/// time and the returned time-on-file. The log file name comes back as bytes, with its length in
/// pdwOutChars.
/// </summary>
unsafe void OpenRecordLog([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] SDateTime *pdtStart, [In] byte *pOutLogFileName, out uint pdwOutChars, [In] uint dwMaxChars, [In] SDateTime *pTimeOnFile, [In][MarshalAs(UnmanagedType.LPStr)] string pSecToken, out Int16 pOutRC, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
unsafe void OpenRecordLogArchive([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] SDateTime *pdtStart, [In] byte *pOutLogFileName, out uint pdwOutChars, [In] uint dwMaxChars, [In] SDateTime *pTimeOnFile, [In][MarshalAs(UnmanagedType.LPStr)] string pSecToken, out Int16 pOutRC, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// Same as OpenRecordLog, with a dwBufLth argument ahead of the start time.
/// </summary>
unsafe void OpenRecordLogDisconnected([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] uint dwBufLth, [In] SDateTime *pdtStart, [In] byte *pOutLogFileName, out uint pdwOutChars, [In] uint dwMaxChars, [In] SDateTime *pTimeOnFile, [In][MarshalAs(UnmanagedType.LPStr)] string pSecToken, out Int16 pOutRC, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// Returns several flags as bytes alongside the buffer size and the log file name, and fills the
/// SDateTime at pdtCreateResetTime.
/// </summary>
unsafe void GetRecordLogStatus([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, out byte pbActive, out byte pbEnabled, out uint pdwBufSize, [In] byte *pOutLogFileName, out uint pdwOutChars, [In] uint dwMaxChars, out byte pbReset, [In] SDateTime *pdtCreateResetTime, out byte pbEncrypted, out Int16 pOutRC, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// Reports the open file's block size, key length, compression format and flags as out values.
/// </summary>
void GetFileInfoEx([Out] out uint pdwBlkSize, [Out] out uint pdwKeyLth, [Out] out byte pbDataComp, [Out] out Int16 pnCompFormat, [Out] out byte pbKeyComp, [Out] out byte pbReadOnly, [Out] out byte pbPermReadOnly, [Out] out byte pbRemote, [Out] out byte pbEncrypted, [Out] out Int16 pRet);
/// <summary>
/// Can change block size, key length, free-space percentages, compression, record-log settings and
/// encryption in one call. pdwKeyLth returns the key length after the rebuild.
/// </summary>
void Compress([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] uint dwNewBlkSize, [In] uint dwNewKeyLth, [In] Int16 nPercFreeData, [In] Int16 nPercFreeIndex, [In] byte bUseExistCompress, [In] byte bDataCompress, [In] byte bKeyCompress, [In] uint dwBufferSize, [Out] out uint pdwKeyLth, [In] DB4COMPRESSTYPE cfCompression, [In] byte bUseExistRecLog, [In][MarshalAs(UnmanagedType.LPStr)] string pFileNameRecLog, [In] uint dwMaxSizeRecLog, [In][MarshalAs(UnmanagedType.LPStr)] string pSecToken, [In] byte bChgEncryption, [In][MarshalAs(UnmanagedType.LPStr)] string pNewSecToken, [In] byte bAllowBackDoor, [Out] out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
/// <summary>
/// Writes up to dwMaxOutLth bytes into pOutBuffer and reports the length in pdwOutLth.
/// </summary>
unsafe void GetFailedOpenAttempts([In][MarshalAs(UnmanagedType.LPStr)] string pFileName, [In] byte *pOutBuffer, out uint pdwOutLth, [In] uint dwMaxOutLth, [Out] out Int16 pRet, [In][MarshalAs(UnmanagedType.LPStr)] string pMachine);
}
}
