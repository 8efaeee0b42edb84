/*
 * Holds the shared string values: pack URIs for images and resources, a query string for
 * release-note links, release-note text markers, keys for the downloaded settings file, and keys
 * for the app settings.
 */
using Alrilin.Tools.RevitPlugin.Resources;

namespace Alrilin.Tools.RevitPlugin
{
    internal static class Constants
    {
        #region VARIABLES

        // Image Paths
        internal static string ImagePackPath = "pack://application:,,,/Alrilin.Tools.RevitPlugin;component/Images/";

        // Resources Paths
        internal static string ResourcesPackPath = "pack://application:,,,/Alrilin.Tools.RevitPlugin;component/Resources/";

        // RN Message Tracking Code
        internal static string TrackingCode = "?utm_source=revit%20plugin&utm_medium=software&utm_campaign=revit%20cad";

        // Text for releasenotes
        internal static string RNPrefix = "RN ";
        internal static string Optipress = "Optipress";
        internal static string Optiflex = "Optiflex";

        // Settings file
        internal static string SettingsMinimumVersionBuild = "Action.UpdateData.MinumumVersionBuild";
        internal static string SettingsFixNotYetPublished = "FixNotYetPublished";
        /// <summary>
        /// There is one data file key for each language, matching DE, FR and IT in
        /// LanguageSelector.Languages.
        /// </summary>
        internal static string SettingsDataFileNameDE = "Data.DE.FileName";
        internal static string SettingsDataFileNameFR = "Data.FR.FileName";
        internal static string SettingsDataFileNameIT = "Data.IT.FileName";

        // AppSettings keys
        internal static string AppSettingsPluginDirectory = "PluginDirectory";
        /// <summary>
        /// App settings keys are looked up with reflection, case-sensitively, so each one must
        /// match a PluginSettings property name exactly.
        /// </summary>
        internal static string AppSettingsDataDirectory = "DataDirectory";
        internal static string AppSettingsStorageUrl = "StorageUrl";

        #endregion
    }
}
