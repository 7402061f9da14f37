/*
 * Exercises DB4Shim's encrypted databases and record logs. Helpers create a database with
 * encryption or logging, open it with a security token, answer a file's challenge with a response
 * built from the password, and read log names and entries from stack buffers. An encrypted file
 * opens only with the token GetSecToken returns for a correct, timely response. The tests then
 * change tokens, count failed opens, re-encrypt through Compress, and write, switch, inspect,
 * archive and read record logs.
 */
using System;
using System.IO;
using System.Text;
using LANNOLOR.DB4CLR;
using Xunit;

//-------------------------------------------------------
// DB4Shim's encrypted databases and record logs, run
// against the engine stand-in.
//-------------------------------------------------------
public class DB4ShimEncryptLogTests : ShimTestBase
{
	short CreateEncrypted(string strName, string strPassword, string strRecLog = "")
	{
		short rc;
		shim.CreateDatabaseEncrypt(P(strName), 4, 32, 0, 0, 0, 512, 0, 0, 2, DB4COMPRESSTYPE.NORMAL, strPassword, strRecLog, 0, out rc, "");
		return rc;
	}

	short CreateLogging(string strName, string strRecLog)
	{
		short rc;
		shim.CreateDatabaseRecordLogging(P(strName), 4, 32, 0, 0, 512, 0, 0, 2, DB4COMPRESSTYPE.NORMAL, strRecLog, 0, out rc, "");
		return rc;
	}

	short OpenWith(string strName, string strToken)
	{
		uint dwKeyLth;
		short rc;
		shim.Open(P(strName), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, 0, strToken, out rc, "");
		return rc;
	}

	/// <summary>
	/// A challenge of the file, with its time.
	/// </summary>
	uint Challenge(string strName, out DateTime dt)
	{
		// Asserting OK makes this helper fail on an unencrypted file, which answers NOTENCRYPTED.
		// The issue time is passed back to GetSecToken, which refuses it ten minutes late.
		uint dwChallenge;
		short y, mo, d, h, mi, s, rc;
		shim.GetChallenge(P(strName), out dwChallenge, out y, out mo, out d, out h, out mi, out s, out rc);
		Assert.Equal(OK, rc);
		dt = new DateTime(y, mo, d, h, mi, s);
		return dwChallenge;
	}

	/// <summary>
	/// Sums the password's bytes into a uint and XORs the sum with the challenge. For example,
	/// bytes 1 and 2 sum to 3, and a challenge of 12 gives 12 ^ 3 = 15.
	/// </summary>
	static uint Response(uint dwChallenge, string strPassword)
	{
		uint dwSum = 0;
		foreach (byte b in B(strPassword))
			dwSum += b;
		return dwChallenge ^ dwSum;
	}

	/// <summary>
	/// nKind 0 opens the log of the database named by strPath, 1 an archive, and any other value a
	/// log file read disconnected. The ASCII name written back is dwChars long: the log path for a
	/// database, or the database path for an archive or disconnected log. A null pStart reads from
	/// the first entry.
	/// </summary>
	unsafe short OpenLog(int nKind, string strPath, SDateTime* pStart, out string strName)
	{
		byte* p = stackalloc byte[512];
		uint dwChars;
		short rc;
		SDateTime dt;
		if (nKind == 0)
			shim.OpenRecordLog(strPath, pStart, p, out dwChars, 512, &dt, "", out rc, "");
		else if (nKind == 1)
			shim.OpenRecordLogArchive(strPath, pStart, p, out dwChars, 512, &dt, "", out rc, "");
		else
			shim.OpenRecordLogDisconnected(strPath, 4096, pStart, p, out dwChars, 512, &dt, "", out rc, "");
		strName = Encoding.ASCII.GetString(p, (int) dwChars);
		if (rc == OK)
			Assert.True(Math.Abs((DateTime.UtcNow - new DateTime(dt.nYear, dt.nMonth, dt.nDay, dt.nHour, dt.nMinute, dt.nSecond)).TotalMinutes) < 5);
		return rc;
	}

	/// <summary>
	/// The next log entry as "op:data/user data", or null.
	/// </summary>
	unsafe string NextEntry(out short rc)
	{
		// Each entry holds the operation letter in byte 0, the data length in bytes 1 to 4 and the
		// user data length in bytes 5 to 8, followed by the data and then the user data. For
		// "A:k001a/u1" the lengths are 5 and 2, so dwLth must be 9 + 5 + 2 = 16. Any code but OK,
		// EOF included, gives null.
		byte* p = stackalloc byte[256];
		uint dwLth;
		SDateTime dt;
		shim.NextRecordLogRecord(p, out dwLth, 256, &dt, out rc);
		if (rc != OK)
			return null;
		uint dl = *(uint*) (p + 1), ul = *(uint*) (p + 5);
		Assert.Equal(9 + dl + ul, dwLth);
		Assert.Equal(DateTime.UtcNow.Year, dt.nYear);
		return (char) p[0] + ":" + Encoding.ASCII.GetString(p + 9, (int) dl) + "/" + Encoding.ASCII.GetString(p + 9 + dl, (int) ul);
	}

