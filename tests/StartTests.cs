/*
 * Runs the whole program through Program.Main, then checks that an interstitial fetch reached
 * Facebook and micro_analytics.log, that Unity Analytics flushed, and that no error was logged.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : PlayerTest
{
    [Fact]
    public void TheStartRunsFramesPauseAndQuitWithNoError()
    {
        Program.Main(new string[0]);

        Assert.Contains("Log: FB.LogAppEvent(IronSource_Interstitial, null, {action=Fetched, label=, value=0})", logs);
        Assert.Contains("Log: UnityAnalytics.FlushEvents()", logs);
        Assert.Contains("Fetched", File.ReadAllText(Path.Combine(Application.persistentDataPath, "micro_analytics.log")));
        Assert.DoesNotContain(logs, l => l.StartsWith("Error"));
    }
}
