/*
 * Loads appsettings.json from the executing assembly's folder and, if appsettings.Release.json
 * exists there, lets its top-level keys replace those of the base file. The result is deserialized
 * into PluginSettings, and GetAppSetting returns its values by property name. Any failure while
 * loading or reading is logged, shown in an error report dialog and then rethrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;

namespace Alrilin.Tools.RevitPlugin
{
    /// <summary>
    /// Target of case-insensitive JSON deserialization; its property names also serve as the keys
    /// for GetAppSetting.
    /// </summary>
    internal class PluginSettings
    {
        public string Environment {
            get; set;
        }
        public string DataDirectory {
            get; set;
        }
        public string PluginDirectory {
            get; set;
        }
        public string StorageUrl {
            get; set;
        }
    }

    /// <summary>
    /// This class provides an access to the settings that are stored in the assemblies appsettings json files
    /// </summary>
    internal class AppConfiguration
    {
        private readonly PluginSettings _settings;

        public AppConfiguration(string baseFile = "appsettings.json")
        {
            try
            {
                // Determine execution context
                string? dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // If the directory is null, the file name is resolved against the current
                // directory.
                string baseFilePath = Path.Combine(dir ?? string.Empty, baseFile);

                if (!File.Exists(baseFilePath))
                {
                    throw new FileNotFoundException($"Configuration file '{baseFilePath}' not found.");
                }

                // Dev version: from base config file
                var baseConfig = JsonNode.Parse(File.ReadAllText(baseFilePath));

                // Release version: from release config file
                string releaseFile = "appsettings.Release.json";
                string fullPath = Path.Combine(dir ?? string.Empty, releaseFile);

                if (File.Exists(fullPath))
                {
                    // A release file whose root is not a JSON object is ignored.
                    var overrideConfig = JsonNode.Parse(File.ReadAllText(fullPath)) as JsonObject;
                    if (overrideConfig != null)
                    {
                        if (baseConfig is JsonObject baseObject)
                        {
                            foreach (var kv in overrideConfig)
                            {
                                // Replaces whole values only, with no merge of nested objects. For
                                // example, base {"Environment":"Dev","StorageUrl":"a"} plus
                                // release {"Environment":"Release"} gives Environment "Release"
                                // and StorageUrl "a". A clone is needed because a JsonNode cannot
                                // have two parents.
                                baseObject[kv.Key] = kv.Value?.DeepClone();
                            }
                        }
                    }
                }

                // Case-insensitive matching lets a JSON key "storageUrl" fill StorageUrl.
                _settings = JsonSerializer.Deserialize<PluginSettings>(baseConfig, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
                            ?? throw new InvalidOperationException("Configuration could not be deserialized.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while loading configuration.");

                var errorReport = new ErrorReport.ErrorReport(ex);
                var form = new ErrorReportForm(errorReport);
                form.ShowDialog();

                // Rethrows after the dialog, so creating the object fails and no half-loaded
                // settings are used.
                throw;
            }
        }

        internal string GetAppSetting(string key)
        {
            try
            {
                // The lookup is case-sensitive, so "StorageUrl" is found but "storageurl" is not.
                var prop = typeof(PluginSettings).GetProperty(key);
                if (prop == null)
                {
                    throw new ArgumentException($"No setting with key '{key}' found.");
                }

                var value = prop.GetValue(_settings)?.ToString();
                // An empty string is treated the same as a missing value.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException($"Setting '{key}' is null or empty.");
                }

                return value;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while reading app setting for key {key}.", key);

                var errorReport = new ErrorReport.ErrorReport(ex);
                var form = new ErrorReportForm(errorReport);
                form.ShowDialog();

                throw;
            }
        }
    }
}
