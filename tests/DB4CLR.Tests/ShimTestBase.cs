using System;
using System.IO;
using System.Text;
using LANNOLOR.DB4CLR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//-------------------------------------------------------
// A temporary folder and a DB4Shim for each test, run
// against the engine stand-in; keys are 4 ASCII bytes.
//-------------------------------------------------------
public abstract class ShimTestBase : IDisposable
{
	protected const short OK = (short) DB4RETCODES.OK;
	protected readonly string m_strDir = Path.Combine(Path.GetTempPath(), "db4test" + Guid.NewGuid().ToString("N"));
	internal DB4Shim shim = new DB4Shim();

	protected ShimTestBase()
	{
		Directory.CreateDirectory(m_strDir);
	}

	public void Dispose()
	{
		short rc;
		shim.Close(out rc);
		Directory.Delete(m_strDir, true);
	}

	protected static short RC(DB4RETCODES e)
	{
		return (short) e;
	}

	protected string P(string strName)
	{
		return Path.Combine(m_strDir, strName);
	}

	protected static byte[] B(string str)
	{
		return Encoding.ASCII.GetBytes(str);
	}

	protected short Create(string strName)
	{
		short rc;
		shim.CreateDatabase(P(strName), 4, 32, 0, 0, 512, 0, 0, 2, DB4COMPRESSTYPE.NORMAL, out rc, "");
		return rc;
	}

	protected short Open(string strName, ushort wKeyVerPairs = 0)
	{
		uint dwKeyLth;
		short rc;
		shim.Open(P(strName), 0, 0, 0, 0, 0, wKeyVerPairs, -1, out dwKeyLth, out rc, "");
		return rc;
	}

	protected short Add(string strKeyRec)
	{
		short rc;
		shim.Add(B(strKeyRec), (uint) strKeyRec.Length, 0, 0, 0, out rc);
		return rc;
	}

	/// <summary>
	/// Read with a key, Next with null, Prev with "": the record read, or null.
	/// </summary>
	protected unsafe string Get(string strKey, out short rc)
	{
		byte[] aBuf = new byte[64];
		uint dwLth;
		fixed (byte* p = aBuf)
		{
			if (strKey == null)
				shim.Next(p, out dwLth, 64, 0, out rc);
			else if (strKey == "")
				shim.Prev(p, out dwLth, 64, 0, out rc);
			else
				shim.Read(4, B(strKey), p, out dwLth, 64, 0, out rc);
		}
		return rc == OK ? Encoding.Latin1.GetString(aBuf, 0, (int) dwLth) : null;
	}

	protected string Get(string strKey)
	{
		short rc;
		return Get(strKey, out rc);
	}

	/// <summary>
	/// Bulk and load entries: each key+record after its length in nWidth little-endian bytes.
	/// </summary>
	protected static byte[] Entries(int nWidth, params string[] aKeyRecs)
	{
		MemoryStream ms = new MemoryStream();
		foreach (string str in aKeyRecs)
		{
			ms.Write(BitConverter.GetBytes(str.Length), 0, nWidth);
			ms.Write(Encoding.Latin1.GetBytes(str));
		}
		return ms.ToArray();
	}
}
