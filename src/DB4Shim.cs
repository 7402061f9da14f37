using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;

namespace LANNOLOR.DB4CLR
{
	//////////////////////////////////////////////////////////////////////////////////////////
	//
	// NB!!! Members in DB4 must be defined in same order as in class below !!!
	// DB4 implements all members in the DB4 interface, DB4Status interface, DB4SetRecordLogging
	// AND DB#SetRecordLogging2 interface. If you add members to the interface make the same 
	// modification in the DB4 class AND in the DB4Exception class. Make sure that they return 
	// correct values for methods that are not implemented.
	//
	// For Novi see comment at Inteface 
	//////////////////////////////////////////////////////////////////////////////////////////
	internal class DB4Shim : IDB4, IDB4Encrypt, IDB4SetRecordLogging, 
		IDB4SetRecordLogging2, IDB4ReadRecordLog, IDB4Status, IDB4OpenTemp, IDB4UpdateEx,
		IDB4ChkVerDelete, IDB4RangeDelete, IDB43, IDB4Exclusive, 
		IDB4BulkUpdate, IDB4SetRecordLogUserDataUpdate
	{
		#region DllImport declarations

		[DllImport( "DB4CLRAdpt.dll" )]
		static extern void DllReleasePtr(
			IntPtr token			// The client token
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllClose(
			IntPtr token,			// The client token
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllCompressNext(
			IntPtr  pResp,          // Compression res.
			ushort wOutLth,			// Resp Lth
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllCreateDatabase(
			char[] pFileName,		// The name of the database file
			uint dwKeyLth,			// The length of the key in bytes
			uint dwMaxRecLth,		// The maximum record length
			byte bDataCompress,		// Data compression
			byte bKeyCompress,		// Key compression
			uint dwBlkSize,			// Index block Size in bytes.
			uint dwMaxDataCache,	// Max data cache
			uint dwMaxIndexCache,	// Max index cache
			byte nSizeLenFld,       // The number of bytes for the size field 1, 2 or 4
			short cfCompression,      // The compression format (16, 12 or 0)
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern void DllGetLastComError(	
			IntPtr token,			// The client token
			out uint hrErr			// error code
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern byte DllIsEngineConnected(
			IntPtr token			// Client TOKEN
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllDatabaseList(
			char[] aFileName,		// The filename to match
			IntPtr pFileList,		// The list of filenames (output)
			uint dwOutLen,			// The length of the file names passed
			out uint pdwActual,		// The total length of file names
			out uint pdwNeededLen,	// The total length of file names for failure
			out short pnEntriesReturned,	// The returned entries
			byte bWantDir,			// Longitudinal format (TRUE) or not
			out uint hrComErr		// The hresult of the operation
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllDestroy(
			char[] aFileName,		// The filename to mark
			out uint hrComErr		// The error code
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllGetDatabaseStats(
			char[] aFileName, 		// The filename to get the stats from
			IntPtr pStatOutput,		// The output buffer
			ushort wOutLth,			// The length of the output buffer
			short nVersion,			// The version of stats structure
			byte bClear,			// Reset counters
			out uint hrComErr		// Error code from comerr
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllGetErrorText(
			short rc,			// The DB4 error
			IntPtr pOut,		// Destination
			uint wMaxLth,		// Maximum length of buffer destination pOut.
			short nLCID,		// Local code id for language
			out uint m_hrComErr	// Error  from comerr
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllGetShortErrorText(
			short rc,			// The DB4 error
			IntPtr pOut,		// Destination
			uint wMaxLth,			// Maximum length of buffer destination pOut.
			short nLCID,		// Local code id for language
			out uint m_hrComErr	// Error  from comerr
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllGetHiSpeedRollBackDate(
			char[] aFileName,		// THe filename to get info from
			out uint pdwTime,		// UTC time when hispeed was enterred
			IntPtr pstrDate,		// The formatted date and time string
			ushort nMaxLth,			// The max size of the buffer
			out uint hrComErr		// The COM error
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllGetOpenDatabaseStats(
			IntPtr pStatOutput,		// The output buffer
			ushort wOutLth,			// The length of the output buffer
			short nVersion,			// The version of stats structure
			byte bClear,			// Reset counters
			IntPtr token,			// Client token
			out byte bConnected,	// The engine is connected or not
			out uint hrComErr		// Error code from comerr
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllGetStatus(
			IntPtr pStatus,			// The buffer for output
			ushort wOutLth,			// The length of the output buffer
			short nVersion,			// The version of DB4Status structure
			out uint hrComErr		// Error code from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllHiSpeed(
			byte bCopy,				// Copy blocks to new database?
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllLoad(
			IntPtr pInBuf,			// Points to start of input buffer.
			uint dwInBufferLth,		// The length of the buffer
			byte bCopy,				// Copy data directly to the file
			short nPercFreeData,	// Data leave free to assure no splits
			short nPercFreeIndex,	// Index leave free to assure no splits
			IntPtr pLoadResp,		// Points to the resp struct for load resp.
			ushort wRespLth,		// The length of the load response block
			byte nSizeLthFld,       // NSIZELTH
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllLockServer(
			byte bLock,             // 1 lock/0=unlock
			out uint hrComErr,
			ref IntPtr Token
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllLoSpeed(
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllMarkReadOnly(
			char[] aFileName,		// The filename to mark
			byte bMark,				// The boolean to mark as readonly
			out uint hrComErr		// The error code
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllNext(
			IntPtr pOutRecord,		// The output record
			out uint pdwOutLth,		// The actual output length
			uint dwMaxLth,			// Max size buffer
			byte bProtect,			// Protected read
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllOpen(
			char[] aFileName,		// The name of the database file
			byte bReadOnly,			// This file should be opened read only
			uint dwMaxDataCache,	// The max size of the data cache
			uint dwMaxIndexCache,	// The max size of the index cache
			uint dwInitDataCache,	// The initial size of the data cache
			uint dwInitIndexCache,	// The initial size of the index cache
			ushort wKeyVerPairs,	// MSB >0 KEY VERSION LTH, LSB>0, VALUE VERSION LTH
			short nStaleSeconds,	// <0 Default, >=0 gets the most recent backup timestamp.
			out uint pdwKeyLth,		// The key length in bytes is returned
			out uint hrComErr,		// Error from COM
			out IntPtr Token		// The client token
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllPrev(
			IntPtr pOutRecord,		// The output record
			out uint pdwOutLth,		// The actual output length
			uint dwMaxLth,			// Max size buffer
			byte bProtect,			// Protected read
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllRead(
			uint dwKeyLth,			// The length of the key passed
			byte[] abKey,			// The key to search for
			IntPtr pOutRecord,		// The output record
			out uint pdwOutLth,		// The actual output length
			uint dwMaxLth,			// Max size buffer
			byte bProtect,			// Protected read
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllRecoverCompress(
			char[] aFileName,		// The filename to recover
			out byte pbCompressed,	// To be recovered as compressed?
			out uint hrComErr		// The error code
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllRecoverHiSpeed(
			char[] aFileName,		// The filename to recover
			out uint hrComErr		// The error code
			);

		// IDB4Encrypt

		[ DllImport( "DB4CLRAdpt.dll" ) ]
			static extern short DllEncryptCreateDatabaseEncrypt(
			char[] aFileName,		// The name of the database file
			uint dwKeyLth,			// The length of the key in bytes
			uint dwMaxRecLth,		// The maximum record length
			uint bCompBDSizeLen, // DATA, KEY, BACKDOOR, NSIZELENGTH
			uint dwBlkSize,			// Index block Size in bytes.
			uint dwMaxDataCache,	// Max data cache
			uint dwMaxIndexCache,	// Max index cache
			short cfCompression,    // Compression format
			char[] aPassword,		// Password string
			char[] aRecLogFile,		// Full path to file to use for record logging, or empty string if not to be used
			uint dwMaxRecLog,		// Logging file limit, else 0 for default
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllEncryptGetChallenge(
			char[] aFileName,		// The filename to get the challenge from
			out uint pdwChallenge,	// The output challenge
			out	short pnYear,		// Year in GMT
			out	short pnMonth,		// Month in GMT
			out short pnDay,		// Day in GMT
			out short pnHour,		// Hour in GMT
			out short pnMinute,		// Minutes in GMT
			out short pnSecond,		// Seconds in GMT
			out uint hrComErr		// hresult for com interface errors
			);

		[DllImport( "DB4CLRAdpt.dll" )]
		unsafe static extern short DllEncryptGetSecToken(
			char[] aFileName,		// The filename to get the security token for
			uint dwChallenge,		// A random number created with GetChallenge
			DateTimeHolder* dt,		// datestamp gotten with Challenge
			uint dwResp,			// Number encrypted with user password
			IntPtr pSecToken,		// Points to the buffer for returned security token
			out short pnSecTokenChars,	// Number of chars in secruity token INCLUDING '\0'
			short nMaxSecTokenChars,// Max number of chars the output buffer can hold INCLUDING '\0'
			out uint hrComErr
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllEncryptChangeSecToken(
			char[] aFileName,		// The filename  to change the security token for
			char[] aCurrToken,		// The current security token
			char[] aNewToken,		// The new security token
			out uint hrComErr
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllEncryptChangeSecTokenLogFile(
			char[] aLogFileName,	// The filename of the record log file to change the security token for
			char[] aCurrToken,		// The current security token
			char[] aNewToken,		// The new security token
			out uint hrComErr			// COM error 
			);

		[DllImport( "DB4CLRAdpt.dll" )]
		unsafe static extern short DllEncryptGetSecTokenLogFile(
			char[] aLogFile,		// Record logging file name
			uint dwChallenge,	// Challenge
			DateTimeHolder* dt,	// datestamp gotten with Challenge
			uint dwResp,			// Encrypted challenge
			IntPtr pSecToken,		// Output char array
			out short pnSecTokenChars,		// Number of chars input - returned to caller as number of chars 
			short nMaxSecTokenChars,	// Max number of chars 
			out uint hrComErr				// COM error 
			);

		// IDB4Exclusive

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllEncryptOpen(
			char[] aFileName,		// The name of the database file
			ushort bReadOnlybExclusive,// MSB:This file should be opened read only, LSB:Exclusive rw.
			uint dwMaxDataCache,	// The max size of the data cache
			uint dwMaxIndexCache,	// The max size of the index cache
			uint dwInitDataCache,	// The initial size of the data cache
			uint dwInitIndexCache,	// The initial size of the index cache
			ushort wKeyVerPairs,	// MSB>0 KEY VERSION, LSB>0 VALUE VERSION
			short nStaleSeconds,	// <0 Default, >=0 gets the most recent backup timestamp.
			out uint pdwKeyLth,		// The key length in bytes is returned
			char[] aPassword,		// Password String
			out uint hrComErr,		// Error from COM
			out IntPtr Token		// The client token
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllEncryptGetRecordLogStatus(
			char[] aFileName,		// The filename to get the challenge from
			out byte pbActive,		// Active logging?
			out byte pbEnabled,		// Is logging enabled?
			out uint pdwBufSize,	// The size of the output buffers
			IntPtr pOutLogFileName,	// The name of the logfile
			out uint pdwOutChars,	// Chars in pOutLogFileName
			uint dwMaxChars,		// Max chars in pOutLogFileName
			out byte pbReset,
			IntPtr pDateTime,//bReset
			out byte pbEncrypted,
			out uint hrComErr		// Error from COM
			);

		[DllImport( "DB4CLRAdpt.dll" )]
		static extern short DllEncryptGetFileInfoEx(
			out uint pdwBlkSize,  // index file block size
			out uint pdwKeyLth, // key value size
			out byte pbDataComp, // Data file compression indicator
			out short pnCompFormat,	// Data file compression format
			out byte pbKeyComp,   // key compression indicator
			out byte pbReadOnly,  // Read Only mode indicator
			out byte pbPermReadOnly,  // Read only read only mode indicator
			out byte pbRemote,	// REmote (e.g. server) indicator
			out byte pbEncrypted,// Indicates if database is encrypted	
			IntPtr Token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// COM error
			);

		/// <summary>
		/// Thirteen 32-bit fields in declaration order form the parameter block; reordering them
		/// changes what the native side reads.
		/// </summary>
		unsafe struct CompressParms
		{
			public uint dwNewBlkSize;             // New Index block size
			public uint dwNewKeyLth;              // New Key length
			public uint nPercFreeData;            // Percent free space for data
			public uint nPercFreeIndex;           // Percent free space for index; If <= 2, halves existing
			public uint bUseExistCompress;        // If TRUE, uses existing compression
			public uint bDataCompress;            // If above TRUE, uses this compression
			public uint bKeyCompress;             // If above TRUE, uses this compression
			public uint dwBufferSize;             // Buffer size recommended, else 0
			public uint cfCompression;            // Compression format to recompress to
			public uint bUseExistRecLog;          // Use an existing record log file
			public uint dwMaxSizeRecLog;          // The max record log file size. If zero, uses existing
			public uint bChgEncryption;           // Change encryption on compress
			public uint bAllowBackDoor;           // Allow backdoor or not
		};
 

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern unsafe short DllEncryptCompress(
			char[] aFileName,				// Database name
			CompressParms* pParms,			// Parameter block
			out uint pdwKeyLth,			// Returns key length of database
			char[] aFileNameRecLog,		// Name of RecLog previously attached
			char[] aCurrPassword,		// Current password
			char[] aNewPassword,		// New password
			out uint hrComErr,			// COM error 
			out IntPtr Token			// The client token
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllEncryptGetFailedOpenAttempts(
			char[] aFileName,		// The filename
			IntPtr pOutBuffer,		// The output buffer
			out uint pdwOutLth,		// The actual number of records returned
			uint dwMaxOutLth,		// The max size of the passed buffer in terms of max number of records returned
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern unsafe short DllEncryptOpenRecordLog(
			char[] aFileName,		// The record log file name
			byte bTimeInput,		// Use the input date and time
			DateTimeHolder* pInDateTime,	// The input date and time
			byte* pOutLogFileName,	// The name of the log file
			out uint pdwOutChars,	// Chars in pOutLogFileName
			uint dwMaxChars,		// Max chars in pOutLogFileName
			IntPtr pOutDateTime,	// The output date and time
			char[] aSecToken,		// The security token
			out uint hrComErr,		// Error from COM
			out IntPtr Token		// The client token
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern unsafe short DllEncryptOpenRecordLogArchive(
			char[] aFileName,		// The record log archive file name
			byte bTimeInput,		// Use the input date and time
			DateTimeHolder* pInDateTime,	// The input date and time
			byte* pDatabaseFileName,// The name of the database file
			out uint pdwOutChars,	// Chars in pDatabaseFileName
			uint dwMaxChars,		// Max chars in pDatabaseFileName
			IntPtr pOutDateTime,	// The output date and time
			char[] aSecToken,		// The security token
			out uint hrComErr,		// Error from COM
			out IntPtr Token		// The client token
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern unsafe short DllEncryptOpenRecordLogDisconnected(
			char[] aFileName,		// The record log file name
			uint dwBufLth,			// The buffer length
			byte bTimeInput,		// Use the input date and time
			DateTimeHolder* pInDateTime,	// The input date and time
			byte* pDatabaseFileName,// The name of the database file
			out uint pdwOutChars,	// Chars in pDatabaseFileName
			uint dwMaxChars,		// Max chars in pDatabaseFileName
			IntPtr pOutDateTime,	// The output date and time
			char[] aSecToken,		// The security token
			out uint hrComErr,		// Error from COM
			out IntPtr Token		// The client token
			);

		// IDB4SetRecordLogging

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecordLoggingCreateDatabaseRecordLogging(
			char[] aFileName,		// The name of the database file
			uint dwKeyLth,			// The length of the key in bytes
			uint dwMaxRecLth,		// The maximum record length
			ushort bCompress,		// Data and key compression
			uint dwBlkSize,			// Index block Size in bytes.
			uint dwMaxDataCache,	// Max data cache
			uint dwMaxIndexCache,	// Max index cache
			byte nSizeLenFld,       // The number of bytes for the size field 1, 2 or 4
			short cfCompression,      // 
			char[] aRecLogFile,		// Full file path and name to record logging file, or empty for none
			uint dwMaxRecLog,		// Maximum size of log file. If 0, a default is used.
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecordLoggingSetRecordLogging(
			char[] aFileName,		// The filename of the database
			byte bLogRecords,		// Start record logging
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecordLoggingResetRecordLog(
			char[] aFileName,		// The filename of the database
			char[] aArchiveFileName,// Archive file name to save the log file to and then delete it
			out uint hrComErr		// Error from COM
			);

		[DllImport( "DB4CLRAdpt.dll" )]
		static extern unsafe short DllSetRecordLoggingSetRecordLogUserData(
			short nDataLth,			// Should be in range 0 to 32704  **see note
			byte* pData,			// Input record
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error code from COM
			);

		[DllImport( "DB4CLRAdpt.dll" )]
		static extern unsafe short DllSetRecordLoggingAddUserRecord(
			short nDataLth,			// Should be in range 1 to 32704  **see note
			byte* pData,			// Input record
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error code from COM
			);

		//** Not for Novi
		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecordLoggingRenameDatabase(
			char[] aOldFileName,		// The old database file name.
			char[] aNewFileName,		// The name of new database file
			char[] aNewRecLogFileName,	// New file path and name to record logging file, or empty if none
			char[] aArchiveFileNames,// Array of archive RecLog file paths or null if none
			short nArcFiles,		// Number of archive file used in array aArchiveFiles
			out uint hrComErr		// Error from COM
			);

		//** Not for Novi
		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecordLoggingCopyDatabase(
			char[] aFileName,		// The filename of the database
			char[] aNewRecLogFile,	// If the specifed directory does not exist, COM returns an error. Provide empty "".
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// The COM error
			);

		// IDB4SetRecordLogging2

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecordLogging2AttachRecLogFile(
			char[] aFileName,		// The filename of the database to rename
			char[] aRecLogFileName,	// File path and name of record log file, or empty "" for none
			byte bCreateNewRecLog,	// bNonZero Cause a new file to be started even though source database might already be using a record log file
			out uint hrComErr		// COM Error 
			);
		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecordLogging2DetachRecLogFile(
			char[] aFileName,		// Database file name
			out uint hrComErr			// COM error 
			);

		#region IDB4ReadRecordLog DllImport

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllReadRecordLogCloseRecordLog(
			IntPtr token,			// The client token
			out uint hrComErr		// Error from COM
			);

		[ DllImport("DB4CLRAdpt.dll" ) ]
		static extern short DllReadRecordLogNextRecordLogRecord(
			IntPtr pOutRecord,		// The output record
			out uint pdwOutLth,		// The actual output length
			uint dwMaxLth,			// Max size buffer. If 0, must call count
			IntPtr pDateOut,		// date
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		#endregion

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllStatusIndexStatus(
			out uint pdwTotalL1Entries,
			out uint pdwUsedL1Entries,
			IntPtr token,
			out byte bConnected,	// The client is connected or not
			out uint hrComErr
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern unsafe short DllStatusIsInterfaceSupported(
			byte * refid,			// The IID of the interface in question
			out uint hrComErr		// The COM error
			);

		// Must implement the DB4OpenTemp interface

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllOpenTempOpen(
			char[] aFileName,		// The name of the database file
			ushort bReadOnlyExclusive,// MSB:This file should be opened read only, LSB:Exclusive rw.
			uint dwMaxDataCache,	// The max size of the data cache
			uint dwMaxIndexCache,	// The max size of the index cache
			uint dwInitDataCache,	// The initial size of the data cache
			uint dwInitIndexCache,	// The initial size of the index cache
			ushort wKeyVerPairs,	// MSB>0 KEY VERSION, LSB>0 VALUE VERSION
			short nStaleSeconds,	// <0 Default, >=0 gets the most recent backup timestamp.
			out uint pdwKeyLth,		// The key length in bytes is returned
			char[] aSecToken,		// The password (or older security token)
			out uint hrComErr,		// Error from COM
			out IntPtr Token		// The client token
			);

		// Must implement the IDB4UpdateEx interface

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllUpdateExAdd(
			byte[] pKeyRec,			// Input key+record
			uint dwLth,				// The length of the KeyRec array (as returned from Open)
			byte bProtect,			// Protection mode
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database session
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllUpdateExDelete(
			uint dwKeyLth,			// The length of the key (as returned by open)
			byte[] pKey,			// The key to delete
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllUpdateExUpdate(
			byte[] pKeyRec,			// The key+record to update
			uint dwLth,				// The length of Keyrec (and key length) (see Open)
			byte bProtect,			// Protection mode
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		// Must implement the IDB4ChkVerDelete interface

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllChkVerDelete(
			uint dwKeyLth,			// The length of the key, including version
			byte[] pKey,			// The key to be deleted including version
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		// IDB4RangeDelete

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllRangeDelete(
			uint dwKeyLth,			// The length of the key, including version (see Open)
			byte[] pKey1,			// The key value at the beginning of the range
			byte[] pKey2,			// The (optional) key value at the end of a range; Set to NULL if not given
			byte bSuppressRecordLog,// Suppress record to RecLog file
			out uint pdwRecsDeleted,// Receives the count of records deleted
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		// IDB43

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllIDB43ClearClientCache(
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		// IDB4BulkUpdate

		[ DllImport( "DB4CLRAdpt.dll" )]
		unsafe static extern short DllBulkUpdateBulkAdd(
			byte* pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange, // Suppress_updates, good until close of database
			out short pnAdded,		// Number of records added
			out uint pdwOffsetErr,	// Offset to ???
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" )]
		unsafe static extern short DllBulkUpdateBulkUpdate(
			byte* pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bChkVersion,		// Check version
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnUpdated,	// Number of records updated
			out uint pdwOffsetErr,	// Offset to ???
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" )]
		unsafe static extern short DllBulkUpdateBulkAddOrUpdate(
			byte* pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bChkVersion,		// Check version
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnAdded,		// Number of records added
			out short pnUpdated,	// Number of records updated
			out uint pdwOffsetErr,	// Offset to ???
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		// IDB4SetRecordLogUserDataUpdate

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecLogUserDataUpdateAdd(
			byte[] pKeyRec,			// Input key+record
			uint dwLth,				// The length of the KeyRec array (as returned from Open)
			byte bProtect,			// Protection mode
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] baUserData,      // pointer to user data
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecLogUserDataUpdateUpdate(
			byte[] pKeyRec,			// The key+record to update
			uint dwLth,				// The length of Keyrec (and key length) (see Open)
			byte bProtect,			// Protection mode
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecLogUserDataUpdateDelete(
			uint dwKeyLth,			// The length of the key (as returned by open)
			byte[] pKey,			// The key to delete
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			byte bChkVersion,		// True for checked version delete
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" ) ]
		static extern short DllSetRecLogUserDataUpdateRangeDelete(
			uint dwKeyLth,			// The length of the key, including version (see Open)
			byte[] pKey1,			// The key value at the beginning of the range
			byte[] pKey2,			// The (optional) key value at the end of a range; Set to NULL if not given
			byte bSuppressRecordLog,// Suppress record to RecLog file
			out uint pdwRecsDeleted,// Receives the count of records deleted
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" )]
		unsafe static extern short DllSetRecLogUserDataUpdateBulkAdd(
			byte* pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnAdded,		// Number of records added
			out uint pdwOffsetErr,	// Offset to ???
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" )]
		unsafe static extern short DllSetRecLogUserDataUpdateBulkUpdate(
			byte* pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bChkVersion,		// Check version
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnUpdated,	// Number of records updated
			out uint pdwOffsetErr,	// Offset to ???
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" )]
		unsafe static extern short DllSetRecLogUserDataUpdateBulkAddOrUpdate(
			byte* pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bChkVersion,		// Check version
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnAdded,		// Number of records added
			out short pnUpdated,	// Number of records updated
			out uint pdwOffsetErr,	// Offset to ???
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		[ DllImport( "DB4CLRAdpt.dll" )]
		unsafe static extern short DllSetRecLogUserDataUpdateAddUserRecord(
			short nDataLth,			// Should be in range 1 to 32704  **see note
			byte* pData,			// Input record
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			IntPtr token,			// The client token
			out byte bConnected,	// Currently connected
			out uint hrComErr		// Error from COM
			);

		#endregion // DllImport declarations

	#region Members

		/// <summary>
		/// Stored as int so it reads as the HRESULT; the methods that stub an operation cast it
		/// back to uint into m_hrComErr so GetLastComError reports it.
		/// </summary>
		const int E_NOTIMPL = unchecked((int) 0x80004001);   // COM "not implemented"

		/// <summary>
		/// Non-zero only while a database or record log is open through this instance. Methods that
		/// need an open session test it for zero, and file-level methods refuse with STAT_ALREADY
		/// while it is set.
		/// </summary>
		IntPtr m_Token = IntPtr.Zero;        // Client token
		/// <summary>
		/// Hash code of the thread whose Open succeeded. Every session method compares the current
		/// thread's hash code against it and throws DB4Exception on a mismatch, so a session must
		/// be used only from the thread that opened it.
		/// </summary>
		int	m_tid = 0;                       // Thread ID
		/// <summary>
		/// 0xFFFFFFFF marks "no COM error captured by this wrapper". Each call resets it to that
		/// value before going native, so GetLastComError never reports a stale value from an
		/// earlier call.
		/// </summary>
		uint  m_hrComErr = 0xFFFFFFFF;     // Error code from comerr

		/// <summary>
		/// Field order and the sequential layout must match the native date structure: seven 16-bit
		/// fields, 14 bytes.
		/// </summary>
		[ StructLayout( LayoutKind.Sequential ) ]
		unsafe struct DateTimeHolder
		{
			public short nYear;
			public short nMonth;
			public short nDay;
			public short nHour;
			public short nMinute;
			public short nSecond;
			public short nMilli;
		};


	#endregion

	#region Properties

	#endregion

		public DB4Shim()
		{
		}

		/// <summary>
		/// Hands the token back to the native side and restores every field to its closed state:
		/// token zero, thread id 0 and the COM error sentinel. Calling it twice is harmless because
		/// the release is skipped once the token is zero.
		/// </summary>
		public void Release()
			{
			if ( m_Token != IntPtr.Zero )
				DllReleasePtr( m_Token );
				
			m_Token = IntPtr.Zero;
			m_tid = 0;
			m_hrComErr = 0xFFFFFFFF;
			}

		/// <summary>
		/// The finalizer makes sure a token still held when the object is collected is released on
		/// the native side.
		/// </summary>
		~DB4Shim()
			{
			Release();
			}

		/// <summary>
		/// Builds a null-terminated UTF-16 buffer for the native side. For example, "ab" becomes {
		/// 'a', 'b', '\0' }, three chars. A null string throws NullReferenceException on
		/// strIn.Length, and an empty string yields just { '\0' }.
		/// </summary>
		static char[] GetCharArray( string strIn )
			{
			char[] aOut = new char[strIn.Length+1];
			strIn.CopyTo( 0, aOut, 0, strIn.Length );
			aOut[strIn.Length] = '\0';

			return aOut;
			}

		/// <summary>
		/// Fills the native date structure from the parts of a date; the milliseconds are 0.
		/// </summary>
		static DateTimeHolder GetDateTimeHolder( short nYear, short nMonth, short nDay, short nHour, short nMinute, short nSecond )
			{
			DateTimeHolder DTHolder = new DateTimeHolder();
			DTHolder.nYear = nYear;
			DTHolder.nMonth = nMonth;
			DTHolder.nDay = nDay;
			DTHolder.nHour = nHour;
			DTHolder.nMinute = nMinute;
			DTHolder.nSecond = nSecond;
			return DTHolder;
			}

		/// <summary>
		/// Copies a start time into the native date structure; a null pointer gives all zeros.
		/// </summary>
		static unsafe DateTimeHolder GetDateTimeHolder( SDateTime * pdt )
			{
			if ( pdt == null )
				return new DateTimeHolder();

			DateTimeHolder DTHolder = GetDateTimeHolder( pdt->nYear, pdt->nMonth, pdt->nDay, pdt->nHour, pdt->nMinute, pdt->nSecond );
			DTHolder.nMilli = (short) pdt->nMilli;
			return DTHolder;
			}


		#region API

		public unsafe void Add()
			{
			// DB4Shim does not have an Add
			}

		/// <summary>
		/// Closing with no open token is a warning rather than an exception. After the native
		/// close, the token is cleared whatever rc says, so a failed close still leaves this
		/// instance unopened.
		/// </summary>
		public  void	Close( out short poutRC )
		{
			if ( m_Token == IntPtr.Zero )
				{
				poutRC = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			poutRC = DllClose( m_Token, out m_hrComErr );
			m_Token = IntPtr.Zero;
			// The COM error captured by DllClose is overwritten here, so GetLastComError cannot
			// report it after Close and will return 0, because the token is already zero.
			m_hrComErr = 0xFFFFFFFF;
		}

		public unsafe void Compress()
			{
			}

		public unsafe void CompressNext( 
			byte * pOutInfo,			// Compression res.
			ushort wOutLth,				// respLth
			out short pRet
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllCompressNext(
				(IntPtr) pOutInfo,		// Compression res.
				wOutLth,			// respLth
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
			
			// The native side reports that the engine connection was lost. The token is released
			// so later calls return WARN_NOTOPEN instead of using a dead session. The same pattern
			// follows every call that passes the token.
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void CopyDatabase()
			{
			}

		public unsafe void CreateDatabase(
			string pFileName,		// The name of the database file
			uint dwKeyLth,			// The length of the key in bytes
			uint dwMaxRecLth,		// The maximum record length
			byte bDataCompress,		// Data compression
			byte bKeyCompress,		// Key compression
			uint dwBlkSize,			// Index block Size in bytes.
			uint dwMaxDataCache,	// Max data cache
			uint dwMaxIndexCache,	// Max index cache
			byte nSizeLenFld,       // The number of bytes for the size field 1, 2 or 4
			DB4COMPRESSTYPE cfCompression, // DB4COMPRESSTYPE 16, 12 or 0
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			// Creating a file is refused while this instance holds a session. The same guard
			// precedes every operation addressed by file name.
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);

			pRet = DllCreateDatabase( 
				aFileName,				// The name of the database file
				dwKeyLth,				// The length of the key in bytes
				dwMaxRecLth,			// The maximum record length
				bDataCompress,			// Data compression
				bKeyCompress,			// Key compression
				dwBlkSize,				// Index block Size in bytes.
				dwMaxDataCache,			// Max data cache
				dwMaxIndexCache,		// Max index cache
				nSizeLenFld,
				(short) cfCompression,
				out m_hrComErr			// Error from COM
				);
		}

		public unsafe void DatabaseList(
			string strFileName,	// testFiles*.db4",		// The filename to match
			byte * pFileList,		// The list of filenames (output)
			uint dwOutLen,			// The length of the file names passed
			out uint pdwActual,		// The total length of file names
			out uint pdwNeededLen,	// The total length of file names for failure
			out short pnEntriesReturned,	// The returned entries
			byte bWantDir,			// Longitudinal format (TRUE) or not
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
			{

			pdwNeededLen = 0;
			pdwActual = 0;
			pnEntriesReturned = 0;
			// The outputs are zeroed before the guard so they are defined even when STAT_ALREADY
			// is returned.
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(strFileName);

			pRet = DllDatabaseList(
				aFileName,				// The filename to match
				(IntPtr) pFileList,			// The list of filenames (output)
				dwOutLen,				// The length of the file names passed
				out pdwActual,			// The total length of file names
				out pdwNeededLen,		// The total length of file names for failure
				out pnEntriesReturned,	// The returned entries
				bWantDir,				// Longitudinal format (TRUE) or not
				out m_hrComErr			// The hresult of the operation
				);
			}

		public unsafe void DatabaseListCount()
			{
			}

		public unsafe void Delete()
			{
			// DB4Shim does not have Delete
			}

		public unsafe void Destroy(
			string pFileName,		// The filename to mark
			out short pRet,			// Error code returned as RetCode
			string pMachine			// For Novi
			)
			{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);

			pRet = DllDestroy(
				aFileName,			// The filename to mark
				out m_hrComErr		// The error code
				);

			}

		public unsafe void GetDatabaseStats(
			string strFileName,		// The filename to get the stats from
			byte * pStatOutput,		// The output buffer
			ushort wOutLth,			// The length of the output buffer
			short nVersion,			// The version of stats structure
			byte bClear,			// Reset counters
			out short pRet,			// Error code returned as RetCode
			string pMachine	// For Novi
			)
		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(strFileName);

			pRet = DllGetDatabaseStats(
				aFileName,				// The filename to get the stats from
				(IntPtr) pStatOutput,			// The output buffer
				wOutLth,				// The length of the output buffer
				nVersion,				// The version of stats structure
				bClear,					// Reset counters
				out m_hrComErr			// error from comerr
				);
		}

		/// <summary>
		/// Needs no open session, and it does not check the thread.
		/// </summary>
		public unsafe void GetErrorText(
			short rc,			// The DB4 error
			char * pOut,		// Destination
			uint wMaxLth,		// Max length of buffer destination pOut.
			short nLCID,		// Local code id for language
			out short pRet
			)
			{
			m_hrComErr = 0xFFFFFFFF;
			pRet = DllGetErrorText(
				rc,					// The DB4 error
				(IntPtr) pOut,				// Destination
				wMaxLth,			// Maximum length of buffer destination pOut.
				nLCID,				// Local code id for language
				out m_hrComErr		// Error  from comerr
				);
			}

		public unsafe void GetFileInfo()
			{
			//	Not supported in trunk
			}

		public unsafe void GetHiSpeedRollBackDate(
			string pFileName,		// The name of the database file
			out uint pdwTime,		// UTC time when hispeed was enterred. Output by reference
			char * pstrDate,			// The formatted date and time string
			ushort nMaxLth,				// The max size of the buffer
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			pdwTime = 0;

			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);

			pRet = DllGetHiSpeedRollBackDate(
				aFileName,		// The filename to rollback the database on
				out pdwTime,	// UTC time when hispeed was enterred
				(IntPtr) pstrDate,		// The formatted date and time string
				nMaxLth,		// The max size of the buffer
				out m_hrComErr	// The COM error
				);
		}

		public unsafe void GetOpenDatabaseStats(
			byte * pStatOutput,		// The output buffer
			ushort wOutLth,			// The length of the output buffer
			short nVersion,			// The version of stats structure
			byte bClear,			// Reset counters
			out short pRet			// Error code returned as RetCode
			)
		{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;

			pRet = DllGetOpenDatabaseStats(
				(IntPtr) pStatOutput,			// The output buffer
				wOutLth,			// The length of the output buffer
				nVersion,			// The version of stats structure
				bClear,				// Reset counters
				m_Token,			// Client token
				out bConnected,		// The engine is connected or not
				out m_hrComErr		// Error from comerr
				);
			
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void GetShortErrorText(
			short rc,			// The DB4 error
			char * pOut,		// Destination
			uint wMaxLth,		// Max length of buffer destination pOut.
			short nLCID,		// Local code id for language
			out short pRet
			)
			{
			m_hrComErr = 0xFFFFFFFF;
			pRet = DllGetShortErrorText(
				rc,					// The DB4 error
				(IntPtr) pOut,				// Destination
				wMaxLth,			// Maximum length of buffer destination pOut.
				nLCID,				// Local code id for language
				out m_hrComErr		// Error  from comerr
				);
			}

		/// <summary>
		/// Needs no session, so it has neither the token guard nor the thread check.
		/// </summary>
		public unsafe void GetStatus(
			byte * pStatus,			// The buffer for output
			ushort wOutLth,			// The length of the output buffer
			short nVersion,			// The version of DB4Status structure
			out short pRet, 		// Error code returned as RetCode
			string pMachine				// For Novi
			)
			{
			m_hrComErr = 0xFFFFFFFF;

			pRet = DllGetStatus(
				(IntPtr) pStatus,			// The buffer for output
				wOutLth,		// The length of the output buffer
				nVersion,		// The version of DB4Status structure
				out m_hrComErr	// Error code from COM
				);
			}

		public unsafe void HiSpeed(
			byte bCopy,				// Copy dirty blocks to new database
			out short pRet			// Error code returned as RetCode
			)
		{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;

			pRet = DllHiSpeed(
				bCopy,	 			// Copy blocks to new database?
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
		}

		public unsafe void Load(
			byte * pInBuffer,		// Points to start of input buffer.
			uint dwInBufferLth,		// The length of the buffer
			byte bCopy,				// Copy data directly to the file
			short nPercFreeData,	// Data leave free to assure no splits
			short nPercFreeIndex,	// Index leave free to assure no splits
			byte * pLoadResp,		// Points to the resp struct for load resp.
			ushort wRespLth,		// The length of the load response block
			byte nSizeLthFld,       // NSIZELTH
			out short pRet		// Error code returned as RetCode
			)
		{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;

			pRet = DllLoad(
				(IntPtr) pInBuffer,	// Points to start of input buffer.
				dwInBufferLth,		// The length of the buffer
				bCopy,				// Copy data directly to the file
				nPercFreeData,		// Data leave free to assure no splits
				nPercFreeIndex,		// Index leave free to assure no splits
				 (IntPtr) pLoadResp,	// Points to the resp struct for load resp.
				wRespLth,			// The length of the load response block
				nSizeLthFld,
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);

			if ( bConnected == 0 )
			{
				Release();
				m_Token = IntPtr.Zero;
			}
		}

		/// <summary>
		/// The token is passed by reference, so the native side may replace m_Token. No session or
		/// thread check is made first.
		/// </summary>
		public unsafe void LockServer(
			byte bLock,  // 1 lock/0=unlock
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			m_hrComErr = 0xFFFFFFFF;
			pRet = DllLockServer(
				bLock,
				out m_hrComErr,
				ref m_Token
				);
		}

		public unsafe void LoSpeed(
			out short pRet			// Error code returned as RetCode
			)
		{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;

			pRet = DllLoSpeed(
				m_Token,			// The client token
				out bConnected,			// Currently connected
				out m_hrComErr			// Error from COM
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
		}

		public unsafe void MarkReadOnly(
			string pFileName,		// The filename to mark
			byte bMark,				// The boolean to mark as readonly
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);

			pRet = DllMarkReadOnly(
				aFileName,			// The filename to mark
				bMark,			// The boolean to mark as readonly
				out m_hrComErr			// The error code
				);
		}

		public unsafe void Next(
			byte * pOutRecord,		// The output record
			out uint pdwOutLth,		// The actual output length
			uint dwMaxLth,			// Max size buffer
			byte bProtect,			// Protected read
			out short pRet			// Error code returned as RetCode
			)
		{
			pdwOutLth = 0;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;
			m_hrComErr = 0xFFFFFFFF;
			pRet = DllNext(
				(IntPtr) pOutRecord,		// The output record
				out pdwOutLth,		// The actual output length
				dwMaxLth,			// Max size buffer
				bProtect,			// Protected read
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
		}

		public void Open(
			string pFileName,		// The name of the database file
			byte bReadOnly,			// This file should be opened read only
			uint dwMaxDataCache,	// The max size of the data cache
			uint dwMaxIndexCache,	// The max size of the index cache
			uint dwInitDataCache,	// The initial size of the data cache
			uint dwInitIndexCache,	// The initial size of the index cache
			ushort wKeyVerPairs,	// MSB >0 KEY VERSION LTH, LSB>0, VALUE VERSION LTH
			short nStaleSeconds,	// <0 Default, >=0 gets the most recent backup timestamp.
			out uint pdwKeyLth,		// RETURNS the length of the key for this database
			out short pOutRC,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
			{
			pdwKeyLth = 0;
			if ( m_Token != IntPtr.Zero )
				{
				pOutRC = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);

			pOutRC = DllOpen(
				aFileName,			// The name of the database file
				bReadOnly,			// This file should be opened read only
				dwMaxDataCache,		// The max size of the data cache
				dwMaxIndexCache,	// The max size of the index cache
				dwInitDataCache,	// The initial size of the data cache
				dwInitIndexCache,	// The initial size of the index cache
				wKeyVerPairs,		// MSB >0 KEY VERSION LTH, LSB>0, VALUE VERSION LTH
				nStaleSeconds,		// <0 Default, >=0 gets the most recent backup timestamp.
				out pdwKeyLth,		// The key length in bytes is returned
				out m_hrComErr,		// Error from COM
				out m_Token			// The client token
				);

			// The owning thread is recorded only on success (rc 0). A failed open leaves m_tid as
			// it was.
			if ( pOutRC == 0 )
				m_tid = Thread.CurrentThread.GetHashCode();			// The last opened thread 

			}

		public unsafe void Prev(
			byte * pOutRecord,		// The output record
			out uint pdwOutLth,		// The actual output length
			uint dwMaxLth,			// Max size buffer
			byte bProtect,			// Protected read
			out short pRet			// Error code returned as RetCode
			)
			{
			pdwOutLth = 0;

			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllPrev(
				(IntPtr) pOutRecord,		// The output record
				out pdwOutLth,		// The actual output length
				dwMaxLth,			// Max size buffer
				bProtect,			// Protected read
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void Read(
			uint dwKeyLth,			// The length of the key passed
			byte [] pKey,			// The key to search for
			byte * pOutRecord,		// The output record
			out uint pdwOutLth,		// The actual output length
			uint dwMaxLth,			// Max size buffer
			byte bProtect,			// Protected read
			out short pRet			// Error code returned as RetCode
			)
			{
			pdwOutLth = 0;

			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllRead(
				dwKeyLth,			// The length of the key passed
				pKey,				// The key to search for
				(IntPtr) pOutRecord,		// The output record
				out pdwOutLth,		// The actual output length
				dwMaxLth,			// Max size buffer
				bProtect,			// Protected read
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void RebuildIndex()
			{
			//	Not implemented
			}

		public unsafe void RebuildIndexNext()
			{
			//	Not implemented
			}
		public unsafe void RecoverCompress(
			string pFileName,		// The filename to recover
			out byte pbCompressed,	// To be recovered as compressed?
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			pbCompressed = 0;
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(pFileName);

			pRet = DllRecoverCompress(
				aFileName,			// The filename to recover
				out pbCompressed,	// To be recovered as compressed?
				out m_hrComErr		// The error code
				);

		}

		public unsafe void RecoverHiSpeed(
			string pFileName,		// The filename to recover
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
			{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(pFileName);

			pRet = DllRecoverHiSpeed(
				aFileName,			// The filename to recover
				out m_hrComErr		// The error code
				);

			}

		public unsafe void RenameDatabase()
			{
			}

		/// <summary>
		/// Not supported by this wrapper. It always fails with FAIL_INTRNL and records E_NOTIMPL as
		/// the COM error.
		/// </summary>
		public unsafe void ServerStats(
			byte * pStatOutput,		// Will be populated if return code is 0, else does not change
			uint dwOutLen,			// The length of the output buffer
			out uint pdwNeededLen,	// Receives the length needed if the len is too small
			out short pnEntriesReturned,	// Number of these success table entries actually returned on the call; If the length isn't enough, this will be set to the number of entries that would have fit.
			short nVersion,			// Must be 1
			out short pRet,			// Error code returned
			string pMachine				// For Novi
			)
			{
			pdwNeededLen = 0;
			pnEntriesReturned = 0;
			m_hrComErr = unchecked((uint) E_NOTIMPL);
			pRet = (short) DB4Return.FAIL_INTRNL;
			}

		/// <summary>
		/// Not supported by this wrapper. It always fails with FAIL_INTRNL, zero outputs and
		/// E_NOTIMPL as the COM error.
		/// </summary>
		public unsafe void Unload(
			byte * pOutBuffer,			// Buffer to place RE-INDEXED data composite records into
			out uint pdwOutLth,		// The actual length of data placed into the output buffer
			uint dwMaxOutLth,		// Size of buffer pointed to by pOutBuffer
			byte nSizeLthFld,		// NSIZELTH
			out uint pdwOutNumbRecs,	// Actual number of records returned. pub_called as "ulVal1"
			uint dwNewKeyLth,		// New key length to use during unload; For testing/demos/specialized access
			out short pRet			// Return code(returned as RetCode)
			)
			{
			pdwOutNumbRecs = 0; 
			pdwOutLth = 0; 
			m_hrComErr = unchecked((uint) E_NOTIMPL);
			pRet = (short) DB4Return.FAIL_INTRNL;

			}

		public unsafe void Update()
			{

			//	Not supported for trunk
			}

		/// <summary>
		/// Priority order: a COM error captured by the last wrapped call comes first. If none was
		/// captured, the native side is asked using the token. With no token and nothing captured,
		/// the result is 0.
		/// </summary>
		public void GetLastComError(out int pHR)
			{
			// The sentinel comparison has to come first; otherwise a captured error would be
			// hidden behind whatever the native side holds for the token.
			if ( m_hrComErr != 0xFFFFFFFF )
				{
				pHR = (int) m_hrComErr;
				return;
				}

			if ( m_Token != IntPtr.Zero )
				{
				uint hr = 0;
				DllGetLastComError( 
					m_Token,			// The client token
					out hr				// error code
					);
				pHR = (int) hr;
				return;
				}
			pHR = 0;
			}


		/// <summary>
		/// Reports 0 without a native call when no token is held.
		/// </summary>
		public void IsEngineConnected(out byte pConnected)
			{
			pConnected = 0;
			if ( m_Token == IntPtr.Zero )
				return;

			pConnected = DllIsEngineConnected(
				m_Token			// Client TOKEN
				);
			}


		#region IDB4Encrypt

		public void CreateDatabaseEncrypt(
			string pFileName,		// The name of the database file
			uint dwKeyLth,			// The length of the key in bytes
			uint dwMaxRecLth,		// The maximum record length
			byte bDataCompress,		// Data compression
			byte bKeyCompress,		// Key compression
			byte bAllowBackDoor,	// If TRUE, a backdoor user/password is created
			uint dwBlkSize,			// Index block Size in bytes.
			uint dwMaxDataCache,	// Max data cache
			uint dwMaxIndexCache,	// Max index cache
			byte nSizeLenFld,       // The number of bytes for the size field 1, 2 or 4
			DB4COMPRESSTYPE cfCompression, // Compression setting
			string strPassword,		// The password to encrypt the data
			string strRecLogFile,	// If non empty string, adds Record logging
			uint dwMaxRecLog,		// If record logging active, the limiting size of record log file
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
			{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);
			char[] aPassword = GetCharArray(strPassword);
			char[] aRecLogFile = GetCharArray(strRecLogFile);

			// Packs four byte flags into one uint, from the high byte down: data compression, key
			// compression, back door, size length field. For example, data=1, key=1, backdoor=0,
			// size=2 gives 0x01010002.
			uint dwCompBDSizeLen = (uint)bDataCompress << 24;
			dwCompBDSizeLen |= (uint)bKeyCompress << 16 | (uint)bAllowBackDoor << 8;
			// nSizeLenFld occupies the low byte only, so values above 255 cannot occur here
			// because it is a byte.
			dwCompBDSizeLen |= nSizeLenFld;

			pRet = DllEncryptCreateDatabaseEncrypt(
				aFileName,		// The name of the database file
				dwKeyLth,
				dwMaxRecLth,
				dwCompBDSizeLen,
				dwBlkSize,
				dwMaxDataCache,
				dwMaxIndexCache,
				(short) cfCompression,
				aPassword,
				aRecLogFile,
				dwMaxRecLog,
				out m_hrComErr
				);
			}

		// Get a challenge from database file ready to open

		public void GetChallenge(
			string pFileName,		// The filename to get the challenge from
			out uint pdwChallenge,	// The output challenge
			out	short pnYear,		// Year in GMT
			out	short pnMonth,		// Month in GMT
			out short pnDay,		// Day in GMT
			out short pnHour,		// Hour in GMT
			out short pnMinute,		// Minutes in GMT
			out short pnSecond,		// Seconds in GMT
			out short pRet			// Error code returned as RetCode
			)
			{
			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);

			pRet = DllEncryptGetChallenge(
				aFileName,		// The filename to get the challenge from
				out pdwChallenge,	// The output challenge
				out	pnYear,		// Year in GMT
				out	pnMonth,		// Month in GMT
				out pnDay,		// Day in GMT
				out pnHour,		// Hour in GMT
				out pnMinute,		// Minutes in GMT
				out pnSecond,		// Seconds in GMT
				out m_hrComErr		// hresult for com interface errors
				);
			}

		// True value of strCurrentSecToken is 255 chars incl. and effective '\0'

		public unsafe void GetSecToken(
			string strFileName,		// The filename to get the security token for
			uint dwChallenge,		// A random number created with GetChallenge
			ref DateTime dt,		// datestamp gotten with Challenge
			uint dwResp,			// Number encrypted with user password
			ref string strSecToken,	// The security token
			out short pnSecTokenChars,	// Number of chars in secruity token INCLUDING '\0'
			short nMaxSecTokenChars,// Max number of chars the output buffer can hold INCLUDING '\0'
			out short pRet			// Error code returned as RetCode
			)
		{
			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(strFileName);

			// The output buffer is sized by the caller's maximum, which includes the terminator.
			char [] aSecToken;
			aSecToken = new char[nMaxSecTokenChars];

			pnSecTokenChars = 0;  // Protect code below

			// The DateTime is copied field by field into the sequential struct, so the native side
			// sees seven shorts in this order: year, month, day, hour, minute, second,
			// millisecond.
			DateTimeHolder DTHolder = new DateTimeHolder();
			DTHolder.nYear = (short) dt.Year;
			DTHolder.nMonth = (short) dt.Month;
			DTHolder.nDay = (short) dt.Day;
			DTHolder.nHour = (short) dt.Hour;
			DTHolder.nMinute = (short) dt.Minute;
			DTHolder.nSecond = (short) dt.Second;
			DTHolder.nMilli = (short) dt.Millisecond;
			// The buffer is pinned so the native side can write into it. The pointer is valid only
			// inside this block.
			fixed(char* pfixChars = aSecToken)
			{
				pRet = DllEncryptGetSecToken(
					aFileName,			// The filename to get the security token for
					dwChallenge,		// A random number created with GetChallenge
					&DTHolder,			// datestamp gotten with Challenge
					dwResp,				// Number encrypted with user password
					(IntPtr)pfixChars,			// Points to the buffer for returned security token
					out pnSecTokenChars,		// Number of chars in secruity token INCLUDING '\0'
					nMaxSecTokenChars,	// Max number of chars the output buffer can hold
					out m_hrComErr		// Failure only
					);
			}
			// The returned count includes the '\0', so the string is one char shorter. For
			// example, a count of 9 yields an 8-char token. On a count of 0 or one above the
			// buffer size, strSecToken keeps the caller's value.
			if ( pnSecTokenChars > 0 && pnSecTokenChars <= nMaxSecTokenChars )
			{
				strSecToken = new string(aSecToken, 0, pnSecTokenChars - 1);
			}
		}

		public unsafe void GetSecToken(
			string strFileName,		// The filename to get the security token for
			uint dwChallenge,		// A random number created with GetChallenge
			short nYear, short nMonth, short nDay, short nHour, short nMinute, short nSecond, // datestamp gotten with Challenge
			uint dwResp,			// Number encrypted with user password
			char * pSecToken,		// Points to the buffer for returned security token
			out short pnSecTokenChars,	// Number of chars in secruity token INCLUDING '\0'
			short nMaxSecTokenChars,// Max number of chars the output buffer can hold INCLUDING '\0'
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(strFileName);
			DateTimeHolder DTHolder = GetDateTimeHolder(nYear, nMonth, nDay, nHour, nMinute, nSecond);

			pRet = DllEncryptGetSecToken(
				aFileName,			// The filename to get the security token for
				dwChallenge,		// A random number created with GetChallenge
				&DTHolder,			// datestamp gotten with Challenge
				dwResp,				// Number encrypted with user password
				(IntPtr) pSecToken,	// Points to the buffer for returned security token
				out pnSecTokenChars,	// Number of chars in secruity token INCLUDING '\0'
				nMaxSecTokenChars,	// Max number of chars the output buffer can hold
				out m_hrComErr		// Failure only
				);
		}

		public void ChangeSecToken(
			string pFileName,		// The filename  to change the security token for
			string pCurrentSecToken,// The current security token
			string pNewSecToken,	// The new security token
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(pFileName);
			char[] aCurrToken = GetCharArray(pCurrentSecToken);
			char[] aNewToken = GetCharArray(pNewSecToken);

			pRet = DllEncryptChangeSecToken(
				aFileName,
				aCurrToken,
				aNewToken,
				out m_hrComErr
				);
		}

		public void ChangeSecTokenLogFile(
			string pLogFileName,	// The filename of the record log file to change the security token for
			string pCurrentSecToken,// The current security token
			string pNewSecToken,	// The new security token
			out short pRet,			// The return code
			string pMachine				// For Novi
			)
		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(pLogFileName);
			char[] aCurrToken = GetCharArray(pCurrentSecToken);
			char[] aNewToken = GetCharArray(pNewSecToken);

			pRet = DllEncryptChangeSecTokenLogFile(
				aFileName,				// The filename of the record log file to change the security token for
				aCurrToken,			// The current security token
				aNewToken,			// The new security token
				out m_hrComErr			// COM error 
				);
		}

		// GetSecTokenLogFile: True size of string output is 255 chars incl. and effective '\0'

		public unsafe void GetSecTokenLogFile(
			string strFileName,			// Record logging file name
			uint dwChallenge,			// Challenge
			ref DateTime dt,			// datestamp gotten with Challenge
			uint dwResp,				// Encrypted challenge
			ref string strSecToken,		// Output char array
			out short pnSecTokenChars,		// Number of chars input - returned to caller as number of chars 
			short nMaxSecTokenChars,	// Max number of chars 
			out short pRet				// The return code
			)
		{
			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(strFileName);

			// Seeds the count with the buffer capacity. The out parameter is overwritten by the
			// native call.
			pnSecTokenChars = nMaxSecTokenChars;
			char[] acSecToken = new char[pnSecTokenChars];

			DateTimeHolder DTHolder = new DateTimeHolder();
			DTHolder.nYear = (short) dt.Year;
			DTHolder.nMonth = (short) dt.Month;
			DTHolder.nDay = (short) dt.Day;
			DTHolder.nHour = (short) dt.Hour;
			DTHolder.nMinute = (short) dt.Minute;
			DTHolder.nSecond = (short) dt.Second;
			DTHolder.nMilli = (short) dt.Millisecond;

			fixed(char* pfixChars = acSecToken)
			{
				pRet = DllEncryptGetSecTokenLogFile(
					aFileName,				// Record logging file name
					dwChallenge,		// Challenge
					&DTHolder,		// datestamp gotten with Challenge
					dwResp,				// Encrypted challenge
					(IntPtr)pfixChars,		// Output char array
					out pnSecTokenChars,		// Number of chars input - returned to caller as number of chars 
					nMaxSecTokenChars,	// Max number of chars 
					out m_hrComErr				// COM error 
					);
			}

			// Same rule as GetSecToken: the count includes the terminator, and an out-of-range
			// count leaves strSecToken unchanged.
			if ( pnSecTokenChars > 0 && pnSecTokenChars <= nMaxSecTokenChars )
			{
				strSecToken = new string(acSecToken, 0, pnSecTokenChars - 1);
			}
		}

		public unsafe void Compress(
			string pFileName,		// Database name
			uint dwNewBlkSize,		// New Index block size
			uint dwNewKeyLth,		// New Key length
			short nPercFreeData,	// Percent free space for data
			short nPercFreeIndex,	// Percent free space for index
			byte bUseExistCompress,	// If TRUE, uses existing compression
			byte bDataCompress,		// Else uses this data compression
			byte bKeyCompress,		// and this key compression
			uint dwBufferSize,		// Buffer size recommended, else 0
			out uint pdwKeyLth,		// Returns key length of database
			DB4COMPRESSTYPE cfCompression,	// Compression format to recompress to
			byte bUseExistRecLog,	// Use an existing record log file
			string pFileNameRecLog,	// Else the record log file to use
			uint dwMaxSizeRecLog,	// The max record log file size. If zero, uses existing
			string pSecToken,		// Current password
			byte bChgEncryption,	// Change encryption on compress
			string pNewSecToken,	// New password
			byte bAllowBackDoor,	// Allow backdoor or not
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
			{
			pdwKeyLth = 0;
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			CompressParms Parms = new CompressParms();
			Parms.dwNewBlkSize = dwNewBlkSize;
			Parms.dwNewKeyLth = dwNewKeyLth;
			Parms.nPercFreeData = (uint) nPercFreeData;
			Parms.nPercFreeIndex = (uint) nPercFreeIndex;
			Parms.bUseExistCompress = bUseExistCompress;
			Parms.bDataCompress = bDataCompress;
			Parms.bKeyCompress = bKeyCompress;
			Parms.dwBufferSize = dwBufferSize;
			Parms.cfCompression = (uint) cfCompression;
			Parms.bUseExistRecLog = bUseExistRecLog;
			Parms.dwMaxSizeRecLog = dwMaxSizeRecLog;
			Parms.bChgEncryption = bChgEncryption;
			Parms.bAllowBackDoor = bAllowBackDoor;

			pRet = DllEncryptCompress(
				GetCharArray(pFileName),		// Database name
				&Parms,						// Parameter block
				out pdwKeyLth,				// Returns key length of database
				GetCharArray(pFileNameRecLog),	// Name of RecLog
				GetCharArray(pSecToken),		// Current password
				GetCharArray(pNewSecToken),		// New password
				out m_hrComErr,				// COM error 
				out m_Token					// The client token
				);

			// CompressNext continues the session that the native call started.
			if ( pRet == 0 )
				m_tid = Thread.CurrentThread.GetHashCode();			// The last opened thread 
			}

		public unsafe void GetSecTokenLogFile(
			string strFileName,			// Record logging file name
			uint dwChallenge,			// Challenge
			short nYear, short nMonth, short nDay, short nHour, short nMinute, short nSecond, // datestamp gotten with Challenge
			uint dwResp,				// Encrypted challenge
			char * pSecToken,			// Output char array
			out short pnSecTokenChars,	// Number of chars returned INCLUDING '\0'
			short nMaxSecTokenChars,	// Max number of chars 
			out short pRet,				// The return code
			string pMachine				// For Novi
			)
		{
			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(strFileName);
			DateTimeHolder DTHolder = GetDateTimeHolder(nYear, nMonth, nDay, nHour, nMinute, nSecond);

			pRet = DllEncryptGetSecTokenLogFile(
				aFileName,			// Record logging file name
				dwChallenge,		// Challenge
				&DTHolder,			// datestamp gotten with Challenge
				dwResp,				// Encrypted challenge
				(IntPtr) pSecToken,	// Output char array
				out pnSecTokenChars,	// Number of chars returned INCLUDING '\0'
				nMaxSecTokenChars,	// Max number of chars 
				out m_hrComErr		// COM error 
				);
		}

		#endregion // IDB4Encrypt

		#region // IDB4Exclusive

		public void Open(
			string pFileName,		// The name of the database file
			byte bReadOnly,			// This file should be opened read only
			uint dwMaxDataCache,	// The max size of the data cache
			uint dwMaxIndexCache,	// The max size of the index cache
			uint dwInitDataCache,	// The initial size of the data cache
			uint dwInitIndexCache,	// The initial size of the index cache
			ushort wKeyVerPairs,	// MSB >0 KEY VERSION LTH, LSB>0, VALUE VERSION LTH
			short nStaleSeconds,	// <0 Default, >=0 gets the most recent backup timestamp.
			out uint pdwKeyLth,		// The key length in bytes is returned
			byte bExclusive,		// Open as single in exclusive mode
			string pSecToken,		// Input the security string (Read 255*2 bytes max)
			out short pOutRC,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
			{
			pdwKeyLth = 0;
			if ( m_Token != IntPtr.Zero )
				{
				pOutRC = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);
			char[] aSecToken = GetCharArray(pSecToken);
			// Read-only goes in the high byte and exclusive in the low byte. For example,
			// bReadOnly=1 and bExclusive=0 gives 0x0100, and both set gives 0x0101.
			ushort wOpenArg = (ushort) (bReadOnly << 8| bExclusive);

			pOutRC = DllEncryptOpen(
				aFileName,			// The name of the database file
				wOpenArg,			// MSB>0 Read only, LSB True is exclusive
				dwMaxDataCache,		// The max size of the data cache
				dwMaxIndexCache,	// The max size of the index cache
				dwInitDataCache,	// The initial size of the data cache
				dwInitIndexCache,	// The initial size of the index cache
				wKeyVerPairs,		// MSB >0 KEY VERSION LTH, LSB>0, VALUE VERSION LTH
				nStaleSeconds,		// <0 Default, >=0 gets the most recent backup timestamp.
				out pdwKeyLth,		// The key length in bytes is returned
				aSecToken,			// Input the security string (Read 24*2 bytes max)
				out m_hrComErr,		// Error from COM
				out m_Token			// The client token
				);

			if ( pOutRC == 0 )
				m_tid = Thread.CurrentThread.GetHashCode();			// The last opened thread 

			}

		public unsafe void GetRecordLogStatus(
			string pFileName,		// The filename to get the challenge from
			out byte pbActive,		// Active logging?
			out byte pbEnabled,		// Is logging enabled?
			out uint pdwBufSize,	// The size of the output buffers
			byte * pOutLogFileName,	// The name of the logfile
			out uint pdwOutChars,	// Chars in pOutLogFileName
			uint dwMaxChars,		// Max chars in pOutLogFileName
			out byte pbReset,
			SDateTime * pDateTime,
			out byte pbEncrypted,
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{

			// Record log status is read by file name, so it is refused with STAT_ALREADY while a
			// session is open. The outputs are zeroed first because an out parameter must be
			// assigned before returning.
			if ( m_Token != IntPtr.Zero )
				{
				pbActive = pbEnabled = pbReset = pbEncrypted = 0;
				pdwBufSize = pdwOutChars = 0;
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);

			pRet = DllEncryptGetRecordLogStatus(
				aFileName,			// The filename to get the challenge from
				out pbActive,		// Active logging?
				out pbEnabled,		// Is logging enabled?
				out pdwBufSize,		// The size of the output buffers
				(IntPtr) pOutLogFileName,	// The name of the logfile
				out pdwOutChars,	// Chars in pOutLogFileName
				dwMaxChars,			// Max chars in pOutLogFileName
				out pbReset,
				(IntPtr) pDateTime,
				out pbEncrypted,
				out m_hrComErr		// Error from COM
				);
		}

		public unsafe void GetFileInfoEx(
			out uint pdwBlkSize,  // index file block size
			out uint pdwKeyLth, // key value size
			out byte pbDataComp, // Data file compression indicator
			out short pnCompFormat,	// Data file compression format
			out byte pbKeyComp,   // key compression indicator
			out byte pbReadOnly,  // Read Only mode indicator
			out byte pbPermReadOnly,  // Read only read only mode indicator
			out byte pbRemote,	// REmote (e.g. server) indicator
			out byte pbEncrypted,// Indicates if database is encrypted	
			out short pRet			// Error code returned as RetCode
			)
		{
			// All outputs are zeroed before the open check so an early WARN_NOTOPEN return still
			// assigns every out parameter.
			pbEncrypted = pbKeyComp = pbReadOnly = pbPermReadOnly = pbRemote = pbDataComp = 0;
			pRet = 0;
			pnCompFormat = 0;
			pdwKeyLth = pdwBlkSize = 0;

			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;

			pRet = DllEncryptGetFileInfoEx(
				out pdwBlkSize,  // index file block size
				out pdwKeyLth, // key value size
				out pbDataComp, // Data file compression indicator
				out pnCompFormat,	// Data file compression format
				out pbKeyComp,   // key compression indicator
				out pbReadOnly,  // Read Only mode indicator
				out pbPermReadOnly,  // Read only read only mode indicator
				out pbRemote,	// REmote (e.g. server) indicator
				out pbEncrypted,		// Indicates if database is encrypted	
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr			// COM error
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void GetFailedOpenAttempts(
			string pFileName,		// The filename
			byte * pOutBuffer,		// The output buffer (caller provides)
			out uint pdwOutLth,		// Set by server to the number of bytes returned
			uint dwMaxOutLth,		// The max length in bytes that can be pointed to by outbuf.
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			pdwOutLth = 0;
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);

			pRet = DllEncryptGetFailedOpenAttempts(
				aFileName,				// The filename
				(IntPtr) pOutBuffer,			// The output buffer (caller provides)
				out pdwOutLth,			// Set by server to the number of bytes returned
				dwMaxOutLth,			// The max length in bytes that can be pointed to by outbuf.
				out m_hrComErr			// The COM error
				);
		}		


		#endregion // IDB4Exclusive

		#region IDB4SetRecordLogging

		public void CreateDatabaseRecordLogging(
			string pFileName,		// The name of the database file
			uint dwKeyLth,			// The length of the key in bytes
			uint dwMaxRecLth,		// The maximum record length
			byte bDataCompress,		// Data compression
			byte bKeyCompress,		// Key compression
			uint dwBlkSize,			// Index block Size in bytes.
			uint dwMaxDataCache,	// Max data cache
			uint dwMaxIndexCache,	// Max index cache
			byte nSizeLenFld,       // The number of bytes for the size field 1, 2 or 4
			DB4COMPRESSTYPE cfCompression, // DB4COMPRESSTYPE
			string strRecLogFile,	// Optional nonempty string causes Record logging
			uint dwMaxRecLog,		// Maximum size of record log file In bytes. Use zero for default
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);
			char[] aRecLogFile = GetCharArray(strRecLogFile);

			pRet = DllSetRecordLoggingCreateDatabaseRecordLogging(
				aFileName,				// The name of the database file
				dwKeyLth,				// The length of the key in bytes
				dwMaxRecLth,			// The maximum record length
				(ushort)( ( bDataCompress << 8) | bKeyCompress ),	// Data and key compression
				dwBlkSize,				// Index block Size in bytes.
				dwMaxDataCache,			// Max data cache
				dwMaxIndexCache,		// Max index cache
				nSizeLenFld,
				(short) cfCompression,
				aRecLogFile,			// Optional nonempty string causes Record logging starts
				dwMaxRecLog,			// Maximum size of record log file In bytes. Use zero for default
				out m_hrComErr			// Error from COM
				);
		}

		public void SetRecordLogging(
			string pFileName,		// The filename of the database to reset
			byte bLogRecords,	// 1=active recordlogging, 0=inactive logging
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)

		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(pFileName);

			pRet = DllSetRecordLoggingSetRecordLogging(
				aFileName,			// The filename of the database
				bLogRecords,			// 1=active recordlogging, 0=inactive logging
				out m_hrComErr			// Error from COM
				);
		}

		public void ResetRecordLog(
			string pFileName,		// The filename of the database to reset
			string pArchiveFilePath,// The path to used to form archive log file
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(pFileName);
			char[] aArchiveFileName = GetCharArray(pArchiveFilePath);

			pRet = DllSetRecordLoggingResetRecordLog(
				aFileName,			// The filename of the database
				aArchiveFileName,	// The archive file name
				out m_hrComErr		// Error from COM
				);

		}

		/// <summary>
		/// The data length and pointer are passed through unchecked; the native side enforces the
		/// range.
		/// </summary>
		public unsafe void SetRecordLogUserData(
			short nDataLth,			// Should be in range 1 to 32707.
			byte * pData,			// Input record
			out short pRet		// Error code returned as RetCode
			)
		{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllSetRecordLoggingSetRecordLogUserData(
				nDataLth,			// Should be in range 1 to 32707.
				pData,			// Input record
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr			// Error from COM
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void AddUserRecord(
			short nDataLth,			// Should be in range 1 to 32707.
			byte * pData,			// Input record
			out short pRet		// Error code returned as RetCode
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllSetRecordLoggingAddUserRecord(
				nDataLth,			// Should be in range 1 to 32707.
				pData,			// Input record
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr			// Error from COM
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}
		//** Not for Novi
		public void RenameDatabase(
			string pOldFileName,		// The old database file name.
			string strNewFileName,		// New file path and name to database file
			string strNewRecLogFileName,	// New file path and name to record logging file
			string [] astrArchiveFiles,	// Array of archive file paths to be copied to new database's log file 
			short nArcFiles,			// Number of files to move from archive to new log file
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aOldFileName = GetCharArray(pOldFileName);
			char[] aNewFileName = GetCharArray(strNewFileName);
			char[] aNewRecLogFileName = GetCharArray(strNewRecLogFileName);
			// With no archive files the native side gets a one-char array holding '\0', because
			// new char[] is zero-filled.
			char[] aArchiveNames = new char[1];

			// Archive names are concatenated, each followed by '\0'. For example, { "a", "bc" }
			// becomes "a\0bc\0", 5 chars. Every element of astrArchiveFiles is copied regardless
			// of nArcFiles, and nArcFiles is passed on unchanged as the count.
			if ( nArcFiles > 0 )
				{
				ArrayList astrNames = new ArrayList();
				foreach( string strFile in astrArchiveFiles )
					{
					for( int i = 0; i < strFile.Length ; ++i )
						astrNames.Add(strFile[ i]);
					astrNames.Add('\0');
					}
				aArchiveNames = (char[]) astrNames.ToArray(typeof(char));
				}

			pRet = DllSetRecordLoggingRenameDatabase(
				aOldFileName,			// The old database file name. The database file must be closed
				aNewFileName,		// New file path and name to database file
				aNewRecLogFileName,	// New file path and name to record logging file
				aArchiveNames,	// Array of archive file paths to be copied to new database's log file 
				nArcFiles,			// Number of files to move from archive to new log file
				out m_hrComErr			// Error from COM
				);
		}

		//** Not for Novi
		public void CopyDatabase(
			string strFileName,	
			string strNewRecLogFile,// If the specifed directory does not exist, COM returns an error. Provide empty "".
			out short pRet
			)
		{
			// Unlike the other record logging calls, copying requires an open session and passes
			// the token.
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(strFileName);
			char[] aNewRecLogFile = GetCharArray(strNewRecLogFile);

			pRet = DllSetRecordLoggingCopyDatabase(
				aFileName,			// The filename of the database
				aNewRecLogFile,		// If the specifed directory does not exist, COM returns an error. Provide empty "".
				
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// The COM error
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		void IDB4SetRecordLogging.Compress()
			{
				// Not supported on the trunk
			}

		#endregion // IDB4SetRecordLogging

		#region IDB4SetRecordLogging2

		public void AttachRecLogFile(
			string pFileName,		// The filename of the database to rename
			string pRecLogFileName,	// The drive|path|name for new record log file; pass empty if recording is to be turned off
			byte bCreateNewRecLog,	// Set non-zero to:
							// - Cause a new file to be started even though source database might already be using 
							// a record log file
							// - Copy the current record log file to aNewFileName and continue logging
							// in the old file if aNewFileName is NULL or equal to the current record log file. 
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(pFileName);
			char[] aRecLogFileName = GetCharArray(pRecLogFileName);

			pRet = DllSetRecordLogging2AttachRecLogFile(
				aFileName,			// The filename of the database to rename
				aRecLogFileName,	// The drive|path|name for new record log file; pass empty if recording is to be turned off
				bCreateNewRecLog,	// Non-zero starts a new record log file
				out m_hrComErr		// COM Error 
				);
		}

		public void DetachRecLogFile(
			string pFileName,		// The filename of the database to reset
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
		{
			if ( m_Token != IntPtr.Zero )
				{
				pRet = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;
			char[] aFileName = GetCharArray(pFileName);

			pRet = DllSetRecordLogging2DetachRecLogFile(
				aFileName,			// Database file name
				out m_hrComErr			// COM error 
				);
		}

		#endregion // IDB4SetRecordLogging2

		#region IDB4ReadRecordLog

		public unsafe void OpenRecordLog()
			{
				// Not implemented
			}

		public unsafe void OpenRecordLogArchive()
			{
				// Not implemented
			}

		public unsafe void OpenRecordLogDisconnected()
			{
				// Not implemented
			}

		public unsafe void OpenRecordLog(
			string pFileName,		// The database file whose record log is read
			SDateTime * pdtStart,	// Entries before this time are skipped; null for all
			byte * pOutLogFileName,	// The name of the log file
			out uint pdwOutChars,	// Chars in pOutLogFileName
			uint dwMaxChars,		// Max chars in pOutLogFileName
			SDateTime * pTimeOnFile,	// The output date and time
			string pSecToken,		// The security token
			out short pOutRC,		// Error code returned as RetCode
			string pMachine			// For Novi
			)
			{
			pdwOutChars = 0;
			if ( m_Token != IntPtr.Zero )
				{
				pOutRC = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);
			char[] aSecToken = GetCharArray(pSecToken);
			DateTimeHolder DTHolder = GetDateTimeHolder(pdtStart);

			pOutRC = DllEncryptOpenRecordLog(
				aFileName,			// The database file whose record log is read
				(byte) (pdtStart != null ? 1 : 0),	// Use the input date and time
				&DTHolder,			// The input date and time
				pOutLogFileName,	// The name of the log file
				out pdwOutChars,	// Chars in pOutLogFileName
				dwMaxChars,			// Max chars in pOutLogFileName
				(IntPtr) pTimeOnFile,	// The output date and time
				aSecToken,			// The security token
				out m_hrComErr,		// Error from COM
				out m_Token			// The client token
				);

			if ( pOutRC == 0 )
				m_tid = Thread.CurrentThread.GetHashCode();			// The last opened thread 
			}

		public unsafe void OpenRecordLogArchive(
			string pFileName,		// The record log archive file name
			SDateTime * pdtStart,	// Entries before this time are skipped; null for all
			byte * pOutLogFileName,	// The name of the database file
			out uint pdwOutChars,	// Chars in pOutLogFileName
			uint dwMaxChars,		// Max chars in pOutLogFileName
			SDateTime * pTimeOnFile,	// The output date and time
			string pSecToken,		// The security token
			out short pOutRC,		// Error code returned as RetCode
			string pMachine			// For Novi
			)
			{
			pdwOutChars = 0;
			if ( m_Token != IntPtr.Zero )
				{
				pOutRC = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);
			char[] aSecToken = GetCharArray(pSecToken);
			DateTimeHolder DTHolder = GetDateTimeHolder(pdtStart);

			pOutRC = DllEncryptOpenRecordLogArchive(
				aFileName,			// The record log archive file name
				(byte) (pdtStart != null ? 1 : 0),	// Use the input date and time
				&DTHolder,			// The input date and time
				pOutLogFileName,	// The name of the database file
				out pdwOutChars,	// Chars in pOutLogFileName
				dwMaxChars,			// Max chars in pOutLogFileName
				(IntPtr) pTimeOnFile,	// The output date and time
				aSecToken,			// The security token
				out m_hrComErr,		// Error from COM
				out m_Token			// The client token
				);

			if ( pOutRC == 0 )
				m_tid = Thread.CurrentThread.GetHashCode();			// The last opened thread 
			}

		public unsafe void OpenRecordLogDisconnected(
			string pFileName,		// The record log file name
			uint dwBufLth,			// The buffer length
			SDateTime * pdtStart,	// Entries before this time are skipped; null for all
			byte * pOutLogFileName,	// The name of the database file
			out uint pdwOutChars,	// Chars in pOutLogFileName
			uint dwMaxChars,		// Max chars in pOutLogFileName
			SDateTime * pTimeOnFile,	// The output date and time
			string pSecToken,		// The security token
			out short pOutRC,		// Error code returned as RetCode
			string pMachine			// For Novi
			)
			{
			pdwOutChars = 0;
			if ( m_Token != IntPtr.Zero )
				{
				pOutRC = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);
			char[] aSecToken = GetCharArray(pSecToken);
			DateTimeHolder DTHolder = GetDateTimeHolder(pdtStart);

			pOutRC = DllEncryptOpenRecordLogDisconnected(
				aFileName,			// The record log file name
				dwBufLth,			// The buffer length
				(byte) (pdtStart != null ? 1 : 0),	// Use the input date and time
				&DTHolder,			// The input date and time
				pOutLogFileName,	// The name of the database file
				out pdwOutChars,	// Chars in pOutLogFileName
				dwMaxChars,			// Max chars in pOutLogFileName
				(IntPtr) pTimeOnFile,	// The output date and time
				aSecToken,			// The security token
				out m_hrComErr,		// Error from COM
				out m_Token			// The client token
				);

			if ( pOutRC == 0 )
				m_tid = Thread.CurrentThread.GetHashCode();			// The last opened thread 
			}

		public unsafe void CloseRecordLog(
			out short pRet
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			pRet = DllReadRecordLogCloseRecordLog(
				m_Token,			// The client token
				out m_hrComErr		// Error from COM
				);
			// The token is cleared after closing the record log whatever rc is, and the captured
			// COM error is discarded.
			m_Token = IntPtr.Zero;
			m_hrComErr = 0xFFFFFFFF;
			}

		public unsafe void NextRecordLogRecord(
			byte * pOutRecord,		// The output record
			out uint pdwOutLth,		// The actual output length
			uint dwMaxLth,			// Max size buffer
			SDateTime * pdtRecTime,	// The time of the record read
			out short pRet			// Error code returned as RetCode
			)
			{
			pdwOutLth = 0;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllReadRecordLogNextRecordLogRecord(
				(IntPtr) pOutRecord,	// The output record
				out pdwOutLth,		// The actual output length
				dwMaxLth,			// Max size buffer
				(IntPtr) pdtRecTime,	// date
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void GetRecordLogStatus()
			{
				// Not implemented
			}

		public unsafe void IndexStatus(
			out uint pdwTotalL1Entries,
			out uint pdwUsedL1Entries,

			out short pRet
			)
			{
			pdwTotalL1Entries = 0;
			pdwUsedL1Entries = 0;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;
			m_hrComErr = 0xFFFFFFFF;

			pRet = DllStatusIndexStatus(
				out pdwTotalL1Entries,
				out pdwUsedL1Entries,
				m_Token,
				out bConnected,
				out m_hrComErr
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		/// <summary>
		/// Needs no session. The IID bytes are passed straight through to the native side.
		/// </summary>
		public unsafe void IsInterfaceSupported(
			//	Checks to see whether the interface is supports by this component
			byte * refid,			// The IID of the interface in question
			out short pRet,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
			{
			m_hrComErr = 0xFFFFFFFF;
			pRet = DllStatusIsInterfaceSupported(
				refid,			// The IID of the interface in question
				out m_hrComErr			// The COM error
				);
			}

		#endregion // IDB4ReadRecordLog

		#region IDB4OpenTemp

		public void OpenTemp(
			string pFileName,		// The name of the database file
			byte bReadOnly,			// This file should be opened read only
			uint dwMaxDataCache,	// The max size of the data cache
			uint dwMaxIndexCache,	// The max size of the index cache
			uint dwInitDataCache,	// The initial size of the data cache
			uint dwInitIndexCache,	// The initial size of the index cache
			ushort wKeyVerPairs,	// MSB >0 KEY VERSION LTH, LSB>0, VALUE VERSION LTH
			short nStaleSeconds,	// <0 Default, >=0 gets the most recent backup timestamp.
			out uint pdwKeyLth,		// The key length in bytes is returned
			byte bExclusive,		// True means open as single in exclusive mode
			string pSecToken,		// Input the security string (Read 255 bytes max)
			out short pOutRC,			// Error code returned as RetCode
			string pMachine				// For Novi
			)
			{
			pdwKeyLth = 0;
			if ( m_Token != IntPtr.Zero )
				{
				pOutRC = (short) DB4Return.STAT_ALREADY;
				return;
				}

			m_hrComErr = 0xFFFFFFFF;

			char[] aFileName = GetCharArray(pFileName);
			char[] aSecToken = GetCharArray(pSecToken);

			pOutRC = DllOpenTempOpen(
				aFileName,			// The name of the database file
				(ushort) (bReadOnly << 8 | bExclusive), 
				dwMaxDataCache,		// The max size of the data cache
				dwMaxIndexCache,	// The max size of the index cache
				dwInitDataCache,	// The initial size of the data cache
				dwInitIndexCache,	// The initial size of the index cache
				wKeyVerPairs,		// MSB >0 KEY VERSION LTH, LSB>0, VALUE VERSION LTH
				nStaleSeconds,		// <0 Default, >=0 gets the most recent backup timestamp.
				out pdwKeyLth,		// The key length in bytes is returned
				aSecToken,			// Input the security string (Read 24 bytes max)
				out m_hrComErr,		// Error from COM
				out m_Token			// The client token
				);

			// The owning thread is recorded on success (rc 0) or when the native call returns RET_WARN_READLOCKED.
			if ( pOutRC == 0 || pOutRC == (short) DB4Return.RET_WARN_READLOCKED )
				m_tid = Thread.CurrentThread.GetHashCode();			// The last opened thread 

			}

		#endregion // IDB4OpenTemp

		#region IDB4UpdateEx operations

		public void Add(
			byte [] pKeyRec,		// Input key+record
			uint dwLth,				// The length of the KeyRec array (as returned from Open)
			byte bProtect,			// Protection mode
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pRet			// Error code returned as RetCode
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllUpdateExAdd(
				pKeyRec,			// Input key+record
				dwLth,				// The length of the KeyRec array (as returned from Open)
				bProtect,			// Protection mode
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,	// Suppress_updates, good until close of database
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}



		public void Delete(
			uint dwKeyLth,			// The length of the key (as returned by open)
			byte [] pKey,			// The key to delete
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pRet			// Error code returned as RetCode
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllUpdateExDelete(
				dwKeyLth,			// The length of the key (as returned by open)
				pKey,				// The key to delete
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);

			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public void Update(
			byte [] pKeyRec,		// The key+record to update
			uint dwLth,				// The length of Keyrec (and key length) (see Open)
			byte bProtect,			// Protection mode
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pRet			// Error code returned as RetCode
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllUpdateExUpdate(
				pKeyRec,			// The key+record to update
				dwLth,				// The length of Keyrec (and key length) (see Open)
				bProtect,			// Protection mode
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		#endregion // IDB4UpdateEx Operations

		#region IDB4ChkVerDelete

		public void ChkVerDelete(
			uint dwKeyLth,			// The length of the key, including version
			byte [] pKey,			// The key to be deleted including version
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress updates, good until close of database
			out short pRet			// Error code returned as RetCode
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllChkVerDelete(
				dwKeyLth,			// The length of the key, including version
				pKey,				// The key to be deleted including version
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,	// Suppress updates, good until close of database
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		#endregion // IDB4ChkVerDelete

		#region IDB4RangeDelete

		public void RangeDelete(
			uint dwKeyLth,			// The length of the key, including version (see Open)
			byte [] pKey1,			// The key value at the beginning of the range
			byte [] pKey2,			// The (optional) key value at the end of a range; Set to NULL if not given
			byte bSuppressRecordLog,// Suppress record to RecLog file
			out uint pdwRecsDeleted,// Receives the count of records deleted
			out short pRet			// Error code returned as RetCode
			)
			{
			pdwRecsDeleted = 0;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllRangeDelete(
				dwKeyLth,			// The length of the key, including version (see Open)
				pKey1,				// The key value at the beginning of the range
				pKey2,				// The (optional) key value at the end of a range; Set to NULL if not given
				bSuppressRecordLog,	// Suppress record to RecLog file
				out pdwRecsDeleted,	// Receives the count of records deleted
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		#endregion // IDB4RangeDelete

		#region IDB43

		public unsafe void ClearClientCache(
			out short pRet			// Error code returned as RetCode
			)
		{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;

			pRet = DllIDB43ClearClientCache(
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		/// <summary>
		/// Not supported by this wrapper. It always fails with FAIL_INTRNL and E_NOTIMPL, and
		/// reports none closed.
		/// </summary>
		public unsafe void CloseAllUsers(
			string pFileName,		// The filename to get the stats from
			string pMachine,	// For Novi
			out uint pdwClosed,		// Returned as the actual number closed								
			out short pRet			// Error code returned as RetCode
			)
			{
			pdwClosed = 0;
			m_hrComErr = unchecked((uint) E_NOTIMPL);
			pRet = (short) DB4Return.FAIL_INTRNL;
			}

		#endregion // IDB43

		#region IDB4BulkUpdate 

		public unsafe void BulkAdd(
			byte * pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnAdded,		// Number of records added
			out uint pdwOffsetErr,	// If(! result AND != DB4RET_WARN_ADDDUPKEY || != DB4RET_WARN_UPDDUPKEY) pnOffsetErr contains an offset into the passed buffer to the start of the record which faulted 
			out short pRet			// Error code returned as RetCode
			)
		{
			pnAdded = 0;
			// The outputs are zeroed before the open check so every out parameter is set on the
			// WARN_NOTOPEN path.
			pdwOffsetErr = 0;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;

			pRet = DllBulkUpdateBulkAdd(
				pBuffer,		// Pointer to memory which contains as many key + records as required to fill memory block
				dwBufferLth,		// The number of bytes in pBuffer
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				out pnAdded,			// Number of records added
				out pdwOffsetErr,		// Offset to ???
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void BulkUpdate(
			byte * pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bChkVersion,		// If TRUE, then pBuffer will be treated as contianing ChkVersion records to update
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnUpdated,	// Count of  number of successful updates
			out uint pdwOffsetErr,	// If(! result AND != DB4RET_WARN_ADDDUPKEY || != DB4RET_WARN_UPDDUPKEY) pnOffsetErr contains an offset into the passed buffer to the start of the record which faulted 
			out short pRet			// Error code returned as RetCode
			)
		{
			pnUpdated = 0;
			pdwOffsetErr = 0;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllBulkUpdateBulkUpdate(
				pBuffer,		// Pointer to memory which contains as many key + records as required to fill memory block
				dwBufferLth,		// The number of bytes in pBuffer
				bChkVersion,		// If TRUE, then pBuffer will be treated as contianing ChkVersion records to update
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				out pnUpdated,		// Count of  number of successful updates
				out pdwOffsetErr,		// Offset to ???
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void BulkAddOrUpdate(
			byte * pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bChkVersion,		// If TRUE, then pBuffer will be treated as contianing ChkVersion records to update
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnAdded,		// Number of records added
			out short pnUpdated,	// Count of  number of successful updates
			out uint pdwOffsetErr,	// If(! result AND != DB4RET_WARN_ADDDUPKEY || != DB4RET_WARN_UPDDUPKEY) pnOffsetErr contains an offset into the passed buffer to the start of the record which faulted 
			out short pRet			// Error code returned as RetCode
			)
		{
			pnAdded = pnUpdated = 0;
			pdwOffsetErr = 0;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;

			pRet = DllBulkUpdateBulkAddOrUpdate(
				pBuffer,		// Pointer to memory which contains as many key + records as required to fill memory block
				dwBufferLth,		// The number of bytes in pBuffer
				bChkVersion,		// If TRUE, then pBuffer will be treated as contianing ChkVersion records to update
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,	// Suppress_updates, good until close of database
				out pnAdded,			// Number of records added
				out pnUpdated,		// Count of  number of successful updates
				out pdwOffsetErr,		// Offset to ???
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		#endregion // IDB4BulkUpdate

		#region IDB4SetRecordLogUserData

		// Operations with additional record log user data-part

		public void Add(
			byte [] pKeyRec,		// Input key+record
			uint dwLth,				// The length of the KeyRec array (as returned from Open)
			byte bProtect,			// Protection mode
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			out short pRet			// Error code returned as RetCode
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllSetRecLogUserDataUpdateAdd(
				pKeyRec,			// Input key+record
				dwLth,				// The length of the KeyRec array (as returned from Open)
				bProtect,			// Protection mode
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
				pUserData,			// pointer to user data
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}


		public void Update(
			byte [] pKeyRec,		// The key+record to update
			uint dwLth,				// The length of Keyrec (and key length) (see Open)
			byte bProtect,			// Protection mode
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			out short pRet			// Error code returned as RetCode
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllSetRecLogUserDataUpdateUpdate(
				pKeyRec,			// The key+record to update
				dwLth,				// The length of Keyrec (and key length) (see Open)
				bProtect,			// Protection mode
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
				pUserData,			// pointer to user data
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}


		public void Delete(
			uint dwKeyLth,			// The length of the key (as returned by open)
			byte [] pKey,			// The key to delete
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			byte bChkVersion,		// True for checked version delete
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			out short pRet			// Error code returned as RetCode
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllSetRecLogUserDataUpdateDelete(
				dwKeyLth,			// The length of the key (as returned by open)
				pKey,				// The key to delete
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				bChkVersion,		// True for checked version delete
				nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
				pUserData,			// pointer to user data
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public void RangeDelete(
			uint dwKeyLth,			// The length of the key, including version (see Open)
			byte [] pKey1,			// The key value at the beginning of the range
			byte [] pKey2,			// The (optional) key value at the end of a range; Set to NULL if not given
			byte bSuppressRecordLog,// Suppress record to RecLog file
			out uint pdwRecsDeleted,// Receives the count of records deleted
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			out short pRet			// Error code returned as RetCode
			)
			{
			pdwRecsDeleted = 0;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllSetRecLogUserDataUpdateRangeDelete(
				dwKeyLth,			// The length of the key, including version (see Open)
				pKey1,				// The key value at the beginning of the range
				pKey2,				// The (optional) key value at the end of a range; Set to NULL if not given
				bSuppressRecordLog,	// Suppress record to RecLog file
				out pdwRecsDeleted,	// Receives the count of records deleted
				nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
				pUserData,			// pointer to user data
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void BulkAdd(
			byte * pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnAdded,		// Number of records added
			out uint pdwOffsetErr,	// If(! result AND != DB4RET_WARN_ADDDUPKEY || != DB4RET_WARN_UPDDUPKEY) pnOffsetErr contains an offset into the passed buffer to the start of the record which faulted 
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			out short pRet			// Error code returned as RetCode
			)
		{
			pnAdded = 0;
			// The error offset starts at uint.MaxValue here, so an early WARN_NOTOPEN return
			// leaves it at that value instead of 0.
			pdwOffsetErr = uint.MaxValue;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllSetRecLogUserDataUpdateBulkAdd(
				pBuffer,		// Pointer to memory which contains as many key + records as required to fill memory block
				dwBufferLth,		// The number of bytes in pBuffer
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				out pnAdded,			// Number of records added
				out pdwOffsetErr,		// Offset to ???
				nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
				pUserData,			// pointer to user data
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void BulkUpdate(
			byte * pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bChkVersion,		// If TRUE, then pBuffer will be treated as contianing ChkVersion records to update
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnUpdated,	// Count of  number of successful updates
			out uint pdwOffsetErr,	// If(! result AND != DB4RET_WARN_ADDDUPKEY || != DB4RET_WARN_UPDDUPKEY) pnOffsetErr contains an offset into the passed buffer to the start of the record which faulted 
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			out short pRet			// Error code returned as RetCode
			)
		{
			pdwOffsetErr = uint.MaxValue;
			pnUpdated = 0;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllSetRecLogUserDataUpdateBulkUpdate(
				pBuffer,		// Pointer to memory which contains as many key + records as required to fill memory block
				dwBufferLth,		// The number of bytes in pBuffer
				bChkVersion,		// If TRUE, then pBuffer will be treated as contianing ChkVersion records to update
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				out pnUpdated,		// Count of  number of successful updates
				out pdwOffsetErr,		// Offset to ???
				nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
				pUserData,			// pointer to user data
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		public unsafe void BulkAddOrUpdate(
			byte * pBuffer,			// Pointer to memory which contains as many key + records as required to fill memory block
			uint dwBufferLth,		// The number of bytes in pBuffer
			byte bChkVersion,		// If TRUE, then pBuffer will be treated as contianing ChkVersion records to update
			byte bSuppressRecordLog,// Suppress record to RecLog file
			byte bNonUpdateRange,	// Suppress_updates, good until close of database
			out short pnAdded,		// Number of records added
			out short pnUpdated,	// Count of  number of successful updates
			out uint pdwOffsetErr,	// If(! result AND != DB4RET_WARN_ADDDUPKEY || != DB4RET_WARN_UPDDUPKEY) pnOffsetErr contains an offset into the passed buffer to the start of the record which faulted 
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			out short pRet			// Error code returned as RetCode
			)
		{
			pnAdded = 0; pnUpdated = 0;
			pdwOffsetErr = uint.MaxValue;
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;

			pRet = DllSetRecLogUserDataUpdateBulkAddOrUpdate(
				pBuffer,		// Pointer to memory which contains as many key + records as required to fill memory block
				dwBufferLth,		// The number of bytes in pBuffer
				bChkVersion,		// If TRUE, then pBuffer will be treated as contianing ChkVersion records to update
				bSuppressRecordLog,	// Suppress record to RecLog file
				bNonUpdateRange,		// Suppress_updates, good until close of database
				out pnAdded,			// Number of records added
				out pnUpdated,		// Count of  number of successful updates
				out pdwOffsetErr,		// Offset to ???
				nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
				pUserData,			// pointer to user data
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr		// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}

		/// <summary>
		/// Both lengths are passed through unchecked; the range limits are left to the native side.
		/// </summary>
		public unsafe void AddUserRecord(
			short nDataLth,			// Should be in range 1 to 32707.
			byte * pData,			// Input record
			short nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
			byte[] pUserData,		// pointer to user data
			out short pRet		// Error code returned as RetCode
			)
			{
			if ( m_Token == IntPtr.Zero )
				{
				pRet = (short) DB4Return.WARN_NOTOPEN;
				return;
				}
			if ( Thread.CurrentThread.GetHashCode() != m_tid )
				throw new DB4Exception( DB4.LookUpExpString( "WrongThread" ) );

			byte bConnected = 1;

			m_hrComErr = 0xFFFFFFFF;
			pRet = DllSetRecLogUserDataUpdateAddUserRecord(
				nDataLth,			// Should be in range 1 to 32707.
				pData,			// Input record
				nUserDataLth,		// bytes of user data; Total record log length is then  9 + nUserDataLth
				pUserData,			// pointer to user data
				m_Token,			// The client token
				out bConnected,		// Currently connected
				out m_hrComErr			// Error from COM
				);
				
			if ( bConnected == 0 )
				{
				Release();
				m_Token = IntPtr.Zero;
				}
			}


		#endregion // IDB4SetRecordLogUserData
		#endregion // API
	}
}
