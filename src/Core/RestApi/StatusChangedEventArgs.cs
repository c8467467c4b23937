/*
 * Event data holding the messages of a status change; only code in the same assembly can construct
 * it.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi
{
  public sealed class StatusChangedEventArgs : EventArgs
  {
    public ICollection<Message> Messages { get; private set; }

    internal StatusChangedEventArgs(ICollection<Message> messages)
    {
      Messages = messages;
    }

    /// <summary>
    /// Count uses digit grouping, so 1234 messages print as Count=1,234 with a comma separator.
    /// </summary>
    public override string ToString() =>
      $"{{{nameof(StatusChangedEventArgs)}: Messages=[Count={Messages.Count:#,0}]}}";
  }
}
