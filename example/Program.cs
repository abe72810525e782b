// The library's one short example: LSLog to the console, switches from LogTrigger.xml, a root
// node with two children that gets one message down and one up, and one Messenger broadcast.
using System;
using System.IO;

LSLog.DelegateLogCallback = msg => Console.WriteLine("log: " + msg);
LSLog.DelegateWaringCallback = msg => Console.WriteLine("warning: " + msg);
LSLog.DelegateErrorCallback = msg => Console.WriteLine("error: " + msg);
LSLog.ParseLogTrigger(Path.Combine(AppContext.BaseDirectory, "LogTrigger.xml"));
LSLog.Log(LSLogTag.UI, "UI logs are on, from LogTrigger.xml");

var root = new Panel("root");
var left = new Panel("left");
var right = new Panel("right");
root.PlugInMsgPipe(left);
root.PlugInMsgPipe(right);

left.RegisterMsg<int>(1, value => Console.WriteLine("left got message 1 down from root: " + value));
root.RegisterMsg(2, "OnText");
root.ProcessMsg(1, 42);
right.Send(2, "hello");

var messenger = new Messenger();
messenger.AddListener<int>(GMsgID.GMsg_Pay_Success, amount => Console.WriteLine("listener got GMsg_Pay_Success: " + amount));
messenger.Broadcast(GMsgID.GMsg_Pay_Success, 100);

class Panel : IMsgPipe
{
    private string m_strName;

    public Panel(string strName)
    {
        m_strName = strName;
    }

    // Registered by name above: runs when message 2 reaches this node.
    public void OnText(string text)
    {
        Console.WriteLine(m_strName + " got message 2 up from a child: " + text);
    }

    public void Send(int msgId, string text)
    {
        ThrowMsg_Up(msgId, text);
    }
}
