using System;

namespace IXVEVO.PdsmqOldManaged.Extra.Tracking
{
    /// <summary>
    /// Passed to the <see cref="PostStartupEventHandler"/> that StartupAsync runs once the started
    /// event is posted; carries the context object the caller handed to StartupAsync.
    /// </summary>
    public sealed class PostStartupEventArgs : EventArgs
    {
        public PostStartupEventArgs(object context)
        {
            Context = context;
        }

        public object Context { get; }
    }
}
