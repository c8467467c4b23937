using System;
using System.Runtime.Serialization;
using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling;

namespace IXVEVO.PdsmqOldManaged.Core.Client
{
    /// <summary>
    /// What a client needs to reach the server: its URL and validation token, the app name and
    /// version for the user agent, and the retry policy (null leaves the REST client's default).
    /// </summary>
    [DataContract]
    public sealed class ClientOptions
    {
        #region Public Properties

        [DataMember]
        public Uri ServerUrl { get; set; }

        [DataMember]
        public string ValidationToken { get; set; }

        [DataMember]
        public string AppName { get; set; }

        [DataMember]
        public string AppVersion { get; set; }

        [DataMember]
        public HttpRetryPolicy RetryPolicy { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public ClientOptions()
        {
        }

        public ClientOptions(ClientOptions other)
        {
            ThrowIf.ParamNull(other, nameof(other));
            ServerUrl = other.ServerUrl;
            ValidationToken = other.ValidationToken;
            AppName = other.AppName;
            AppVersion = other.AppVersion;
            RetryPolicy = other.RetryPolicy;
        }

        #endregion Public Constructors

        #region Public Method(s)

        /// <summary>
        /// The token is shown as "***" unless it is null or empty, as PdsmqRestApi logs it.
        /// </summary>
        public override string ToString()
        {
            return $"{{ClientOptions: " +
                   $"ServerUrl={ServerUrl}, " +
                   $"ValidationToken={(string.IsNullOrEmpty(ValidationToken) ? ValidationToken : "***")}, " +
                   $"AppName={AppName}, " +
                   $"AppVersion={AppVersion}, " +
                   $"RetryPolicy={RetryPolicy}}}";
        }

        #endregion Public Method(s)
    }
}
