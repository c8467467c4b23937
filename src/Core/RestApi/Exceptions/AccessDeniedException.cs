/*
 * Exception for an access-denied error; the constructor is internal, so only this assembly raises
 * it.
 */
using System;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions
{
    [Serializable]
    public sealed class AccessDeniedException : BaseException
    {
        internal AccessDeniedException(string message = null, System.Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
