using System;
using System.IO;
using System.Threading;

namespace Alrilin.Shared.Core
{
    /// <summary>
    /// Offers methods for directory handling.
    /// </summary>
    public class DirectoryHelper
    {
        /// <summary>
        /// Deletes the specified directory and waits until the directory has been deleted or the timeout has expired.
        /// </summary>
        /// <param name="directoryToDelete">The directory that shall be deleted.</param>
        /// <param name="timeout">The maximum waiting time.</param>
        /// <exception cref="ArgumentNullException"><paramref name="directoryToDelete"/> is <see langword="null" />.</exception>
        /// <exception cref="TimeoutException">The directory has not been deleted before the timeout has expired.</exception>
        public static void DeleteDirectoryAndWait(string directoryToDelete, TimeSpan timeout)
        {
            if (directoryToDelete == null)
            {
                throw new ArgumentNullException("directoryToDelete");
            }

            // A missing directory counts as already deleted, so the method returns without waiting
            // or throwing.
            if (!Directory.Exists(directoryToDelete))
            {
                return;
            }
            
            Directory.Delete(directoryToDelete, true);
            DateTime deleteTime = DateTime.Now;
            // Deletion can complete after Directory.Delete returns, so existence is polled every
            // half second until the timeout runs out; a zero timeout skips polling and only checks
            // once.
            while (deleteTime.Add(timeout) > DateTime.Now)
            {
                if (Directory.Exists(directoryToDelete))
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.5));
                }
                else
                {
                    return;
                }
            }

            if (Directory.Exists(directoryToDelete))
                throw new TimeoutException("The directory " + directoryToDelete + " cannot be deleted.");
        }
    }
}
