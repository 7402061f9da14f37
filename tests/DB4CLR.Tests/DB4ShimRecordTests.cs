/*
 * Exercises DB4Shim's session and record calls: create and open, add, read and walking, update and
 * delete, version-checked delete, range, bulk, load and the user-data overloads. It also covers
 * the wrapper's own refusals: a session already held, another thread, a temporary open and a file
 * that has vanished.
 */
using System;
using System.IO;
using System.Threading;
using LANNOLOR.DB4CLR;
using Xunit;

//-------------------------------------------------------
// DB4Shim's session and record jobs, run against the
// engine stand-in.
//-------------------------------------------------------
public class DB4ShimRecordTests : ShimTestBase
{
	[Fact]
	public unsafe void CreateOpenAddReadNextPrevClose()
	{
		Assert.Equal(OK, Create("a.db4"));
		Assert.Equal(RC(DB4RETCODES.FILEEXISTS), Create("a.db4"));
		Assert.Equal(RC(DB4RETCODES.FILENOTFOUNDORCANTOPEN), Open("none.db4"));
		Assert.Equal(OK, Open("a.db4"));
		Assert.Equal(OK, Add("k003three"));
		Assert.Equal(OK, Add("k001one"));
		Assert.Equal(OK, Add("k005five"));
		Assert.Equal(RC(DB4RETCODES.ONFILE), Add("k001uno"));
		// Records come back in key order. Get with an empty key steps backward and with null steps
		// forward from the last position, and after the failed read of k004 a forward step lands
		// on k005.
		Assert.Equal("k005five", Get(""));

		short rc;
		Assert.Equal("k003three", Get("k003"));
		Assert.Equal("k005five", Get(null));
		Assert.Null(Get(null, out rc));
		Assert.Equal(RC(DB4RETCODES.EOF), rc);
		Assert.Null(Get("k004", out rc));
		Assert.Equal(RC(DB4RETCODES.NOTFOUND), rc);
		Assert.Equal("k005five", Get(null));
		Assert.Equal("k003three", Get(""));
		Assert.Equal("k001one", Get(""));
		Assert.Null(Get("", out rc));
		Assert.Equal(RC(DB4RETCODES.EOF), rc);

		byte[] aSmall = new byte[4];
		uint dwLth;
		fixed (byte* p = aSmall)
			shim.Read(4, B("k003"), p, out dwLth, 4, 0, out rc);
		// The buffer is too small, and dwLth still reports the full 9-byte record.
		Assert.Equal(RC(DB4RETCODES.BUFFERTOOSMALL), rc);
		Assert.Equal(9u, dwLth);

		shim.Close(out rc);
		Assert.Equal(OK, rc);
		Get("k003", out rc);
		// With no session held, the wrapper answers WARN_NOTOPEN itself.
		Assert.Equal((short) DB4Return.WARN_NOTOPEN, rc);
	}

	[Fact]
	public void UpdateAndDelete()
	{
		Create("a.db4");
		Open("a.db4");
		Add("k001one");
		short rc;
		shim.Update(B("k001eins"), 8, 0, 0, 0, out rc);
		Assert.Equal(OK, rc);
		Assert.Equal("k001eins", Get("k001"));
		shim.Update(B("k002two"), 7, 0, 0, 0, out rc);
		Assert.Equal(RC(DB4RETCODES.NOTFOUND), rc);
		// A 4-byte key plus 33 chars makes 37 bytes, which answers RECTOOLONG.
		Assert.Equal(RC(DB4RETCODES.RECTOOLONG), Add("k002" + new string('x', 33)));

		shim.Delete(4, B("k001"), 0, 0, out rc);
		Assert.Equal(OK, rc);
		Assert.Null(Get("k001"));
		shim.Delete(4, B("k001"), 0, 0, out rc);
		Assert.Equal(RC(DB4RETCODES.NOTFOUND), rc);
	}

