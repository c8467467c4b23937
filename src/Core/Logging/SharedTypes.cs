/*
 * Declares the contracts and value types shared by the logging, REST client, retry, session,
 * device-management and tracking code; none of them holds behavior. Log listeners receive one call
 * per message and can be flushed on demand. The REST API interface exposes async project, queue
 * and message operations over an internal HTTP client abstraction that returns a status code and a
 * raw body. Retry decisions are split between a classifier that tests an exception and a delegate
 * that also picks the wait. The tracker interface pairs an attach/detach step with async startup,
 * posting, flushing and shutdown.
 */
using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;

namespace IXVEVO.PdsmqOldManaged.Core.Logging
{
    public interface ILogListener
    {
        string Name
        {
            get;
        }

        void Flush();
        /// <summary>
        /// Caller details are optional and default to null or zero, so listeners must accept a
        /// message with no class, method or file name and a line number of 0.
        /// </summary>
        void OnLogMessage(SeverityLevel severity, int threadId, string text, string className = null, string methodName = null, 
            string srcFilePath = null, int srcLineNo = 0);
    }
    /// <summary>
    /// No explicit values are given, so Data is 0 and Debug is 4; reordering members changes these
    /// integers for any code that compares or stores severities numerically.
    /// </summary>
    public enum SeverityLevel
    {
        Data,
        Error,
        Warning,
        Trace,
        Debug
    }
}
namespace IXVEVO.PdsmqOldManaged.Core.RestApi
{
    /// <summary>
    /// Derives from IDisposable, so owners of an implementation are expected to dispose it when
    /// finished.
    /// </summary>
    public interface IPdsmqRestApi : System.IDisposable
    {
        event System.EventHandler<StatusChangedEventArgs> StatusChanged;

