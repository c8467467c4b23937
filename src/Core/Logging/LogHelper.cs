/*
 * Formats log messages for one class and passes them, with a severity and the class name, to the
 * static Logger, and keeps a set of log listeners keyed by name. A LogHelper is built from a full
 * class name and sends that name as the source of its writes. Each severity has plain,
 * conditional, exception and file-and-line variants. The Method and Scope variants return
 * IDisposable objects that write an opening line when created and a closing line with the elapsed
 * time when disposed, so they are meant to wrap a block in a using statement.
 * LogListenerCollection stores listeners in a ConcurrentDictionary keyed by Name, so each name can
 * appear only once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using IXVEVO.PdsmqOldManaged.Common;

namespace IXVEVO.PdsmqOldManaged.Core.Logging
{
    // http://stackoverflow.com/questions/5038032/caller-context-full-path-and-method-name-in-c

    [DebuggerStepThrough]
    public sealed class LogHelper
    {
        /// <summary>
        /// Passed as the source argument to Logger.Write by the message methods; Data and the
        /// method/scope helpers pass null there instead.
        /// </summary>
        private string FullClassName { get; set; }
        /// <summary>
        /// Used only by ToClassAndMethodName to label method entry and exit lines.
        /// </summary>
        private string ShortClassName { get; set; }

        /// <summary>
        /// A null name throws through ThrowIf; for example "A.B.Worker" gives the short name
        /// "Worker".
        /// </summary>
        public LogHelper(string fullClassName)
        {
            ThrowIf.ParamNull(fullClassName, "fullClassName");
            FullClassName = fullClassName;
            ShortClassName = ToShortClassName(fullClassName);
        }

        #region Data / Error / Flush / Info / Trace / Warn Logging Methods

        public void Flush()
            { 
            Logger.Flush();
            }

        // -- Error --

        public void Error(string format, params object[] args)
        {
            ThrowIf.ParamNull(format, "format");
            ThrowIf.ParamNull(args, "args");
            // With no args the format is written as is, so text holding braces such as "{x}"
            // cannot throw; with args, string.Format applies and a placeholder index past the args
            // throws a FormatException.
            Logger.Write(SeverityLevel.Error, args.Length == 0 ? format : string.Format(format, args), FullClassName);
        }

        public void Error(Exception ex)
        {
            ThrowIf.ParamNull(ex, "ex");
            // ex.ToString() gives the exception type, message, inner exceptions and stack trace in
            // one string.
            Logger.Write(SeverityLevel.Error, ex.ToString(), FullClassName);
        }

        /// <summary>
        /// The compiler fills srcFilePath and srcLineNo at the call site. They reach Logger.Write
        /// as its last two arguments, with null in the fourth slot.
        /// </summary>
        public void ErrorFileAndLine(string message,
            [CallerFilePath] string srcFilePath = "",
            [CallerLineNumber] int srcLineNo = 0)
        {
            ThrowIf.ParamNull(message, "message");
            ThrowIf.ParamNull(srcFilePath, "srcFilePath");
            Logger.Write(SeverityLevel.Error, message, FullClassName, null, srcFilePath, srcLineNo);
        }

        // -- Warn --

        public void Warn(string format, params object[] args)
        {
            ThrowIf.ParamNull(format, "format");
            ThrowIf.ParamNull(args, "args");
            Logger.Write(SeverityLevel.Warning, args.Length == 0 ? format : string.Format(format, args), FullClassName);
        }

        /// <summary>
        /// The condition is tested before any null check or formatting, so a false condition costs
        /// nothing and ignores null arguments.
        /// </summary>
        public void Warn(bool condition, string format, params object[] args)
        {
            if (!condition)
                return;
            ThrowIf.ParamNull(format, "format");
            ThrowIf.ParamNull(args, "args");
            Logger.Write(SeverityLevel.Warning, args.Length == 0 ? format : string.Format(format, args), FullClassName);
        }

        public void Warn(Exception ex)
        {
            ThrowIf.ParamNull(ex, "ex");
            Logger.Write(SeverityLevel.Warning, ex.ToString(), FullClassName);
        }

        public void WarnFileAndLine(string message,
            [CallerFilePath] string srcFilePath = "",
            [CallerLineNumber] int srcLineNo = 0)
        {
            ThrowIf.ParamNull(message, "message");
            ThrowIf.ParamNull(srcFilePath, "srcFilePath");
            Logger.Write(SeverityLevel.Warning, message, FullClassName, null, srcFilePath, srcLineNo);
        }

        public void WarnFileAndLine(bool condition, string message,
            [CallerFilePath] string srcFilePath = "",
            [CallerLineNumber] int srcLineNo = 0)
        {
            if (!condition)
                return;
            ThrowIf.ParamNull(message, "message");
            ThrowIf.ParamNull(srcFilePath, "srcFilePath");
            Logger.Write(SeverityLevel.Warning, message, FullClassName, null, srcFilePath, srcLineNo);
        }

        // -- Trace --

        public void Trace(string format, params object[] args)
        {
            ThrowIf.ParamNull(format, "format");
            ThrowIf.ParamNull(args, "args");
            Logger.Write(SeverityLevel.Trace, args.Length == 0 ? format : string.Format(format, args), FullClassName);
        }

        public void Trace(bool condition, string format, params object[] args)
        {
            if (!condition)
                return;
            ThrowIf.ParamNull(format, "format");
            ThrowIf.ParamNull(args, "args");
            Logger.Write(SeverityLevel.Trace, args.Length == 0 ? format : string.Format(format, args), FullClassName);
        }

        public void Trace(Exception ex)
        {
            ThrowIf.ParamNull(ex, "ex");
            Logger.Write(SeverityLevel.Trace, ex.ToString(), FullClassName);
        }

        public void TraceFileAndLine(string message,
            [CallerFilePath] string srcFilePath = "",
            [CallerLineNumber] int srcLineNo = 0)
        {
            ThrowIf.ParamNull(message, "message");
            ThrowIf.ParamNull(srcFilePath, "srcFilePath");
            Logger.Write(SeverityLevel.Trace, message, FullClassName, null, srcFilePath, srcLineNo);
        }

        public void TraceFileAndLine(bool condition, string message,
            [CallerFilePath] string srcFilePath = "",
            [CallerLineNumber] int srcLineNo = 0)
        {
            if (!condition)
                return;
            ThrowIf.ParamNull(message, "message");
            ThrowIf.ParamNull(srcFilePath, "srcFilePath");
            Logger.Write(SeverityLevel.Trace, message, FullClassName, null, srcFilePath, srcLineNo);
        }

        /// <summary>
        /// The compiler fills memberName with the calling member's name, giving "Short.Method(...)"
        /// entry and exit lines at Trace level around a using block.
        /// </summary>
        public IDisposable TraceMethod(string parameters = null, [CallerMemberName] string memberName = "")
        {
            return new AutoMethodImpl(SeverityLevel.Trace, ToClassAndMethodName(memberName), parameters);
        }

        // -- Debug --

        public void Debug(string format, params object[] args)
        {
            ThrowIf.ParamNull(format, "format");
            ThrowIf.ParamNull(args, "args");
            Logger.Write(SeverityLevel.Debug, args.Length == 0 ? format : string.Format(format, args), FullClassName);
        }

        public void Debug(bool condition, string format, params object[] args)
        {
            if (!condition)
                return;
            ThrowIf.ParamNull(format, "format");
            ThrowIf.ParamNull(args, "args");
            Logger.Write(SeverityLevel.Debug, args.Length == 0 ? format : string.Format(format, args), FullClassName);
        }

        public void Debug(Exception ex)
        {
            ThrowIf.ParamNull(ex, "ex");
            Logger.Write(SeverityLevel.Debug, ex.ToString(), FullClassName);
        }

        public void DebugFileAndLine(string message,
            [CallerFilePath] string srcFilePath = "",
            [CallerLineNumber] int srcLineNo = 0)
        {
            ThrowIf.ParamNull(message, "message");
            ThrowIf.ParamNull(srcFilePath, "srcFilePath");
            Logger.Write(SeverityLevel.Debug, message, FullClassName, null, srcFilePath, srcLineNo);
        }

        public void DebugFileAndLine(bool condition, string message,
            [CallerFilePath] string srcFilePath = "",
            [CallerLineNumber] int srcLineNo = 0)
        {
            if (!condition)
                return;
            ThrowIf.ParamNull(message, "message");
            ThrowIf.ParamNull(srcFilePath, "srcFilePath");
            Logger.Write(SeverityLevel.Debug, message, FullClassName, null, srcFilePath, srcLineNo);
        }

        /// <summary>
        /// Same as TraceMethod but written at Debug level.
        /// </summary>
        public IDisposable DebugMethod(string parameters = null, [CallerMemberName] string memberName = "")
        {
            return new AutoMethodImpl(SeverityLevel.Debug, ToClassAndMethodName(memberName), parameters);
        }

        /// <summary>
        /// scopeName is used as given inside the begin and end banners.
        /// </summary>
        public IDisposable DebugScope(string scopeName)
        {
            return new AutoScopeImpl(SeverityLevel.Debug, scopeName);
        }

        // -- Flexible Severity Level --
        public void Log(SeverityLevel severity, string format, params object[] args)
        {
            ThrowIf.ParamNull(format, "format");
            ThrowIf.ParamNull(args, "args");
            Logger.Write(severity, args.Length == 0 ? format : string.Format(format, args), FullClassName);
        }

        public void Log(bool condition, SeverityLevel severity, string format, params object[] args)
        {
            if (!condition)
                return;
            ThrowIf.ParamNull(format, "format");
            ThrowIf.ParamNull(args, "args");
            Logger.Write(severity, args.Length == 0 ? format : string.Format(format, args), FullClassName);
        }

        public void Log(SeverityLevel severity, Exception ex)
        {
            // Writes the full exception text at the given severity.
            Logger.Write(severity, ex.ToString(), FullClassName);
        }

        public void LogFileAndLine(SeverityLevel severity, string message,
            [CallerFilePath] string srcFilePath = "",
            [CallerLineNumber] int srcLineNo = 0)
        {
            ThrowIf.ParamNull(message, "message");
            ThrowIf.ParamNull(srcFilePath, "srcFilePath");
            Logger.Write(severity, message, FullClassName, null, srcFilePath, srcLineNo);
        }

        public void LogFileAndLine(bool condition, SeverityLevel severity, string message,
            [CallerFilePath] string srcFilePath = "",
            [CallerLineNumber] int srcLineNo = 0)
        {
            if (!condition)
                return;
            ThrowIf.ParamNull(message, "message");
            ThrowIf.ParamNull(srcFilePath, "srcFilePath");
            Logger.Write(severity, message, FullClassName, null, srcFilePath, srcLineNo);
        }

        public void Data(string message)
        {
            ThrowIf.ParamNull(message, "message");
            // Null is passed for the class name and the other source fields, so data lines carry
            // only the message.
            Logger.Write(SeverityLevel.Data, message, null, null, null);
        }

        public IDisposable LogMethod(SeverityLevel severity, string parameters = null,
            [CallerMemberName] string memberName = "")
        {
            return new AutoMethodImpl(severity, ToClassAndMethodName(memberName), parameters);
        }

        public IDisposable LogScope(SeverityLevel severity, string scopeName)
        {
            return new AutoScopeImpl(severity, scopeName);
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Builds "Short.Method" labels. ".ctor" is joined without an added dot, giving
        /// "Worker.ctor". A dotted name such as "Ns.IRun.Run" keeps only its last part, giving
        /// "Worker.Run". A name that starts or ends with a dot is kept whole.
        /// </summary>
        private string ToClassAndMethodName(string methodName)
        {
            methodName = methodName ?? string.Empty;
            if (methodName == ".ctor")
                return string.Format("{0}{1}", ShortClassName, methodName);
            var i = methodName.LastIndexOf('.');
            if (i > 0 && i < methodName.Length - 1)
                methodName = methodName.Substring(i + 1);
            return string.Format("{0}.{1}", ShortClassName, methodName);
        }

        /// <summary>
        /// Keeps the part after the last dot: "A.B.Worker" gives "Worker". "Worker" has no dot (i =
        /// -1) and is returned unchanged, as is "A.B." because its dot is last.
        /// </summary>
        private static string ToShortClassName(string className)
        {
            className = className ?? string.Empty;
            var i = className.LastIndexOf('.');
            if (i > 0 && i < className.Length - 1)
                className = className.Substring(i + 1);
            return className;
        }

        #endregion

        #region AutoMethod/AutoScope Implementations

        /// <summary>
        /// Writes a header such as "Worker.Run(x=1)" followed by "{" on creation. Dispose writes a
        /// matching "}" line with the elapsed time, so nested using blocks read like indented code.
        /// </summary>
        private sealed class AutoMethodImpl : IDisposable
        {
            private readonly SeverityLevel _severity;
            private readonly string _methodName;
            private readonly DateTime _timestamp;

            internal AutoMethodImpl(SeverityLevel severity, string methodName, string parameters = null)
            {
                _severity = severity;
                _methodName = methodName;
                // The start time is taken before the two header writes, so the time spent writing
                // them counts toward the elapsed time.
                _timestamp = DateTime.Now;
                // The method name goes in both the message and the fourth argument of the header
                // and footer writes, but the "{" line passes null there.
                Logger.Write(_severity,
                    string.Format(string.IsNullOrWhiteSpace(parameters) ? "{0}()" : "{0}({1})",
                        _methodName, parameters), null, _methodName, null);
                Logger.Write(_severity, "{", null, null, null);
            }

            public void Dispose()
            {
                // DateTime.Now is the local wall clock, so a clock change during the block shifts
                // the reported time.
                var elapsed = DateTime.Now - _timestamp;

                // "}}" yields one brace. {1:#,0} rounds the milliseconds to a whole number with
                // group separators, and hh\:mm\:ss\.ffff shows hours 0–23, so for example "} //
                // Worker.Run - 1,234 msec (00:00:01.2340)".
                Logger.Write(_severity,
                    string.Format("}} // {0} - {1:#,0} msec ({2:hh\\:mm\\:ss\\.ffff})",
                        _methodName,
                        elapsed.TotalMilliseconds,
                        elapsed), null, _methodName, null);
            }
        }

        /// <summary>
        /// Writes begin and end banners padded with dashes toward LineLength characters.
        /// </summary>
        private sealed class AutoScopeImpl : IDisposable
        {
            private const int LineLength = 80;
            private readonly SeverityLevel _severity;
            private readonly string _scopeName;
            private readonly DateTime _timestamp;

            internal AutoScopeImpl(SeverityLevel severity, string scopeName)
            {
                _severity = severity;
                _scopeName = scopeName;
                var startMessage = string.Format(" Begin {0} ", _scopeName);
                // " Begin Load " is 12 characters, so (80 - 12) / 2 = 34 dashes go on each side,
                // for 80 in all. An odd remainder loses one character to integer division. Names
                // long enough to make the result zero or less still get one dash on each side.
                var dashes = new string('-', Math.Max(1, (LineLength - startMessage.Length)/2));

                // The timer starts after the banner is built but before it is written.
                _timestamp = DateTime.Now;
                // Uses the two-argument Write, so the banner carries no class or method name.
                Logger.Write(_severity,
                    string.Format("{0}{1}{2}", dashes, startMessage, dashes));
            }

            public void Dispose()
            {
                var elapsed = DateTime.Now - _timestamp;

                var endMessage = string.Format(" End {0}, elapsed: {1:hh\\:mm\\:ss\\.ffff} ({2:#,0} msec) ",
                    _scopeName, elapsed, elapsed.TotalMilliseconds);
                // The end text's length depends on the elapsed value, so its dashes are counted
                // separately and the end banner may be narrower or wider than the begin banner.
                var dashes = new string('-', Math.Max(1, (LineLength - endMessage.Length)/2));

                Logger.Write(_severity,
                    string.Format("{0}{1}{2}", dashes, endMessage, dashes));
            }
        }

        #endregion
    }

    /// <summary>
    /// The constructor is internal, so only this assembly can create the collection.
    /// </summary>
    public sealed class LogListenerCollection : ICollection<ILogListener>
    {
        #region Fields

        /// <summary>
        /// Keyed by ILogListener.Name. ConcurrentDictionary lets adds, removals and enumeration run
        /// on several threads without outside locking.
        /// </summary>
        readonly ConcurrentDictionary<string, ILogListener> _logListeners = new ConcurrentDictionary<string, ILogListener>();

        #endregion

        #region Constructors

        internal LogListenerCollection()
        {
        }

        #endregion

        #region ICollection<ILogListener> Implementation

        public int Count
        {
            get { return _logListeners.Count; }
        }

        public void Add(ILogListener item)
        {
            ThrowIf.ParamNull(item, "item");
            // TryAdd refuses a name that is already present, and the existing listener stays.
            // ConcurrentDictionary also throws ArgumentNullException if Name is null.
            if (!_logListeners.TryAdd(item.Name, item))
            {
                throw new ArgumentException(
                    string.Format("A listener named '{0}' is already in the collection", item.Name),
                    "item");
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the name is null or unknown.
        /// </summary>
        public ILogListener this[string name]
        {
            get
            {
                ILogListener logListener;
                return (name != null) && _logListeners.TryGetValue(name, out logListener)
                    ? logListener
                    : null;
            }
        }

        public void Clear()
        {
            _logListeners.Clear();
        }

        /// <summary>
        /// Matches by Name only, so a different listener object with the same name counts as
        /// contained.
        /// </summary>
        public bool Contains(ILogListener item)
        {
            return item != null && _logListeners.ContainsKey(item.Name);
        }

        public void CopyTo(ILogListener[] array, int arrayIndex)
        {
            // Copies the dictionary's current values in no defined order.
            _logListeners.Values.CopyTo(array, arrayIndex);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(ILogListener item)
        {
            ILogListener removedItem;
            // Removes whatever listener is stored under item.Name, even if it is a different
            // instance from item.
            return (item != null) && _logListeners.TryRemove(item.Name, out removedItem);
        }

        #endregion

        #region IEnumerable<> Implementation

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Enumerates the listener values rather than the name-to-listener pairs.
            return _logListeners.Values.GetEnumerator();
        }

        public IEnumerator<ILogListener> GetEnumerator()
        {
            return _logListeners.Values.GetEnumerator();
        }

        #endregion

        public bool Contains(string name)
        {
            // Goes through the indexer, so a null or unknown name returns false.
            return this[name] != null;
        }

        public bool Remove(string name)
        {
            ILogListener removedItem;
            // A null name returns false before the dictionary is touched.
            return (name != null) && _logListeners.TryRemove(name, out removedItem);
        }
    }
}
