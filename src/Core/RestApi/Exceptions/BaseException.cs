/*
 * Shared base for the REST API exceptions; protected constructors mean only subclasses instantiate
 * it, and the serialization constructor lets them restore state.
 */
using System;
using System.Runtime.Serialization;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions
{
    [Serializable]
    public class BaseException : Exception
    {
        protected BaseException(string message = null, Exception innerException = null)
            : base(message, innerException)
        {
        }

        protected BaseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
