using System;

namespace LANNOLOR.DB4CLR 
{
	//-------------------------------------------------------
	// The DB4RecordAttribute class lets you use attributes to 
	// describe record structures for use in development time record key field
	// design.
	//-------------------------------------------------------
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DB4RecordAttribute : Attribute
	{       
		private string _strRecordName = null;
		/// <summary>
		/// -1 means no extra byte count was set.
		/// </summary>
		private short _nExtraBytes = -1;
		/// <summary>
		/// -1 means no version was set.
		/// </summary>
		private short _nVersion = -1;
		private bool _bLegacy = false;

		//-------------------------------------------------------
		// Constructor for DB4RecordAttribute.
		//-------------------------------------------------------
		public DB4RecordAttribute()
		{
			
		}

		//-------------------------------------------------------
		// Gets and sets the record class name.
		//-------------------------------------------------------
		public string RecordName
		{
			get
			{
				return _strRecordName;
			}			
			set
			{
				_strRecordName = value;
			}			
		}
		//-------------------------------------------------------
		// Gets and sets the extra bytes allocated to each record
		// of the file.
		//-------------------------------------------------------
		public short ExtraBytes
		{
			get
			{
				return _nExtraBytes;
			}			
			set
			{
				_nExtraBytes = value;
			}			
		}
		//-------------------------------------------------------
		// Gets and sets the database file version number.
		//-------------------------------------------------------
		public short Version
		{
			get
			{
				return _nVersion;
			}			
			set
			{
				_nVersion = value;
			}			
		}
		//-------------------------------------------------------
		// Gets if the record type is supported in the CLR or if
		// it has some unsupported field formats and the legacy
		// Record PreProcessor is needed.
		//-------------------------------------------------------
		public bool Legacy
		{
			get
			{
				return _bLegacy;
			}			
			set
			{
				_bLegacy = value;
			}			
		}
	}
}
