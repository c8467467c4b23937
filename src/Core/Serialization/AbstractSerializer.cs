/*
 * Base for serializers that turn key/value pairs into one string. Each Serialize overload merges
 * the caller's pairs with pairs common to every message, then passes the result to OnSerialize,
 * which a subclass implements. When ManageSessionId is on, one common pair is a session id that
 * RefreshSessionId replaces after inactivity or on request, raising SessionStateChanged as the
 * session starts, stops or expires. Each Serialize call refreshes the session before the common
 * pairs are merged in, unless the session is stopped.
 */
using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXVEVO.PdsmqOldManaged.Common;
using System.Text;
using System.Data.Linq;

namespace IXVEVO.PdsmqOldManaged.Core.Serialization
{
    public abstract class AbstractSerializer
    {
        #region Private Members

        /// <summary>
        /// 30 × 60 × 1000 = 1,800,000 milliseconds of idle time before RefreshSessionId treats the
        /// session as expired.
        /// </summary>
        private const double DefaultSessionIdTimeout = 30.0*60.0*1000.0;    // Timeout of 30 minutes
        /// <summary>
        /// The id sits in _commonKvps under this key, so it reaches every message, and a caller key
        /// with the same name causes a DuplicateKeyException.
        /// </summary>
        private const string SessionIdKey = "app_session_uuid";
        private const int SessionIdTimeoutMsecMin = 0;

        /// <summary>
        /// Pairs added to every message, including the session id; the add, remove, clear and
        /// Serialize methods all share it.
        /// </summary>
        private readonly IDictionary<string, object> _commonKvps = new Dictionary<string, object>();
        /// <summary>
        /// Expiry is measured from this time, which each RefreshSessionId call past the
        /// ManageSessionId check updates.
        /// </summary>
        private DateTime _lastAccess = DateTime.UtcNow;
        private double _sessionIdTimeoutMsec = DefaultSessionIdTimeout;
        private SessionState _sessionState;

        private static readonly LogHelper Log = new LogHelper(typeof (AbstractSerializer).FullName);

        #endregion Private Members

        #region Public Events

        public event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Applies only when Serialize merges a list of dictionaries with one another. Merging with
        /// the common pairs always uses FailIfExists.
        /// </summary>
        public KeyCollisionOption CollisionOption { get; set; }

        private bool _manageSessionId;
        public bool ManageSessionId
        {
            get { return _manageSessionId; }
            set
            {
                // Returning early stops a repeated assignment of the same value from issuing a new
                // id or removing the current one.
                if (_manageSessionId == value)
                {
                    return;
                }

                _manageSessionId = value;
                if (value)
                {
                    // A new id is assigned at once, so turning management back on gives messages
                    // an id again.
                    _commonKvps[SessionIdKey] = Guid.NewGuid().ToString();
                    // If management was off long enough for _lastAccess to pass the timeout, this
                    // refresh sees an expired session. It raises Expired, replaces the id just
                    // assigned and raises Started.
                    RefreshSessionId();
                }
                else
                {
                    // Only the id pair goes; _sessionState keeps its value.
                    RemoveCommonKvp(SessionIdKey);
                }
            }
        }

        public double SessionIdTimeoutMsec
        {
            get { return _sessionIdTimeoutMsec; }
            set
            {
                // Zero is allowed; then any measurable gap between refreshes counts as expiry, so
                // nearly every Serialize call issues a new id.
                if (value < SessionIdTimeoutMsecMin)
                {
                    throw new ArgumentOutOfRangeException("SessionIdTimeoutMsec",
                        string.Format(CultureInfo.CurrentCulture, Properties.Resources.Arg1IsLessThanTheMinimumValueOfArg2, value, SessionIdTimeoutMsecMin));
                }
                _sessionIdTimeoutMsec = value;
            }
        }

        #endregion Public Properties

        #region Public Constructors

        protected AbstractSerializer(bool manageSessionId = true)
        {
            using (Log.DebugMethod($"manageSessionId={manageSessionId}"))
            {
                CollisionOption = KeyCollisionOption.FailIfExists;
                // Setting true here assigns the id and refreshes the session; setting false matches
                // the default and changes nothing.
                ManageSessionId = manageSessionId;  // Note: We do this *after* setting the CollisionOption
                // The setter above may already have moved the state to Started, before any handler
                // could subscribe. Resetting to Initialized makes the first later refresh raise
                // Started for subscribers and keep the assigned id, unless it has expired by then.
                _sessionState = SessionState.Initialized;
            }
        }

        #endregion Public Constructors

        #region Public Method(s)

        public void AddCommonKvp(string key, string value)
        {
            using (Log.DebugMethod($"key={key}, value={value}"))
            {
                // ReSharper disable once RedundantArgumentDefaultValue
                ThrowIf.ParamNull(key, nameof(key));
                // IsValidKey accepts every key, so only the null check above can reject one.
                if (!IsValidKey(key))
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.CurrentCulture, Properties.Resources.Arg1IsNotValidKey, key),
                        nameof(key));
                }

