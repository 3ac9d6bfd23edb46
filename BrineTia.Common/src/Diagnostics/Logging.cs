/*
 * Writes tab-separated diagnostic entries to a daily text file in the machine-wide application
 * data folder. Each public method reads the stack frame one level up to find its caller. It then
 * hands the formatted entry to zzLogEntry, which appends it to a shared buffer under mLogLock and
 * flushes at once. A failed write leaves the rest of the buffer in place and enables a 200 ms
 * timer that retries from its own thread. Trace entries are dropped unless InitializeLogging has
 * turned tracing on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Timers;

namespace BrineTia.Common.Diagnostics
{
  public static class Logging
  {
    /// <summary>
    /// Only Trace reads this; until InitializeLogging sets it, trace calls return at once.
    /// </summary>
    private static bool mTracingEnabled = false;

    public static void InitializeLogging(bool enableTracing = false)
    {
      mTracingEnabled = enableTracing;
    }

    /// <summary>
    /// NoInlining keeps this method in its own stack frame; if it were inlined, frame 1 below would
    /// be the caller's caller.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void LogInformation(string message)
    {
      var stackTrace = new System.Diagnostics.StackFrame(1, true);
      var method = stackTrace.GetMethod();
      string assembly = zzAssembly(method);
      string callerName = zzMethodStr(method);
      zzLogEntry("Information", assembly, callerName, message, "");
    }

    /// <summary>
    /// Keeps the first two comma-separated parts of the full assembly name, so "Name, Version=x,
    /// Culture=..." becomes "Name(x)".
    /// </summary>
    private static string zzAssembly(MethodBase method)
    {
      var apps = method.DeclaringType.Assembly.FullName.Split(',');
      string result = "";
      if (apps.Length >= 1) result += apps[0].Trim();
      if (apps.Length >= 2) result += "(" + apps[1].Replace("Version=", "").Trim() + ")";
      return result;
    }

    private static string zzMethodStr(MethodBase method, string name = "")
    {
      // A non-empty name replaces the method name, which is how event names are placed in the
      // caller's type.
      return string.Join(".", method.DeclaringType.Namespace, method.DeclaringType.Name, name != "" ? name : method.Name);
    }

    /// <summary>
    /// Returns the same exception so callers can write throw ex.LogException(...); only the short
    /// type name and ex.Message are written.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static Exception LogException(this Exception ex, params object[] variableValues)
    {
      System.Diagnostics.StackFrame stackTrace = new System.Diagnostics.StackFrame(1, true);
      MethodBase method = stackTrace.GetMethod();
      string assembly = zzAssembly(method);
      string callerName = zzMethodStr(method);
      zzLogEntry(ex.GetType().Name, assembly, callerName, ex.Message, zzInfo(variableValues));
      return ex;
    }

    /// <summary>
    /// After the exception entry, adds one Event entry per subscriber in invocation order, or one "
    /// == null" entry when evt has none.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static Exception LogEventException(Exception ex, string eventName, EventHandler evt, params object[] variableValues)
    {
      System.Diagnostics.StackFrame stackTrace = new System.Diagnostics.StackFrame(1, true);
      MethodBase method = stackTrace.GetMethod();
      string assembly = zzAssembly(method);
      string callerName = zzMethodStr(method);
      string eventNameStr = zzMethodStr(method, eventName);
      zzLogEntry(ex.GetType().Name, assembly, callerName, ex.Message, zzInfo(variableValues));
      if (evt == null)
      {
        zzLogEntry("Event", assembly, "EventHandler " + eventNameStr, " == null");
        return ex;
      }
      Delegate[] handlers = evt.GetInvocationList();
      for (int i = 0; i < handlers.Count(); i++)
        zzLogEntry("Event", assembly, "EventHandler " + eventNameStr, " += " + zzMethodStr(handlers.ElementAt(i).GetMethodInfo()));
      return ex;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static Exception LogEventException<T>(Exception ex, string eventName, EventHandler<T> evt, params object[] variableValues)
    {
      System.Diagnostics.StackFrame stackTrace = new System.Diagnostics.StackFrame(1, true);
      MethodBase method = stackTrace.GetMethod();
      string assembly = zzAssembly(method);
      string callerName = zzMethodStr(method);
      string eventNameStr = zzMethodStr(method, eventName);
      zzLogEntry(ex.GetType().Name, assembly, callerName, ex.Message, zzInfo(variableValues));
      if (evt == null)
      {
        zzLogEntry("Event", assembly, "EventHandler<" + typeof(T).Name + "> " + eventNameStr, " == null");
        return ex;
      }
      Delegate[] handlers = evt.GetInvocationList();
      for (int i = 0; i < handlers.Count(); i++)
        zzLogEntry("Event", assembly, "EventHandler<" + typeof(T).Name + "> " + eventNameStr, " += " + zzMethodStr(handlers.ElementAt(i).GetMethodInfo()));
      return ex;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void Trace(string traceMessage, params object[] variableValues)
    {
      if (!mTracingEnabled) return;
      System.Diagnostics.StackFrame stackTrace = new System.Diagnostics.StackFrame(1, true);
      var method = stackTrace.GetMethod();
      string assembly = zzAssembly(method);
      string callerName = zzMethodStr(method);
      zzLogEntry("Trace", assembly, callerName, traceMessage, zzInfo(variableValues));
    }

    /// <summary>
    /// Arguments are read as name/value pairs: ("id", 5, "extra") gives id='5',extra. A null name
    /// or value is written as an empty string.
    /// </summary>
    private static string zzInfo(params object[] variableValues)
    {
      var values = new List<string>();
      // Integer division counts whole pairs; with five arguments that is two pairs, and the fifth
      // is added bare below.
      int variablesCount = variableValues.Length / 2;
      for (int i = 0; i < variablesCount; i++)
        values.Add(Convert.ToString(variableValues[i * 2]) + "=" + Str.Quote(Convert.ToString(variableValues[i * 2 + 1]), '\''));
      if (variableValues.Length % 2 == 1)
        values.Add(Convert.ToString(variableValues[variableValues.Length - 1]));
      return string.Join(",", values);
    }

    private static void zzLogEntry(string entryType, string assembly, string callerName, string message, string info = "")
    {
      // Columns are short date, short time, Windows user, machine name, entry type, assembly,
      // caller, message and info.
      string entryLine = string.Join("\t", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(), WindowsIdentity.GetCurrent().Name, Environment.MachineName,
        entryType, assembly, callerName, message, info);
      // The timer thread also flushes this List, so adding and flushing share one lock.
      lock (mLogLock)
      {
        zzLogBuffer().Add(entryLine);
        zzFlushLogBuffer();
      }
    }

    private static readonly object mLogLock = new object();
    private static List<string> mLogBuffer;
    /// <summary>
    /// zzFlushLogBuffer reads mLogBuffer directly; that holds because every flush comes after a
    /// call to this.
    /// </summary>
    private static List<string> zzLogBuffer()
    {
      if (mLogBuffer == null) mLogBuffer = new List<string>();
      return mLogBuffer;
    }

    private static Timer mTimer;
    /// <summary>
    /// A new System.Timers.Timer starts disabled and repeats every 200 ms while enabled.
    /// </summary>
    private static Timer zzTimer()
    {
      if (mTimer == null)
      {
        mTimer = new Timer();
        mTimer.Interval = 200;
        mTimer.Elapsed += MTimer_Elapsed;
      }
      return mTimer;
    }

    private static void MTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
      lock (mLogLock)
      {
        zzFlushLogBuffer();
      }
    }

    private static void zzFlushLogBuffer()
    {
      // The timer stays off unless a write fails, so it runs only while a backlog waits.
      zzTimer().Enabled = false;
      while (mLogBuffer.Count != 0)
      {
        if (!zzWriteLogBufferLine())
        {
          zzTimer().Enabled = true;
          return;
        }
      };
    }

    /// <summary>
    /// Removes the oldest line only after WriteLine returns; any exception returns false with that
    /// line still buffered. The file name is taken per line, so a backlog that crosses midnight
    /// lands in the new day's file.
    /// </summary>
    private static bool zzWriteLogBufferLine()
    {
      try
      {
        if (!Directory.Exists(zzLogFileFolder())) Directory.CreateDirectory(zzLogFileFolder());
        using (StreamWriter sw = new StreamWriter(CurrentLogFileName(), true))
        {
          sw.WriteLine(mLogBuffer[0]);
          mLogBuffer.RemoveAt(0);
        }
        return true;
      }
      catch
      {
        return false;
      }
    }

    private static string zzLogFileFolder()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BrineTia", "Diagnostics");
    }

    public static string CurrentLogFileName()
    {
      // One file per local day, named Log_ plus the date in yyyy-MM-dd form.
      return Path.Combine(zzLogFileFolder(), "Log_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
    }
  }
}
