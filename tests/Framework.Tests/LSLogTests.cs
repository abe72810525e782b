/*
 * Tests for LSLog's static switches and callbacks. Each test resets the tag triggers with
 * InitLogTrigger and sets the warning and record flags to known values. It then logs, or parses a
 * LogTrigger XML file, and checks which messages reached the list-backed callbacks or which
 * switches changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class LSLogTests
{
    private static void Parse(string strXml)
    {
        // ParseLogTrigger reads a path, so the XML goes through a temporary file; the finally
        // deletes it even in the tests that expect parsing to throw.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, strXml);
        try
        {
            LSLog.ParseLogTrigger(path);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void LogsReachTheirCallbackOnlyWhileSwitchedOn()
    {
        var listLogs = new List<object>();
        var listWarnings = new List<object>();
        var listErrors = new List<object>();
        var listExceptions = new List<Exception>();
        LSLog.DelegateLogCallback = listLogs.Add;
        LSLog.DelegateWaringCallback = listWarnings.Add;
        LSLog.DelegateErrorCallback = listErrors.Add;
        LSLog.DelegateExceptionCallback = (obj, ex) => listExceptions.Add(ex);
        // After InitLogTrigger the test expects the Test tag on and UI off, so "ui off" is dropped
        // and "test on" is kept.
        LSLog.InitLogTrigger();
        LSLog.bWarningEnable = false;

        LSLog.Log(LSLogTag.UI, "ui off");
        LSLog.Log(LSLogTag.Test, "test on");
        LSLog.SetLogTrigger(LSLogTag.UI, true);
        LSLog.LogFormat(LSLogTag.UI, "ui {0}", 1);
        LSLog.LogWarning("warning off");
        LSLog.bWarningEnable = true;
        LSLog.LogWarning("warning {0}", 2);
        LSLog.LogError("error");
        LSLog.LogErrorFormat("error {0}", 3);
        LSLog.LogErrorEmphasis("emphasis");
        // Net is still off, so this filtered error is dropped; the UI one is kept with color tags
        // around the tag name and the text.
        LSLog.LogFilterError(LSLogTag.Net, "net off");
        LSLog.LogFilterError(LSLogTag.UI, "ui");
        var exception = new InvalidOperationException();
        LSLog.LogException(exception);

        Assert.True(LSLog.GetLogTrigger(LSLogTag.UI));
        Assert.Equal(new object[] { "test on", "ui 1" }, listLogs);
        Assert.Equal(new object[] { "warning 2" }, listWarnings);
        Assert.Equal(new object[] { "error", "error 3", "<color=orange>emphasis</color>",
            "<color=orange>[UI]</color> <color=#FFFF00>ui</color>" }, listErrors);
        Assert.Equal(new Exception[] { exception }, listExceptions);

        LSLog.DelegateLogCallback = null;
        LSLog.DelegateWaringCallback = null;
        LSLog.DelegateErrorCallback = null;
        LSLog.DelegateExceptionCallback = null;
        // With every callback null these calls must return without throwing, or the test fails.
        LSLog.Log(LSLogTag.UI, "dropped");
        LSLog.LogWarning("dropped");
        LSLog.LogError("dropped");
        LSLog.LogException(exception);
    }

    [Fact]
    public void ParseLogTriggerSetsTheSwitchesInTheFile()
    {
        LSLog.InitLogTrigger();
        LSLog.bWarningEnable = false;
        // Both flags start opposite to the file's values, so the asserts show that parsing set
        // them.
        LSLog.bLogRecord = true;

        Parse("<LogTrigger warning=\"true\" logRecord=\"false\"><tag name=\"UI\" IsOn=\"1\"/><tag name=\"Test\" IsOn=\"0\"/></LogTrigger>");

        Assert.True(LSLog.bWarningEnable);
        Assert.False(LSLog.bLogRecord);
        Assert.True(LSLog.GetLogTrigger(LSLogTag.UI));
        Assert.False(LSLog.GetLogTrigger(LSLogTag.Test));
    }

    [Fact]
    public void ParseLogTriggerIgnoresOtherRootsAndThrowsOnBadValues()
    {
        LSLog.InitLogTrigger();
        LSLog.bWarningEnable = false;

        Parse("<Other warning=\"true\"><tag name=\"UI\" IsOn=\"1\"/></Other>");
        Assert.False(LSLog.bWarningEnable);
        Assert.False(LSLog.GetLogTrigger(LSLogTag.UI));

        // The UI tag before the unknown name is already switched on when the exception escapes.
        Assert.Throws<ArgumentException>(() => Parse("<LogTrigger><tag name=\"UI\" IsOn=\"1\"/><tag name=\"Nope\" IsOn=\"1\"/></LogTrigger>"));
        Assert.True(LSLog.GetLogTrigger(LSLogTag.UI));
        // The warning attribute must be written as true or false; "1" is refused, even though IsOn
        // takes 1 and 0.
        Assert.Throws<FormatException>(() => Parse("<LogTrigger warning=\"1\"/>"));
    }
}
