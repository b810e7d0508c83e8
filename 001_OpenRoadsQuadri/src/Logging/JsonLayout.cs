/*
 * Formats each log4net event as one JSON object on its own line, giving newline-delimited JSON.
 * The process id and machine name are read once at type load, and the session id is a GUID shared
 * by every instance that can be replaced at run time. Format collects the fixed fields and stamps
 * the UTC time of formatting in round-trip form. It then adds the active design file and a
 * recursively built exception tree when present, and serializes with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Bentley.MstnPlatformNET;
using log4net.Core;
using log4net.Layout;
using Newtonsoft.Json;

namespace OpenRoadsQuadri.Logging
{
    [ExcludeFromCodeCoverage]
    internal class JsonLayout : LayoutSkeleton
    {
        private static readonly int s_processId = Process.GetCurrentProcess().Id;
        private static readonly string s_machineName = Environment.MachineName;

        /// <summary>
        /// Shared by all instances; a value set by RenewProcessSessionId appears on every line
        /// written after the call.
        /// </summary>
        public static string ProcessSessionId { get; private set; } = Guid.NewGuid().ToString();

        public static void RenewProcessSessionId()
        {
            ProcessSessionId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Left empty: no layout options are read, and every field is computed per event in Format.
        /// </summary>
        public override void ActivateOptions()
        {
        }

        public override void Format(TextWriter writer, LoggingEvent e)
        {
            var json = new Dictionary<string, dynamic>
            {
                { "date", string.Format("{0:o}", DateTime.UtcNow) },
                { "level", e.Level.DisplayName },
                { "machineName", s_machineName },
                { "sessionId", ProcessSessionId },
                { "processId", s_processId },
                { "message", e.RenderedMessage }
            };

            // The key is added only when the platform reports an active file, so lines written
            // with no file open omit it.
            var dgnFile = Session.Instance.GetActiveFileName();
            if (dgnFile != null)
            {
                json["dgnFile"] = dgnFile;
            }

            if (e.ExceptionObject != null)
            {
                json.Add("exception", FormatException(e.ExceptionObject));
            }

            writer.Write(JsonConvert.SerializeObject(json) + Environment.NewLine);
        }

        /// <summary>
        /// Recurses through InnerException; for AggregateException it also formats each entry of
        /// InnerExceptions, which Select yields lazily until the serializer enumerates it.
        /// </summary>
        private static Dictionary<string, dynamic> FormatException(Exception e)
        {
            if (e is AggregateException exception)
            {
                return new Dictionary<string, dynamic>
                {
                    { "message", e.Message },
                    { "stackTrace", e.StackTrace },
                    { "innerException", e.InnerException != null ? FormatException(e.InnerException) : null },
                    { "innerExceptions", exception.InnerExceptions.Select(FormatException) },
                    { "type", e.GetType().Name }
                };
            }
            else
            {
                return new Dictionary<string, dynamic>
                {
                    { "message", e.Message },
                    { "stackTrace", e.StackTrace },
                    { "innerException", e.InnerException != null ? FormatException(e.InnerException) : null },
                    { "type", e.GetType().Name }
                };
            }
        }
    }
}
