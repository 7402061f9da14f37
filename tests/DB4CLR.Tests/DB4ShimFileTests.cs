/*
 * Exercises DB4Shim's file-level calls: destroy, listing, the read-only mark, rename, copy,
 * statistics, status counters, error texts, server lock and interface queries, compress and
 * hi-speed mode. Several tests hold a second DB4Shim on the same file to show that calls needing
 * sole use answer MULTIUSERS.
 */
using System;
using System.IO;
using System.Text;
using LANNOLOR.DB4CLR;
using Xunit;

//-------------------------------------------------------
// DB4Shim's file-level, status, compress and hi-speed
// jobs, run against the engine stand-in.
//-------------------------------------------------------
public class DB4ShimFileTests : ShimTestBase
{
	/// <summary>
	/// Fills a 64-char stack buffer with the short or long text for nCode, capped at wMaxLth. The
	/// text is read up to its first null char even when rc is not OK.
	/// </summary>
	unsafe string Text(short nCode, bool bShort, uint wMaxLth, out short rc)
	{
		char* p = stackalloc char[64];
		if (bShort)
			shim.GetShortErrorText(nCode, p, wMaxLth, 0, out rc);
		else
			shim.GetErrorText(nCode, p, wMaxLth, 0, out rc);
		return new string(p);
	}

	/// <summary>
	/// The file cannot be destroyed while another session holds it. Once destroyed, a second
	/// attempt finds no file.
	/// </summary>
	[Fact]
	public void Destroy()
	{
		Create("a.db4");
		DB4Shim other = new DB4Shim();
		uint dwKeyLth;
		short rc;
		other.Open(P("a.db4"), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, out rc, "");
		shim.Destroy(P("a.db4"), out rc, "");
		Assert.Equal(RC(DB4RETCODES.MULTIUSERS), rc);
		other.Close(out rc);
		shim.Destroy(P("a.db4"), out rc, "");
		Assert.Equal(OK, rc);
		Assert.False(File.Exists(P("a.db4")));
		shim.Destroy(P("a.db4"), out rc, "");
		Assert.Equal(RC(DB4RETCODES.FILENOTFOUNDORCANTOPEN), rc);
	}

	/// <summary>
	/// Names come back null-terminated in sorted order, and c.db4, which is not a database, is left
	/// out.
	/// </summary>
	[Fact]
	public unsafe void DatabaseListWithBufferTooSmall()
	{
		Create("b.db4");
		Create("a.db4");
		File.WriteAllText(P("c.db4"), "not a database");
		byte[] aBuf = new byte[256];
		uint dwActual, dwNeeded;
		short nEntries, rc;
		fixed (byte* p = aBuf)
			shim.DatabaseList(P("*.db4"), p, 256, out dwActual, out dwNeeded, out nEntries, 0, out rc, "");
		Assert.Equal(OK, rc);
		Assert.Equal("a.db4\0b.db4\0", Encoding.ASCII.GetString(aBuf, 0, (int) dwActual));
		Assert.Equal(2, nEntries);

		// With flag 1, dwNeeded counts both full paths plus two terminators; at 20 bytes nothing
		// fits, so no entries are returned.
		fixed (byte* p = aBuf)
			shim.DatabaseList(P("?.db4"), p, 20, out dwActual, out dwNeeded, out nEntries, 1, out rc, "");
		Assert.Equal(RC(DB4RETCODES.BUFFERTOOSMALL), rc);
		Assert.Equal(0, nEntries);
		Assert.Equal((uint) (P("a.db4").Length + P("b.db4").Length + 2), dwNeeded);

		// At 8 bytes, "a.db4\0" uses 6 and "b.db4\0" would raise the total to 12, so one entry is
		// returned with 6 actual and 12 needed.
		fixed (byte* p = aBuf)
			shim.DatabaseList(P("*.db4"), p, 8, out dwActual, out dwNeeded, out nEntries, 0, out rc, "");
		Assert.Equal(RC(DB4RETCODES.BUFFERTOOSMALL), rc);
		Assert.Equal(1, nEntries);
		Assert.Equal(6u, dwActual);
		Assert.Equal(12u, dwNeeded);
	}