	[Fact]
	public void ChkVerDeleteWithFreshAndStaleVersion()
	{
		Create("a.db4");
		uint dwKeyLth;
		short rc;
		// This open gives a 6-byte key: two bytes after the key hold a version that the add sets
		// to 1 and the update raises to 2, stored little-endian.
		shim.Open(P("a.db4"), 0, 0, 0, 0, 0, 0x0200, -1, out dwKeyLth, out rc, "");
		Assert.Equal(6u, dwKeyLth);
		Add("k001one");
		shim.Update(B("k001uno"), 7, 0, 0, 0, out rc);
		Assert.Equal("k001\x02\x00uno", Get("k001"));

		// A stale version answers RECNOTPROTECTED, the current one deletes, and a repeat finds
		// nothing.
		shim.ChkVerDelete(6, B("k001\x01\x00"), 0, 0, out rc);
		Assert.Equal(RC(DB4RETCODES.RECNOTPROTECTED), rc);
		shim.ChkVerDelete(6, B("k001\x02\x00"), 0, 0, out rc);
		Assert.Equal(OK, rc);
		shim.ChkVerDelete(6, B("k001\x02\x00"), 0, 0, out rc);
		Assert.Equal(RC(DB4RETCODES.NOTFOUND), rc);
	}

	[Fact]
	public void RangeDelete()
	{
		Create("a.db4");
		Open("a.db4");
		foreach (string str in new[] { "k001", "k002", "k003", "k004", "k005" })
			Add(str + "x");
		uint dwDeleted;
		short rc;
		// Both ends are inclusive, so k002 to k004 deletes 3. A null upper end runs to the end of
		// the file, and a range with no records answers NOTFOUND.
		shim.RangeDelete(4, B("k002"), B("k004"), 0, out dwDeleted, out rc);
		Assert.Equal(OK, rc);
		Assert.Equal(3u, dwDeleted);
		Assert.Equal("k001x", Get(null));
		Assert.Equal("k005x", Get(null));
		shim.RangeDelete(4, B("k005"), null, 0, out dwDeleted, out rc);
		Assert.Equal(1u, dwDeleted);
		shim.RangeDelete(4, B("k002"), null, 0, out dwDeleted, out rc);
		Assert.Equal(RC(DB4RETCODES.NOTFOUND), rc);
		Assert.Equal("k001x", Get(""));
	}

	[Fact]
	public unsafe void BulkCallsStopAtTheFailingEntry()
	{
		Create("a.db4");
		Open("a.db4");
		short rc, nAdded, nUpdated;
		uint dwOffset;
		byte[] aBuf = Entries(2, "k001a", "k002b", "k001c");
		fixed (byte* p = aBuf)
			shim.BulkAdd(p, (uint) aBuf.Length, 0, 0, out nAdded, out dwOffset, out rc);
		// Each entry is two bytes longer than its record. The offset of the failing entry is where
		// it starts: 14 = 2 × 7 here, and 7 after one update.
		Assert.Equal(RC(DB4RETCODES.ONFILE), rc);
		Assert.Equal(2, nAdded);
		Assert.Equal(14u, dwOffset);

		aBuf = Entries(2, "k001x", "k009y");
		fixed (byte* p = aBuf)
			shim.BulkUpdate(p, (uint) aBuf.Length, 0, 0, 0, out nUpdated, out dwOffset, out rc);
		Assert.Equal(RC(DB4RETCODES.NOTFOUND), rc);
		Assert.Equal(1, nUpdated);
		Assert.Equal(7u, dwOffset);

		aBuf = Entries(2, "k002\x01\x00\x00\x00z", "k003\x01\x00\x00\x00n", "k001\x01\x00\x00\x00q");
		fixed (byte* p = aBuf)
			shim.BulkAddOrUpdate(p, (uint) aBuf.Length, 1, 0, 0, out nAdded, out nUpdated, out dwOffset, out rc);
		Assert.Equal(RC(DB4RETCODES.RECNOTPROTECTED), rc);
		Assert.Equal(1, nAdded);
		Assert.Equal(1, nUpdated);
		// The records are 9 bytes, so 22 = 2 × 11. The four bytes after each key are not stored,
		// since k002 reads back as k002z.
		Assert.Equal(22u, dwOffset);
		Assert.Equal("k002z", Get("k002"));
		Assert.Equal("k003n", Get("k003"));

		aBuf = Entries(2, "k004d");
		fixed (byte* p = aBuf)
			shim.BulkAdd(p, (uint) aBuf.Length - 1, 0, 0, out nAdded, out dwOffset, out rc);
		// A buffer cut one byte short answers INVLOADBUFFER.
		Assert.Equal(RC(DB4RETCODES.INVLOADBUFFER), rc);
	}

