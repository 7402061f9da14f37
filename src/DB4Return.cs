namespace LANNOLOR.DB4CLR 
{

/// <summary>
///    Return codes of the engine that the wrapper itself answers or looks for.
/// </summary>
internal enum DB4Return
{
	/// <summary>
	///    The engine's warning that OpenTemp succeeded with the database read-locked.
	/// </summary>
	RET_WARN_READLOCKED = DB4RETCODES.OPENTEMPOK,
	/// <summary>
	///    The call needs an open session and none is held.
	/// </summary>
	WARN_NOTOPEN = 150,
	/// <summary>
	///    The call works by file name and a session is already held.
	/// </summary>
	STAT_ALREADY = 151,
	/// <summary>
	///    The wrapper does not support the call.
	/// </summary>
	FAIL_INTRNL = 152,
}

}