	/// <summary>
	/// MarkReadOnly takes a file name, so the session is closed before the mark is cleared with 0.
	/// </summary>
	[Fact]
	public void MarkReadOnly()
	{
		Create("a.db4");
		short rc;
		shim.MarkReadOnly(P("a.db4"), 1, out rc, "");
		Assert.Equal(OK, rc);
		Open("a.db4");
		Assert.Equal(RC(DB4RETCODES.INVROSTATE), Add("k001a"));
		uint dw;
		short n;
		byte b, bPermReadOnly;
		shim.GetFileInfoEx(out dw, out dw, out b, out n, out b, out b, out bPermReadOnly, out b, out b, out rc);
		Assert.Equal(1, bPermReadOnly);
		shim.Close(out rc);
		shim.MarkReadOnly(P("a.db4"), 0, out rc, "");
		Open("a.db4");
		Assert.Equal(OK, Add("k001a"));
	}

	/// <summary>
	/// Renaming onto an existing file answers FILEEXISTS, a missing source answers
	/// FILENOTFOUNDORCANTOPEN, and a file open in another session answers MULTIUSERS.
	/// </summary>
	[Fact]
	public void RenameDatabase()
	{
		Create("a.db4");
		Create("c.db4");
		short rc;
		shim.RenameDatabase(P("a.db4"), P("c.db4"), "", new string[0], 0, out rc, "");
		Assert.Equal(RC(DB4RETCODES.FILEEXISTS), rc);
		shim.RenameDatabase(P("a.db4"), P("b.db4"), "", new string[0], 0, out rc, "");
		Assert.Equal(OK, rc);
		Assert.False(File.Exists(P("a.db4")));
		shim.RenameDatabase(P("a.db4"), P("d.db4"), "", new string[0], 0, out rc, "");
		Assert.Equal(RC(DB4RETCODES.FILENOTFOUNDORCANTOPEN), rc);

		DB4Shim other = new DB4Shim();
		uint dwKeyLth;
		other.Open(P("b.db4"), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, out rc, "");
		shim.RenameDatabase(P("b.db4"), P("d.db4"), "", new string[0], 0, out rc, "");
		Assert.Equal(RC(DB4RETCODES.MULTIUSERS), rc);
		other.Close(out rc);
	}

	/// <summary>
	/// Copies from the open session to a new path and refuses a target that already exists.
	/// </summary>
	[Fact]
	public void CopyDatabase()
	{
		Create("a.db4");
		Open("a.db4");
		Add("k001a");
		short rc;
		shim.CopyDatabase(P("b.db4"), "", out rc);
		Assert.Equal(OK, rc);
		shim.CopyDatabase(P("b.db4"), "", out rc);
		Assert.Equal(RC(DB4RETCODES.FILEEXISTS), rc);
		shim.Close(out rc);
		Open("b.db4");
		Assert.Equal("k001a", Get("k001"));
	}

	[Fact]
	public unsafe void StatsCountAndClear()
	{
		Create("a.db4");
		Open("a.db4");
		Add("k001a");
		Add("k002b");
		Get("k001");
		short rc;
		shim.Update(B("k001c"), 5, 0, 0, 0, out rc);
		shim.Delete(4, B("k002"), 0, 0, out rc);

		// Only one of the five counters reads 2, matching the two adds. Version 1 is accepted and
		// 2 answers WRONGVER.
		uint* a = stackalloc uint[5];
		shim.GetOpenDatabaseStats((byte*) a, 20, 1, 1, out rc);
		Assert.Equal(OK, rc);
		Assert.Equal(new uint[] { 1, 1, 2, 1, 1 }, new[] { a[0], a[1], a[2], a[3], a[4] });
		shim.GetOpenDatabaseStats((byte*) a, 20, 2, 0, out rc);
		Assert.Equal(RC(DB4RETCODES.WRONGVER), rc);
		shim.Close(out rc);

		// a[1] is set to 99 so the 0 that comes back proves the call wrote it. An 8-byte buffer
		// takes only a[0] and a[1], so a[2] keeps the 2 from before.
		a[1] = 99;
		shim.GetDatabaseStats(P("a.db4"), (byte*) a, 8, 1, 0, out rc, "");
		Assert.Equal(new uint[] { 1, 0, 2 }, new[] { a[0], a[1], a[2] });
	}

