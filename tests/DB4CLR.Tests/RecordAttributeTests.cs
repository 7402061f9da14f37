/*
 * Declares an enum and a record class marked up the way record classes use the DB4CLR attributes,
 * then reads the attributes back with reflection. The checks show how the attributes turn raw
 * constructor arguments into usable values: short arrays become DateTime constants or an error
 * flag, delimited strings become true and false lists and an enum-value map, and one enum member
 * can carry several string-value attributes. A decimal round trip through DB4CLRUtil's writer and
 * reader is also checked.
 */
using System;
using System.IO;
using System.Reflection;
using LANNOLOR.DB4CLR;
using Xunit;

//-------------------------------------------------------
// The record description attributes, applied as a record
// class applies them and read back with reflection.
//-------------------------------------------------------
public class RecordAttributeTests
{
	enum Answer
	{
		/// <summary>
		/// Because Yes carries two TrueStringValue attributes, the attribute must allow multiple
		/// use. PrimaryValue marks "Y" apart from "Yes".
		/// </summary>
		[TrueStringValue("Y", PrimaryValue = true)]
		[TrueStringValue("Yes")]
		[EnumStringValue(1, "YES")]
		Yes = 1,
		[FalseStringValue("N")]
		[EnumStringValue(2, "NO")]
		[EnumStringValue(3, "NEVER")]
		No = 2,
	}

	class Rec
	{
		/// <summary>
		/// The short array is year, month, day. The dtFull field adds hour, minute, second and
		/// millisecond, so {2024,2,29,13,14,15,16} becomes 2024-02-29 13:14:15.016.
		/// </summary>
		[DB4RecFld(DB4RecFldType.DateTime, ConstValue = new short[] { 2024, 2, 29 })] public int dtDay;
		[DB4RecFld(DB4RecFldType.DateTime, ConstValue = new short[] { 2024, 2, 29, 13, 14, 15, 16 })] public int dtFull;
		/// <summary>
		/// 2023 is not a leap year, so February 29 cannot be built. The attribute sets
		/// ErrOnConstDateTime and keeps the raw short array as ConstValue.
		/// </summary>
		[DB4RecFld(DB4RecFldType.DateTime, ConstValue = new short[] { 2023, 2, 29 })] public int dtNoDay;
		/// <summary>
		/// Two elements, year and month only, are also flagged as an error, and the short array is
		/// kept.
		/// </summary>
		[DB4RecFld(DB4RecFldType.DateTime, ConstValue = new short[] { 2024, 2 })] public int dtShort;
		[DB4RecFld(DB4RecFldType.BooleanString, MatchTrueValue = true, MatchFalseValue = true)] public int bBoolStr;
		[DB4RecFld(DB4RecFldType.Int32, MatchTrueValue = true, MatchFalseValue = true)] public int nInt;

		/// <summary>
		/// In the list strings, "|" separates entries and a backslash escapes "|", backslash or
		/// quote, so the true list yields "Y|es", "T", "a\b" and "\"q". "N||" yields "N" and "".
		/// The enum map pairs 1 with Open and 2 with Closed. The DB4RecordNullPlaceHolder type
		/// gives a null constant.
		/// </summary>
		[DB4RecordPersistFldInfo(0, 4, 0, "", DB4RecFldType.BooleanString, typeof(DB4RecordNullPlaceHolder), "c", "C", "bool", "f", false, 0,
			true, false, 0, "Y\\|es|T|a\\\\b|\\\"q|", "N||", "1|Open|2|Closed|", "E", "int", "System.Int32", 3)]
		public int persist;
		/// <summary>
		/// {2020,1,2,3} is read as 2020-01-02 03:00:00. The empty enum-map string leaves
		/// EnumValuesMap null.
		/// </summary>
		[DB4RecordPersistFldInfo(4, 8, 0, "", DB4RecFldType.DateTime, new short[] { 2020, 1, 2, 3 }, "d", "D", "DateTime", "g", false, 0,
			false, false, 1, "", "", "", "", "", "")]
		public int persistDate;
	}

	/// <summary>
	/// GetCustomAttribute throws AmbiguousMatchException when a field carries several attributes of
	/// T, so this helper suits only single-use attributes.
	/// </summary>
	static T Fld<T>(string strName) where T : Attribute
	{
		return typeof(Rec).GetField(strName).GetCustomAttribute<T>();
	}

