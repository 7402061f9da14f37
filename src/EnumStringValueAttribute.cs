using System;

namespace LANNOLOR.DB4CLR 
{

//-------------------------------------------------------
// The Attribute class lets you describe when enums 
// should provide string to enum conversions for enum attributes.
//-------------------------------------------------------

[AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
public sealed class EnumStringValueAttribute : Attribute
{       
	//This should contain the string value
	private string _strVal;
	/// <summary>
	/// Pairs a numeric enum value with its stored string. Several pairs may be applied to one
	/// field.
	/// </summary>
	private long _nVal;


	//-------------------------------------------------------
	// Constructor for EnumStringValueAttribute.
	//-------------------------------------------------------
	public EnumStringValueAttribute(long nVal, string strVal)
	{
		_nVal = nVal;
		_strVal = strVal;
	}

	//-------------------------------------------------------
	// Gets the true or false string value
	//-------------------------------------------------------
	public string StringValue
	{
		get 
		{
			return _strVal;
		}
	}

	//-------------------------------------------------------
	// Gets the enum value
	//-------------------------------------------------------
	public long EnumValue
	{
		get 
		{
			return _nVal;
		}
	}

}
}