	[Fact]
	public unsafe void StatusCountsSessionsAndFiles()
	{
		Create("a.db4");
		// Pending finalizers run before the baseline is read.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		uint* a = stackalloc uint[2];
		short rc;
		shim.GetStatus((byte*) a, 8, 1, out rc, "");
		uint nSessions = a[0], nFiles = a[1];
		// Two sessions on one file raise the session count by 2 and the file count by 1.
		Open("a.db4");
		DB4Shim other = new DB4Shim();
		uint dwKeyLth;
		other.Open(P("a.db4"), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, out rc, "");
		shim.GetStatus((byte*) a, 8, 1, out rc, "");
		Assert.Equal(nSessions + 2, a[0]);
		Assert.Equal(nFiles + 1, a[1]);
		other.Close(out rc);
		shim.GetStatus((byte*) a, 8, 0, out rc, "");
		Assert.Equal(RC(DB4RETCODES.WRONGVER), rc);
	}

	[Fact]
	public void ErrorTexts()
	{
		short rc;
		Assert.Equal("NOTFOUND", Text(3, true, 64, out rc));
		Assert.Equal(OK, rc);
		Assert.Equal("No record has that key.", Text(3, false, 64, out rc));
		Assert.Equal("Unknown return code 999", Text(999, false, 64, out rc));
		// "NOTFOUND" is 8 chars and its terminator makes 9, so a limit of 8 answers
		// BUFFERTOOSMALL.
		Text(3, true, 8, out rc);
		Assert.Equal(RC(DB4RETCODES.BUFFERTOOSMALL), rc);
	}

	[Fact]
	public unsafe void LockServerAndInterfaceSupport()
	{
		short rc;
		shim.LockServer(1, out rc, "");
		Assert.Equal(OK, rc);
		shim.LockServer(0, out rc, "");
		Assert.Equal(OK, rc);

		byte[] aGuid = DB4CLRUtil.GetIDB4SRLUDUGuid();
		int hr;
		fixed (byte* p = aGuid)
			shim.IsInterfaceSupported(p, out rc, "");
		Assert.Equal(OK, rc);
		// Changing one byte of the GUID gives COMERROR, and the HRESULT is then read with
		// GetLastComError.
		aGuid[0]++;
		fixed (byte* p = aGuid)
			shim.IsInterfaceSupported(p, out rc, "");
		Assert.Equal(RC(DB4RETCODES.COMERROR), rc);
		shim.GetLastComError(out hr);
		Assert.Equal(unchecked((int) 0x80004002), hr);
	}

	/// <summary>
	/// Takes a shim so a test can compress from a fresh second shim while another holds the file.
	/// </summary>
	static short Compress(DB4Shim s, string strPath, uint dwNewKeyLth, out uint dwKeyLth)
	{
		short rc;
		s.Compress(strPath, 0, dwNewKeyLth, 0, 0, 1, 0, 0, 0, out dwKeyLth, DB4COMPRESSTYPE.NORMAL, 1, "", 0, "", 0, "", 0, out rc, "");
		return rc;
	}