	[Fact]
	public unsafe void LoadAppendsInKeyOrder()
	{
		Create("a.db4");
		Open("a.db4");
		Add("k003c");
		short rc;
		uint nLoaded = 0;
		byte[] aBuf = Entries(1, "k004d", "k006f", "k005e");
		fixed (byte* p = aBuf)
			shim.Load(p, (uint) aBuf.Length, 0, 0, 0, (byte*) &nLoaded, 4, 1, out rc);
		// Loading appends in rising key order after the existing keys. k005 after k006 stops the
		// load with 2 loaded, and k001, below k003, fails with INVFIRSTLOADREC before any record
		// is loaded.
		Assert.Equal(RC(DB4RETCODES.INVLOADBUFFER), rc);
		Assert.Equal(2u, nLoaded);
		Assert.Equal("k006f", Get("k006"));

		aBuf = Entries(1, "k001a");
		fixed (byte* p = aBuf)
			shim.Load(p, (uint) aBuf.Length, 0, 0, 0, (byte*) &nLoaded, 4, 1, out rc);
		Assert.Equal(RC(DB4RETCODES.INVFIRSTLOADREC), rc);
		Assert.Equal(0u, nLoaded);
	}

	[Fact]
	public unsafe void UserDataTwinsDoTheRecordWork()
	{
		Create("a.db4");
		Open("a.db4");
		byte[] aUser = B("ud");
		short rc, nAdded, nUpdated;
		uint dwOffset, dwDeleted;
		shim.Add(B("k001a"), 5, 0, 0, 0, 2, aUser, out rc);
		Assert.Equal(OK, rc);
		shim.Update(B("k001b"), 5, 0, 0, 0, 2, aUser, out rc);
		Assert.Equal("k001b", Get("k001"));
		// A versioned 8-byte key on a file opened without versions answers RECNOTPROTECTED.
		shim.Delete(8, B("k001\x01\x00\x00\x00"), 0, 0, 1, 2, aUser, out rc);
		Assert.Equal(RC(DB4RETCODES.RECNOTPROTECTED), rc);
		shim.Delete(4, B("k001"), 0, 0, 0, 2, aUser, out rc);
		Assert.Equal(OK, rc);

		byte[] aBuf = Entries(2, "k001a", "k002b");
		fixed (byte* p = aBuf)
		{
			shim.BulkAdd(p, (uint) aBuf.Length, 0, 0, out nAdded, out dwOffset, 2, aUser, out rc);
			Assert.Equal(2, nAdded);
			shim.BulkUpdate(p, (uint) aBuf.Length, 0, 0, 0, out nUpdated, out dwOffset, 2, aUser, out rc);
			Assert.Equal(2, nUpdated);
			shim.BulkAddOrUpdate(p, (uint) aBuf.Length, 0, 0, 0, out nAdded, out nUpdated, out dwOffset, 2, aUser, out rc);
			Assert.Equal(0, nAdded);
			Assert.Equal(2, nUpdated);
		}
		shim.RangeDelete(4, B("k001"), B("k002"), 0, out dwDeleted, 2, aUser, out rc);
		Assert.Equal(2u, dwDeleted);
	}

