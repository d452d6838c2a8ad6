/*
 * Sends usage telemetry to Application Insights through one static TelemetryClient and records the
 * whole app run as a single request operation. InitializeLogging must be called first: it builds
 * the client once, stamps session, user, version and OS context, and starts the "AppRun"
 * operation. The event, page-view and flush calls go through the null-conditional client, so they
 * do nothing until it is set. ShutdownLogging ends the run, flushes and clears the client; Error
 * logs through Serilog and flushes.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Serilog;
using System;
using System.Threading.Tasks;

namespace MouseLink.Insight
{
    public class AppInsight
    {
        private static string Version;
        public static TelemetryClient Telemetry;
        /// <summary>
        /// Request operation spanning the app run, started in InitializeLogging and stopped and
        /// disposed in ShutdownLogging.
        /// </summary>
        private static IOperationHolder<RequestTelemetry> AppRunTelemetry;

        public static void InitializeLogging(string version,string userId)
        {
            Version = version;
            try
            {
                // A second call keeps the first client, context and run operation; only Version is
                // replaced.
                if (Telemetry == null)
                {
                    Telemetry = new TelemetryClient(new TelemetryConfiguration
                    {
                        ConnectionString = "InstrumentationKey=<instrumentation-key>;IngestionEndpoint=https://westus-0.in.applicationinsights.azure.com/;LiveEndpoint=https://westus.livediagnostics.monitor.azure.com/;ApplicationId=<application-id>"

                    });
                    // A fresh GUID per initialization groups everything sent during this run under
                    // one session.
                    Telemetry.Context.Session.Id = Guid.NewGuid().ToString();
                    Telemetry.Context.User.Id = userId;
                    Telemetry.Context.Component.Version = version;
                    Telemetry.Context.Device.OperatingSystem = HardwareInfo.os;

                    //Start run
                    AppRunTelemetry = Telemetry?.StartOperation<RequestTelemetry>("AppRun");
                    AppRunTelemetry.Telemetry?.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        public static void FirstOpen()
        {
            Telemetry?.TrackEvent("first_open");
        }
        public static void Uninstall()
        {
            Telemetry?.TrackEvent("uninstall");
            // Flush sends buffered items now instead of waiting for the client's next batch.
            Telemetry?.Flush();
        }
        public static void Updating()
        {
            try
            {
                Telemetry?.TrackEvent("updating");
                Telemetry?.Flush();
            }
            catch { }

        }
        public static void Updated()
        {
            try
            {
                Telemetry?.TrackEvent("updated");
                Telemetry?.Flush();
            }
            catch { }

        }

        public static void PageView(string pageName)
        {
            Telemetry?.TrackPageView(pageName);
        }

        public static async Task ShutdownLogging()
        {
            // Flush and dispose telemetry client
            if (Telemetry != null)
            {
                //End run
                AppRunTelemetry.Telemetry.Properties.Add("culture", System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag);
                AppRunTelemetry.Telemetry.Stop();
                try
                {
                    Telemetry?.StopOperation(AppRunTelemetry);
                }
                catch (Exception)
                {
                }
                // Delay
                await Task.Delay(TimeSpan.FromMilliseconds(1000));

                AppRunTelemetry.Dispose();

                Telemetry?.Flush();
                // Give App Insights time to flush in background thread
                System.Threading.Thread.Sleep(2000);
                // The run has ended: a later call finds no client and does nothing.
                Telemetry = null;
            }
        }
        public static void Error(Exception ex,string msg=null)
        {
            try
            {
                // When msg is null, the exception's own message is logged.
                Serilog.Log.Error(ex, msg ?? ex.Message);
                Telemetry?.Flush();
            }
            catch { }
        }
    }
    public class HardwareInfo
    {
        /// <summary>
        /// Falls back to an empty string when the OS version string is null.
        /// </summary>
        public static string os => Environment.OSVersion.VersionString ?? "";   
    }
}