	string NextEntry()
	{
		short rc;
		return NextEntry(out rc);
	}

	/// <summary>
	/// A plain Open of an encrypted file answers ENCRYPTED; the token comes from answering its
	/// challenge and here equals the password.
	/// </summary>
	[Fact]
	public unsafe void EncryptedDatabaseOpensWithTheTokenOfItsChallenge()
	{
		Assert.Equal(OK, CreateEncrypted("a.db4", "secret"));
		Assert.Equal(RC(DB4RETCODES.ENCRYPTED), Open("a.db4"));

		DateTime dt;
		uint dwChallenge = Challenge("a.db4", out dt);
		string strToken = null;
		short nChars, rc;
		shim.GetSecToken(P("a.db4"), dwChallenge, ref dt, Response(dwChallenge, "secret"), ref strToken, out nChars, 64, out rc);
		Assert.Equal(OK, rc);
		Assert.Equal("secret", strToken);

		char* p = stackalloc char[64];
		shim.GetSecToken(P("a.db4"), dwChallenge, (short) dt.Year, (short) dt.Month, (short) dt.Day, (short) dt.Hour, (short) dt.Minute,
			(short) dt.Second, Response(dwChallenge, "secret"), p, out nChars, 64, out rc, "");
		Assert.Equal(OK, rc);
		// "secret" has six letters, so the count of 7 includes the terminator that ends new
		// string(p).
		Assert.Equal(7, nChars);
		Assert.Equal("secret", new string(p));
		// A limit of 3 fails with BUFFERTOOSMALL but still reports the 7 needed, so a caller can
		// size the buffer and retry.
		shim.GetSecToken(P("a.db4"), dwChallenge, (short) dt.Year, (short) dt.Month, (short) dt.Day, (short) dt.Hour, (short) dt.Minute,
			(short) dt.Second, Response(dwChallenge, "secret"), p, out nChars, 3, out rc, "");
		Assert.Equal(RC(DB4RETCODES.BUFFERTOOSMALL), rc);
		Assert.Equal(7, nChars);
		shim.GetSecToken(P("a.db4"), dwChallenge, ref dt, Response(dwChallenge, "guess"), ref strToken, out nChars, 64, out rc);
		Assert.Equal(RC(DB4RETCODES.INVSECTOKEN), rc);
		// The right response with a time ten minutes after the challenge fails with INVCHALRESP,
		// so the time is checked apart from the response.
		DateTime dtLate = dt.AddMinutes(10);
		shim.GetSecToken(P("a.db4"), dwChallenge, ref dtLate, Response(dwChallenge, "secret"), ref strToken, out nChars, 64, out rc);
		Assert.Equal(RC(DB4RETCODES.INVCHALRESP), rc);

		Assert.Equal(OK, OpenWith("a.db4", strToken));
	}

	/// <summary>
	/// A wrong token fails with INVSECTOKEN on both Open and OpenTemp. GetFailedOpenAttempts, given
	/// 16 bytes, then fills 8: two uint Unix-second times, the second within five minutes of now
	/// and never earlier than the first.
	/// </summary>
	[Fact]
	public unsafe void WrongTokenIsCountedAsAFailedOpen()
	{
		CreateEncrypted("a.db4", "secret");
		Create("plain.db4");
		Assert.Equal(RC(DB4RETCODES.INVSECTOKEN), OpenWith("a.db4", "guess"));
		uint dwKeyLth;
		short rc;
		shim.OpenTemp(P("a.db4"), 0, 0, 0, 0, 0, 0, -1, out dwKeyLth, 0, "guess", out rc, "");
		Assert.Equal(RC(DB4RETCODES.INVSECTOKEN), rc);

		uint* a = stackalloc uint[4];
		uint dwLth;
		shim.GetFailedOpenAttempts(P("a.db4"), (byte*) a, out dwLth, 16, out rc, "");
		Assert.Equal(OK, rc);
		Assert.Equal(8u, dwLth);
		Assert.True(Math.Abs((DateTime.UtcNow - DateTime.UnixEpoch.AddSeconds(a[1])).TotalMinutes) < 5);
		Assert.True(a[0] <= a[1]);

		uint dwChallenge;
		short y, mo, d, h, mi, s;
		shim.GetChallenge(P("plain.db4"), out dwChallenge, out y, out mo, out d, out h, out mi, out s, out rc);
		Assert.Equal(RC(DB4RETCODES.NOTENCRYPTED), rc);
	}

