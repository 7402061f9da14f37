/*
 * Checks the rules a newly built DB4Shim keeps when no database has been opened. Record and
 * session calls answer WARN_NOTOPEN and leave the last COM error at zero, and the engine stays
 * unconnected. Calls the shim does not support answer FAIL_INTRNL and record E_NOTIMPL as the last
 * COM error.
 */
using LANNOLOR.DB4CLR;
using Xunit;

//-------------------------------------------------------
// The rules DB4Shim keeps without calling the engine.
//-------------------------------------------------------
public class DB4ShimRuleTests
{
	const short WARN_NOTOPEN = (short) DB4Return.WARN_NOTOPEN;
	const short FAIL_INTRNL = (short) DB4Return.FAIL_INTRNL;
	/// <summary>
	/// The unchecked cast is needed because 0x80004001 is above int.MaxValue, so the HRESULT is
	/// stored as a negative int.
	/// </summary>
	const int E_NOTIMPL = unchecked((int) 0x80004001);

	[Fact]
	public unsafe void SessionCallsWithoutSessionAnswerNotOpen()
	{
		DB4Shim shim = new DB4Shim();
		byte[] aBuf = new byte[16];
		short rc;
		uint dw;
		// The buffer is pinned so the raw pointer stays valid for the pointer-taking calls.
		fixed (byte* p = aBuf)
		{
			shim.Next(p, out dw, 16, 0, out rc);
			Assert.Equal(WARN_NOTOPEN, rc);
			shim.Read(4, new byte[4], p, out dw, 16, 0, out rc);
			Assert.Equal(WARN_NOTOPEN, rc);
			shim.NextRecordLogRecord(p, out dw, 16, null, out rc);
			Assert.Equal(WARN_NOTOPEN, rc);
		}
		shim.Add(new byte[4], 4, 0, 0, 0, out rc);
		Assert.Equal(WARN_NOTOPEN, rc);
		shim.Close(out rc);
		Assert.Equal(WARN_NOTOPEN, rc);

		int hr;
		byte bConnected;
		// Several WARN_NOTOPEN answers came before this, and the last COM error is still 0, so
		// those warnings do not set it.
		shim.GetLastComError(out hr);
		Assert.Equal(0, hr);
		shim.IsEngineConnected(out bConnected);
		Assert.Equal(0, bConnected);
	}

	[Fact]
	public unsafe void UnsupportedCallsFailWithNotImplemented()
	{
		DB4Shim shim = new DB4Shim();
		short rc, n;
		uint dw, dw2;
		int hr;
		shim.ServerStats(null, 0, out dw, out n, 1, out rc, "");
		Assert.Equal(FAIL_INTRNL, rc);
		shim.GetLastComError(out hr);
		Assert.Equal(E_NOTIMPL, hr);

		// A fresh shim is used so that E_NOTIMPL left by ServerStats cannot satisfy the next
		// check.
		shim = new DB4Shim();
		shim.Unload(null, out dw, 0, 2, out dw2, 0, out rc);
		Assert.Equal(FAIL_INTRNL, rc);
		shim.GetLastComError(out hr);
		Assert.Equal(E_NOTIMPL, hr);

		shim = new DB4Shim();
		shim.CloseAllUsers("x", "", out dw, out rc);
		Assert.Equal(FAIL_INTRNL, rc);
		shim.GetLastComError(out hr);
		Assert.Equal(E_NOTIMPL, hr);
	}
}
