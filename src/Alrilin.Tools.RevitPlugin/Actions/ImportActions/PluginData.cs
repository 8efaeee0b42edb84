/*
 * Finds or builds the local copy of the plugin data for the current data language. The language
 * picks a remote-settings file name, and that name picks a folder under the configured data
 * directory. ExtractPluginData either reuses that folder when it looks complete, or clears it,
 * downloads the zip beside it and unpacks it there. DeleteDataDirectory derives the same folder
 * and removes it, so both calls must run under the same data language to touch the same folder.
 */
using Alrilin.Shared.Core;
using Alrilin.Shared.DataContract;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions;

internal class PluginData
{
    /// <summary>
    /// A folder is reused only if it has at least one top-level .rte file and at least one Opti*
    /// subfolder, and every Opti* folder holds an RN*.rfa file. A folder that fails any of these
    /// tests is deleted and rebuilt from the download.
    /// </summary>
    internal string ExtractPluginData()
    {
        var azureFileName = GetServerZipFileName();
        var dataPath = GetRevitPluginDataPath(azureFileName);
        if (dataPath.Exists)
        {
            var pipeFiles = dataPath.GetFiles("*.rte");
            var optiDirectories = dataPath.GetDirectories("Opti*");
            if (pipeFiles.Any() && optiDirectories.Any())
            {
                var optiComplete = optiDirectories.All(opti => opti.GetFiles("RN*.rfa").Any());
                if (optiComplete)
                {
                    return dataPath.FullName;
                }
            }
            DirectoryHelper.DeleteDirectoryAndWait(dataPath.FullName, TimeSpan.FromSeconds(5));
        }
        else
        {
            dataPath.Create();
        }

        var azureClient = new AzureClient();
        // Download the zip
        var zipFilePath = azureClient.DownloadDataFile(azureFileName, dataPath.Parent.FullName);
        ZipFile.ExtractToDirectory(zipFilePath, dataPath.FullName);
        return dataPath.FullName;
    }

    internal void DeleteDataDirectory()
    {
        var azureFileName = GetServerZipFileName();
        var dataPath = GetRevitPluginDataPath(azureFileName);
        if (dataPath.Exists)
        {
            DirectoryHelper.DeleteDirectoryAndWait(dataPath.FullName, TimeSpan.FromSeconds(5));
        }
    }

    private DirectoryInfo GetRevitPluginDataPath(string serverZipFileName)
    {
        var config = new AppConfiguration("appsettings.json");
        var dataDirectory = Environment.ExpandEnvironmentVariables(config.GetAppSetting(Constants.AppSettingsDataDirectory));
        // For example, a server file named data.zip gives the folder "RN RevitPlugin data".
        // Environment variables in the configured directory are expanded first.
        var directoryName = $"RN RevitPlugin {Path.GetFileNameWithoutExtension(serverZipFileName)}";
        return new DirectoryInfo(Path.Combine(dataDirectory, directoryName));
    }

    private string GetServerZipFileName()
    {
        // Only DE, FR and IT map to a data file; any other data language throws.
        return LanguageSelector.Instance.DataLanguage switch
        {
            LanguageSelector.Languages.DE => RemoteSettings.Instance.GetValue(Constants.SettingsDataFileNameDE),
            LanguageSelector.Languages.FR => RemoteSettings.Instance.GetValue(Constants.SettingsDataFileNameFR),
            LanguageSelector.Languages.IT => RemoteSettings.Instance.GetValue(Constants.SettingsDataFileNameIT),
            _ => throw new NotImplementedException($"Language {LanguageSelector.Instance.DataLanguage} not known")
        };
    }
}
