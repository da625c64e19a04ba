/*
 * Collects analytics events in memory as tab-separated lines, then appends them to a log file in
 * the persistent data folder on flush or before quit. Init must run before the first flush of a
 * non-empty queue, since the file path stays null until then. Each line holds the UTC time, the
 * current user id, the user properties, and the event's parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace CA.MicroAnalytics
{
    /// <summary>
    /// Queues each event with its time, the user id and the user properties, and appends the queue
    /// to micro_analytics.log in the persistent data folder when flushed.
    /// </summary>
    public class MicroAnalytics : MonoBehaviour
    {
        private const string FILE_NAME = "micro_analytics.log";

        private readonly List<string> queue = new List<string>();

        private readonly Dictionary<string, object> userProperties = new Dictionary<string, object>();

        private string userID = string.Empty;

        private string filePath;

        private bool optOut;

        public void Init()
        {
            this.filePath = Path.Combine(Application.persistentDataPath, FILE_NAME);
        }

        public void SetUserID(string userID)
        {
            this.userID = userID;
        }

        public void SetUserProperty(string name, object value)
        {
            // Setting the same name again overwrites the earlier value.
            this.userProperties[name] = value;
        }

        public void LogEvent(Dictionary<string, object> parameters)
        {
            if (this.optOut)
            {
                return;
            }
            // The properties are formatted now, so each line keeps the values in force when it was
            // logged. For example, user "u1" with {level=3} and parameters {action=buy, value=5}
            // gives time, "u1", "level=3", "action=buy;value=5", separated by tabs.
            this.queue.Add(string.Join("\t", DateTime.UtcNow.ToString("o"), this.userID, Format(this.userProperties), Format(parameters)));
        }

        public void FlushEvents()
        {
            if (this.queue.Count > 0)
            {
                File.AppendAllLines(this.filePath, this.queue);
                Debug.Log("MicroAnalytics: " + this.queue.Count + " events written to " + this.filePath);
                // The queue is cleared only after the append returns, so if the write throws, the
                // events stay queued.
                this.queue.Clear();
            }
        }

        public void BeforeQuit()
        {
            this.FlushEvents();
        }

        /// <summary>
        /// Opting out drops the events still queued and every later one.
        /// </summary>
        public void SetOptOut(bool optOut)
        {
            this.optOut = optOut;
            if (optOut)
            {
                this.queue.Clear();
            }
        }

        private static string Format(Dictionary<string, object> values)
        {
            return string.Join(";", values.Select(p => p.Key + "=" + p.Value));
        }
    }
}
