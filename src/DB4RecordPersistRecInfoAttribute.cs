/*
 * Carries record-level metadata: key length, version, key field count, extra bytes, record name,
 * field count and the legacy flag. The only constructor sets all of these, and read-only getters
 * expose them. DB4RecordNullPlaceHolder is an empty class; DB4RecordPersistFldInfoAttribute treats
 * a non-string constant whose text is this class's full name as null.
 */
using System;

namespace LANNOLOR.DB4CLR 
{

//-------------------------------------------------------
// The DB4RecordPersistRecInfoAttribute class lets you use attributes to 
// describe record structures run-time needs
// for record DF interpretation.
//-------------------------------------------------------

[AttributeUsage(AttributeTargets.Field)]
public sealed class DB4RecordPersistRecInfoAttribute : Attribute
{       
	private short nKeyLth;
	/// <summary>
	/// The -1 initializers never reach a getter, because the only constructor assigns every field.
	/// </summary>
	private short nVerNumb = -1;
	private short nKeyFlds; 
	private short nExtraBytes = -1;
	private string strRecName = null;
	private short nFlds;
	private bool bLegacy;

	//-------------------------------------------------------
	// Constructor for DB4RecordPersistRecInfoAttribute.
	//-------------------------------------------------------
	public DB4RecordPersistRecInfoAttribute(short nKeyLth, short nVerNumb, short nKeyFlds, short nExtraBytes,
		String strRecName, short nFlds, bool bLegacy)
	{
  		this.nKeyLth = nKeyLth;
   		this.nVerNumb = nVerNumb;
   		this.nKeyFlds = nKeyFlds;
   		this.nExtraBytes = nExtraBytes;
   		this.strRecName = strRecName;
   		this.nFlds = nFlds;
		this.bLegacy = bLegacy;
	}


	public short KeyLth
	{
		get
		{
			return nKeyLth;
		}
	}
	public short VersionNumber
	{
		get
		{
			return nVerNumb;
		}
	}
	public short NumberKeyFlds
	{
		get
		{
			return nKeyFlds;
		}
	}
	public short ExtraBytes
	{
		get
		{
			return nExtraBytes;
		}
	}
	public string RecordName
	{
		get
		{
			return strRecName;
		}
	}
	public short NumberFlds
	{
		get
		{
			return nFlds;
		}
	}
	public bool Legacy
	{
		get
		{
			return bLegacy;
		}
	}	
}

/// <summary>
/// Its type name serves as a marker for a null constant in attribute arguments.
/// </summary>
public class DB4RecordNullPlaceHolder
{
	public DB4RecordNullPlaceHolder()
	{
	}
}
}
