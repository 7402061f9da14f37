namespace LANNOLOR.DB4CLR 
{
using System;
using System.Security;
using System.Diagnostics;

//-------------------------------------------------------
// Miscellaneous helper functions for dealing with records.
//-------------------------------------------------------
internal class RecHelper 
{

	//------------------------------------------------------------
	// Take the const values from DB4RecFld and validate them to
	// see if they would make for a valid DateTime that could be used.
	//------------------------------------------------------------
	internal static bool GetDateTimeFromAttr(ref Object constObj, object value)
	{
		// Returns true to flag an error and false when there is none. constObj is replaced only
		// when a DateTime is actually built.
		try
		{
			short[] valueArr = value as short[];

			if ( valueArr == null )
			{
				// A value that is not a short array is not treated as an error, and constObj is
				// left unchanged.
				return false;
			}

			// Fewer than three parts (year, month, day) or more than seven is an error, and
			// constObj keeps its incoming value.
			if ( valueArr.Length < 3 || valueArr.Length > 7 )
			{
				return true;
			}

			// Missing time parts default to zero, so a three-element array gives midnight of that
			// day.
			int hour = valueArr.Length > 3 ? valueArr[3] : 0;
			int min = valueArr.Length > 4 ? valueArr[4] : 0;
			int sec = valueArr.Length > 5 ? valueArr[5] : 0;
			int mSec = valueArr.Length > 6 ? valueArr[6] : 0;

			constObj = new DateTime(valueArr[0], valueArr[1], valueArr[2], hour, min, sec, mSec);

		}
		catch(ArgumentOutOfRangeException ex)
		{
			Debug.Assert(false, ex.Message);
			return true;
		}	
		catch(ArgumentException ex)
		{
			Debug.Assert(false, ex.Message);
			return true;
		}

		return false;
	}
}
}