	/// <summary>
	/// The current token is required, an unencrypted file is refused even with an empty one, and
	/// afterwards only the new token opens the file.
	/// </summary>
	[Fact]
	public void ChangeSecToken()
	{
		CreateEncrypted("a.db4", "old");
		Create("plain.db4");
		short rc;
		shim.ChangeSecToken(P("a.db4"), "wrong", "new", out rc, "");
		Assert.Equal(RC(DB4RETCODES.INVSECTOKEN), rc);
		shim.ChangeSecToken(P("a.db4"), "old", "new", out rc, "");
		Assert.Equal(OK, rc);
		shim.ChangeSecToken(P("plain.db4"), "", "new", out rc, "");
		Assert.Equal(RC(DB4RETCODES.NOTENCRYPTED), rc);
		Assert.Equal(RC(DB4RETCODES.INVSECTOKEN), OpenWith("a.db4", "old"));
		Assert.Equal(OK, OpenWith("a.db4", "new"));
	}

	/// <summary>
	/// The challenge comes from the database but is answered against its log, whose token starts as
	/// the database password and after the change is only the new one.
	/// </summary>
	[Fact]
	public void SecTokenOfARecordLogFile()
	{
		CreateEncrypted("a.db4", "secret", P("a.log"));
		DateTime dt;
		uint dwChallenge = Challenge("a.db4", out dt);
		string strToken = null;
		short nChars, rc;
		shim.GetSecTokenLogFile(P("a.log"), dwChallenge, ref dt, Response(dwChallenge, "secret"), ref strToken, out nChars, 64, out rc);
		Assert.Equal(OK, rc);
		Assert.Equal("secret", strToken);

		shim.ChangeSecTokenLogFile(P("a.log"), "wrong", "logpw", out rc, "");
		Assert.Equal(RC(DB4RETCODES.INVSECTOKEN), rc);
		shim.ChangeSecTokenLogFile(P("a.log"), "secret", "logpw", out rc, "");
		Assert.Equal(OK, rc);
		shim.GetSecTokenLogFile(P("a.log"), dwChallenge, ref dt, Response(dwChallenge, "secret"), ref strToken, out nChars, 64, out rc);
		Assert.Equal(RC(DB4RETCODES.INVSECTOKEN), rc);
		shim.GetSecTokenLogFile(P("a.log"), dwChallenge, ref dt, Response(dwChallenge, "logpw"), ref strToken, out nChars, 64, out rc);
		Assert.Equal("logpw", strToken);
	}

	/// <summary>
	/// Compress leaves a session on the shim, which CompressNext drives and Close ends.
	/// </summary>
	short CompressEncryption(string strCurrent, string strNew)
	{
		uint dwKeyLth;
		short rc;
		shim.Compress(P("a.db4"), 0, 0, 0, 0, 1, 0, 0, 0, out dwKeyLth, DB4COMPRESSTYPE.NORMAL, 1, "", 0, strCurrent, 1, strNew, 0, out rc, "");
		return rc;
	}

	/// <summary>
	/// Given an empty current token and "pw", Compress encrypts a plain file in one CompressNext
	/// step without a buffer. Afterwards the record is readable only with the new token.
	/// </summary>
	[Fact]
	public unsafe void CompressChangesTheEncryption()
	{
		Create("a.db4");
		Open("a.db4");
		Add("k001a");
		short rc;
		shim.Close(out rc);
		Assert.Equal(OK, CompressEncryption("", "pw"));
		shim.CompressNext(null, 0, out rc);
		Assert.Equal(OK, rc);
		shim.Close(out rc);

		Assert.Equal(RC(DB4RETCODES.ENCRYPTED), Open("a.db4"));
		Assert.Equal(RC(DB4RETCODES.INVSECTOKEN), CompressEncryption("guess", ""));
		Assert.Equal(OK, OpenWith("a.db4", "pw"));
		Assert.Equal("k001a", Get("k001"));
	}

