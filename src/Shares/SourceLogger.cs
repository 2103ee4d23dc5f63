/*
 * Wraps a TraceSource for level-named logging to a file. The two-argument constructor gives the
 * instance its own source with a file listener, and the logging methods write through that source.
 * The one-argument constructor only writes four fixed sample events to a separate local source and
 * closes it, which leaves the instance on a source named "defaultSource" set up by the default
 * TraceSource configuration.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace AlmeVo.Shares
{
    public class SourceLogger
    {
        private string logFile;
        TraceSource _traceSource = new TraceSource("defaultSource");

        /// <summary>
        /// The listener's file is opened, written with the sample events, flushed and closed inside
        /// this constructor, so later calls on this instance never reach logFile.
        /// </summary>
        public SourceLogger(string logFile)
        {
            this.logFile = logFile;
            TraceSource TS1 = new TraceSource("TS1");
            TS1.Switch = new SourceSwitch("sourceSwitch", "All");

            TS1.Listeners.Add(new TextWriterTraceListener(logFile) { Filter = new EventTypeFilter(SourceLevels.Information) });


            TS1.TraceEvent(TraceEventType.Warning, 0, "This is a test of ts1 Warning");
            TS1.TraceInformation("This is a test of ts1 Information");
            TS1.TraceEvent(TraceEventType.Verbose, 0, "This is a test of ts1 Verbose");
            TS1.TraceEvent(TraceEventType.Error, 0, "Oh no! Something happened");

            TS1.Flush();
            TS1.Close();
        }

        public SourceLogger(string logFile, string writeMode)
        {
            this.logFile = logFile;
            _traceSource = new TraceSource("TS1");
            _traceSource.Switch = new SourceSwitch("sourceSwitch", "All");

            FileStream fsLog;
            // Only "create", in any case, creates or truncates the file; null, empty or any other
            // value appends.
            if(!string.IsNullOrEmpty(writeMode) && writeMode.ToLower().Equals("create"))
                fsLog = new FileStream(logFile, FileMode.Create);
            else
                fsLog = new FileStream(logFile, FileMode.Append);

            // An EventTypeFilter at Information passes Information, Warning, Error and Critical
            // and drops Verbose, so Debug output never reaches this file even though the switch is
            // All. The listener keeps the FileStream open until Close.
            _traceSource.Listeners.Add(new TextWriterTraceListener(fsLog) { Filter = new EventTypeFilter(SourceLevels.Information) });

            _traceSource.TraceEvent(TraceEventType.Warning, 0, "This is a test of ts1 Warning");
            _traceSource.TraceInformation("This is a test of ts1 Information");
            _traceSource.TraceEvent(TraceEventType.Verbose, 0, "This is a test of ts1 Verbose");
            _traceSource.TraceEvent(TraceEventType.Error, 0, "Oh no! Something happened");
          
        }


        public void LogInformation(string message, params object[] args)
        {
            if ((_traceSource.Switch.Level & SourceLevels.Information) == SourceLevels.Information)
            {
                _traceSource.TraceInformation(message, args);
            }
        }

        public void Info(string message, params object[] args)
        {
            if ((_traceSource.Switch.Level & SourceLevels.Information) == SourceLevels.Information)
            {
                _traceSource.TraceInformation(message, args);
            }
        }

        public void Debug(string message)
        {
            if ((_traceSource.Switch.Level & SourceLevels.Verbose) == SourceLevels.Verbose)
            {
                _traceSource.TraceEvent(TraceEventType.Verbose, 0, message);
            }
        }

        public void Warn(string message)
        {
            if ((_traceSource.Switch.Level & SourceLevels.Warning) == SourceLevels.Warning)
            {
                _traceSource.TraceEvent(TraceEventType.Warning, 0, message);
            }
        }

        public void Error(string message)
        {
            // SourceLevels.Error covers both the Critical and Error bits, so the mask yields
            // Critical or Error when either is enabled, and the event is then written.
            SourceLevels level = _traceSource.Switch.Level & SourceLevels.Error;
            if (level == SourceLevels.Error || level == SourceLevels.Critical)
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0, message);
            }
        }
       
        /// <summary>
        /// Flushes and closes the source's listeners; call it last, because entries may stay in the
        /// writer's buffer until then.
        /// </summary>
        public void Close()
        {           
            _traceSource.Flush();
            _traceSource.Close();
        }
    }
}
