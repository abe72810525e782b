/*
 * Tests for Messenger: listeners are keyed by GMsgID and by delegate signature, and Broadcast with
 * 0 to 4 arguments reaches only listeners of the matching signature. A second test checks adding
 * twice, removing, and the warning logged through LSLog on a signature mismatch.
 */
using System.Collections.Generic;
using Xunit;

public class MessengerTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test starts with an empty messenger and list.
    /// </summary>
    private readonly Messenger m_messenger = new Messenger();
    private readonly List<string> m_listGot = new List<string>();

    [Fact]
    public void BroadcastCallsTheListenersOfItsSignature()
    {
        m_messenger.AddListener(GMsgID.GMsg_Pay_Fail, () => m_listGot.Add("0"));
        m_messenger.AddListener<int>(GMsgID.GMsg_Pay_Success, a => m_listGot.Add("1 " + a));
        m_messenger.AddListener<int, string>(GMsgID.GMsg_Share_Success, (a, b) => m_listGot.Add("2 " + a + b));
        m_messenger.AddListener<int, string, bool>(GMsgID.GMsg_Share_Fail, (a, b, c) => m_listGot.Add("3 " + a + b + c));
        m_messenger.AddListener<int, string, bool, char>(GMsgID.GMsg_Voice_Error, (a, b, c, d) => m_listGot.Add("4 " + a + b + c + d));

        m_messenger.Broadcast(GMsgID.GMsg_Pay_Fail);
        m_messenger.Broadcast(GMsgID.GMsg_Pay_Success, 1);
        m_messenger.Broadcast(GMsgID.GMsg_Share_Success, 1, "b");
        m_messenger.Broadcast(GMsgID.GMsg_Share_Fail, 1, "b", true);
        m_messenger.Broadcast(GMsgID.GMsg_Voice_Error, 1, "b", true, 'd');

        Assert.Equal(new[] { "0", "1 1", "2 1b", "3 1bTrue", "4 1bTrued" }, m_listGot);
    }

    [Fact]
    public void TwiceAddedRunsOnceOtherSignatureWarnsRemovedIsNotCalled()
    {
        var listWarnings = new List<object>();
        // The warning assert depends on LSLog's static callback and flag, so they are set here
        // rather than left from another test.
        LSLog.DelegateWaringCallback = listWarnings.Add;
        LSLog.bWarningEnable = true;
        Callback<int> kept = a => m_listGot.Add("kept " + a);
        Callback<int> removed = a => m_listGot.Add("removed");
        Callback<int> removedAll = a => m_listGot.Add("removedAll");
        Callback<int> once = null;
        // once is declared as null first so the lambda can name itself and remove itself during
        // the broadcast.
        once = a => { m_listGot.Add("once"); m_messenger.RemoveListener(GMsgID.GMsg_Pay_Success, once); };
        m_messenger.AddListener(GMsgID.GMsg_Pay_Success, once);
        m_messenger.AddListener(GMsgID.GMsg_Pay_Success, kept);
        m_messenger.AddListener(GMsgID.GMsg_Pay_Success, kept);
        // A string listener on an id that has int listeners is the signature mismatch behind the
        // one expected warning; it never runs.
        m_messenger.AddListener<string>(GMsgID.GMsg_Pay_Success, s => m_listGot.Add("string"));
        m_messenger.AddListener(GMsgID.GMsg_Pay_Success, removed);
        m_messenger.AddListener(GMsgID.GMsg_Pay_Success, removedAll);
        m_messenger.RemoveListener(GMsgID.GMsg_Pay_Success, removed);
        m_messenger.RemoveListenerAll(GMsgID.GMsg_Pay_Success, removedAll);

        // Expected: once runs, and kept runs once though it was added twice; removed, removedAll
        // and the string listener do not run.
        m_messenger.Broadcast(GMsgID.GMsg_Pay_Success, 2);

        // once removed itself while called: the listener after it still runs.
        Assert.Equal(new[] { "once", "kept 2" }, m_listGot);
        Assert.Equal(new object[] { "Broadcasting message \"GMsg_Pay_Success\" but listeners have a different signature than the broadcaster." }, listWarnings);
    }
}
