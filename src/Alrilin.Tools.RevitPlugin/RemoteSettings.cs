/*
 * Shared accessor for remote key-value settings: the first GetValue call downloads them and caches
 * them in a static field for the session.
 */
using Alrilin.Tools.RevitPlugin.Model;
using System.Linq;

namespace Alrilin.Tools.RevitPlugin
{
    internal sealed class RemoteSettings
    {
        private static readonly RemoteSettings _instance = new RemoteSettings();

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static RemoteSettings()
        {
        }

        private RemoteSettings()
        {
        }

        internal static RemoteSettings Instance
        {
            get
            {
                return _instance;
            }
        }

        private static Settings? _settings;

        internal string GetValue(string key)
        {
            // If GetSettings throws, _settings stays null, so the next call tries the download
            // again.
            if (_settings == null)
            {
                var azureClient = new AzureClient();
                _settings = azureClient.GetSettings();
            }

            // Single throws when the key is absent or appears more than once.
            return _settings!.SettingEntries.Single(s => s.Key == key).Value;
        }
    }
}
