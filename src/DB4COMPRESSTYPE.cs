namespace LANNOLOR.DB4CLR 
{
/// <summary>
/// This enum defines constants that indicate the extended compress types.
/// </summary>
public enum  DB4COMPRESSTYPE 
{
	/// <summary>
	/// Selects the compression format passed to create and compress.
	/// </summary>
	NORMAL = 0,
	EXTENDED_RUN = 1,
}
}