	/// <summary>
	/// SetRecordLogUserData attaches its bytes to each later entry until a length of 0 clears it.
	/// Calls that pass their own user data, as with u2 and u3, use that instead. The Add of k002c,
	/// made with its fourth argument 1, leaves no entry.
	/// </summary>
	[Fact]
	public unsafe void RecordLogHoldsChangesUserDataAndUserRecords()
	{
		Assert.Equal(OK, CreateLogging("a.db4", P("a.log")));
		Open("a.db4");
		short rc;
		fixed (byte* p = B("u1"))
			shim.SetRecordLogUserData(2, p, out rc);
		Add("k001a");
		shim.Update(B("k001b"), 5, 0, 0, 0, out rc);
		shim.Add(B("k002c"), 5, 0, 1, 0, out rc);
		shim.Delete(4, B("k001"), 0, 0, 0, 2, B("u2"), out rc);
		fixed (byte* p = B("hi"))
		{
			shim.AddUserRecord(2, p, out rc);
			Assert.Equal(OK, rc);
			shim.AddUserRecord(2, p, 2, B("u3"), out rc);
			shim.SetRecordLogUserData(0, p, out rc);
		}
		Add("k003d");
		shim.Close(out rc);

		string strName;
		Assert.Equal(OK, OpenLog(0, P("a.db4"), null, out strName));
		Assert.Equal(P("a.log"), strName);
		// The letters are A for add, U for update, D for a delete carrying the key alone and X for
		// a user record.
		Assert.Equal("A:k001a/u1", NextEntry());
		Assert.Equal("U:k001b/u1", NextEntry());
		Assert.Equal("D:k001/u2", NextEntry());
		Assert.Equal("X:hi/u1", NextEntry());
		Assert.Equal("X:hi/u3", NextEntry());
		Assert.Equal("A:k003d/", NextEntry());
		Assert.Null(NextEntry(out rc));
		Assert.Equal(RC(DB4RETCODES.EOF), rc);
		shim.CloseRecordLog(out rc);
		Assert.Equal(OK, rc);

		Create("plain.db4");
		Assert.Equal(RC(DB4RETCODES.RECLOGNOTENABLED), OpenLog(0, P("plain.db4"), null, out strName));
	}

	/// <summary>
	/// A log path already used by another database is refused, and setting logging to its present
	/// state answers RECLOGSTATEEXISTS. With logging off, AddUserRecord answers RECLOGINACTIVE.
	/// </summary>
	[Fact]
	public unsafe void LoggingStateCallsAndTheirRefusals()
	{
		CreateLogging("a.db4", P("a.log"));
		Assert.Equal(RC(DB4RETCODES.RECLOGFILEEXISTS), CreateLogging("b.db4", P("a.log")));
		short rc;
		shim.SetRecordLogging(P("a.db4"), 1, out rc, "");
		Assert.Equal(RC(DB4RETCODES.RECLOGSTATEEXISTS), rc);
		shim.SetRecordLogging(P("a.db4"), 0, out rc, "");
		Assert.Equal(OK, rc);
		Open("a.db4");
		fixed (byte* p = B("hi"))
			shim.AddUserRecord(2, p, out rc);
		Assert.Equal(RC(DB4RETCODES.RECLOGINACTIVE), rc);
		shim.Close(out rc);

		shim.ResetRecordLog(P("a.db4"), P("a.arc"), out rc, "");
		Assert.Equal(OK, rc);
		shim.ResetRecordLog(P("a.db4"), P("a.arc"), out rc, "");
		Assert.Equal(RC(DB4RETCODES.RECLOGARCHIVEEXISTS), rc);
		shim.DetachRecLogFile(P("a.db4"), out rc, "");
		Assert.Equal(OK, rc);
		shim.DetachRecLogFile(P("a.db4"), out rc, "");
		Assert.Equal(RC(DB4RETCODES.RECLOGNOTENABLED), rc);
		shim.SetRecordLogging(P("a.db4"), 1, out rc, "");
		Assert.Equal(RC(DB4RETCODES.RECLOGNOTENABLED), rc);

		// With 0, a missing log file fails; with 1, an existing one fails and a new path succeeds.
		shim.AttachRecLogFile(P("a.db4"), P("none.log"), 0, out rc, "");
		Assert.Equal(RC(DB4RETCODES.UNABLEOPENRECLOG), rc);
		shim.AttachRecLogFile(P("a.db4"), P("a.log"), 1, out rc, "");
		Assert.Equal(RC(DB4RETCODES.RECLOGFILEEXISTS), rc);
		shim.AttachRecLogFile(P("a.db4"), P("b.log"), 1, out rc, "");
		Assert.Equal(OK, rc);
		Open("a.db4");
		Add("k001a");
		shim.Close(out rc);
		// An empty path detaches the log. Attaching b.log again with 0 takes up the existing file,
		// whose k001a entry is still read back.
		shim.AttachRecLogFile(P("a.db4"), "", 0, out rc, "");
		Assert.Equal(OK, rc);
		shim.SetRecordLogging(P("a.db4"), 1, out rc, "");
		Assert.Equal(RC(DB4RETCODES.RECLOGNOTENABLED), rc);
		shim.AttachRecLogFile(P("a.db4"), P("b.log"), 0, out rc, "");
		Assert.Equal(OK, rc);

		string strName;
		OpenLog(0, P("a.db4"), null, out strName);
		Assert.Equal("A:k001a/", NextEntry());
	}

