namespace LANNOLOR.DB4CLR 
{
using System;

/// <summary>
///    The DB4RETCODES type defines the possible return codes from the
///    DB4/IDB4ServerCOM methods as numbered constants.
/// </summary>
public enum DB4RETCODES
{
	/// <summary>
	///    Method was completed successfully.
	/// </summary>
	OK = 0,
	/// <summary>
	///    The requested record cannot be found in the database.
	/// </summary>
	NOTFOUND= 3,
	/// <summary>
	///    Trying to add a record which matches the key of a record already in the database.
	/// </summary>
	ONFILE= 4,
	/// <summary>
	///    Read operation performed past the end or start of the database.
	/// </summary>
	EOF= 5,
	/// <summary>
	///    If just dealing with a single user database, the physical file cannot be found.  Otherwise, it cannot be opened.
	/// </summary>
	FILENOTFOUNDORCANTOPEN= 11,
	/// <summary>
	///    New database already exists with same name that was specified.
	/// </summary>
	FILEEXISTS= 23,
	/// <summary>
	///    Another user has the database open and you are trying to perform an operation that requires exclusive access to the database.
	/// </summary>
	MULTIUSERS= 54,
	/// <summary>
	///    Database is encrypted (method does not support encryption).
	/// </summary>
	ENCRYPTED= 138,
	/// <summary>
	///    Specified database key and data length exceeds product capacity.
	/// </summary>
	RECTOOLONG= 48,
	/// <summary>
	///    Already have a database open (method only works with a single database at a time).
	/// </summary>
	OPENTEMPOK= 143,
	/// <summary>
	///    Database created with different database version.
	/// </summary>
	WRONGVER= 72,
	/// <summary>
	///    Not all users closed the database.
	/// </summary>
	CANTCLOSEALL= 111,
	/// <summary>
	///    HiSpeed mode is not allowed for a database that is shared by two or more clients.
	/// </summary>
	HISPEED= 28,
	/// <summary>
	///    Specified database is not properly formatted for HiSpeed operation.  File must be opened for exclusive access and have all other jobs closed and Setup HiSpeed mode called.
	/// </summary>
	INVROSTATE= 57,
	/// <summary>
	///    Database must be compressed to perform the operation.
	/// </summary>
	NOTCOMPRESSING= 71,
	/// <summary>
	///    Specified record log file name has invalid extension.
	/// </summary>
	INVRECLOGFILE= 122,
	/// <summary>
	///    A Record Log Archive exists with the same name as the requested log file.
	/// </summary>
	UNABLEOPENRECLOG= 117,
	/// <summary>
	///    Method requires that HiSpeed mode is enabled.
	/// </summary>
	NOTHISPEEDMODE= 29,
	/// <summary>
	///    Buffer provided can't hold the record returned.
	/// </summary>
	BUFFERTOOSMALL= 75,
	/// <summary>
	///    Encrypted database created with same COM version as encryption security version.
	/// </summary>
	INVVERNUMBER= 103,
	/// <summary>
	///    Method requires database to be encrypted.
	/// </summary>
	NOTENCRYPTED= 134,
	/// <summary>
	///    Cannot read or update an encrypted file that was created without allowing a backdoor.
	/// </summary>
	NOBACKDOOR= 135,
	/// <summary>
	///    Record logging is disabled.
	/// </summary>
	RECLOGINACTIVE= 119,
	/// <summary>
	///    Attempting to change state on a file for which record logging has not been requested.
	/// </summary>
	RECLOGNOTENABLED= 116,
	/// <summary>
	///    Specified Record Log Archive already exists.
	/// </summary>
	RECLOGARCHIVEEXISTS= 120,
	/// <summary>
	///    DB4CHANGERECLOG or DB4ENDRECORDLOG called with invalid state.
	/// </summary>
	RECLOGSTATEEXISTS= 118,
	/// <summary>
	///    Specified Record Log file already exists.
	/// </summary>
	RECLOGFILEEXISTS= 114,
	/// <summary>
	///    Unable to create log file, so the change or end of record logging failed.
	/// </summary>
	UNABLECREATERECLOGFILE= 115,
	/// <summary>
	///    Attempting to read/update a secured file without the security token.
	/// </summary>
	INVSECTOKEN= 136,
	/// <summary>
	///    Record log is not open.
	/// </summary>
	RECLOGNOTOPEN= 124,
	/// <summary>
	///    Attempting to update a record already updated since it was last read.
	/// </summary>
	RECNOTPROTECTED= 6,
	/// <summary>
	///    First record in the data stream doesn't have correct conditions for starting an efficient load.
	/// </summary>
	INVFIRSTLOADREC= 64,
	/// <summary>
	///    The load buffer doesn't contain the correct number of records.
	/// </summary>
	INVLOADBUFFER= 62,
	/// <summary>
	///    Response to secure file challenge is incorrect due to a time difference between the client and host computers.
	/// </summary>
	INVCHALRESP= 133,
	/// <summary>
	///    The database handle supplied to GetLastSVRError does not map to a valid IDB4ServerCOM pointer.  DB4ALLOCSERVERDB has not been called for the specified handle.
	/// </summary>
	INVHANDLE= 34,
	/// <summary>
	///    Tried to update or write a record that had not been read.
	/// </summary>
	OUTOFSEQ= 74,
	/// <summary>
	///    COM error trapping rather than having COM propogate exceptions to client.
	/// </summary>
	COMERROR = 80,
	/// <summary>
	///    Could not create the DB4 engine via COM.
	/// </summary>
	COMENGINECREATEERR = 79,
}

}
