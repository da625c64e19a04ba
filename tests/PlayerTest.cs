using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh player for each test, with every log line it prints.
/// </summary>
public abstract class PlayerTest : IDisposable
{
    protected readonly List<string> logs = new List<string>();

    protected PlayerTest()
    {
        StandInPlayer.Reset();
        GTMParameters.NotificationAssetsURL = string.Empty;
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Application.logMessageReceived += Record;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Record;
    }

    void Record(string message, string stackTrace, LogType type)
    {
        logs.Add(type + ": " + message);
    }

    /// <summary>
    /// Frames of a tenth of a second for the given simulated time.
    /// </summary>
    protected static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 10); i++)
        {
            StandInPlayer.Step(0.1f);
        }
    }

    /// <summary>
    /// "action value" of each metric of the category that reached the Firebase adapter.
    /// </summary>
    protected List<string> Metrics(string category)
    {
        return logs.Where(l => l.StartsWith("Log: Firebase.LogEvent") && l.Contains("category=" + category + ","))
            .Select(l => Regex.Match(l, @"action=(\w+), label=[^,]*, value=(\w+)"))
            .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToList();
    }
}