        string AuthToken { get; }
        System.Uri BaseUrl { get; }
        IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling.HttpRetryPolicy RetryPolicy { get; }
        string UserAgent { get; }
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels.BindResponse> BindAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels.ProjectResponse> CreateProjectAsync(string projectName, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels.QueueResponse> CreateQueueAsync(string projectId, string queueName, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<bool> DeleteProjectAsync(string projectId, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<bool> DeleteQueueAsync(string projectId, string queueName, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels.GetMessageByIdResponse> GetMessageByIdAsync(string projectId, string queueName, string messageId, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels.ProjectResponse[]> GetProjectsAsync(System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels.QueueResponse> GetQueueInfoAsync(string projectId, string queueName, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels.QueueResponse[]> GetQueuesAsync(string projectId, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Posts raw strings, while the next overload takes Message objects; both default to Plain
        /// format and Base64 encoding when those arguments are omitted.
        /// </summary>
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels.PostMessagesResponse> PostMessagesAsync(string projectId, string queueName, System.Collections.Generic.IList<string> messages, System.Collections.Generic.IDictionary<string, string> headers = null, IXVEVO.PdsmqOldManaged.Core.RestApi.Media.MessageFormat messageFormat = IXVEVO.PdsmqOldManaged.Core.RestApi.Media.MessageFormat.Plain, IXVEVO.PdsmqOldManaged.Core.RestApi.Media.EncodingScheme encodingScheme = IXVEVO.PdsmqOldManaged.Core.RestApi.Media.EncodingScheme.Base64, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.JsonModels.PostMessagesResponse> PostMessagesAsync(string projectId, string queueName, System.Collections.Generic.IList<IXVEVO.PdsmqOldManaged.Core.RestApi.Message> messages, System.Collections.Generic.IDictionary<string, string> headers = null, IXVEVO.PdsmqOldManaged.Core.RestApi.Media.MessageFormat messageFormat = IXVEVO.PdsmqOldManaged.Core.RestApi.Media.MessageFormat.Plain, IXVEVO.PdsmqOldManaged.Core.RestApi.Media.EncodingScheme encodingScheme = IXVEVO.PdsmqOldManaged.Core.RestApi.Media.EncodingScheme.Base64, System.Threading.CancellationToken cancellationToken = default);
    }
}

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Exceptions
{
    /// <summary>
    /// None, Unimplemented and RouteNotFound take the implicit values 0, 1 and 2, after which
    /// explicit values start blocks at 100 and 900. Casting an integer outside these values to
    /// ServerError yields an unnamed enum value rather than throwing.
    /// </summary>
    public enum ServerError
    {
        None,
        Unimplemented,
        RouteNotFound,
        TokenMissing = 100,
        TokenError = 101,
        PostBodyError = 102,
        NameInvalid = 103,
        ObjectAlreadyExists = 104,
        ProjectIdNotFound = 105,
        QueueNameNotFound = 106,
        MessageIdInvalid = 107,
        MessageEmpty = 108,
        SizeLimitExceeded = 109,
        UnknownExceptionError = 110,
        AccountError = 111,
        AccessDenied = 112,
        InvalidParameters = 113,
        SubsystemError = 900,
        SubsystemCreationError = 901,
        SubsystemDeletionError = 902,
        SubsystemInvalidMessage = 903,
        SubsystemMessageMismatch = 904,
        SubsystemApiError = 905,
        SubsystemUpdateError = 906
    }
}
namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Media
{
    /// <summary>
    /// None is 0 and so is default(EncodingScheme), although PostMessagesAsync picks Base64 as its
    /// parameter default.
    /// </summary>
    public enum EncodingScheme
    {
        None,
        Base64
    }
    /// <summary>
    /// Json is 0 and therefore default(MessageFormat), while PostMessagesAsync defaults to Plain.
    /// </summary>
    public enum MessageFormat
    {
        Json,
        Plain,
        Xml
    }

}
namespace IXVEVO.PdsmqOldManaged.Core.RestApi.Communication
{
    internal interface IHttpClient
    {
        string AuthToken { get; }
        System.Uri BaseUrl { get; }
        IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling.HttpRetryPolicy RetryPolicy { get; }
        string UserAgent { get; }
        System.Threading.Tasks.Task<IHttpResponse> DeleteAsync(System.Uri endpoint, System.Collections.Generic.IDictionary<string, string> headers = null, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IHttpResponse> GetAsync(System.Uri endpoint, System.Collections.Generic.IDictionary<string, string> headers = null, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IHttpResponse> PostAsync(System.Uri endpoint, string body, System.Collections.Generic.IDictionary<string, string> headers = null, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Unlike the other three verbs, PutAsync gives headers and the cancellation token no
        /// defaults, so every caller must pass both.
        /// </summary>
        System.Threading.Tasks.Task<IHttpResponse> PutAsync(System.Uri endpoint, string body, System.Collections.Generic.IDictionary<string, string> headers, System.Threading.CancellationToken cancellationToken);
    }
    /// <summary>
    /// Carries only the status code and the body as an unparsed string; turning the body into a
    /// model is left to the caller.
    /// </summary>
    internal interface IHttpResponse
    {
        string ResponseData { get; }
        System.Net.HttpStatusCode StatusCode { get; }
    }
}
namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
    public interface ITransientErrorClassifier
    {
        /// <summary>
        /// Answers only whether the exception is worth retrying; when to stop and how long to wait
        /// are left to ShouldRetry.
        /// </summary>
        bool IsTransient(System.Exception ex);
    }
    /// <summary>
    /// Returns true to retry after the out delay. Because delay is an out parameter, an
    /// implementation must assign it on every path, including the one that returns false.
    /// </summary>
    public delegate bool ShouldRetry(int retryCount, System.Exception lastException, out TimeSpan delay);
}
namespace IXVEVO.PdsmqOldManaged.Core.Serialization
{
    /// <summary>
    /// Default is 0, so an unset value of this type means neither a forced refresh nor a forced
    /// stop.
    /// </summary>
    public enum SessionStateRefreshActions
    {
        Default,
        ForceRefresh,
        ForceStop
    }
}
namespace IXVEVO.PdsmqOldManaged.Extra.Collection.DeviceMgmt
{
    /// <summary>
    /// Unknown is 0, so a device whose connection was never set reports Unknown rather than one of
    /// the real transports.
    /// </summary>
    public enum ConnectionType
    {
        Unknown,
        Bluetooth,
        Network,
        Usb
    }
    public interface IDevice
    {
        string Biid { get; set; }
        ConnectionType ConnectionType { get; set; }
        /// <summary>
        /// DefaultPrinter and Online use the three-valued Status instead of bool, so a value that
        /// was never determined stays distinct from False.
        /// </summary>
        Status DefaultPrinter { get; set; }
        string DriverVersion { get; set; }
        string Manufacturer { get; set; }
        string ModelName { get; set; }
        Status Online { get; set; }
        Port PortMonitor { get; set; }
    }
    public interface IDeviceManager
    {
        System.Collections.Generic.IList<IXVEVO.PdsmqOldManaged.Extra.Collection.IDevice> GetInstalledPrinters();
    }
    /// <summary>
    /// Sequential layout keeps the fields in declaration order for marshaling, and CharSet.Auto
    /// makes the LPTStr fields marshal as Unicode on current Windows.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public struct PORT_INFO_2
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
        public string pPortName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
        public string pMonitorName;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
        public string pDescription;
        public PortType fPortType;
        /// <summary>
        /// Stays in the struct even though it is internal, because removing it would shrink the
        /// marshaled size and shift the layout that sequential marshaling depends on.
        /// </summary>
        internal uint Reserved;
    }
    public enum Port
    {
        Unknown,
        Hp,
        Other,
        Tcpip,
        Usb,
        Wsd,
    }
    /// <summary>
    /// Each member is a single bit, so values combine: Write | Read is 0x3 and Read | NetAttached
    /// is 0xA. There is no zero member, so default(PortType) has no name.
    /// </summary>
    [System.Flags]
    public enum PortType
    {
        Write = 0x00000001,
        Read = 0x00000002,
        Redirected = 0x00000004,
        NetAttached = 0x00000008
    }
    /// <summary>
    /// Unknown is 0 so that default(Status) is Unknown; False is 1 and True is 2, so casting a bool
    /// or a 0/1 integer straight to Status gives the wrong value.
    /// </summary>
    public enum Status
    {
        Unknown = 0,
        False = 1,
        True = 2,
    }

}
namespace IXVEVO.PdsmqOldManaged.Extra.Tracking
{
    /// <summary>
    /// ComVisible(false) keeps this interface out of the COM type library even if the assembly is
    /// otherwise COM visible.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IAutoTracker
    {
        event System.EventHandler<IXVEVO.PdsmqOldManaged.Core.RestApi.StatusChangedEventArgs> StatusChanged;

        bool IsStarted { get; }
        bool IsStopped { get; }
        bool IsTrackingEnabled { get; }
        void Attach(System.Windows.Controls.Frame rootFrame);
        void Detach();
        /// <summary>
        /// The default timeout comes from AbstractClient.DefaultFlushTimeoutMsec, which therefore
        /// has to be a compile-time constant to be legal as a default parameter value.
        /// </summary>
        System.Threading.Tasks.Task<bool> FlushAsync(int timeoutMsec = IXVEVO.PdsmqOldManaged.Core.Client.AbstractClient.DefaultFlushTimeoutMsec, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<bool> GetUserOptInAsync();
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.Message> PostDataAsync(System.Collections.Generic.IDictionary<string, string> data, string queueName, System.Collections.Generic.Dictionary<string, string> userDefined = null, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task<IXVEVO.PdsmqOldManaged.Core.RestApi.Message> PostEventAsync(IXVEVO.PdsmqOldManaged.Extra.Eventing.EventingEvent @event, IXVEVO.PdsmqOldManaged.Extra.Eventing.SessionTracker.Subsession subsession = null, System.Collections.Generic.Dictionary<string, string> userDefined = null, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task SetUserOptInAsync(bool userHasOptedIn);
        System.Threading.Tasks.Task ShutdownAsync(int timeoutMsec = IXVEVO.PdsmqOldManaged.Core.Client.AbstractClient.DefaultFlushTimeoutMsec, System.Threading.CancellationToken cancellationToken = default);
        /// <summary>
        /// Both StartupAsync overloads take the same values in a different order. A positional call
        /// with appName, a version string and an OnRamp binds to the next overload, while this one
        /// takes nativeVersion only as a trailing optional argument.
        /// </summary>
        System.Threading.Tasks.Task StartupAsync(string appName, IXVEVO.PdsmqOldManaged.Extra.Eventing.SessionTracker.OnRamp onRamp, IXVEVO.PdsmqOldManaged.Extra.Eventing.StartupDetails details = null, PostStartupEventHandler postStartupTasks = null, object postStartupEventContext = null, System.Threading.CancellationToken cancellationToken = default, string nativeVersion = null);
        System.Threading.Tasks.Task StartupAsync(string appName, string nativeVersion, IXVEVO.PdsmqOldManaged.Extra.Eventing.SessionTracker.OnRamp onRamp, IXVEVO.PdsmqOldManaged.Extra.Eventing.StartupDetails details = null, PostStartupEventHandler postStartupTasks = null, object postStartupEventContext = null, System.Threading.CancellationToken cancellationToken = default);
        System.Threading.Tasks.Task SetLocalValueAsync(string key, string value);
    }
    /// <summary>
    /// Also excluded from COM, matching IAutoTracker, which takes this delegate as its
    /// postStartupTasks callback.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void PostStartupEventHandler(object sender, PostStartupEventArgs e);
}
