namespace LANNOLOR.DB4CLR 
{
using System;

//-------------------------------------------------------
// The Attribute class lets you describe when enums 
// should provide true and false to boolean conversions for enum attributes.
//-------------------------------------------------------

public class TrueFalseStringValueAttribute : Attribute
{       
	
	//This should contain a string value of "T" or "F"
	private string _strValue;
	/// <summary>
	/// Marks which of several strings for the same truth value is the primary one. Defaults to
	/// false.
	/// </summary>
	private bool _bPrimary;


	//-------------------------------------------------------
	// Constructor for TrueFalseStringValueAttribute.
	//-------------------------------------------------------
	protected TrueFalseStringValueAttribute(string strValue)
	{
		// The constructor is protected, so only the derived true and false attributes can be
		// applied.
		_strValue = strValue;
	}

	//-------------------------------------------------------
	// Gets and Sets is this is the Primary True / False value
	//-------------------------------------------------------
	public bool PrimaryValue
	{
		get 
		{
			return _bPrimary;
		}
		set
		{
			_bPrimary = value;
		}
	}
	//-------------------------------------------------------
	// Gets the true or false string value
	//-------------------------------------------------------
	public string Value
	{
		get 
		{
			return _strValue;
		}
	}
}
}
