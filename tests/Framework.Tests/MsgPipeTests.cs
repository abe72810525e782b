/*
 * Tests for the IMsgPipe tree. Node subclasses it to reach the protected up and down calls and the
 * parent and child fields. Each test builds a small tree, registers handlers by delegate or by
 * method name, sends a message and checks the order of entries in one shared list. Down dispatch
 * runs a node's own handler, then its children in plug-in order, depth first, and stops at the
 * first handler that leaves the message taken; up dispatch climbs through the parents.
 */
using System.Collections.Generic;
using Xunit;

// LSLog is static: the tests that set its callbacks and switches must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A caller's node: ThrowMsg_Up/ThrowMsg_Down are protected, and by-name handlers are public methods.
/// </summary>
public class Node : IMsgPipe
{
    private readonly string m_strName;
    private readonly List<string> m_listGot;

    public Node(string strName, List<string> listGot)
    {
        m_strName = strName;
        m_listGot = listGot;
    }

    public IMsgPipe Parent { get { return m_pParentPipe; } }
    /// <summary>
    /// A node that never had a child can have a null child list, which counts as zero.
    /// </summary>
    public int ChildCount { get { return null == m_listChilePipe ? 0 : m_listChilePipe.Count; } }

    public bool Up(int msgId) { return ThrowMsg_Up(msgId); }
    public void Up<T>(int msgId, T arg) { ThrowMsg_Up(msgId, arg); }
    public bool Down(int msgId) { return ThrowMsg_Down(msgId); }

    public MsgCallback Take() { return () => m_listGot.Add(m_strName); }
    /// <summary>
    /// Take leaves the message marked as handled, which stops dispatch; Pass clears the flag with
    /// SetDoEventReturnFlag(false), so dispatch goes on.
    /// </summary>
    public MsgCallback Pass() { return () => { m_listGot.Add(m_strName); SetDoEventReturnFlag(false); }; }

    public void OnHello(string text) { m_listGot.Add(m_strName + ".OnHello " + text); }
    public void OnHi() { m_listGot.Add(m_strName + ".OnHi"); }
    public void OnPass() { m_listGot.Add(m_strName + ".OnPass"); SetDoEventReturnFlag(false); }
}

public class MsgPipeTests
{
    private readonly List<string> m_listGot = new List<string>();
    private readonly List<object> m_listErrors = new List<object>();

    /// <summary>
    /// Every node writes into the same list, so one assert checks the order across the whole tree.
    /// </summary>
    private Node N(string strName) { return new Node(strName, m_listGot); }

    [Fact]
    public void PlugInMovesANodeAndPullOutNeedsTheParent()
    {
        Node a = N("a"), b = N("b"), child = N("child");
        a.PlugInMsgPipe(child);
        // Plugging child into b takes it out of a; the second call still leaves b with one child,
        // and a null child is ignored.
        b.PlugInMsgPipe(child);
        b.PlugInMsgPipe(child);
        a.PlugInMsgPipe(null);
        Assert.Same(b, child.Parent);
        Assert.Equal(0, a.ChildCount);
        Assert.Equal(1, b.ChildCount);

        // Pulling out from a node that is not the parent, or pulling out null, changes nothing.
        a.PullOutMsgPipe(child);
        a.PullOutMsgPipe(null);
        Assert.Same(b, child.Parent);

        b.PullOutMsgPipe(child);
        Assert.Null(child.Parent);
        Assert.Equal(0, b.ChildCount);
    }

    [Fact]
    public void DownRunsOwnHandlerThenChildrenInOrderUntilOneTakesIt()
    {
        Node root = N("root"), c1 = N("c1"), c2 = N("c2"), c3 = N("c3"), g = N("g");
        root.PlugInMsgPipe(c1);
        root.PlugInMsgPipe(c2);
        root.PlugInMsgPipe(c3);
        c1.PlugInMsgPipe(g);
        root.RegisterMsg(1, root.Pass());
        c1.RegisterMsg(1, c1.Pass());
        c2.RegisterMsg(1, c2.Take());
        c3.RegisterMsg(1, c3.Take());
        g.RegisterMsg<int>(5, v => m_listGot.Add("g " + v));
        c2.RegisterMsg<int>(5, v => m_listGot.Add("c2 " + v));

        // Message 1: root passes, c1 passes, g has no handler, and c2 takes it, so c3 is never
        // called.
        root.ProcessMsg(1);
        // A grandchild that takes a message stops the walk and is reported to the caller.
        Assert.True(root.ProcessMsg(5, 7));

        // Message 5: root and c1 have no handler, g takes 7 first, and c2's handler never runs.
        Assert.Equal(new[] { "root", "c1", "c2", "g 7" }, m_listGot);
    }

    [Fact]
    public void HandlerOfOtherArgumentTypesIsLoggedAndSkipped()
    {
        LSLog.DelegateErrorCallback = m_listErrors.Add;
        Node root = N("root"), c1 = N("c1"), c2 = N("c2");
        root.PlugInMsgPipe(c1);
        root.PlugInMsgPipe(c2);
        // c1's handler expects long while 7 is sent as int, so the conversion fails, the error is
        // logged and the walk moves on to c2.
        c1.RegisterMsg<long>(3, v => m_listGot.Add("c1"));
        c2.RegisterMsg<int>(3, v => m_listGot.Add("c2 " + v));

        root.ProcessMsg(3, 7);

        Assert.Equal(new[] { "c2 7" }, m_listGot);
        Assert.Equal(new object[] { "msgId:3 callback<T> convert failed" }, m_listErrors);
    }

