namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Indicates a general "server error" that does not fit in any other category.
	/// </summary>
	[Serializable]
	public sealed class ServerErrorException : BaseException
	{
		/// <summary>
		/// Gets the original ServerError value sent from the server.
		/// </summary>
		public ServerError ErrorCode { get; private set; }

		/// <summary>
		/// Gets the arbitrary details message contained in the base exception.
		/// </summary>
		public string Details { get; private set; }

		/// <summary>
		/// The message falls back to the description of the error code when no server text is
		/// given.
		/// </summary>
		internal ServerErrorException(ServerError errorCode, string message = null, Exception innerException = null)
			: base(message ?? errorCode.GetDescription(), innerException)
		{
			ErrorCode = errorCode;
			// Details holds the server's own text when one is given, else the enum description.
			Details = message ?? errorCode.GetDescription();
		}

		private ServerErrorException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The keys read here must match the names written in GetObjectData, or deserialization
			// fails.
			ErrorCode = (ServerError)info.GetValue("ErrorCode", typeof(ServerError));
			Details = info.GetString("Details");
		}

		/// <summary>
		/// Populates a <see cref="SerializationInfo" /> object with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> object that holds the serialized data associated with the exception.</param>
		/// <param name="context">The <see cref="StreamingContext" /> object that contains the source and destination of the serialized stream associated with the exception.</param>
		/// <exception cref="ArgumentNullException">The info parameter is a null reference (Nothing in Visual Basic).</exception>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The base data is written first so the message and inner exception survive a round
			// trip alongside the two extra values.
			base.GetObjectData(info, context);
			info.AddValue("ErrorCode", ErrorCode, typeof(ServerError));
			info.AddValue("Details", Details, typeof(string));
		}

		/// <summary>
		/// Returns a <see cref="string"/> that represents the current <see cref="object"/>.
		/// </summary>
		/// <returns>A <see cref="string"/> that represents the current <see cref="object"/>.</returns>
		public override string ToString()
		{
			return String.Format(
				"{{ServerErrorException: ErrorCode={0} ({1}), Details={2}, {3}}}",
				ErrorCode, (int)ErrorCode, Details, base.ToString());
		}
	}
}
