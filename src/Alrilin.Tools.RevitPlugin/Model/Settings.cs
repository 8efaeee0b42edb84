using System.Collections.Generic;

namespace Alrilin.Tools.RevitPlugin.Model
{
    /// <summary>
    /// The remote settings on the storage, read through RemoteSettings by key.
    /// </summary>
    public class Settings
    {
        public List<SettingEntry> SettingEntries { get; set; }
    }

    public class SettingEntry
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
