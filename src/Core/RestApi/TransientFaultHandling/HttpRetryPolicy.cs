using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
  /// <summary>
  /// Represents a retry strategy that determines the number of retry attempts and the interval between retries.
  /// </summary>
  [DataContract(IsReference = true)]
  [KnownType(typeof(ExponentialBackoffStrategy))]
  [KnownType(typeof(FixedIntervalStrategy))]
  [KnownType(typeof(HttpTransientErrorClassifier))]
  [KnownType(typeof(IncrementalStrategy))]
  public class HttpRetryPolicy
  {
    private static readonly LogHelper Log = new LogHelper(typeof(HttpRetryPolicy).FullName);

    /// <summary>
    /// Gets the minimum number of milliseconds to wait for a response.
    /// </summary>
    public const int TimeoutMsecLow = 2000;

    /// <summary>
    /// Gets the default number of milliseconds to wait for a response.
    /// </summary>
    public const int TimeoutMsecDefault = 10000;

    /// <summary>
    /// Gets the maximum number of milliseconds to wait for a response.
    /// </summary>
    public const int TimeoutMsecHigh = 300000;

    /// <summary>
    /// Occurs when a retry is about to be attempted.
    /// </summary>
    public event EventHandler<RetryingEventArgs> Retrying;

    /// <summary>
    /// Gets the default no retry policy.
    /// </summary>
    public static HttpRetryPolicy NoHttpRetry { get; private set; }

    /// <summary>
    /// Gets the default progressive retry strategy.
    /// </summary>
    public static HttpRetryPolicy DefaultProgressive { get; private set; }

    /// <summary>
    /// Holds number of milliseconds to wait for the response.
    /// </summary>
    private int _timeoutMsec;

    /// <summary>
    /// Treats every exception as transient, leaving the retry strategy as the only limit on
    /// attempts.
    /// </summary>
    private sealed class TransientErrorCatchAllStrategy : ITransientErrorClassifier
    {
      public bool IsTransient(Exception ex)
      {
        return true;
      }
    }

    /// <summary>
    /// Treats no exception as transient, so the first failure is always rethrown.
    /// </summary>
    private sealed class TransientErrorIgnoreStrategy : ITransientErrorClassifier
    {
      public bool IsTransient(Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Initializes the <see cref="HttpRetryPolicy"/> class.
    /// </summary>
    static HttpRetryPolicy()
    {
      // Both policies are shared singletons. A handler added to Retrying on either instance fires
      // for every caller that uses that instance.
      DefaultProgressive = new HttpRetryPolicy(new HttpTransientErrorClassifier(), AbstractRetryStrategy.DefaultProgressive);
      // Uses the zero-count fixed strategy, so errors are still classified but never retried.
      NoHttpRetry = new HttpRetryPolicy(new HttpTransientErrorClassifier(), AbstractRetryStrategy.NoRetry);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpRetryPolicy"/> class.
    /// </summary>
    /// <param name="errorClassifier">The <see cref="ITransientErrorClassifier"/> to use to check the error code.</param>
    /// <param name="retryStrategy">The retry strategy to use.</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="errorClassifier"/> is <see langword="null"/>.</exception>
    /// <exception cref="System.ArgumentNullException"><paramref name="retryStrategy"/> is <see langword="null"/>.</exception>
    public HttpRetryPolicy(ITransientErrorClassifier errorClassifier, AbstractRetryStrategy retryStrategy)
    {
      using (Log.DebugMethod($"{nameof(errorClassifier)}={errorClassifier}, {nameof(retryStrategy)}={retryStrategy}"))
      {
        // Sets the 10,000 ms default timeout before the arguments are checked. Deserialized
        // instances get the same default through the OnDeserializing hook.
        OnDeserializing(default);
        ErrorClassifier = ThrowIf.ParamNull(errorClassifier, nameof(errorClassifier));
        RetryStrategy = ThrowIf.ParamNull(retryStrategy, nameof(retryStrategy));
      }
    }

    /// <summary>
    /// Gets the <see cref="ITransientErrorClassifier"/> to use to classify transient errors.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember]
    public ITransientErrorClassifier ErrorClassifier { get; private set; }

    /// <summary>
    /// Gets the retry strategy to use.
    /// </summary>
    /// <remarks>
    /// This property is serializable.
    /// </remarks>
    [DataMember]
    public AbstractRetryStrategy RetryStrategy { get; private set; }

    /// <summary>
    /// Gets or sets the number of milliseconds to wait for the response.
    /// </summary>
    [DataMember]
    public int TimeoutMsec
    {
      get => _timeoutMsec;
      set
      {
        // DataContractSerializer also sets TimeoutMsec through this setter, so deserialized values
        // outside TimeoutMsecLow..TimeoutMsecHigh are rejected as well.
        _timeoutMsec = ThrowIf.PropOutOfRange(value, TimeoutMsecLow, TimeoutMsecHigh, nameof(TimeoutMsec));
      }
    }

    /// <summary>
    /// Repetitively executes the specified action while it satisfies the current retry policy.
    /// </summary>
    /// <param name="action">The action to attempt.</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="action"/> is <see langword="null"/>.</exception>
    public virtual void ExecuteAction(Action action)
    {
      ThrowIf.ParamNull(action, nameof(action));

      // Adapts the action to the generic overload. The null result is discarded.
      ExecuteAction<object>(
        () =>
          {
            action();
            return null;
          });
    }

    /// <summary>
    /// Repetitively executes the specified action while it satisfies the current retry policy.
    /// </summary>
    /// <typeparam name="TResult">The type of result expected from the executable action.</typeparam>
    /// <param name="func">The function to attempt.</param>
    /// <returns>Some <typeparamref name="TResult"/> instance.</returns>
    /// <exception cref="System.ArgumentNullException"><paramref name="func"/> is <see langword="null"/>.</exception>
    public virtual TResult ExecuteAction<TResult>(Func<TResult> func)
    {
      ThrowIf.ParamNull(func, nameof(func));

      int retryCount = 0;
      // One delegate serves every attempt made by this call.
      var shouldRetry = RetryStrategy.GetShouldRetry();
      for (; ; )
      {
        try
        {
          return func();
        }
        catch (Exception lastError)
        {
          TimeSpan delay;
          // The classifier runs first, so a non-transient error is rethrown without asking the
          // strategy. The post-increment passes the zero-based count (0 on the first failure) and
          // leaves retryCount holding the one-based retry number used below.
          if (!ErrorClassifier.IsTransient(lastError) || !shouldRetry(retryCount++, lastError, out delay))
          {
            // A bare throw keeps the original stack trace.
            throw;
          }

          // Task.Delay treats -1 ms as an infinite wait and rejects other negative values, so a
          // negative delay from a strategy is clamped to zero.
          if (delay.TotalMilliseconds < 0.0)
          {
            delay = TimeSpan.Zero;
          }

          // Raised before the wait. It is also raised for a fast first retry, where the reported
          // delay is not actually waited.
          OnRetrying(retryCount, lastError, delay);
          // Only the first retry, when retryCount is 1, may skip the delay. Later retries always
          // wait.
          if (retryCount <= 1)
          {
            if (RetryStrategy.FastFirstRetry)
            {
              continue;
            }
          }

          // Blocks the calling thread for the whole delay.
          Task.Delay(delay).Wait();
        }
      }
    }

    /// <summary>
    /// Repetitively executes the specified asynchronous task while it satisfies the current retry policy.
    /// </summary>
    /// <param name="taskAction">The task whose operation is retried.</param>
    /// <param name="cancellationToken">The cancellation token, <see cref="CancellationToken.None"/> by default.</param>
    /// <returns>A task that will run to completion if the original task completes successfully (either the
    /// first time or after retrying transient failures). If the task fails with a non-transient error or
    /// the retry limit is reached, the returned task will become faulted and will propagate the underlying exception.</returns>
    /// <exception cref="System.ArgumentNullException"><paramref name="taskAction"/> is <see langword="null"/>.</exception>
    /// <exception cref="System.OperationCanceledException">The returned task has been canceled.</exception>
    public Task ExecuteAsync(Func<Task> taskAction, CancellationToken cancellationToken = default(CancellationToken))
    {
      ThrowIf.ParamNull(taskAction, nameof(taskAction));

      // FastFirstRetry and a new ShouldRetry delegate are captured now, so later changes to the
      // strategy do not affect this execution.
      var execution = new AsyncExecution(taskAction, RetryStrategy.GetShouldRetry(), ErrorClassifier.IsTransient,
        OnRetrying, RetryStrategy.FastFirstRetry, cancellationToken);
      return execution.ExecuteAsync();
    }

    /// <summary>
    /// Repetitively executes the specified asynchronous task while it satisfies the current retry policy.
    /// </summary>
    /// <typeparam name="TResult">The type of result expected from the executable asynchronous task.</typeparam>
    /// <param name="taskFunc">The task whose operation is retried.</param>
    /// <param name="cancellationToken">The cancellation token, <see cref="CancellationToken.None"/> by default.</param>
    /// <returns>A task that will run to completion if the original task completes successfully (either the
    /// first time or after retrying transient failures). If the task fails with a non-transient error or
    /// the retry limit is reached, the returned task will become faulted and will propagate the underlying exception.</returns>
    /// <exception cref="System.ArgumentNullException"><paramref name="taskFunc"/> is <see langword="null"/>.</exception>
    /// <exception cref="System.OperationCanceledException">The returned task has been canceled.</exception>
    public Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> taskFunc, CancellationToken cancellationToken = default(CancellationToken))
    {
      ThrowIf.ParamNull(taskFunc, nameof(taskFunc));

      var execution = new AsyncExecution<TResult>(taskFunc, RetryStrategy.GetShouldRetry(), ErrorClassifier.IsTransient,
        OnRetrying, RetryStrategy.FastFirstRetry, cancellationToken);
      return execution.ExecuteAsync();
    }

    /// <summary>
    /// Returns a string representation of this object.
    /// </summary>
    /// <returns>A string representation of this object.</returns>
    public override string ToString() =>
      $"{{{nameof(HttpRetryPolicy)}: {nameof(ErrorClassifier)}: {ErrorClassifier}, {nameof(RetryStrategy)}: {RetryStrategy}, {nameof(TimeoutMsec)}: {TimeoutMsec}}}";

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
      // Called after deserializing finished. Load and validate state.
      using (Log.DebugMethod($"{nameof(context)}={context}"))
      {
        // Validate state, throw InvalidOperationException if fail.
        if (ErrorClassifier == null || RetryStrategy == null || TimeoutMsec < 0)
        {
          // Deserialization bypasses the constructor's null checks, so a payload missing either
          // member is rejected here.
          throw new InvalidOperationException("Invalid object state after deserialization");
        }
      }
    }

    [OnDeserializing]
    private void OnDeserializing(StreamingContext context)
    {
      // Called before deserializing begins. Initialize default state.
      using (Log.DebugMethod($"{nameof(context)}={context}"))
      {
        // DataContractSerializer skips constructors. Without this default, a payload lacking
        // TimeoutMsec would leave the field at 0.
        _timeoutMsec = TimeoutMsecDefault;
      }
    }

    /// <summary>
    /// Raises the <see cref="HttpRetryPolicy.Retrying"/> event.
    /// </summary>
    /// <param name="retryCount">The current retry attempt count.</param>
    /// <param name="lastError">The exception that caused the retry conditions to occur.</param>
    /// <param name="delay">The amount of time to delay prior to the next <paramref name="retryCount"/>.</param>
    protected virtual void OnRetrying(int retryCount, Exception lastError, TimeSpan delay)
    {
      // retryCount is one-based here, so the first retry reports 1.
      Retrying?.Invoke(this, new RetryingEventArgs(retryCount, delay, lastError));
    }
  }
}
