namespace LANNOLOR.DB4CLR 
{

/// <summary>
///    This enum defines numbered constants that indicate
///    the type of values that can be stored in a record.
/// </summary>
public enum DB4RecFldType
{
	/// <summary>
	///    CLR string '\0' terminated, but string lenght + 1 is used as minimum space required
	///    Same as ASCIIStringZ.
	/// </summary>
	String = 0,
	/// <summary>
	///    CLR string without '\0' termination is assumed that all characters are used. This effectively 
	///    allows the minimum space of the string to be filled.  
	/// </summary>
	CharArray,
	/// <summary>
	///    Signed single byte integer.
	/// </summary>
	SByte,
	/// <summary>
	///    Unsigned single byte integer.
	/// </summary>
	Byte,
	/// <summary>
	///    Signed two byte integer.
	/// </summary>
	Int16,   
	/// <summary>
	///    Signed two byte integer in big endian order.
	/// </summary>
	Int16BE,   
	/// <summary>
	///    Unsigned two byte integer.
	/// </summary>
	UInt16,
	/// <summary>
	///    Unsigned two byte integer in big endian order.
	/// </summary>
	UInt16BE,
	/// <summary>
	///    Signed four byte integer.
	/// </summary>
	Int32,
	/// <summary>
	///    Signed four byte integer in big endian order.
	/// </summary>
	Int32BE, 
	/// <summary>
	///    Unsigned four byte integer.
	/// </summary>
	UInt32,
	/// <summary>
	///    Unsigned four byte integer in big endian order.
	/// </summary>
	UInt32BE,
	/// <summary>
	///    Signed eight byte (long) integer.
	/// </summary>
	Int64,
	/// <summary>
	///    Signed eight byte (long) integer in big endian order.
	/// </summary>
	Int64BE,
	/// <summary>
	///    Unsigned eight byte (long) integer.
	/// </summary>
	UInt64,
	/// <summary>
	///    Unsigned eight byte (long) integer in big endian order.
	/// </summary>
	UInt64BE,
	/// <summary>
	///    Signed Unicode char.
	/// </summary>
	Char,
	/// <summary>
	///    Single precision (4 byte) floating point value.
	/// </summary>
	Single,
	/// <summary>
	///    Double precision (also called long) floating point value.
	/// </summary>
	Double,
	/// <summary>
	///    Single byte bool value using single byte to indicate FALSE and another to indicate TRUE.
	/// </summary>
	Boolean,   
	/// <summary>
	///    16 Byte COM compatible decimal value 
	/// </summary>
	Decimal,   
	/// <summary>
	///    String containing Boolean expression data.  This type allows character strings to be treated
	///    as Boolean data in user code, but to be inspected as SQL query characters.
	/// </summary>
	BooleanString,
	/// <summary>
	///    Literal expression of an enum data type.  The DB4RecordProcessor recognizes these and
	///    uses them during pre-processing to create embedded values in the table which permits
	///    query building applications to name the possible values in enum statements.
	/// </summary>
	Enum,
	/// <summary>
	///    String expression of an enum data type.  These types are indented as maintenance fields.
	///    Recommended usage is to have an enum field that is marked as hidden mapped to a string
	///    that is given this attribute.
	/// </summary>
	EnumString,
	/// <summary>
	///    Binary data in a byte array
	/// </summary>
	ByteArray,
	/// <summary>
	///    DateTime type used by the DataFlow.  An array of shorts is used to specify the date of the field
	///    in the DF.  Length of the array:
	///    1 - is year.
	///    2 - is month.
	///    3 - is day.
	///    4 - is hour.
	///    5 - is minute.
	///    6 - is second.
	///    7 - is millisecond.
	/// </summary>
	DateTime,   
	/// <summary>
	///    Zero terminated legacy ASCII string field type, same as DB4RecFldType.String.
	/// </summary>
	ASCIIStringZ = 26,
	/// <summary>
	///    legacy ASCII string field type, same as DB4RecFldType.CharArray.
	/// </summary>
	ASCIIString = 27,
}

}