	/// <summary>
	/// After a reset the status is active, enabled, reset and not encrypted, with a buffer size of
	/// 1 &lt;&lt; 20 = 1048576. When the name buffer is too small, dwChars gives the full path
	/// length with no terminator counted.
	/// </summary>
	[Fact]
	public unsafe void RecordLogStatus()
	{
		CreateLogging("a.db4", P("a.log"));
		short rc;
		shim.ResetRecordLog(P("a.db4"), P("a.arc"), out rc, "");
		byte bActive, bEnabled, bReset, bEncrypted;
		uint dwBufSize, dwChars;
		byte* p = stackalloc byte[512];
		SDateTime dt;
		shim.GetRecordLogStatus(P("a.db4"), out bActive, out bEnabled, out dwBufSize, p, out dwChars, 512, out bReset, &dt, out bEncrypted, out rc, "");
		Assert.Equal(OK, rc);
		Assert.Equal(new byte[] { 1, 1, 1, 0 }, new[] { bActive, bEnabled, bReset, bEncrypted });
		Assert.Equal(1u << 20, dwBufSize);
		Assert.Equal(P("a.log"), Encoding.ASCII.GetString(p, (int) dwChars));
		Assert.Equal(DateTime.UtcNow.Year, dt.nYear);
		shim.GetRecordLogStatus(P("a.db4"), out bActive, out bEnabled, out dwBufSize, p, out dwChars, 4, out bReset, &dt, out bEncrypted, out rc, "");
		Assert.Equal(RC(DB4RETCODES.BUFFERTOOSMALL), rc);
		Assert.Equal((uint) P("a.log").Length, dwChars);
	}

	/// <summary>
	/// The reset moves k001a into the archive, so the archive holds only that entry. Reading with
	/// no log open answers RECLOGNOTOPEN.
	/// </summary>
	[Fact]
	public unsafe void ArchiveAndDisconnectedReading()
	{
		CreateLogging("a.db4", P("a.log"));
		Open("a.db4");
		Add("k001a");
		short rc;
		shim.Close(out rc);
		shim.ResetRecordLog(P("a.db4"), P("a.arc"), out rc, "");
		Open("a.db4");
		Add("k002b");
		shim.NextRecordLogRecord(null, out uint dwLth, 0, null, out rc);
		Assert.Equal(RC(DB4RETCODES.RECLOGNOTOPEN), rc);
		shim.Close(out rc);

		string strName;
		Assert.Equal(OK, OpenLog(1, P("a.arc"), null, out strName));
		Assert.Equal(P("a.db4"), strName);
		Assert.Equal("A:k001a/", NextEntry());
		Assert.Null(NextEntry());
		shim.CloseRecordLog(out rc);

		// After the rename, reading b.log disconnected returns the archived entry ahead of the
		// later one and names the renamed database.
		shim.RenameDatabase(P("a.db4"), P("b.db4"), P("b.log"), new[] { P("a.arc") }, 1, out rc, "");
		Assert.Equal(OK, rc);
		Assert.Equal(OK, OpenLog(2, P("b.log"), null, out strName));
		Assert.Equal(P("b.db4"), strName);
		Assert.Equal("A:k001a/", NextEntry());
		Assert.Equal("A:k002b/", NextEntry());
		shim.CloseRecordLog(out rc);

		// A start one minute ahead, with seconds left at zero, skips every entry, so the first
		// read answers EOF.
		DateTime dtLater = DateTime.UtcNow.AddMinutes(1);
		SDateTime dtStart = new SDateTime { nYear = (short) dtLater.Year, nMonth = (sbyte) dtLater.Month, nDay = (sbyte) dtLater.Day,
			nHour = (sbyte) dtLater.Hour, nMinute = (sbyte) dtLater.Minute };
		Assert.Equal(OK, OpenLog(2, P("b.log"), &dtStart, out strName));
		Assert.Null(NextEntry(out rc));
		Assert.Equal(RC(DB4RETCODES.EOF), rc);
		shim.CloseRecordLog(out rc);
		Assert.Equal(RC(DB4RETCODES.UNABLEOPENRECLOG), OpenLog(2, P("none.log"), null, out strName));
	}
}
