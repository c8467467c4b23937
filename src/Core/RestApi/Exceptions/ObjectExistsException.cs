/*
 * Exception for an object that already exists; only this assembly can construct it, through the
 * internal constructor.
 */
using System;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions
{
    [Serializable]
    public sealed class ObjectExistsException : BaseException
    {
        internal ObjectExistsException(string message = null, System.Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