	[Fact]
	public void IndexStatusAndFileInfo()
	{
		Create("a.db4");
		Open("a.db4");
		Add("k001a");
		Add("k002b");
		uint dwTotal, dwUsed, dwBlkSize, dwKeyLth;
		short rc, nCompFormat;
		byte bDataComp, bKeyComp, bReadOnly, bPermReadOnly, bRemote, bEncrypted;
		shim.IndexStatus(out dwTotal, out dwUsed, out rc);
		Assert.Equal(2u, dwUsed);
		Assert.Equal(64u, dwTotal);
		shim.GetFileInfoEx(out dwBlkSize, out dwKeyLth, out bDataComp, out nCompFormat, out bKeyComp, out bReadOnly,
			out bPermReadOnly, out bRemote, out bEncrypted, out rc);
		Assert.Equal(OK, rc);
		Assert.Equal(512u, dwBlkSize);
		Assert.Equal(4u, dwKeyLth);
		Assert.Equal(0, bReadOnly + bEncrypted + bPermReadOnly);
		shim.ClearClientCache(out rc);
		Assert.Equal(OK, rc);
	}

	[Fact]
	public void FileCallsRefusedWhileASessionIsHeld()
	{
		Create("a.db4");
		Open("a.db4");
		// While a session is held, the wrapper refuses calls by file name with STAT_ALREADY, and
		// the refused Create makes no file.
		Assert.Equal((short) DB4Return.STAT_ALREADY, Open("a.db4"));
		Assert.Equal((short) DB4Return.STAT_ALREADY, Create("b.db4"));
		short rc;
		shim.Destroy(P("a.db4"), out rc, "");
		Assert.Equal((short) DB4Return.STAT_ALREADY, rc);
		Assert.False(File.Exists(P("b.db4")));
	}

	[Fact]
	public void SessionIsOwnedByTheOpeningThread()
	{
		Create("a.db4");
		Open("a.db4");
		Exception ex = null;
		// Record.Exception catches the throw inside the thread, since an unhandled exception on a
		// plain Thread ends the process.
		Thread t = new Thread(() => ex = Record.Exception(() => Get(null)));
		t.Start();
		t.Join();
		Assert.IsType<DB4Exception>(ex);
		Assert.Equal(DB4.LookUpExpString("WrongThread"), ex.Message);
		Assert.False(string.IsNullOrEmpty(ex.Message));
	}

	[Fact]
	public void OpenTempRecordsItsOwnerAndReadsOnly()
	{
		Create("a.db4");
		uint dwKeyLth;
		short rc;
		// The trailing 1 of this overload makes the file read-locked to others. A second Open
		// answers MULTIUSERS, while OpenTemp warns, can read, and has its Add refused.
		shim.Open(P("a.db4"), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, 1, "", out rc, "");
		Assert.Equal(OK, rc);
		Add("k001a");

		DB4Shim other = new DB4Shim();
		other.Open(P("a.db4"), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, out rc, "");
		Assert.Equal(RC(DB4RETCODES.MULTIUSERS), rc);
		other.OpenTemp(P("a.db4"), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, 0, "", out rc, "");
		Assert.Equal((short) DB4Return.RET_WARN_READLOCKED, rc);
		byte[] aBuf = new byte[16];
		uint dwLth;
		unsafe
		{
			fixed (byte* p = aBuf)
				other.Next(p, out dwLth, 16, 0, out rc);
		}
		Assert.Equal(OK, rc);
		other.Add(B("k002b"), 5, 0, 0, 0, out rc);
		Assert.Equal(RC(DB4RETCODES.INVROSTATE), rc);
		other.Close(out rc);

		shim.Close(out rc);
		shim = new DB4Shim();
		shim.OpenTemp(P("a.db4"), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, 0, "", out rc, "");
		Assert.Equal(OK, rc);
		Assert.Equal("k001a", Get(null));
	}

	[Fact]
	public void SessionReleasedWhenItsFileIsGone()
	{
		Create("a.db4");
		Open("a.db4");
		// Once the file is gone, the first call answers FILENOTFOUNDORCANTOPEN and releases the
		// session, so the next one gets WARN_NOTOPEN.
		File.Delete(P("a.db4"));
		byte bConnected;
		shim.IsEngineConnected(out bConnected);
		Assert.Equal(0, bConnected);
		short rc;
		Get(null, out rc);
		Assert.Equal(RC(DB4RETCODES.FILENOTFOUNDORCANTOPEN), rc);
		Get(null, out rc);
		Assert.Equal((short) DB4Return.WARN_NOTOPEN, rc);
	}
}
