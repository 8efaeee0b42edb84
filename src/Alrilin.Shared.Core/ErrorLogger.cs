using System;
using System.IO;

namespace Alrilin.Shared.Core
{
    /// <summary>
    /// Can be used to log exception texts into a file.
    /// </summary>
    public class ErrorLogger
    {
        /// <summary>
        /// Contains the lock object that is used when writing the file.
        /// </summary>
        static readonly object _lockObject = new object();
        
        /// <summary>
        /// Writes the exception text.
        /// </summary>
        /// <param name="nameSpace">The namespace that the error has occurred in.</param>
        /// <param name="exceptionText">The exception text.</param>
        public void WriteExceptionText(string nameSpace, string exceptionText)
        {
            // Any failure, including a null or invalid namespace, is swallowed so that logging
            // never throws into the caller.
            try
            {
                // The lock is static, so writes from all instances in this process are serialized
                // and entries do not interleave.
                lock (_lockObject)
                {
                    FileInfo fileInfo = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), nameSpace, "ErrorLog.txt"));
                    if (!fileInfo.Directory.Exists)
                    {
                        fileInfo.Directory.Create();
                    }

                    if (!fileInfo.Exists)
                    {
                        fileInfo.Create().Dispose();
                    }

                    // Opened in append mode, so each call adds a timestamp line followed by the
                    // text.
                    using (StreamWriter writer = new StreamWriter(fileInfo.FullName, true))
                    {
                        writer.WriteLine(DateTime.Now.ToString());
                        writer.WriteLine(exceptionText);
                    }
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
