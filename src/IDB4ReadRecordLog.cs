namespace LANNOLOR.DB4CLR 
{
using System;
using System.Runtime.InteropServices;

//-------------------------------------------------------
// IDB4ReadRecordLog contains database pointer operations 
// used for open and read records from record logging files. 
//-------------------------------------------------------
internal interface IDB4ReadRecordLog
{
void OpenRecordLog();
void OpenRecordLogArchive();
void OpenRecordLogDisconnected();
void CloseRecordLog([Out] out Int16 pRet);
/// <summary>
/// pdtRecTime receives the time of the record that was read.
/// </summary>
unsafe void NextRecordLogRecord([Out] [In] byte *pOutRecord, [Out] out uint pdwOutLth, [In] uint dwMaxLth, [Out] SDateTime *pdtRecTime, [Out] out Int16 pRet);
void GetRecordLogStatus();
}
}
