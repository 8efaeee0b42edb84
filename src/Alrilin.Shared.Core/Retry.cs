using System;
using System.Collections.Generic;
using System.Threading;

namespace Alrilin.Shared.Core
{
    /// <summary>
    /// Used for shared retries.
    /// </summary>
    public static class Retry
    {
        /// <summary>
        /// Performs the specified action and retries it on an exception
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="retryInterval">The retry interval.</param>
        /// <param name="maxAttemptCount">The maximum attempt count.</param>
        /// <exception cref="AggregateException">Thrown if maximum attempt count is reached.</exception>
        public static void Do(Action action, TimeSpan retryInterval, int maxAttemptCount = 3)
        {
            Do<object>(() =>
            {
                action();
                return null;
            }, retryInterval, maxAttemptCount);
        }

        /// <summary>
        /// Performs the specified action and retries it on an exception
        /// </summary>
        /// <typeparam name="T">The return type of the function call.</typeparam>
        /// <param name="action">The action.</param>
        /// <param name="retryInterval">The retry interval.</param>
        /// <param name="maxAttemptCount">The maximum attempt count.</param>
        /// <returns>The function call's return value.</returns>
        /// <exception cref="AggregateException">Thrown if maximum attempt count is reached.</exception>
        public static T Do<T>(Func<T> action, TimeSpan retryInterval, int maxAttemptCount = 3)
        {
            var exceptions = new List<Exception>();

            // The loop runs maxAttemptCount times: with the default 3 there is one call and up to
            // two retries, with two sleeps in between.
            for (int attempted = 0; attempted < maxAttemptCount; attempted++)
            {
                try
                {
                    if (attempted > 0)
                    {
                        // The sleep sits inside the try, so an interrupted sleep is recorded as a
                        // failed attempt and the loop goes on.
                        Thread.Sleep(retryInterval);
                    }

                    return action();
                }
                catch (Exception ex)
                {
                    // Every failure is kept, so the AggregateException holds one entry per
                    // attempt; a negative count makes no attempt and throws an empty one.
                    exceptions.Add(ex);
                }
            }

            throw new AggregateException(exceptions);
        }
    }
}
