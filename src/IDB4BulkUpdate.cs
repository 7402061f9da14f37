/*
 * Sends many records in one caller buffer of dwBufferLth bytes for add, update or add-or-update.
 * Each call reports how many records were added or updated, a buffer offset in pdwOffsetErr, and a
 * status code.
 */
namespace LANNOLOR.DB4CLR 
{
using System;
using System.Runtime.InteropServices;

//-------------------------------------------------------
// IDB4BulkUpdate contains database pointer operations 
// used for bulk add, update operations.
//-------------------------------------------------------
internal interface IDB4BulkUpdate
{
unsafe void BulkAdd([In] byte *pBuffer, [In] uint dwBufferLth, [In] byte bSuppressRecordLog, [In] byte bNonUpdateRange, out Int16 pnAdded, out uint pdwOffsetErr, out Int16 pRet);
unsafe void BulkUpdate([In] byte *pBuffer, [In] uint dwBufferLth, [In] byte bChkVersion, [In] byte bSuppressRecordLog, [In] byte bNonUpdateRange, out Int16 pnUpdated, out uint pdwOffsetErr, out Int16 pRet);
/// <summary>
/// Reports added and updated counts separately, so their sum is the number of records it handled.
/// </summary>
unsafe void BulkAddOrUpdate([In] byte *pBuffer, [In] uint dwBufferLth, [In] byte bChkVersion, [In] byte bSuppressRecordLog, [In] byte bNonUpdateRange, out Int16 pnAdded, out Int16 pnUpdated, out uint pdwOffsetErr, out Int16 pRet);
}
}
