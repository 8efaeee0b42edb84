using System;
using System.IO;

namespace Alrilin.Tools.RevitPlugin.ErrorReport
{
    /// <summary>
    /// What failed, with the plugin version and time, as the user sends it.
    /// </summary>
    public class ErrorReport
    {
        public ErrorReport(Exception exception)
        {
            Exception = exception;
            CreatedAt = DateTime.Now;
        }

        public Exception Exception { get; }

        public DateTime CreatedAt { get; }

        public string Text =>
            $"Plugin version: {VersionCheck.GetPluginFileVersionInfo()}{Environment.NewLine}" +
            $"Time: {CreatedAt:yyyy-MM-dd HH:mm:ss}{Environment.NewLine}{Environment.NewLine}{Exception}";

        /// <summary>
        /// Writes the report into a file of its own in the temp folder, named after its time.
        /// </summary>
        public FileInfo WriteToFile()
        {
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), $"ErrorReport_{CreatedAt:yyyyMMdd_HHmmss_fff}.txt"));
            File.WriteAllText(file.FullName, Text);
            return file;
        }
    }
}