	[Fact]
	public void RecFldDateTimeConstantAndBooleanStringFlags()
	{
		Assert.Equal(new DateTime(2024, 2, 29), Fld<DB4RecFldAttribute>("dtDay").ConstValue);
		Assert.Equal(new DateTime(2024, 2, 29, 13, 14, 15, 16), Fld<DB4RecFldAttribute>("dtFull").ConstValue);
		Assert.False(Fld<DB4RecFldAttribute>("dtFull").ErrOnConstDateTime);

		DB4RecFldAttribute noDay = Fld<DB4RecFldAttribute>("dtNoDay");
		Assert.True(noDay.ErrOnConstDateTime);
		Assert.Equal(new short[] { 2023, 2, 29 }, noDay.ConstValue);
		Assert.True(Fld<DB4RecFldAttribute>("dtShort").ErrOnConstDateTime);
		Assert.IsType<short[]>(Fld<DB4RecFldAttribute>("dtShort").ConstValue);

		Assert.True(Fld<DB4RecFldAttribute>("bBoolStr").MatchTrueValue);
		Assert.True(Fld<DB4RecFldAttribute>("bBoolStr").MatchFalseValue);
		Assert.False(Fld<DB4RecFldAttribute>("nInt").MatchTrueValue);
		Assert.False(Fld<DB4RecFldAttribute>("nInt").MatchFalseValue);
	}

	[Fact]
	public void PersistFldInfoParsesListsMapsAndConstants()
	{
		DB4RecordPersistFldInfoAttribute a = Fld<DB4RecordPersistFldInfoAttribute>("persist");
		Assert.Equal(4, a.TrueValuesCount);
		Assert.Equal("Y|es", a.GetTrueValue(0));
		Assert.Equal("T", a.GetTrueValue(1));
		Assert.Equal("a\\b", a.GetTrueValue(2));
		Assert.Equal("\"q", a.GetTrueValue(3));
		Assert.Equal(2, a.FalseValuesCount);
		Assert.Equal("", a.GetFalseValue(1));
		// The map is indexed by ulong keys, so the int key is cast.
		Assert.Equal("Closed", a.EnumValuesMap[(ulong) 2]);
		Assert.Null(a.ConstValue);
		Assert.Equal((short) 3, a.Reps);

		DB4RecordPersistFldInfoAttribute d = Fld<DB4RecordPersistFldInfoAttribute>("persistDate");
		Assert.Equal(new DateTime(2020, 1, 2, 3, 0, 0), d.ConstValue);
		Assert.False(d.DateTimeConstErr);
		Assert.Null(d.EnumValuesMap);
		Assert.Equal((short) 1, d.Reps);
	}

	[Fact]
	public void EnumMembersCarrySeveralStringValues()
	{
		FieldInfo yes = typeof(Answer).GetField("Yes");
		TrueStringValueAttribute[] aTrue = (TrueStringValueAttribute[]) yes.GetCustomAttributes(typeof(TrueStringValueAttribute), false);
		Assert.Equal(2, aTrue.Length);
		Assert.Contains(aTrue, t => t.Value == "Y" && t.PrimaryValue);
		Assert.Contains(aTrue, t => t.Value == "Yes" && !t.PrimaryValue);

		FieldInfo no = typeof(Answer).GetField("No");
		Assert.Equal("N", no.GetCustomAttribute<FalseStringValueAttribute>().Value);
		EnumStringValueAttribute[] aEnum = (EnumStringValueAttribute[]) no.GetCustomAttributes(typeof(EnumStringValueAttribute), false);
		Assert.Contains(aEnum, e => e.EnumValue == 3 && e.StringValue == "NEVER");
		Assert.Equal(2, aEnum.Length);
	}

	[Fact]
	public void DecimalRoundTrip()
	{
		MemoryStream ms = new MemoryStream();
		DB4CLRUtil.WriteDecimal(new BinaryWriter(ms), -12345.6789m);
		Assert.Equal(16, ms.Length);
		// The stream must be rewound before reading, because writing left the position at the end.
		ms.Position = 0;
		Assert.Equal(-12345.6789m, DB4CLRUtil.ReadDecimal(new BinaryReader(ms)));
	}
}
