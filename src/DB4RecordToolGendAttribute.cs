using System;

namespace LANNOLOR.DB4CLR 
{

//-------------------------------------------------------
// The DB4RecordToolGendAttribute class lets you use attributes to 
// describe record structures that use structure member variables for access
// in development time record key field design.
//-------------------------------------------------------
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class DB4RecordToolGendAttribute : Attribute
	{       
	}
	
	//-------------------------------------------------------
	// The DB4RecordToolGendPropAttribute class lets you use attributes to 
	// describe record structures that use properties for access
	// in development time record key field design.
	//-------------------------------------------------------
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
	public sealed class DB4RecordToolGendPropAttribute : Attribute
	{       
	}
}