	[Fact]
	public unsafe void CompressToEndAndRecover()
	{
		Create("a.db4");
		Open("a.db4");
		Add("k001a");
		Add("k002b");
		short rc;
		uint dwKeyLth, nWritten = 0;
		shim.CompressNext((byte*) &nWritten, 4, out rc);
		Assert.Equal(RC(DB4RETCODES.NOTCOMPRESSING), rc);
		shim.Close(out rc);

		// Cutting k001 and k002 to 3 key bytes would make both k00, and the first step answers
		// ONFILE.
		Assert.Equal(OK, Compress(shim, P("a.db4"), 3, out dwKeyLth));
		shim.CompressNext((byte*) &nWritten, 4, out rc);
		Assert.Equal(RC(DB4RETCODES.ONFILE), rc);
		shim.Close(out rc);

		// Widening to 6 writes both records in one step and pads each key with two null bytes.
		Assert.Equal(OK, Compress(shim, P("a.db4"), 6, out dwKeyLth));
		Assert.Equal(6u, dwKeyLth);
		shim.CompressNext((byte*) &nWritten, 4, out rc);
		Assert.Equal(OK, rc);
		Assert.Equal(2u, nWritten);
		shim.CompressNext((byte*) &nWritten, 4, out rc);
		Assert.Equal(RC(DB4RETCODES.EOF), rc);
		shim.Close(out rc);

		Open("a.db4");
		Assert.Equal("k001\0\0a", Get(null));
		Assert.Equal(RC(DB4RETCODES.MULTIUSERS), Compress(new DB4Shim(), P("a.db4"), 0, out dwKeyLth));
		shim.Close(out rc);

		byte bCompressed;
		shim.RecoverCompress(P("a.db4"), out bCompressed, out rc, "");
		Assert.Equal(OK, rc);
		shim.RecoverCompress(P("none.db4"), out bCompressed, out rc, "");
		Assert.Equal(RC(DB4RETCODES.FILENOTFOUNDORCANTOPEN), rc);
	}

	/// <summary>
	/// LoSpeed outside hi-speed mode answers NOTHISPEEDMODE. RecoverHiSpeed rolls back to when
	/// HiSpeed began, so k002b is gone afterwards.
	/// </summary>
	[Fact]
	public unsafe void HiSpeedRollBackAndRecover()
	{
		Create("a.db4");
		Open("a.db4");
		Add("k001a");
		short rc;
		shim.LoSpeed(out rc);
		Assert.Equal(RC(DB4RETCODES.NOTHISPEEDMODE), rc);
		shim.HiSpeed(0, out rc);
		Assert.Equal(OK, rc);
		Add("k002b");

		DB4Shim other = new DB4Shim();
		uint dwTime;
		char* pDate = stackalloc char[32];
		other.GetHiSpeedRollBackDate(P("a.db4"), out dwTime, pDate, 32, out rc, "");
		Assert.Equal(OK, rc);
		DateTime dt = DateTime.UnixEpoch.AddSeconds(dwTime);
		Assert.True(Math.Abs((DateTime.UtcNow - dt).TotalMinutes) < 5);
		// The date text is 19 chars, so a 19-char buffer leaves no room for the terminator.
		Assert.Equal(dt.ToString("yyyy-MM-dd HH:mm:ss"), new string(pDate));
		other.GetHiSpeedRollBackDate(P("a.db4"), out dwTime, pDate, 19, out rc, "");
		Assert.Equal(RC(DB4RETCODES.BUFFERTOOSMALL), rc);
		// Recovery needs sole use of the file, so it only succeeds once shim closes.
		other.RecoverHiSpeed(P("a.db4"), out rc, "");
		Assert.Equal(RC(DB4RETCODES.MULTIUSERS), rc);
		shim.Close(out rc);

		other.RecoverHiSpeed(P("a.db4"), out rc, "");
		Assert.Equal(OK, rc);
		Open("a.db4");
		Assert.Equal("k001a", Get(null));
		Assert.Null(Get(null));

		shim.HiSpeed(0, out rc);
		shim.LoSpeed(out rc);
		Assert.Equal(OK, rc);
		shim.Close(out rc);
		// After LoSpeed, the file has no hi-speed state left to recover or date.
		other.RecoverHiSpeed(P("a.db4"), out rc, "");
		Assert.Equal(RC(DB4RETCODES.NOTHISPEEDMODE), rc);
		other.GetHiSpeedRollBackDate(P("a.db4"), out dwTime, pDate, 32, out rc, "");
		Assert.Equal(RC(DB4RETCODES.NOTHISPEEDMODE), rc);
	}

	[Fact]
	public void HiSpeedNeedsTheOnlySession()
	{
		Create("a.db4");
		Open("a.db4");
		DB4Shim other = new DB4Shim();
		uint dwKeyLth;
		short rc;
		other.Open(P("a.db4"), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, out rc, "");
		shim.HiSpeed(0, out rc);
		Assert.Equal(RC(DB4RETCODES.HISPEED), rc);
		other.Close(out rc);
	}
}
