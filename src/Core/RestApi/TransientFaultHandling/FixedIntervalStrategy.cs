using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;
using System.Runtime.Serialization;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
  /// <summary>
  /// Represents a relaxed retry strategy with a fixed time interval between retries.
  /// </summary>
  [DataContract(IsReference = true)]
  public sealed class FixedIntervalStrategy : AbstractRetryStrategy
  {
    private static readonly LogHelper Log = new LogHelper(typeof(FixedIntervalStrategy).FullName);

    /// <summary>
    /// Gets the maximum number of retry attempts.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember(Name = "RetryCount")]
    private readonly int _retryCount;

    /// <summary>
    /// Gets the time between retry attempts.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember(Name = "RetryInterval")]
    private TimeSpan _retryInterval;

    /// <summary>
    /// Creates a instance of the FixedIntervalRetryStrategy class with default values.
    /// </summary>
    public FixedIntervalStrategy() : this(DefaultClientRetryCount)
    {
    }

    /// <summary>
    /// Creates a instance of the <see cref="FixedIntervalStrategy"/> class with the specified number of retry attempts.
    /// </summary>
    /// <param name="retryCount">The number of retry attempts.</param>
    public FixedIntervalStrategy(int retryCount) : this(retryCount, DefaultRetryInterval)
    {
    }

    /// <summary>
    /// Creates a instance of the <see cref="FixedIntervalStrategy"/> class with the specified number of retry attempts and time interval between retries.
    /// </summary>
    /// <param name="retryCount">The number of retry attempts.</param>
    /// <param name="retryInterval">The interval between retries.</param>
    public FixedIntervalStrategy(int retryCount, TimeSpan retryInterval)
      : this(null, retryCount, retryInterval, true)
    {
    }

    /// <summary>
    /// Creates a instance of the <see cref="FixedIntervalStrategy"/> class with the specified number of retry attempts and time interval between retries.
    /// </summary>
    /// <param name="name">The retry strategy name.</param>
    /// <param name="retryCount">The number of retry attempts.</param>
    /// <param name="retryInterval">The interval between retries.</param>
    /// <param name="firstFastRetry">true to immediately retry in the first attempt; otherwise, false. The subsequent retries will remain subject to the configured retry interval.</param>
    /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="retryCount"/> is less than 0.</exception>
    /// <exception cref="System.ArgumentOutOfRangeException"><paramref name="retryInterval"/> is less than 0.</exception>
    public FixedIntervalStrategy(string name, int retryCount, TimeSpan retryInterval, bool firstFastRetry = true)
      : base(name, firstFastRetry)
    {
      using (Log.DebugMethod($"{nameof(name)}={name}, {nameof(retryCount)}={retryCount}, {nameof(retryInterval)}={retryInterval}, {nameof(firstFastRetry)}={firstFastRetry}"))
      {
        // The base constructor has already run its own private hook. This call initializes this
        // class's fields the same way deserialization would.
        OnDeserializing(default);
        // Zero is allowed and means no retries at all. Negative counts throw.
        _retryCount = ThrowIf.ParamLessThan(retryCount, 0, nameof(retryCount));
        ThrowIf.ParamLessThan(retryInterval.Ticks, 0L, nameof(retryInterval));
        _retryInterval = retryInterval;
      }
    }

    /// <summary>
    /// Returns a delegate that determines if a retry should be attempted.
    /// </summary>
    public override ShouldRetry GetShouldRetry()
    {
      // With no retries allowed, this delegate ignores the count and always declines, so every
      // failure is final.
      if (_retryCount == 0)
      {
        return delegate (int currentRetryCount, Exception lastException, out TimeSpan retryInterval)
        {
          retryInterval = TimeSpan.Zero;
          return false;
        };
      }
      return delegate (int currentRetryCount, Exception lastException, out TimeSpan retryInterval)
      {
        // n retries give n + 1 attempts in total. For example, a count of 3 allows retries when
        // currentRetryCount is 0, 1 and 2, and stops at 3.
        if (currentRetryCount < _retryCount)
        {
          // Every retry waits the same interval. The first retry does too, unless the policy skips
          // it through FastFirstRetry.
          retryInterval = _retryInterval;
          return true;
        }

        retryInterval = TimeSpan.Zero;
        return false;
      };
    }

    /// <summary>
    /// Returns a string representation of this object.
    /// </summary>
    /// <returns>A string representation of this object.</returns>
    public override string ToString() =>
      $"{{{nameof(FixedIntervalStrategy)}: RetryInterval: {_retryInterval}, RetryCount: {_retryCount}, {base.ToString()}}}";

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      // Called after deserializing finished. Load and validate state.
      using (Log.DebugMethod($"{nameof(context)}={context}"))
      {
        // Validate state, throw InvalidOperationException if fail.
        if (_retryCount < 0 || _retryInterval.Ticks < 0L)
        {
          // Deserialization skips the constructor checks, so a negative count or interval is
          // rejected here instead.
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
