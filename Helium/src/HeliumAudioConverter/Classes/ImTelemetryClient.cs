/*
 * Adapts IImTelemetryClient to the static Telemetry helper. Events are forwarded without metrics,
 * and both error methods go to TrackException, but only ReportError replaces null properties with
 * an empty dictionary first.
 */
using Helium.Abstractions.Interfaces;
using System;
using System.Collections.Generic;

namespace HeliumConverter64.Classes
{
    /// <summary>
    /// IImTelemetryClient implementation backed by the Telemetry helper.
    /// Registered in AppBootstrapper.
    /// </summary>
    public class ImTelemetryClient : IImTelemetryClient
    {
		public void TrackEvent(string key, Dictionary<string, string> props)
        {
            Telemetry.TrackEvent(key, props, null);
        }

        public void TrackError(Exception exception, Dictionary<string, string> props)
        {
            Telemetry.TrackException(exception, props);
        }

        public void ReportError(Exception exception, Dictionary<string, string> props)
        {
            if (props == null)
            {
                props = new Dictionary<string, string>();
            }
            Telemetry.TrackException(exception, props);
        }
    }
}
