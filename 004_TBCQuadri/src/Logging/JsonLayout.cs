/*
 * Formats each log4net event as one line of JSON holding the UTC time, level, machine name, a
 * session id, the process id and the rendered message. If the event carries an exception, a nested
 * object built from it is added under "exception". The session id is static and shared by every
 * instance, and RenewProcessSessionId replaces it for all events formatted afterwards.
 */
using log4net.Core;
using log4net.Layout;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

#nullable enable
namespace TBCQuadri.Logging
{
  [ExcludeFromCodeCoverage]
  internal class JsonLayout : LayoutSkeleton
  {
    public static string ProcessSessionId { get; private set; } = Guid.NewGuid().ToString();

    private static readonly int s_processId = Process.GetCurrentProcess().Id;

    private static readonly string s_machineName = Environment.MachineName;

    public static void RenewProcessSessionId() => ProcessSessionId = Guid.NewGuid().ToString();

    public override void ActivateOptions()
    {
    }

    public override void Format(TextWriter writer, LoggingEvent e)
    {
      // The date is taken when Format runs, not from the event, in round-trip "o" form.
      Dictionary<string, object?> dictionary = new Dictionary<string, object?>()
      {
        ["date"] = $"{DateTime.UtcNow:o}",
        ["level"] = e.Level.DisplayName,
        ["machineName"] = JsonLayout.s_machineName,
        ["sessionId"] = JsonLayout.ProcessSessionId,
        ["processId"] = JsonLayout.s_processId,
        ["message"] = e.RenderedMessage
      };
      if (e.ExceptionObject != null)
        dictionary.Add("exception", JsonLayout.FormatException(e.ExceptionObject));
      // Appending a newline keeps exactly one JSON object per line.
      writer.Write(JsonConvert.SerializeObject(dictionary) + Environment.NewLine);
    }

    private static Dictionary<string, object?> FormatException(Exception e)
    {
      var result = new Dictionary<string, object?>
      {
        ["message"] = e.Message,
        ["stackTrace"] = e.StackTrace,
        ["innerException"] = e.InnerException != null ? FormatException(e.InnerException) : null
      };

      if (e is AggregateException aggregateException)
      {
        // Each inner exception is formatted the same way, so nesting of any depth is serialized.
        result["innerExceptions"] = aggregateException.InnerExceptions.Select(FormatException);
      }

      result["type"] = e.GetType().Name;
      return result;
    }
  }
}
