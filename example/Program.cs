/*
 * Reads back, through reflection, the attributes placed on a sample record class and enum and
 * prints what they hold. Main takes the record attribute from the class and then the persisted
 * record info from a private static field that exists only to carry it. It then pairs the two
 * field attributes on each public field and lists the enum strings and true and false strings on
 * each enum member.
 */
using System;
using System.Reflection;
using LANNOLOR.DB4CLR;

//-------------------------------------------------------
// A record class decorated as the record tool does, read
// back with reflection to show what the attributes compute.
//-------------------------------------------------------
enum OrderState
{
	[EnumStringValue(1, "OPEN")]
	[TrueStringValue("Y", PrimaryValue = true)]
	Open = 1,
	/// <summary>
	/// Shipped carries two false strings and only one is marked primary; the last loop prints both
	/// and flags the primary one.
	/// </summary>
	[EnumStringValue(2, "SHIPPED")]
	[FalseStringValue("N", PrimaryValue = true)]
	[FalseStringValue("No")]
	Shipped = 2,
}

[DB4Record(RecordName = "Order", Version = 1, ExtraBytes = 0)]
class OrderRecord
{
	/// <summary>
	/// Never assigned or read. Main finds it by this exact name with the NonPublic and Static
	/// flags, so renaming it makes GetField return null and the attribute read fail.
	/// </summary>
	[DB4RecordPersistRecInfo(8, 1, 1, 0, "Order", 3, false)]
	static int nRecInfo;

	[DB4RecFld(DB4RecFldType.DateTime, ConstValue = new short[] { 2026, 12, 13, 9, 30 })]
	[DB4RecordPersistFldInfo(0, 8, 0, "", DB4RecFldType.DateTime, new short[] { 2026, 12, 13, 9, 30 }, "Created", "Created on", "DateTime", "created", false, 1,
		false, false, 0, "", "", "", "", "", "")]
	public DateTime created;

	[DB4RecFld(DB4RecFldType.BooleanString, Length = 1, MatchTrueValue = true)]
	[DB4RecordPersistFldInfo(8, 1, 0, "", DB4RecFldType.BooleanString, typeof(DB4RecordNullPlaceHolder), "Paid", "Paid", "bool", "paid", false, 0,
		true, false, 1, "Y|T|", "N|F|", "", "", "", "")]
	public string paid;

	[DB4RecFld(DB4RecFldType.EnumString, Length = 8)]
	[DB4RecordPersistFldInfo(9, 8, 0, "", DB4RecFldType.EnumString, "", "State", "State", "OrderState", "state", false, 0,
		false, false, 2, "", "", "1|OPEN|2|SHIPPED|", "OrderState", "int", "System.Int32", 2)]
	public string state;
}

class Program
{
	static void Main()
	{
		DB4RecordAttribute rec = typeof(OrderRecord).GetCustomAttribute<DB4RecordAttribute>();
		Console.WriteLine("Record {0}, version {1}", rec.RecordName, rec.Version);

		DB4RecordPersistRecInfoAttribute info = typeof(OrderRecord).GetField("nRecInfo", BindingFlags.NonPublic | BindingFlags.Static).GetCustomAttribute<DB4RecordPersistRecInfoAttribute>();
		Console.WriteLine("Key length {0}, {1} fields", info.KeyLth, info.NumberFlds);

		// GetFields with no flags returns public fields only, so nRecInfo is skipped. Every public
		// field must carry both attributes, or fld or persist is null and the WriteLine throws.
		foreach (FieldInfo fi in typeof(OrderRecord).GetFields())
		{
			DB4RecFldAttribute fld = fi.GetCustomAttribute<DB4RecFldAttribute>();
			DB4RecordPersistFldInfoAttribute persist = fi.GetCustomAttribute<DB4RecordPersistFldInfoAttribute>();
			Console.WriteLine("{0}: {1}, constant {2}, match true {3}, reps {4}", fi.Name, fld.FieldType,
				fld.ConstField ? fld.ConstValue : "none", fld.MatchTrueValue, persist.Reps);
			Console.WriteLine("  stored constant {0}, {1} true and {2} false values",
				persist.ConstValue ?? "null", persist.TrueValuesCount, persist.FalseValuesCount);
			// Only fields whose persisted info carries an enum map print a lookup, and the map is
			// indexed with a ulong key, hence the cast.
			if (persist.EnumValuesMap != null)
				Console.WriteLine("  enum 2 is stored as {0}", persist.EnumValuesMap[(ulong) 2]);
		}

		// Public and Static select the enum's named members and leave out its instance value
		// field.
		foreach (FieldInfo fi in typeof(OrderState).GetFields(BindingFlags.Public | BindingFlags.Static))
		{
			foreach (EnumStringValueAttribute es in fi.GetCustomAttributes<EnumStringValueAttribute>())
				Console.WriteLine("{0} = {1} as \"{2}\"", fi.Name, es.EnumValue, es.StringValue);
			foreach (TrueFalseStringValueAttribute tf in fi.GetCustomAttributes<TrueFalseStringValueAttribute>())
				Console.WriteLine("  {0} \"{1}\"{2}", tf is TrueStringValueAttribute ? "true" : "false", tf.Value, tf.PrimaryValue ? " (primary)" : "");
		}
	}
}
