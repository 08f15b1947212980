using System;
using System.Collections.Generic;
using System.IO;
using ObbeLio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as the host example does, afresh for each test, and drives it the same way.</summary>
public static class Run
{
    public static string Data;
    public static StringWriter Log;

    /// <summary>With data: the program started again on that persistentDataPath (the host's --data).</summary>
    public static GameManagerEx Start(string data = null)
    {
        Engine.Reset();
        AppFacade.Instance.UnLoad();
        Log = new StringWriter();
        Debug.Out = Log;
        if (data == null)
        {
            AndroidJavaObject.Out = TextWriter.Null;
            data = Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid().ToString("N"));
            Program.InstallDownloads();
        }
        Data = data;
        GameManagerEx gm = HostScene.Build(Data);
        Engine.Tick();
        return gm;
    }

    /// <summary>Removes the data folder the test ran on; each test class's Dispose calls it.</summary>
    public static void End()
    {
        if (Data != null && Directory.Exists(Data)) Directory.Delete(Data, true);
        Data = null;
    }

    /// <summary>An Android message, then one frame, as the host's "&lt;method&gt; [argument]" command.</summary>
    public static void Send(string method, string argument = "")
    {
        Assert.True(Engine.SendMessage("RecieveDeviceMsgManager", method, argument), method);
        Engine.Tick();
    }

    public static List<string> Calls => AndroidJavaObject.Calls;
}