                ThrowIf.ParamNull(value, nameof(value));
                if (!IsValidValue(value))
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.CurrentCulture, Properties.Resources.Arg1IsNotValidValue, value),
                        nameof(value));
                }

                // The indexer silently replaces an existing entry, so adding SessionIdKey
                // overwrites the managed session id.
                _commonKvps[key] = value;
            }
        }

        public void ClearCommonKvps()
        {
            using (Log.DebugMethod())
            {
                // This also drops the session id. It returns only when management is switched back
                // on or a refresh hits ForceRefresh or expiry.
                _commonKvps.Clear();
            }
        }

        public bool RemoveCommonKvp(string key)
        {
            using (Log.DebugMethod($"key={key}"))
            {
                ThrowIf.ParamNull(key, "key");

                if (!IsValidKey(key))
                {
                    throw new ArgumentException(Properties.Resources.Arg1IsNotValidKey, nameof(key));
                }

                // An absent key yields false rather than an exception.
                return _commonKvps.Remove(key);
            }
        }

        public void RefreshSessionId(SessionStateRefreshActions sessionStateForceAction = SessionStateRefreshActions.Default)
        {
            // With management off, _lastAccess is not updated and no event is raised.
            if (!ManageSessionId)
            {
                return;
            }

            // Expiry is computed before _lastAccess is overwritten; with the default timeout, a
            // call 31 minutes after the previous one is expired.
            var isSessionStateExpired = (DateTime.UtcNow - _lastAccess).TotalMilliseconds > SessionIdTimeoutMsec;
            _lastAccess = DateTime.UtcNow;

            // ForceStop updates _lastAccess but keeps the id. Afterwards Serialize skips
            // refreshing, and a Default refresh leaves the state Stopped until expiry or a
            // ForceRefresh.
            if ( sessionStateForceAction == SessionStateRefreshActions.ForceStop )
            {
                _sessionState = SessionState.Stopped;
                RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType.Stopped);
                return;
            }

            // For the initial init, timeout, or force refresh, send a 'Started' notification.
            if ( _sessionState == SessionState.Initialized || isSessionStateExpired || sessionStateForceAction == SessionStateRefreshActions.ForceRefresh )
            {
                _sessionState = SessionState.Started;
                // ForceRefresh wins over expiry, so a forced refresh of an expired session raises
                // Stopped and Started but not Expired.
                if ( sessionStateForceAction == SessionStateRefreshActions.ForceRefresh )
                {
                    // Stopped handlers run before the new id is stored, so they still see the old
                    // id among the common pairs.
                    RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType.Stopped);
                    _commonKvps[SessionIdKey] = Guid.NewGuid().ToString();
                }
                else if ( isSessionStateExpired )
                {
                    RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType.Expired);
                    _commonKvps[SessionIdKey] = Guid.NewGuid().ToString();
                }
                // From Initialized without expiry only this event is raised and the id is kept.
                RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType.Started);
            }
        }

        public string Serialize(IDictionary<string, string> kvps)
        {
            using (Log.DebugMethod($"kvps={(kvps == null ? "(null)" : $"[Count: {kvps.Count}]")}"))
            {
                kvps = ThrowIf.ParamNull(kvps, nameof(kvps));
                if (_sessionState != SessionState.Stopped)
                {
                    RefreshSessionId();
                }
                // The string values are copied into a new object dictionary, so OnSerialize never
                // receives the caller's dictionary from this overload.
                var message = new Dictionary<string, object>(kvps.Count);
                foreach (var key in kvps.Keys)
                {
                    message.Add(key, kvps[key]);
                }
                var dictionaries = new IDictionary<string, object>[] {message, _commonKvps};
                // FailIfExists makes any caller key that is also a common key, such as the session
                // id key, throw DuplicateKeyException.
                return OnSerialize(MergeDictionaries(dictionaries, KeyCollisionOption.FailIfExists));
            }
        }

        public string Serialize(PdsmqDictionary dictionary)
        {
            using (Log.DebugMethod($"kvps={(dictionary == null ? "(null)" : $"[Count: {dictionary.Count}]")}"))
            {
                dictionary = ThrowIf.ParamNull(dictionary, "dictionary");

                if (_sessionState != SessionState.Stopped)
                {
                    RefreshSessionId();
                }
                // With no common pairs, MergeDictionaries returns dictionary.Dictionary itself, so
                // OnSerialize gets the caller's own dictionary object.
                var dictionaries = new IDictionary<string, object>[] { dictionary.Dictionary, _commonKvps };
                return OnSerialize(MergeDictionaries(dictionaries, KeyCollisionOption.FailIfExists));
            }
        }

        public string Serialize(IList<PdsmqDictionary> dictionaryList)
        {
            using (Log.DebugMethod($"dictionaryList=[Count: {(dictionaryList?.Count ?? 0)}]"))
            {
                dictionaryList = ThrowIf.ParamNull(dictionaryList, "dictionaryList");
                // An empty list is rejected here. A one-element list comes back from
                // MergeDictionaries as that element's dictionary, without CollisionOption being
                // applied.
                if (!dictionaryList.Any())
                {
                    throw new ArgumentException(Properties.Resources.ListMustContainAtLeastOneDictionary, nameof(dictionaryList));
                }

                var dictionaries = new List<IDictionary<string, object>>(dictionaryList.Count);
                dictionaries.AddRange(dictionaryList.Select(dictionary => dictionary.Dictionary));
                // This merge runs before the refresh, so a collision exception leaves the session
                // state and _lastAccess untouched.
                var message = MergeDictionaries(dictionaries, CollisionOption);

                if (_sessionState != SessionState.Stopped)
                {
                    RefreshSessionId();
                }
                var messageAndCommonKvps = new IDictionary<string, object>[] {message, _commonKvps};
                return OnSerialize(MergeDictionaries(messageAndCommonKvps, KeyCollisionOption.FailIfExists));
            }
        }

        public override string ToString()
        {
            var comma = string.Empty;
            var buffer = new StringBuilder();
            buffer.Append("{Dictionary<string, object>: [");
            foreach (var kvp in _commonKvps)
            {
                // Doubled braces print literal braces, giving entries like {"key", "value"} joined
                // by ", ".
                buffer.AppendFormat("{0}{{\"{1}\", \"{2}\"}}", comma, kvp.Key, kvp.Value);
                comma = ", ";
            }
            buffer.Append("]}");
            // With the default timeout this shows 1,800,000 msec (30 minutes).
            return $"{{AbstractSerializer: CollisionOption={CollisionOption}, LastAccess={_lastAccess:HH:mm:ss ffff}, ManageSessionId={ManageSessionId}, SessionIdTimeoutMsec={SessionIdTimeoutMsec:#,0} msec ({SessionIdTimeoutMsec/1000.0/60.0:#,0} minutes), CommonKvps={buffer}}}";
        }

        #endregion Public Method(s)

        #region Protected Method(s)

        /// <summary>
        /// Receives the merged pairs. Depending on the overload and on whether common pairs exist,
        /// this may be a dictionary the caller still holds.
        /// </summary>
        protected abstract string OnSerialize(IDictionary<string, object> keyValuePairs);

        #endregion Protected Method(s)

        #region Private Method(s)

        /// <summary>
        /// Returning true lets AddCommonKvp and RemoveCommonKvp accept any non-null key,
        /// SessionIdKey included.
        /// </summary>
        private static bool IsValidKey(string key)
        {
            // Nothing to check at this time; all restrictions are gone
            return true;
        }

        private static bool IsValidValue(string value)
        {
            // Nothing to check at this time
            return true;
        }

        private static IDictionary<string, object> MergeDictionaries(IList<IDictionary<string, object>> dictionaries, KeyCollisionOption collisionOption)
        {
            // With one dictionary, or a pair whose second is empty, the first dictionary comes
            // back as is, with no copy and no collisionOption applied.
            if ( dictionaries.Count == 1 || ( dictionaries.Count == 2 && !dictionaries[1].Any() ) )
            {
                return dictionaries[0];
            }

            var mergedDictionary = new Dictionary<string, object>();
            foreach ( var dictionary in dictionaries )
            {
                foreach ( var key in dictionary.Keys )
                {
                    // For [{a:1}, {a:2}], ReplaceIfExists gives a=2, FailIfExists throws for a,
                    // and IgnoreIfExists matches neither branch and keeps a=1.
                    if ( !mergedDictionary.ContainsKey(key) || collisionOption == KeyCollisionOption.ReplaceIfExists )
                    {
                        mergedDictionary[key] = dictionary[key];
                    }
                    else if ( collisionOption == KeyCollisionOption.FailIfExists )
                    {
                        throw new DuplicateKeyException(key, null, null);
                    }
                }
            }
            return mergedDictionary;
        }

        private void RaiseSessionStateChangedEvent(SessionStateChangedEventArgs.StateChangeType changeType)
        {
            // Nothing is raised when no handler is attached. Handlers run synchronously before
            // RefreshSessionId continues.
            SessionStateChanged?.Invoke(this, new SessionStateChangedEventArgs(changeType));
        }

        #endregion Private Method(s)

        #region Public Type(s) and Members

        /// <summary>
        /// IgnoreIfExists has no branch of its own in MergeDictionaries, where it keeps the first
        /// value seen.
        /// </summary>
        public enum KeyCollisionOption { FailIfExists, IgnoreIfExists, ReplaceIfExists }

        /// <summary>
        /// Initialized is first, so it is the value _sessionState holds before anything is
        /// assigned.
        /// </summary>
        public enum SessionState { Initialized, Started, Stopped }

        #endregion Public Type(s) and Members
    }
}
