using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
    /// <summary>
    /// Runs an asynchronous task and retries it on transient failures, by the same rules as
    /// <see cref="HttpRetryPolicy.ExecuteAction{TResult}"/>.
    /// </summary>
    /// <typeparam name="TResult">The type of the task's result.</typeparam>
    internal class AsyncExecution<TResult>
    {
        private static readonly LogHelper Log = new LogHelper(typeof(AsyncExecution<TResult>).FullName);

        private readonly Func<Task<TResult>> _taskFunc;
        private readonly ShouldRetry _shouldRetry;
        private readonly Func<Exception, bool> _isTransient;
        private readonly Action<int, Exception, TimeSpan> _onRetrying;
        private readonly bool _fastFirstRetry;
        private readonly CancellationToken _cancellationToken;

        public AsyncExecution(Func<Task<TResult>> taskFunc,
                              ShouldRetry shouldRetry,
                              Func<Exception, bool> isTransient,
                              Action<int, Exception, TimeSpan> onRetrying,
                              bool fastFirstRetry,
                              CancellationToken cancellationToken)
        {
            _taskFunc = taskFunc;
            _shouldRetry = shouldRetry;
            _isTransient = isTransient;
            _onRetrying = onRetrying;
            _fastFirstRetry = fastFirstRetry;
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Runs the task until it succeeds, fails with an error that is not retried, or is
        /// canceled.
        /// </summary>
        public async Task<TResult> ExecuteAsync()
        {
            using (Log.DebugMethod())
            {
                int retryCount = 0;
                for (; ; )
                {
                    _cancellationToken.ThrowIfCancellationRequested();

                    Exception lastError;
                    TimeSpan delay;
                    try
                    {
                        return await _taskFunc().ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        lastError = ex;
                        // Same order as ExecuteAction: a non-transient error is rethrown without
                        // asking the strategy, which gets the zero-based count.
                        if (!_isTransient(lastError) || !_shouldRetry(retryCount++, lastError, out delay))
                        {
                            throw;
                        }
                    }

                    if (delay.TotalMilliseconds < 0.0)
                    {
                        delay = TimeSpan.Zero;
                    }

                    _onRetrying(retryCount, lastError, delay);
                    // Only the first retry may skip the delay.
                    if (retryCount <= 1 && _fastFirstRetry)
                    {
                        continue;
                    }

                    await Task.Delay(delay, _cancellationToken).ConfigureAwait(false);
                }
            }
        }
    }

    /// <summary>
    /// Runs an asynchronous task without a result and retries it on transient failures.
    /// </summary>
    internal sealed class AsyncExecution : AsyncExecution<object>
    {
        public AsyncExecution(Func<Task> taskAction,
                              ShouldRetry shouldRetry,
                              Func<Exception, bool> isTransient,
                              Action<int, Exception, TimeSpan> onRetrying,
                              bool fastFirstRetry,
                              CancellationToken cancellationToken)
            : base(() => StartAsGenericTask(taskAction), shouldRetry, isTransient, onRetrying, fastFirstRetry,
                   cancellationToken)
        {
        }

        private static async Task<object> StartAsGenericTask(Func<Task> taskAction)
        {
            await taskAction().ConfigureAwait(false);
            return null;
        }
    }
}
