using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
  /// <summary>
  /// An abstract <see cref="AbstractRetryStrategy"/>.
  /// </summary>
  [DataContract(IsReference = true)]
  [KnownType(typeof(ExponentialBackoffStrategy))]
  [KnownType(typeof(FixedIntervalStrategy))]
  [KnownType(typeof(IncrementalStrategy))]
  public abstract class AbstractRetryStrategy
  {
    /// <summary>
    /// Gets the default number of retry attempts.
    /// </summary>
    public const int DefaultClientRetryCount = 10;

    /// <summary>
    /// Gets the default value of the <see cref="FastFirstRetry"/> property.
    /// </summary>
    public const bool DefaultFirstFastRetry = true;

    private static readonly LogHelper Log = new LogHelper(typeof(AbstractRetryStrategy).FullName);

    /// <summary>
    /// Gets the default client backoff for throttled client.
    /// </summary>
    public static readonly TimeSpan DefaultClientBackoff = TimeSpan.FromSeconds(10.0);

    /// <summary>
    /// Gets the default maximum back-off time.
    /// </summary>
    public static readonly TimeSpan DefaultMaxBackoff = TimeSpan.FromSeconds(30.0);

    /// <summary>
    /// Gets the default minimum back-off time.
    /// </summary>
    public static readonly TimeSpan DefaultMinBackoff = TimeSpan.FromSeconds(1.0);

    /// <summary>
    /// Gets the default amount of time between retry attempts.
    /// </summary>
    public static readonly TimeSpan DefaultRetryInterval = TimeSpan.FromSeconds(1.0);

    /// <summary>
    /// Gets the default incremental value between retry attempts.
    /// </summary>
    public static readonly TimeSpan DefaultRetryIncrement = TimeSpan.FromSeconds(1.0);

    /// <summary>
    /// Created on first access and then shared. Every caller of DefaultProgressive gets the same
    /// instance, so setting its public FastFirstRetry affects all of them.
    /// </summary>
    private static readonly Lazy<AbstractRetryStrategy> DefaultProgressiveField = new Lazy<AbstractRetryStrategy>(
      () => new IncrementalStrategy(DefaultClientRetryCount, DefaultRetryInterval, DefaultRetryIncrement));

    /// <summary>
    /// A retry count of 0 makes this strategy decline every retry. Like DefaultProgressive, one
    /// instance is shared by all callers.
    /// </summary>
    private static readonly Lazy<AbstractRetryStrategy> NoRetryField = new Lazy<AbstractRetryStrategy>(
      () => new FixedIntervalStrategy(0, DefaultRetryInterval));

    /// <summary>
    /// Overriding OO property to allow derived types to return more specific implementations of ShouldRetry delegate.
    /// </summary>
    public abstract ShouldRetry GetShouldRetry();

    /// <summary>
    /// Gets the progressive retry policy.
    /// </summary>
    public static AbstractRetryStrategy DefaultProgressive => DefaultProgressiveField.Value;

    /// <summary>
    /// Gets or sets a value indicating whether to retry immediately the first time.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember]
    public bool FastFirstRetry { get; set; }

    /// <summary>
    /// Gets the retry strategy name.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember]
    public string Name { get; private set; }

    /// <summary>
    /// Gets the default no retry policy.
    /// </summary>
    public static AbstractRetryStrategy NoRetry => NoRetryField.Value;

    /// <summary>
    /// Initializes a new instance of AbstractRetryStrategy class.
    /// </summary>
    /// <param name="name">The retry strategy name.</param>
    /// <param name="firstFastRetry">True to retry first immediately; otherwise false.</param>
    protected AbstractRetryStrategy(string name, bool firstFastRetry)
    {
      using (Log.DebugMethod($"{nameof(name)}={name}, {nameof(firstFastRetry)}={firstFastRetry}"))
      {
        // Runs the same hook DataContractSerializer calls before deserializing, so constructed and
        // deserialized instances start from the same defaults. It must come before the assignments
        // below so it cannot overwrite them.
        OnDeserializing(default);
        Name = name;
        FastFirstRetry = firstFastRetry;
      }
    }

    /// <summary>
    /// Returns a string representation of this object.
    /// </summary>
    /// <returns>A string representation of this object.</returns>
    public override string ToString() =>
      $"{{{nameof(AbstractRetryStrategy)}: {nameof(FastFirstRetry)}: {FastFirstRetry}, {nameof(Name)}: {Name ?? "(null)"}, {base.ToString()}}}";

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      // Called after deserializing finished.
      using (Log.DebugMethod($"{nameof(context)}={context}"))
      {
      }
    }

    /// <summary>
    /// DataContractSerializer does not run constructors, so this hook is the only initialization a
    /// deserialized instance gets.
    /// </summary>
    [OnDeserializing]
    private void OnDeserializing(StreamingContext context)
    {
      // Called before deserializing begins.
      using (Log.DebugMethod($"{nameof(context)}={context}"))
      {
      }
    }
  }
}