    [Fact]
    public void EveryArityGoesDownToAChildAndUpToTheParent()
    {
        Node root = N("root"), child = N("child");
        root.PlugInMsgPipe(child);
        child.RegisterMsg(10, () => m_listGot.Add("down0"));
        child.RegisterMsg<int>(11, a => m_listGot.Add("down1 " + a));
        child.RegisterMsg<int, string>(12, (a, b) => m_listGot.Add("down2 " + a + b));
        child.RegisterMsg<int, string, bool>(13, (a, b, c) => m_listGot.Add("down3 " + a + b + c));
        child.RegisterMsg<int, string, bool, char>(14, (a, b, c, d) => m_listGot.Add("down4 " + a + b + c + d));
        root.RegisterMsg(20, () => m_listGot.Add("up0"));
        root.RegisterMsg<int>(21, a => m_listGot.Add("up1 " + a));
        root.RegisterMsg<int, string>(22, (a, b) => m_listGot.Add("up2 " + a + b));
        root.RegisterMsg<int, string, bool>(23, (a, b, c) => m_listGot.Add("up3 " + a + b + c));
        root.RegisterMsg<int, string, bool, char>(24, (a, b, c, d) => m_listGot.Add("up4 " + a + b + c + d));

        root.ProcessMsg(10);
        root.ProcessMsg(11, 1);
        root.ProcessMsg(12, 1, "b");
        root.ProcessMsg(13, 1, "b", true);
        root.ProcessMsg(14, 1, "b", true, 'd');
        // MDD_UP sends the child's ProcessMsg to its parent; calls without direction go down.
        child.ProcessMsg(20, direction: MsgDispatchDir.MDD_UP);
        child.ProcessMsg(21, 1, direction: MsgDispatchDir.MDD_UP);
        child.ProcessMsg(22, 1, "b", direction: MsgDispatchDir.MDD_UP);
        child.ProcessMsg(23, 1, "b", true, direction: MsgDispatchDir.MDD_UP);
        child.ProcessMsg(24, 1, "b", true, 'd', direction: MsgDispatchDir.MDD_UP);

        Assert.Equal(new[] { "down0", "down1 1", "down2 1b", "down3 1bTrue", "down4 1bTrued",
            "up0", "up1 1", "up2 1b", "up3 1bTrue", "up4 1bTrued" }, m_listGot);
    }

    [Fact]
    public void ThrowUpClimbsFromTheParentAndThrowDownStartsAtTheChildren()
    {
        Node root = N("root"), mid = N("mid"), leaf = N("leaf");
        root.PlugInMsgPipe(mid);
        mid.PlugInMsgPipe(leaf);
        leaf.RegisterMsg(4, leaf.Take());
        mid.RegisterMsg(4, mid.Pass());
        root.RegisterMsg(4, root.Take());

        // Up starts at the parent, so leaf's own handler is skipped: mid passes, root takes and
        // true is returned. Down skips root's own handler: mid passes again and leaf takes it.
        Assert.True(leaf.Up(4));
        Assert.True(root.Down(4));

        Assert.Equal(new[] { "mid", "root", "mid", "leaf" }, m_listGot);
    }

    [Fact]
    public void SwitchUp2DownOffersOtherChildrenButNotTheSender()
    {
        Node root = N("root"), a = N("a"), b = N("b");
        root.PlugInMsgPipe(a);
        root.PlugInMsgPipe(b);
        a.RegisterMsg(6, a.Take());
        b.RegisterMsg(6, b.Take());

        // Without the switch the message climbs to root, which has no handler, so nothing runs.
        a.Up(6);
        Assert.Empty(m_listGot);

        // With the switch on, root offers the message to its other children; b takes it, and a,
        // the sender, is not called again.
        root.SetSwitchUp2Down(true);
        a.Up(6);
        Assert.Equal(new[] { "b" }, m_listGot);
    }

    [Fact]
    public void MethodRegisteredByNameRunsWhenTheMessageReachesItsNode()
    {
        Node root = N("root"), child = N("child");
        root.PlugInMsgPipe(child);
        // OnHello takes the string sent with message 9; OnHi takes no argument.
        child.RegisterMsg(9, "OnHello");
        root.RegisterMsg(8, "OnHi");

        root.ProcessMsg(9, "there");
        child.Up(8);

        Assert.Equal(new[] { "child.OnHello there", "root.OnHi" }, m_listGot);
    }

    [Fact]
    public void ByNameKeepsTheFirstKnownNameYieldsToADelegateAndCanPassOn()
    {
        Node root = N("root"), c1 = N("c1"), c2 = N("c2");
        root.PlugInMsgPipe(c1);
        root.PlugInMsgPipe(c2);
        // NoSuchMethod is not found, so OnPass is kept and the later OnHi is not used; OnPass
        // passes the message on to c2.
        c1.RegisterMsg(9, "NoSuchMethod");
        c1.RegisterMsg(9, "OnPass");
        c1.RegisterMsg(9, "OnHi");
        c2.RegisterMsg(9, "OnHi");
        // c2 has both a name and a delegate for 9; the delegate runs and OnHi does not.
        c2.RegisterMsg(9, c2.Take());

        root.ProcessMsg(9);

        Assert.Equal(new[] { "c1.OnPass", "c2" }, m_listGot);
    }
}
