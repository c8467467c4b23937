/*
 * Carries the session transition that AbstractSerializer reports through SessionStateChanged; each
 * Is property tests ChangeType against one member.
 */
using System;

namespace IXVEVO.PdsmqOldManaged.Core.Serialization
{
    public sealed class SessionStateChangedEventArgs : EventArgs
    {
        #region Public Properties

        public StateChangeType ChangeType { get; set; }
        public bool IsStarted { get { return ChangeType == StateChangeType.Started; } }
        public bool IsStopped { get { return ChangeType == StateChangeType.Stopped; } }
        public bool IsExpired { get { return ChangeType == StateChangeType.Expired; } }

        #endregion Public Properties

        #region Public Constructors

        public SessionStateChangedEventArgs(StateChangeType changeType)
        {
            ChangeType = changeType;
        }

        #endregion Public Constructors

        #region Public Type(s) and Members

        /// <summary>
        /// A forced refresh raises Stopped then Started, and an expiry raises Expired then Started.
        /// </summary>
        public enum StateChangeType { Started, Stopped, Expired }

        #endregion Public Type(s) and Members
    }
}
