// Stand-in for Microsoft.AppCenter (+ .Analytics, + .Crashes): there is no service to send to, so events, errors and
// crash reports are written to standard error, one line each (`appcenter: event ...`, `appcenter: error ...`,
// `appcenter: crash ...`).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> started = new List<Type>();

        // Records the services started; the secret names the app at a service this stand-in has not.
        public static void Start(string appSecret, params Type[] services)
        {
            lock (started)
            {
                started.AddRange(services.Where(s => !started.Contains(s)));
            }
            if (services.Contains(typeof(Crashes.Crashes)))
            {
                Crashes.Crashes.Started();
            }
        }

        internal static void Write(string line)
        {
            Console.Error.WriteLine("appcenter: " + line.Replace('\r', ' ').Replace('\n', ' '));
        }

        internal static string Properties(IDictionary<string, string> properties)
        {
            if (properties == null || properties.Count == 0)
            {
                return "";
            }
            return " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Write("event " + name + AppCenter.Properties(properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public delegate void SentErrorReportEventHandler(object sender, SentErrorReportEventArgs e);

    public delegate void FailedToSendErrorReportEventHandler(object sender, FailedToSendErrorReportEventArgs e);

    // Once started, a crash (an exception nothing caught) is kept in the app's files, as AppCenter keeps it on the
    // device, and its report is sent on the next start, soon after Start: the app's GetErrorAttachments gives the
    // attachments, the report is written as a line and SentErrorReport is raised.
    public static class Crashes
    {
        private static bool watching;

        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        public static event SentErrorReportEventHandler SentErrorReport;

        public static event FailedToSendErrorReportEventHandler FailedToSendErrorReport;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            string line = "error " + exception.GetType().FullName + ": " + exception.Message + AppCenter.Properties(properties);
            if (attachments != null && attachments.Length > 0)
            {
                line += " attachments=" + string.Join(",", attachments.Select(a => a.FileName));
            }
            AppCenter.Write(line);
        }

        private static string PendingCrash
        {
            get { return Path.Combine(Stubs.Hosting.Paths.DataDir, "files", ".appcenter", "crash.txt"); }
        }

        internal static void Started()
        {
            if (!watching)
            {
                watching = true;
                AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(PendingCrash));
                    var exception = (Exception)e.ExceptionObject;
                    File.WriteAllText(PendingCrash, exception.GetType().FullName + ": " + exception.Message);
                };
            }
            if (File.Exists(PendingCrash))
            {
                string crash = File.ReadAllText(PendingCrash);
                File.Delete(PendingCrash);
                Stubs.Hosting.Device.Post(() => SendReport(crash));
            }
        }

        private static void SendReport(string crash)
        {
            string line = "crash " + crash;
            IEnumerable<ErrorAttachmentLog> attachments = GetErrorAttachments?.Invoke(new ErrorReport());
            if (attachments != null)
            {
                line += " attachments=" + string.Join(",", attachments.Select(a => a.FileName + " (" + a.Text.Length + " chars)"));
            }
            AppCenter.Write(line);
            SentErrorReport?.Invoke(null, new SentErrorReportEventArgs());
        }
    }

    public class ErrorAttachmentLog
    {
        private ErrorAttachmentLog(string text, string fileName)
        {
            Text = text;
            FileName = fileName;
        }

        internal string Text { get; }

        internal string FileName { get; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog(text, fileName);
        }
    }

    public class ErrorReport
    {
        internal ErrorReport()
        {
        }
    }

    public class SentErrorReportEventArgs : EventArgs
    {
        internal SentErrorReportEventArgs()
        {
        }
    }

    public class FailedToSendErrorReportEventArgs : EventArgs
    {
        internal FailedToSendErrorReportEventArgs()
        {
        }
    }
}
