namespace LANNOLOR.DB4CLR 
{
using System;

//-------------------------------------------------------
// The DB4RecFldAttribute class lets you use attributes to 
// describe how to layout a record structure in a database
// for use in development time record key field design.
//-------------------------------------------------------

[AttributeUsage(AttributeTargets.Field)]
public sealed class DB4RecFldAttribute : Attribute
{       
	
	private DB4RecFldType _type;    
	/// <summary>
	/// -1 means no length was given.
	/// </summary>
	private short _lth = -1;
	private string _name = null;
    /// <summary>
    /// A field occupies one repetition unless set otherwise.
    /// </summary>
    private short _reps = 1;
	private object _constObj = null;
	private bool _bConst = false;
	private string _init = null;
	private string _tableStr = null;
	private string _tableCaption = null;
	private short _keyNumb = 0;
	private bool _bMatchTrueString = false;
	private bool _bMatchFalseString = false;
	private bool _constDateTimeError = false;


	//-------------------------------------------------------
	// Constructor for DB4RecFldAttribute.
	//-------------------------------------------------------
	public DB4RecFldAttribute(DB4RecFldType type)
	{
		_type = type;
	}

	//-------------------------------------------------------
	// Gets and sets the length of the field.
	//-------------------------------------------------------
	public short Length
	{
		get 
		{
			return _lth;
		}
		set 
		{
			_lth = value;
		}			
	}

	//-------------------------------------------------------
	// Gets and sets the number of repetitions.
	//-------------------------------------------------------
	public short Reps
	{
		get 
		{
			return _reps;
		}
		set 
		{
			_reps = value;
		}			
	}
	//-------------------------------------------------------
	// Gets the type of the record field.
	//-------------------------------------------------------
	public DB4RecFldType FieldType
	{
		get 
		{
			return _type;
		}                
	}
	//-------------------------------------------------------
	// Gets and sets the name of the record field.
	//-------------------------------------------------------
	public string FieldName
	{
		get 
		{
			return _name;
		}                
		set 
		{
			_name = value;
		}                
	}

	//-------------------------------------------------------
	// Gets if this field has a constant value.
	//-------------------------------------------------------
	public bool ConstField
	{
		get 
		{
			return _bConst;
		}                
	}

	//-------------------------------------------------------
	// Gets and sets the constant value of the record field.
	//-------------------------------------------------------
	public Object ConstValue
	{
		get 
		{
			return _constObj;
		}                
		set 
		{
			// ConstField becomes true on any assignment, including null.
			_bConst = true;

			// Need to do this hack since DateTime is not available as a valid attribute parameter type.

			if (_type == DB4RecFldType.DateTime) 
			{
				// The raw value is stored first, so a failed conversion leaves the short array in
				// place. A successful one replaces it with a DateTime.
				_constObj = value;
				_constDateTimeError = RecHelper.GetDateTimeFromAttr(ref _constObj, value);
			}
			else
			{
				// Clears the flag so that a constant of any other type never reports a DateTime
				// error.
				_constDateTimeError = false;
				_constObj = value;
			}
		}                
	}

	//-------------------------------------------------------
	// Gets and sets the optional custom initialization function for this field.
	//-------------------------------------------------------
	public string CustomInit
	{
		get 
		{
			return _init;
		}                
		set 
		{
			_init = value;
		}                
	}

	//-------------------------------------------------------
	// Gets and sets the table name of the record field.
	//-------------------------------------------------------
	public string TableName
	{
		get
		{
			return _tableStr;
		}
		set 
		{
			_tableStr = value;
		}
	}

	//-------------------------------------------------------
	// Gets and sets table Caption of the record field.
	//-------------------------------------------------------
	public string TableCaption
	{
		get 
		{
			return _tableCaption;
		}
		set 
		{
			_tableCaption = value;
		}
	}

	//-------------------------------------------------------
	// Gets and sets the (1 based) key number that this field corrsponds to.  0 means not in the key.
	//-------------------------------------------------------
	public short KeyFieldNumber
	{
		get
		{
			return _keyNumb;
		}
		set
		{
			_keyNumb = value;
		}

	}

	//-------------------------------------------------------
	// Gets and sets the flag that says if this is a boolean string 
	// and the true value should be matched with the bool's true value
	// when converting a boolean string record field to our ToolGend type.
	//-------------------------------------------------------
	public bool MatchTrueValue
	{
		get
		{
			// Only BooleanString fields carry this flag. For other types it reads as false and
			// writes are ignored. This works because the type is fixed by the constructor before
			// any named argument is applied.
			if (_type != DB4RecFldType.BooleanString ) 
			{
				return false;
			}
			return _bMatchTrueString;
		}

		set
		{
	
			if ( _type != DB4RecFldType.BooleanString)
			{
				return;
			}
			_bMatchTrueString = value;
		}
	}

	//-------------------------------------------------------
	// Gets and sets the flag that says if this is a boolean string 
	// and the flase value should be matched with the bool's flase value
	// when converting a boolean string record field to our ToolGend type.
	//-------------------------------------------------------
	public bool MatchFalseValue
	{
		get
		{
			// Same rule as MatchTrueValue: the flag exists only for BooleanString fields.
			if (_type != DB4RecFldType.BooleanString ) 
			{
				return false;
			}
			return _bMatchFalseString;
		}

		set
		{
			if ( _type != DB4RecFldType.BooleanString)
			{
				return;
			}
			_bMatchFalseString = value;
		}
	}

	/// <summary>
	/// True when the DateTime constant could not be turned into a DateTime. ConstValue then still
	/// holds the raw value.
	/// </summary>
	public bool ErrOnConstDateTime
	{
		get
		{
			return _constDateTimeError;
		}
	}
}

}
