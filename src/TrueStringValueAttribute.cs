namespace LANNOLOR.DB4CLR 
{
using System;

//-------------------------------------------------------
// The Attribute class lets you describe when enums 
// should provide true to boolean conversions for enum attributes.
//-------------------------------------------------------

[AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
public sealed class TrueStringValueAttribute : TrueFalseStringValueAttribute
{       
	/// <summary>
	/// AllowMultiple lets a single enum field list several strings that all mean true.
	/// </summary>
	public TrueStringValueAttribute(string strValue) : base(strValue){}
}

}
