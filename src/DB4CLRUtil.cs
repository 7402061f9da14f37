/*
 * Stores a decimal as the four 32-bit words from Decimal.GetBits, 16 bytes in all, so ReadDecimal
 * reads back exactly what WriteDecimal wrote when both sides use the same stream position; it also
 * hands out a fixed 16-byte value.
 */
namespace LANNOLOR.DB4CLR 
{
using System;
using System.Security;
using System.IO;

unsafe internal class DB4CLRUtil 
{

	internal static decimal ReadDecimal(BinaryReader br)
	{
		int[] i = new int[4];
		for ( int j = 0; j < 4; j++ )
		{
			i[j] = br.ReadInt32();
		}
		return new decimal(i);
	}

	internal static void WriteDecimal(BinaryWriter wr, decimal val)
	{
		int[] i;
		i = Decimal.GetBits(val);
		for ( int j = 0; j < 4; j++ )
		{
			wr.Write(i[j]);
		}
	}

	/// <summary>
	/// Allocates a new array on every call, so a caller may change its copy without affecting later
	/// callers.
	/// </summary>
	internal static byte[] GetIDB4SRLUDUGuid()
	{
		byte[] guid = new byte[16];

		guid[0] = 199;
		guid[1] = 224;
		guid[2] = 74;
		guid[3] = 111;
		guid[4] = 22;
		guid[5] = 104;
		guid[6] = 181;
		guid[7] = 67;
		guid[8] = 138;
		guid[9] = 30;
		guid[10] = 57;
		guid[11] = 84;
		guid[12] = 197;
		guid[13] = 25;
		guid[14] = 53;
		guid[15] = 150;
		return guid;
	}

}
}
