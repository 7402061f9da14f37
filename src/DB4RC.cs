namespace LANNOLOR.DB4CLR 
{
/// <summary>
///    This enum defines numbered constants that indicate
///    the reason a method didn't finish successfully.
/// </summary>
public enum DB4RC
{

	/// <summary>
	///    Operation was successful.
	/// </summary>
	OK = 0,
	/// <summary>
	///    If just dealing with a single user database, the physical file cannot be found.  Otherwise, it cannot be opened.
	/// </summary>
	UnableOpen= 1,
	/// <summary>
	///    Database is not open.
	/// </summary>
	NotOpen= 2,
	/// <summary>
	///    The requested record cannot be found in the database.
	/// </summary>
	NotFound= 3,
	/// <summary>
	///    Trying to add a record which matches the key of a record already in the database.
	/// </summary>
	RecExists= 4,
	/// <summary>
	///    Read operation performed past the end or start of the database.
	/// </summary>
	EndOfRecords= 5,
	/// <summary>
	///    Database is encrypted (method does not support encryption).
	/// </summary>
	Encrypted= 6,
	/// <summary>
	///    Another user has the database open and you are trying to perform an operation that requires exclusive access to the database.
	/// </summary>
	MultUsers= 7,
	/// <summary>
	///    Database created with different database version.
	/// </summary>
	WrongRecType= 8,
	/// <summary>
	///    Specified database key and data length exceeds product capacity.
	/// </summary>
	RecTooLong= 9,
	/// <summary>
	///    Already have a database open (method only works with a single database at a time).
	/// </summary>
	TempOpenOK= 10,
	/// <summary>
	///    No records satisfied the range delete specification.
	/// </summary>
	NoRecsDeleted= 11,
	/// <summary>
	///    Not all users closed the database.
	/// </summary>
	CantCloseAll= 12,
	/// <summary>
	///    HiSpeed mode is not allowed for a database that is shared by two or more clients.
	/// </summary>
	HighSpeed= 13,
	/// <summary>
	///    Specified database is not properly formatted for HiSpeed operation.  File must be opened for exclusive access and have all other jobs closed and Setup HiSpeed mode called.
	/// </summary>
	InvROState= 14,
	/// <summary>
	///    Database must be compressed to perform the operation.
	/// </summary>
	NotCompress= 15,
	/// <summary>
	///    Specified record log file name has invalid extension.
	/// </summary>
	InvRecLogFile= 16,
	/// <summary>
	///    A Record Log Archive exists with the same name as the requested log file.
	/// </summary>
	UnableOpenRecLogFile= 17,
	/// <summary>
	///    Method requires that HiSpeed mode is enabled.
	/// </summary>
	NotHiSpeed= 18,
	/// <summary>
	///    Method requires database to be encrypted.
	/// </summary>
	NotEncrypted= 19,
	/// <summary>
	///    Specified database name is not secured.
	/// </summary>
	NotDiscoverable= 20,
	/// <summary>
	///    Record logging is disabled.
	/// </summary>
	RecLoggingNotActive= 21,
	/// <summary>
	///    Attempting to change state on a file for which record logging has not been requested.
	/// </summary>
	NotRecordLogging= 22,
	/// <summary>
	///    Specified Record Log Archive already exists.
	/// </summary>
	RecLogArchiveExists= 23,
	/// <summary>
	///    DB45ChngRecLogState or DB45EndRecLog called with invalid state.
	/// </summary>
	RecLogStateAlreadySet= 24,
	/// <summary>
	///    Specified Record Log file already exists.
	/// </summary>
	RecLogExists= 25,
	/// <summary>
	///    Unable to create log file, so the change or end of record logging failed.
	/// </summary>
	UnableCreateRecLog= 26,
	/// <summary>
	///    Attempting to read/update a secured file without the security token.
	/// </summary>
	InvSecurityToken= 27,
	/// <summary>
	///    Record log is not open.
	/// </summary>
	RecLogNotOpen= 28,
	/// <summary>
	///    Attempting to update a record already updated since it was last read.
	/// </summary>
	RecUpdated= 29,
	/// <summary>
	///    Record was not protected.
	/// </summary>
	RecNotProtected= 30,
	/// <summary>
	///    First record in the data stream doesn't have correct conditions for starting an efficient load.
	/// </summary>
	InvFirstLoadRecord= 31,
	/// <summary>
	///    The load buffer doesn't contain complete records.
	/// </summary>
	InvLoadBuffer= 32,
	/// <summary>
	///    Response to secure file challenge is incorrect due to a time difference between the client and host computers.
	/// </summary>
	InvResponseToChallenge= 33,
}
}
