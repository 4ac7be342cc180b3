/*
 * Static telemetry entry point used by ImTelemetryClient. Enabled starts true and only
 * TrackException reads it, calling Flush for a non-null exception; SetUser, TrackEvent and Flush
 * have empty bodies.
 */
using System;
using System.Collections.Generic;

namespace HeliumConverter64.Classes
{
    /// <summary>
    /// Telemetry helper; tracking calls are currently no-ops.
    /// </summary>
    public static class Telemetry
    {
        private const string TelemetryKey = "YOUR_TELEMETRY_KEY";
        public static bool Enabled { get; set; } = true;

        public static void SetUser(string user)
        {
        }

        public static void TrackEvent(string key, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
        }

        public static void TrackException(Exception ex, Dictionary<string, string> props)
        {
            if (ex != null && Enabled)
            {
                Flush();
            }
        }

        internal static void Flush()
        {
        }
    }
}
