using System;

namespace LANNOLOR.DB4CLR 
{

//-------------------------------------------------------
// The Attribute class lets you describe when enums 
// should provide false to boolean conversions for enum attributes.
//-------------------------------------------------------
	[AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
	public sealed class FalseStringValueAttribute : TrueFalseStringValueAttribute
	{       
		/// <summary>
		/// AllowMultiple lets a single enum field list several strings that all mean false.
		/// </summary>
		public FalseStringValueAttribute(string strValue) : base(strValue){}
	}
}
