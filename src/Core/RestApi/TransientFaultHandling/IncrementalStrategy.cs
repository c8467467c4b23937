using IXVEVO.PdsmqOldManaged.Common;
using IXVEVO.PdsmqOldManaged.Core.Logging;
using System;
using System.Runtime.Serialization;

namespace IXVEVO.PdsmqOldManaged.Core.RestApi.TransientFaultHandling
{
    /// <summary>
    /// Represents a retry strategy in which the delay between retries increases
    /// incrementally each time.
    /// </summary>
    [DataContract(IsReference = true)]
    public sealed class IncrementalStrategy : AbstractRetryStrategy
    {
        [DataMember(Name = "RetryCount")]
        private readonly int _retryCount;
        [DataMember(Name = "Increment")]
        private TimeSpan _increment;
        [DataMember(Name = "InitialInterval")]
        private TimeSpan _initialInterval;

        private static readonly LogHelper Log = new LogHelper(typeof(IncrementalStrategy).FullName);

        /// <summary>
        /// Initializes a new instance of the <see cref="IncrementalStrategy"/> class.
        /// </summary>
        /// <param name="name">The name of the retry strategy.</param>
        /// <param name="retryCount">The number of retry attempts.</param>
        /// <param name="initialInterval">The initial retry interval.</param>
        /// <param name="increment">The incremental time value that
        /// will be used to calculate the progressive delay between retries.</param>
        /// <param name="firstFastRetry">true to immediately retry in the first attempt;
        /// otherwise, false. The subsequent retries will remain subject to the configured
        /// retry interval.</param>
        public IncrementalStrategy(string name, int retryCount, TimeSpan initialInterval, TimeSpan increment, bool firstFastRetry = true)
            : base(name, firstFastRetry)
        {
            // The debug scope logs every argument on entry, so all three constructors are covered,
            // and it is disposed when the constructor finishes or throws.
            using (Log.DebugMethod($"name={name}, retryCount={retryCount}, initialInterval={initialInterval}, increment={increment}, firstFastRetry={firstFastRetry}"))
            {
                // Runs the same pre-deserialization hook that a deserialized instance runs, so
                // both ways of creating an instance start alike. The hook only logs the call.
                OnDeserializing(new StreamingContext());

                // Zero is allowed and means the delegate never asks for a retry. A negative value
                // throws before any field is set.
                _retryCount = ThrowIf.ParamLessThan(retryCount, 0, nameof(retryCount));

                // A zero interval is allowed, so with a zero increment too every retry fires with
                // no delay.
                ThrowIf.ParamLessThan(initialInterval.Ticks, 0, nameof(initialInterval));

                _initialInterval = initialInterval;
                
                ThrowIf.ParamLessThan(increment.Ticks, 0, nameof(increment));

                _increment = increment;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncrementalStrategy"/> class.
        /// with the default values: retryCount=10, retryInterval=DefaultRetryInterval
        /// and retryIncrement=DefaultRetryIncrement.
        /// </summary>
        public IncrementalStrategy() :
            this(DefaultClientRetryCount, DefaultRetryInterval, DefaultRetryIncrement)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IncrementalStrategy"/> class.
        /// </summary>
        /// <param name="retryCount">The number of retry attempts.</param>
        /// <param name="initialInterval">The initial retry interval.</param>
        /// <param name="increment">The incremental time value that
        /// will be used to calculate the progressive delay between retries.</param>
        public IncrementalStrategy(int retryCount, TimeSpan initialInterval, TimeSpan increment)
            : this(null, retryCount, initialInterval, increment, true)
        {
        }

        /// <summary>
        /// Returns a delegate that can be used by a <see cref="HttpRetryPolicy"/>
        /// to determine the interval between retries for this strategy.
        /// </summary>
        /// <returns>
        /// A delegate that can be used by a <see cref="HttpRetryPolicy"/>
        /// to determine the interval between retries for this strategy.
        /// </returns>
        public override ShouldRetry GetShouldRetry()
        {
            // The lambda reads the fields on each call, not copies. With initial 1s, increment 2s
            // and retryCount 3, attempts 0, 1 and 2 wait 1s, 3s and 5s, and attempt 3 stops.
            // TimeSpan.FromMilliseconds throws OverflowException for results beyond
            // TimeSpan.MaxValue.
            return (int currentRetryCount, Exception lastException, out TimeSpan retryInterval) =>
            {
                // Check if there are no more retries left... if so, return false to stop retrying.
                if (currentRetryCount >= _retryCount)
                {
                    // The out parameter must be assigned on every path, so it is set to zero even
                    // when no retry follows.
                    retryInterval = TimeSpan.Zero;
                    return false;
                }

                // Formula to calculate the new interval to use: Initial Interval + currentRetryCount * Increment
                retryInterval =
                    TimeSpan.FromMilliseconds(_initialInterval.TotalMilliseconds + _increment.TotalMilliseconds * currentRetryCount);

                // Return true to tell it to continue retrying
                return true;
            };
        }

        /// <summary>
        /// Returns string representation of the object.
        /// </summary>
        /// <returns>Returns string representation of the object.</returns>
        public override string
        ToString()
        {
            // Doubled braces are literal braces in the interpolated string. The base part is
            // appended last.
            return $"{{IncrementalStrategy: RetryCount: {_retryCount}, InitialInterval: {_initialInterval}, Increment: {_increment}, {base.ToString()}}}";
        }

        /// <summary>
        /// Validates state after deserialization.
        /// </summary>
        /// <param name="context">The current serialization context.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            using (Log.DebugMethod($"context={context}"))
            {
                // DataContractSerializer does not run constructors, so the constructor's range
                // checks are repeated here for deserialized data.
                if ((_increment.Ticks < 0) || (_initialInterval.Ticks < 0) || (_retryCount < 0))
                {
                    throw new InvalidOperationException("Invalid object state after deserialization");
                }
            }
        }

        /// <summary>
        /// Called immediately before deserialization.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            using (Log.DebugMethod($"context={context}"))
            {
            }
        }
    }
}
