/*
 * Downloads the plugin's release notes, settings, installer and data files from blob storage and
 * uploads error reports and feedback to it, using an address read from the app configuration. The
 * XML files are downloaded synchronously to a temp file and deserialized. The installer and data
 * files start an asynchronous WebClient download and then block on a modal progress dialog. The
 * completion handler stores any error in _downloadError and closes the dialog, while the cancel
 * button closes it with a false result. After ShowDialog returns, a stored error is rethrown, a
 * cancel leads to null, and otherwise the local file path is returned.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Alrilin.Tools.RevitPlugin.Model;
using Alrilin.Tools.RevitPlugin.Resources;
using Alrilin.Shared.Core;

namespace Alrilin.Tools.RevitPlugin
{
    internal class AzureClient
    {
        private readonly string _assetsBlobBaseUrl;
        /// <summary>
        /// Appended after the blob name as the query string on uploads to the assets folder.
        /// </summary>
        private const string _assetsBlobSas = "?YOUR_ASSETS_SAS_TOKEN";
        private readonly string _pluginBaseUrl;
        /// <summary>
        /// Appended after the blob name as the query string on every download from the plugin
        /// folder.
        /// </summary>
        private const string _pluginBlobSas = "?YOUR_PLUGIN_SAS_TOKEN";
        private const string _pluginReleaseNotes = "ReleaseNotes.new.xml";
        private const string _pluginSettings = "Settings.new.xml";
        /// <summary>
        /// Used as the blob name, the final local file name and the text shown in the progress
        /// dialog.
        /// </summary>
        private const string _installerFileName = "R. Alrilin AG - Revit Plugin.exe";

        /// <summary>
        /// A single client is shared by all four download methods, and the progress handlers are
        /// attached to it.
        /// </summary>
        readonly WebClient _webClient = new();

        /// <summary>
        /// These three fields are reassigned for each download and read by the event handlers
        /// below, so only one download with a dialog can be tracked at a time.
        /// </summary>
        private AzureClientProgress _azureProgress;
        private System.Windows.Window _azureProgressWindow;
        private Exception _downloadError;

        /// <summary>
        /// The plugin files lie under the storage address from appsettings.json plus "plugin/",
        /// the uploads under it plus "assets/".
        /// </summary>
        internal AzureClient()
        {
            // The folders are joined by plain concatenation, so the configured address needs a
            // trailing slash. If the key is missing or empty, GetAppSetting shows an error dialog
            // and throws, and construction fails.
            var storageUrl = new AppConfiguration("appsettings.json").GetAppSetting(Constants.AppSettingsStorageUrl);
            _assetsBlobBaseUrl = storageUrl + "assets/";
            _pluginBaseUrl = storageUrl + "plugin/";
        }

        internal ReleaseNotes GetReleaseNotes()
        {
            // Each call gets a new temp file, which the serializer then reads back.
            var tempFile = Path.GetTempFileName();
            var uri = new Uri(_pluginBaseUrl + _pluginReleaseNotes + _pluginBlobSas);
            using (_webClient)
            {
                _webClient.DownloadFile(uri, tempFile);
            }

            var serializer = new XmlModelSerializer();
            return serializer.DeSerializeObject<ReleaseNotes>(tempFile);
        }

        internal Settings GetSettings()
        {
            var tempFile = Path.GetTempFileName();
            var uri = new Uri(_pluginBaseUrl + _pluginSettings + _pluginBlobSas);
            using (_webClient)
            {
                _webClient.DownloadFile(uri, tempFile);
            }

            var serializer = new XmlModelSerializer();
            return serializer.DeSerializeObject<Settings>(tempFile);
        }

        internal string GetInstallerFile()
        {
            var uri = new Uri(_pluginBaseUrl + _installerFileName + _pluginBlobSas);
            var tempFile = Path.GetTempFileName();
            using (_webClient)
            {
                // The handlers are attached before the download starts, so no progress or
                // completion event is missed.
                _webClient.DownloadProgressChanged += Client_DownloadProgressChanged();
                _webClient.DownloadFileCompleted += Client_DownloadFileCompleted;
                // This call returns at once, and the modal dialog below is what keeps the method
                // waiting for the result.
                _webClient.DownloadFileAsync(uri, tempFile);
            }

            _azureProgress = new AzureClientProgress
            {
                DownloadTextValue = _installerFileName
            };
            _azureProgressWindow = new System.Windows.Window
            {
                Title = Resources.Resources.Downloading,
                Content = _azureProgress,
                Width = 300,
                Height = 180,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                Icon = BitmapFrame.Create(new Uri(Constants.ImagePackPath + "Logo-Alrilin.ico"))
            };
            // Returns after either the completion handler (true) or the cancel button (false)
            // closes the window.
            var result = _azureProgressWindow.ShowDialog();
            // The error is checked first, so a failed download is thrown even though the dialog
            // closed normally.
            if (_downloadError != null)
                throw _downloadError;
            // A false result comes only from the cancel button, because the completion handler
            // sets true only when no result has been set yet.
            if (result.HasValue && result.Value == false)
            {
                try
                {
                    _webClient.CancelAsync();
                    return null;
                }
                catch
                {
                }
            }

            // Renames the temp file to the installer name in the same folder, for example
            // tmpAB12.tmp becomes "R. Alrilin AG - Revit Plugin.exe". An existing file is deleted
            // first because File.Move throws when the target exists.
            var fileNameTemp = Path.Combine(Path.GetDirectoryName(tempFile), _installerFileName);
            if (File.Exists(fileNameTemp))
            {
                File.Delete(fileNameTemp);
            }
            File.Move(tempFile, fileNameTemp);

            return fileNameTemp;
        }

        /// <summary>
        /// Follows the same dialog flow as GetInstallerFile. The file is written straight to
        /// directory\serverZipFileName, with the same name as the blob, and no rename follows.
        /// </summary>
        internal string DownloadDataFile(string serverZipFileName, string directory)
        {
            var uri = new Uri(_pluginBaseUrl + serverZipFileName + _pluginBlobSas);
            var file = Path.Combine(directory, serverZipFileName);
            using (_webClient)
            {
                _webClient.DownloadProgressChanged += Client_DownloadProgressChanged();
                _webClient.DownloadFileCompleted += Client_DownloadFileCompleted;
                _webClient.DownloadFileAsync(uri, file);
            }

            _azureProgress = new AzureClientProgress
            {
                DownloadTextValue = serverZipFileName
            };
            _azureProgressWindow = new System.Windows.Window
            {
                Title = Resources.Resources.Downloading,
                Content = _azureProgress,
                Width = 300,
                Height = 180,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                Icon = BitmapFrame.Create(new Uri(Constants.ImagePackPath + "Logo-Alrilin.ico"))
            };
            var result = _azureProgressWindow.ShowDialog();
            if (_downloadError != null)
                throw _downloadError;
            if (result.HasValue && result.Value == false)
            {
                try
                {
                    _webClient.CancelAsync();
                    return null;
                }
                catch
                {
                }
            }

            return file;
        }

        /// <summary>
        /// Any failure during the error-report upload is swallowed, so reporting can never raise a
        /// second error.
        /// </summary>
        internal void UploadErrorReport(FileInfo errorReport)
        {
            try
            {
                UploadFile(errorReport).GetAwaiter().GetResult();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Unlike error reports, upload failures for feedback reach the caller.
        /// </summary>
        internal void UploadFeedback(FileInfo feedback)
        {
            UploadFile(feedback).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reads the whole file as text and PUTs it to the assets folder under the file's own name.
        /// </summary>
        private async Task UploadFile(FileInfo fileToUpload)
        {
            string content = null;
            using (var reader = fileToUpload.OpenText())
            {
                content = reader.ReadToEnd();
            }

            using (var httpClient = new HttpClient())
            {
                var httpContent = new StringContent(content);
                // Azure Blob Storage's Put Blob needs this header to create the blob.
                httpContent.Headers.Add("x-ms-blob-type", "BlockBlob");

                var uploadUrl = _assetsBlobBaseUrl + fileToUpload.Name + _assetsBlobSas;
                // The caller waits on the UI thread, so the rest runs on a pool thread.
                var response = await httpClient.PutAsync(uploadUrl, httpContent).ConfigureAwait(false);
                // A non-success status throws HttpRequestException to the waiting caller.
                response.EnsureSuccessStatusCode();
            }
        }

        #region events

        /// <summary>
        /// Returns a new delegate each time it is called, and the delegate copies the reported
        /// percentage (0 to 100) into the progress bar.
        /// </summary>
        private System.Net.DownloadProgressChangedEventHandler Client_DownloadProgressChanged()
        {
            return new System.Net.DownloadProgressChangedEventHandler((s, e) => 
            {
                _azureProgress.ProgressValue = e.ProgressPercentage;
            });
        }

        private void Client_DownloadFileCompleted(object? sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            _azureProgress.ProgressValue = 0;
            // A failed download is thrown once the dialog is closed, so no broken file is handed on.
            _downloadError = e.Error;

            // Keeps a false result set by the cancel button, so a cancelled download is not turned
            // into a success.
            if (!_azureProgressWindow.DialogResult.HasValue)
            {
                _azureProgressWindow.DialogResult = true;
            }
            _azureProgressWindow.Close();
        }

        #endregion
    }
}
