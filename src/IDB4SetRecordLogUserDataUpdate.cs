/*
 * Declares internal interfaces for updating database records with record-log options and attached
 * user data, for configuring and managing record-log files, and for querying index status. Each
 * method except Compress reports its outcome through an out short pRet instead of a return value.
 * Options such as protection, log suppression and version checks are passed as single bytes.
 */
namespace LANNOLOR.DB4CLR
{
	internal interface IDB4SetRecordLogUserDataUpdate
	{
		void Add(byte[] pKeyRec, uint dwLth, byte bProtect, byte bSuppressRecordLog, byte bNonUpdateRange,
            	   short nUserDataLth, byte[] pUserData, out short pRet);
		void Update(byte[] pKeyRec, uint dwLth, byte bProtect, byte bSuppressRecordLog, byte bNonUpdateRange,
                   	   short nUserDataLth, byte[] pUserData, out short pRet);
		void Delete(uint dwKeyLth, byte[] pKey, byte bSuppressRecordLog, byte bNonUpdateRange,
                    	   byte bChkVersion, short nUserDataLth, byte[] pUserData, out short pRet);
		/// <summary>
		/// RangeDelete takes two keys that share one length, dwKeyLth, and reports how many records
		/// it removed through pdwRecsDeleted.
		/// </summary>
		void RangeDelete(uint dwKeyLth, byte[] pKey1, byte[] pKey2, byte bSuppressRecordLog, out uint pdwRecsDeleted,
                             	   short nUserDataLth, byte[] pUserData, out short pRet);
		/// <summary>
		/// The bulk methods read dwBufferLth bytes from a raw pointer, so callers must keep that
		/// memory fixed for the call; pdwOffsetErr reports a position in that buffer alongside the
		/// added or updated counts.
		/// </summary>
		unsafe void BulkAdd(byte* pBuffer, uint dwBufferLth, byte bSuppressRecordLog, byte bNonUpdateRange, out short pnAdded, out uint pdwOffsetErr,
                             short nUserDataLth, byte[] pUserData, out short pRet);
		unsafe void BulkUpdate(byte* pBuffer, uint dwBufferLth, byte bChkVersion, byte bSuppressRecordLog, byte bNonUpdateRange, out short pnUpdated, 
                               out uint pdwOffsetErr, short nUserDataLth, byte[] pUserData, out short pRet);
		unsafe void BulkAddOrUpdate(byte* pBuffer, uint dwBufferLth, byte bChkVersion, byte bSuppressRecordLog, byte bNonUpdateRange, out short pnAdded, out short pnUpdated, 
                               out uint pdwOffsetErr, short nUserDataLth, byte[] pUserData, out short pRet);
		/// <summary>
		/// Unlike the AddUserRecord in IDB4SetRecordLogging, this one also takes a separate user
		/// data array.
		/// </summary>
		unsafe void AddUserRecord(short nDataLth, byte* pData, short nUserDataLth, byte[] pUserData, out short pRet);
	}

	internal interface IDB4SetRecordLogging
	{
		void CreateDatabaseRecordLogging(string pFileName, uint dwKeyLth, uint dwMaxRecLth, byte bDataCompress, byte bKeyCompress,
			uint dwBlkSize, uint dwMaxDataCache, uint dwMaxIndexCache, byte nSizeLenFld,
            DB4COMPRESSTYPE cfCompression, string strRecLogFile, uint dwMaxRecLog, out short pRet, string pMachine);
		void SetRecordLogging(string pFileName, byte bLogRecords, out short pRet, string pMachine);
		void ResetRecordLog(string pFileName, string pArchiveFilePath, out short pRet, string pMachine);
		unsafe void SetRecordLogUserData(short nDataLth, byte* pData, out short pRet);
		unsafe void AddUserRecord(short nDataLth, byte* pData, out short pRet);
		void RenameDatabase(string pOldFileName, string strNewFileName, string strNewRecLogFileName, 
            string[] astrArchiveFiles, short nArcFiles, out short pRet, string pMachine);
		void CopyDatabase(string strFileName, string strNewRecLogFile, out short pRet);
		void Compress();
	}

	internal interface IDB4SetRecordLogging2
	{
		void AttachRecLogFile(string pFileName, string pRecLogFileName, byte bCreateNewRecLog, out short pRet, string pMachine);
		void DetachRecLogFile(string pFileName, out short pRet, string pMachine);
	}

	internal interface IDB4Status
	{
		void IndexStatus(out uint pdwTotalL1Entries, out uint pdwUsedL1Entries, out short pRet);
		/// <summary>
		/// The interface identifier is passed as a raw byte pointer rather than as a managed value.
		/// </summary>
		unsafe void IsInterfaceSupported(byte* refid, out short pRet, string pMachine);
	}

	internal interface IDB4UpdateEx
	{
		/// <summary>
		/// These mirror the Add, Delete and Update methods above but take no user data.
		/// </summary>
		void Add(byte[] pKeyRec, uint dwLth, byte bProtect, byte bSuppressRecordLog, byte bNonUpdateRange, out short pRet);
		void Delete(uint dwKeyLth, byte[] pKey, byte bSuppressRecordLog, byte bNonUpdateRange, out short pRet);
		void Update(byte[] pKeyRec, uint dwLth, byte bProtect, byte bSuppressRecordLog, byte bNonUpdateRange, out short pRet);
	}
}
