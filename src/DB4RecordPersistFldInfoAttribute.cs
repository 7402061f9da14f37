/*
 * Holds per-field layout and metadata for a record, such as offset, length, type, constant, column
 * names, key number, boolean strings and enum names. A field may carry several of these
 * attributes. Both constructors run Ctr, which copies the arguments into read-only backing fields.
 * Along the way Ctr maps the null placeholder, converts DateTime constants, and splits the
 * pipe-delimited true, false and enum lists with ParseValues.
 */
using System;
using System.Text;
using System.Security;
using System.Collections;

namespace LANNOLOR.DB4CLR 
{
//-------------------------------------------------------
// The DB4RecordPersistFldInfoAttribute class lets you use attributes to 
// describe record structures file DF interpretation.
//-------------------------------------------------------

	[AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
	public sealed class DB4RecordPersistFldInfoAttribute : Attribute
	{    

		//-------------------------------------------------------
		// Constructor for DB4RecordPersistFldInfoAttribute.
		//-------------------------------------------------------
		public DB4RecordPersistFldInfoAttribute(short nOffset, short nLth, short nDelVerNumb, string strInitFunc, 
			DB4RecFldType eFldType, object oConstValue, string strTableColName, string strTableColCaption, string strPropType, string strFieldName, bool bNoGenProp, short nKeyFld,
			bool bMatchTrueVal, bool bMatchFalseVal, short nFldArrayIndex, string strTrueVals, string strFalseVals, string strEnumVals, string strEnumType, string strEnumBaseType, string strFullEnumBaseType, short nReps) 
		{
			// Passes every argument through unchanged, including the explicit repetition count.
			Ctr(nOffset, nLth, nDelVerNumb, strInitFunc, 
				eFldType, oConstValue, strTableColName, strTableColCaption, strPropType, strFieldName, bNoGenProp, nKeyFld,
				bMatchTrueVal, bMatchFalseVal, nFldArrayIndex, strTrueVals, strFalseVals, strEnumVals,
				strEnumType, strEnumBaseType, strFullEnumBaseType, nReps);
		}
		//-------------------------------------------------------
		// Constructor for DB4RecordPersistFldInfoAttribute.
		//-------------------------------------------------------
		public DB4RecordPersistFldInfoAttribute(short nOffset, short nLth, short nDelVerNumb, string strInitFunc, 
			DB4RecFldType eFldType, object oConstValue, string strTableColName, string strTableColCaption, string strPropType, string strFieldName, bool bNoGenProp, short nKeyFld,
			bool bMatchTrueVal, bool bMatchFalseVal, short nFldArrayIndex, string strTrueVals, string strFalseVals, string strEnumVals, string strEnumType, string strEnumBaseType, string strFullEnumBaseType) 
		{
			// Same as the other constructor, with the repetition count fixed at 1.
			Ctr(nOffset, nLth, nDelVerNumb, strInitFunc, 
				eFldType, oConstValue, strTableColName, strTableColCaption, strPropType, strFieldName, bNoGenProp, nKeyFld, 
				bMatchTrueVal, bMatchFalseVal, nFldArrayIndex, strTrueVals, strFalseVals, strEnumVals,
				strEnumType, strEnumBaseType, strFullEnumBaseType, 1);
		}
		// Helper for constructors
		private void Ctr(short nOffset, short nLth, short nDelVerNumb, string strInitFunc, 
			DB4RecFldType eFldType, object oConstValue, string strTableColName, string strTableColCaption, string strPropType, string strFieldName, 
			bool bNoGenProp, short nKeyFld, bool bMatchTrueVal, bool bMatchFalseVal, short nFldArrayIndex, string strTrueVals, 
			string strFalseVals, string strEnumVals, string strEnumType, string strEnumBaseType, string strFullEnumBaseType, short nReps) 
		{

			this.nOffset = nOffset;
			this.nLth = nLth;
			this.nDelVerNumb = nDelVerNumb;
			this.strInitFunc = strInitFunc;
			this.eFldType = eFldType;
			this.nReps = nReps;

			// Need to do this hack since DateTime is not available as a valid attribute parameter type.

			if (!(oConstValue is string) && oConstValue.ToString() == "LANNOLOR.DB4CLR.DB4RecordNullPlaceHolder")
			{
				// A non-string constant whose ToString() is the placeholder's full type name
				// stands for null, as typeof(DB4RecordNullPlaceHolder) or an instance would. This
				// branch skips DateTime conversion, so bDateTimeConstError keeps its default of
				// false. A string with that same text is kept as a string.
				this.oConstValue = null;
			}
			else
			{			
				if (eFldType == DB4RecFldType.DateTime) 
				{
					// The raw value is stored first because GetDateTimeFromAttr assigns only on
					// success. It returns false and leaves the value alone for anything that is
					// not a short[]. It returns true for a short[] of fewer than 3 or more than 7
					// items, or one that DateTime rejects, such as a month of 13.
					this.oConstValue = oConstValue;
					bDateTimeConstError = RecHelper.GetDateTimeFromAttr(ref this.oConstValue, oConstValue);
				}
				else
				{
					this.oConstValue = oConstValue;
					bDateTimeConstError = false;
				}
			}

			this.strTableColName = strTableColName;
			this.strTableColCaption = strTableColCaption;
			this.strPropType = strPropType;
			this.strFieldName = strFieldName;
			this.bNoGenProp = bNoGenProp;
			this.nKeyFld = nKeyFld;
			this.bMatchTrueVal = bMatchTrueVal;
			this.bMatchFalseVal = bMatchFalseVal;
			this.nFldArrayIndex = nFldArrayIndex;

			// Parse true and false values for boolean strings.

			this.strTrueVals = ParseValues(strTrueVals);

			this.strFalseVals = ParseValues(strFalseVals);

			// Parse our enum/value pairs

			string[] strArrEnumVals = ParseValues(strEnumVals);
			// The enum list alternates value and name, so "0|Red|1|Green|" yields {0:"Red",
			// 1:"Green"}. Values go through Convert.ToUInt64, so a negative number throws, and a
			// repeated value makes Hashtable.Add throw. An empty list leaves mapEnumVals null.
			if ( strArrEnumVals.Length > 0)
			{
				 mapEnumVals = new Hashtable();
				 for ( int j = 0; j < strArrEnumVals.Length; j += 2)
				 {
					 mapEnumVals.Add(System.Convert.ToUInt64(strArrEnumVals[j]), strArrEnumVals[j + 1]);
				 }
			}

			this.strEnumType = strEnumType;
			this.strEnumBaseType = strEnumBaseType;
			// FullEnumType therefore returns the strFullEnumBaseType argument.
			strFullEnumType = strFullEnumBaseType;

		}
		private short nOffset;
		private short nLth;
		private short nDelVerNumb;
		private string strInitFunc = null;
		private DB4RecFldType eFldType;
		private object oConstValue = null;
		private string strTableColName = null;
		private string strTableColCaption = null;
		private string strPropType = null;
		private string strFieldName = null;
		private bool bNoGenProp = false;
		private short nKeyFld;
		private bool bMatchTrueVal= false;
		private bool bMatchFalseVal= false;
		private short nFldArrayIndex = 0;
		private string[] strTrueVals;
		private string[] strFalseVals;
		/// <summary>
		/// Stays null unless the enum list produced at least one entry.
		/// </summary>
		private Hashtable mapEnumVals = null;
		private string strEnumType = null;
		private string strFullEnumType = null;
		private string strEnumBaseType = null;
		/// <summary>
		/// Only the DateTime branch of Ctr can set this to true.
		/// </summary>
		private bool bDateTimeConstError = false;
		private short nReps = 1;


		public short Offset
		{
			get
			{
				return nOffset;
			}
		}

		public short Length
		{
			get
			{
				return nLth;
			}
		}

		public short DeletedVersionNumb
		{
			get
			{
				return nDelVerNumb;
			}
		}

		public string InitFunc
		{
			get
			{
				return strInitFunc;
			}
		}

		public DB4RecFldType FieldType
		{
			get
			{
				return eFldType;
			}
		}	

		public object ConstValue
		{
			get
			{
				return oConstValue;
			}
		}

		public string TableColumnName
		{
			get
			{
				return strTableColName;
			}
		}

		public string TableColCaption
		{
			get
			{
				return strTableColCaption;
			}
		}


		public string PropertyType
		{
			get
			{
				return strPropType;
			}
		}

		public string FieldName
		{
			get
			{
				return strFieldName;
			}
		}

		public bool NoGenProp
		{
			get
			{
				return bNoGenProp;
			}
		}

		public short NumbKeyField
		{
			get
			{
				return nKeyFld;
			}
		}
		public bool MatchTrueValue
		{
			get
			{
				return bMatchTrueVal;
			}
		}

		public bool MatchFalseValue
		{
			get
			{
				return bMatchFalseVal;
			}
		}

		public short FldArrayIndex
		{
			get
			{
				return nFldArrayIndex;
			}
		}


		public string EnumType
		{
			get 
			{
				return strEnumType;
			}
		}

		public string FullEnumType
		{
			get 
			{
				return strFullEnumType;
			}
		}
		
		public string EnumBaseType
		{
			get 
			{
				return strEnumBaseType;
			}
		}

		/// <summary>
		/// Used together with GetTrueValue(index) for indexes 0 to TrueValuesCount - 1.
		/// </summary>
		public int TrueValuesCount
		{
			get 
			{
				return strTrueVals.Length;
			}
		}

		public int FalseValuesCount
		{
			get 
			{
				return strFalseVals.Length;
			}
		}

		/// <summary>
		/// Keys are boxed UInt64 values, so a lookup must use a ulong key; an int key would not
		/// match.
		/// </summary>
		public Hashtable EnumValuesMap
		{
			get 
			{
				return mapEnumVals;
			}
		}

		/// <summary>
		/// An index outside 0 to TrueValuesCount - 1 throws IndexOutOfRangeException.
		/// </summary>
		public string GetTrueValue(int index)
		{
			return strTrueVals[index];
		}

		public string GetFalseValue(int index)
		{
			return strFalseVals[index];
		}

		public bool DateTimeConstErr
		{
			get
			{
				return bDateTimeConstError;
			}
		}

		public short Reps
		{
			get
			{
				return nReps;
			}
		}

		//-------------------------------------------------------
		// Parses a string into a list of strings of individual values 
		//-------------------------------------------------------
		private string[] ParseValues(string strIn)
		{
			ArrayList arrList = new ArrayList();
			StringBuilder sb = new StringBuilder();
			for ( int i = 0; i < strIn.Length; i++ )
			{
				// A backslash escapes the next character. A second backslash or a quote is kept as
				// itself, and any other character becomes a literal pipe. For example, "Y|T\|F|"
				// gives ["Y", "T|F"].
				if ( strIn[i] == '\\' )
				{
					if (strIn[i + 1] == '\\')
					{
						sb.Append('\\');						
					}
					else if (strIn[i + 1] == '"')
					{
						sb.Append('"');						
					}
					else
					{
						sb.Append('|');						
					}
					// Skips the escaped character so it is not read again as a separator.
					i++;
				}
				else if (strIn[i] == '|')
				{
					// An unescaped pipe ends the current value. Adjacent pipes give an empty
					// entry, so "a||b" yields "a", "", "b".
					arrList.Add(sb.ToString());
					sb.Remove(0,sb.Length);
				}
				else
				{
					sb.Append(strIn[i]);
				}
			}

			// This only is true for malformed attributes.
			if ( sb.Length > 0)
			{
				// Keeps trailing text that has no closing pipe. An empty input string gives an
				// empty array.
				arrList.Add(sb.ToString());
			}

			// Copies into a typed array so callers get a string[] rather than an ArrayList.
			string[] strOut = new string[arrList.Count];
			for ( int i = 0; i < arrList.Count; i++ )
			{
				strOut[i] = (string)arrList[i];
			}
			return strOut;
		}
	}


}
