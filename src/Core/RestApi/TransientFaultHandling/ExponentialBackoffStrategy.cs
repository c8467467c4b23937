using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;
using System.Runtime.Serialization;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
  /// <summary>
  /// A retry strategy with back-off parameters for calculating the exponential delay between retries.
  /// </summary>
  [DataContract(IsReference = true)]
  public sealed class ExponentialBackoffStrategy : AbstractRetryStrategy
  {
    private static readonly LogHelper Log = new LogHelper(typeof(ExponentialBackoffStrategy).FullName);

    /// <summary>
    /// Gets the maximum number of retries.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember(Name = "RetryCount")]
    private readonly int _retryCount;

    /// <summary>
    /// Gets the back-off interval for retries.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember(Name = "DeltaBackoff")]
    private TimeSpan _deltaBackoff;

    /// <summary>
    /// Gets the maximum retry interval.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember(Name = "MaxBackoff")]
    private TimeSpan _maxBackoff;

    /// <summary>
    /// Gets the minimum retry interval.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember(Name = "MinBackoff")]
    private TimeSpan _minBackoff;

    /// <summary>
    /// Initializes a new instance of ExponentialBackoffStrategy class.
    /// </summary>
    public ExponentialBackoffStrategy() : this(DefaultClientRetryCount, DefaultMinBackoff, DefaultMaxBackoff, DefaultClientBackoff)
    {
    }

    /// <summary>
    /// Initializes a new instance of ExponentialBackoffStrategy class.
    /// </summary>
    /// <param name="retryCount">The maximum number of retry attempts.</param>
    /// <param name="minBackoff">The minimum backoff time</param>
    /// <param name="maxBackoff">The maximum backoff time.</param>
    /// <param name="deltaBackoff">The value that will be used to calculate a random delta in the exponential delay between retries.</param>
    public ExponentialBackoffStrategy(int retryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
      : this(null, retryCount, minBackoff, maxBackoff, deltaBackoff, true)
    {
    }

    /// <summary>
    /// Initializes a new instance of ExponentialBackoffStrategy class.
    /// </summary>
    /// <param name="name">The retry strategy name.</param>
    /// <param name="retryCount">The maximum number of retry attempts.</param>
    /// <param name="minBackoff">The minimum backoff time</param>
    /// <param name="maxBackoff">The maximum backoff time.</param>
    /// <param name="deltaBackoff">The value that will be used to calculate a random delta in the exponential delay between retries.</param>
    /// <param name="firstFastRetry">true to immediately retry in the first attempt; otherwise, false. The subsequent retries will remain subject to the configured retry interval.</param>
    /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="retryCount"/> is less than 0.</exception>
    /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="minBackoff"/> or <paramref name="deltaBackoff"/> is less than 0.</exception>
    /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="maxBackoff"/> is less than <paramref name="minBackoff"/>.</exception>
    public ExponentialBackoffStrategy(string name, int retryCount, TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff, bool firstFastRetry = true)
      : base(name, firstFastRetry)
    {
      using (Log.DebugMethod($"{nameof(name)}={name}, {nameof(retryCount)}={retryCount}, {nameof(minBackoff)}={minBackoff}, {nameof(maxBackoff)}={maxBackoff}, {nameof(deltaBackoff)}={deltaBackoff}, {nameof(firstFastRetry)}={firstFastRetry}"))
      {
        // The base constructor has already run its own private hook. Hooks are not virtual, so
        // each class initializes only its own fields.
        OnDeserializing(default);
        // These checks match the ones in OnDeserialized, so a strategy reaches the same valid
        // state whether it is constructed or deserialized.
        _retryCount = ThrowIf.ParamLessThan(retryCount, 0, nameof(retryCount));
        ThrowIf.ParamLessThan(minBackoff.Ticks, 0L, nameof(minBackoff));
        _minBackoff = minBackoff;
        // maxBackoff may equal minBackoff, which gives a constant delay. Because minBackoff is
        // non-negative, maxBackoff cannot be negative either.
        ThrowIf.ParamGreaterThan(minBackoff.TotalMilliseconds, maxBackoff.TotalMilliseconds, nameof(maxBackoff));
        _maxBackoff = maxBackoff;
        ThrowIf.ParamLessThan(deltaBackoff.Ticks, 0L, nameof(deltaBackoff));
        _deltaBackoff = deltaBackoff;
      }
    }

    /// <summary>
    /// Returns a delegate that determines if a retry should be attempted.
    /// </summary>
    public override ShouldRetry GetShouldRetry()
    {
      return delegate (int currentRetryCount, Exception lastException, out TimeSpan retryInterval)
      {
        // currentRetryCount is zero-based. With the default count of 10, calls with 0 to 9 allow a
        // retry and a call with 10 stops.
        if (currentRetryCount < _retryCount)
        {
          var random = new Random();
          // The growing part is (2^n - 1) times a random 80% to 120% of deltaBackoff, with the
          // upper bound exclusive, kept as a double so a late retry cannot overflow an int. With
          // the default 10 s delta, n = 0 adds nothing and n = 1 adds 8,000 to 11,999 ms.
          var delta = (Math.Pow(2.0, currentRetryCount) - 1.0) * random.Next(
            (int)(_deltaBackoff.TotalMilliseconds * 0.8),
            (int)(_deltaBackoff.TotalMilliseconds * 1.2));
          // The wait is capped at maxBackoff. With the defaults (1 s min, 30 s max, 10 s delta), n
          // = 0 waits 1,000 ms and n = 1 waits 9,000 to 12,999 ms. From n = 3 on, 7 × 8,000 +
          // 1,000 exceeds 30,000, so every wait is 30,000 ms.
          var interval = (int)Math.Min(_minBackoff.TotalMilliseconds + delta, _maxBackoff.TotalMilliseconds);
          retryInterval = TimeSpan.FromMilliseconds(interval);
          return true;
        }

        // A false result tells HttpRetryPolicy to stop and rethrow the last error, so the zero
        // interval is never waited.
        retryInterval = TimeSpan.Zero;
        return false;
      };
    }

    /// <summary>
    /// Returns a string representation of this object.
    /// </summary>
    /// <returns>A string representation of this object.</returns>
    public override string ToString() =>
      $"{{{nameof(ExponentialBackoffStrategy)}: RetryCount: {_retryCount}, MinBackoff: {_minBackoff}, MaxBackoff: {_maxBackoff}, DeltaBackoff: {_deltaBackoff}, {base.ToString()}}}";

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      // Called after deserializing finished. Load and validate state.
      using (Log.DebugMethod($"{nameof(context)}={context}"))
      {
        // Validate state, throw InvalidOperationException if fail.
        if (_retryCount < 0 ||
          _minBackoff.Ticks < 0L ||
          _deltaBackoff.Ticks < 0L ||
          _minBackoff.TotalMilliseconds > _maxBackoff.TotalMilliseconds)
        {
          // Deserialization skips the constructor checks, so the same rules are enforced here. Any
          // out-of-range member fails the whole deserialization.
          throw new InvalidOperationException("Invalid object state after deserialization");
        }
      }
    }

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
