using System;

namespace LANNOLOR.DB4CLR 
{
//-------------------------------------------------------
// The DB4RecordFieldAttribute class lets you use attributes to 
// describe record structures field meta data in development time record key field
// design.
//-------------------------------------------------------
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DB4RecordFieldAttribute : Attribute
	{       
	}
}
