/*
 * Compares versions for update decisions. The plugin's own file version, read from the executing
 * assembly, is checked against a remote release, and Revit's dotted build string is checked
 * against a minimum build taken from settings.
 */
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Alrilin.Tools.RevitPlugin
{
    internal class VersionCheck
    {
        /// <summary>
        /// Compares major, then minor, then build, and ignores the revision. For example, remote
        /// 3.1.0 against file 3.0.9 returns true, while remote 3.0.9 against file 3.0.9 returns
        /// false.
        /// </summary>
        internal static bool IsNewPluginVersionAvailable(int webMajorPart, int webMinorPart, int webBuildPart)
        {
            var alrilinDataVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            if (webMajorPart > alrilinDataVersionInfo.FileMajorPart
                || (webMajorPart == alrilinDataVersionInfo.FileMajorPart && webMinorPart > alrilinDataVersionInfo.FileMinorPart)
                || (webMajorPart == alrilinDataVersionInfo.FileMajorPart && webMinorPart == alrilinDataVersionInfo.FileMinorPart
                && webBuildPart > alrilinDataVersionInfo.FileBuildPart))
            {
                return true;
            }

            return false;
        }

        internal static string GetPluginFileVersionInfoFormatted()
        {
            var alrilinDataVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            // Only major and minor, for example "3.1".
            return $"{alrilinDataVersionInfo.FileMajorPart}.{alrilinDataVersionInfo.FileMinorPart}";
        }

        internal static string GetPluginFileVersionInfo()
        {
            var alrilinDataVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            return alrilinDataVersionInfo.FileVersion;
        }

        internal static bool IsRevitVersionNewer(string versionFromSettings, ExternalCommandData commandData)
        {
            return IsRevitVersionNewer(versionFromSettings, commandData.Application.Application.VersionBuild);
        }

        /// <summary>
        /// Both strings are split on dots and each part is parsed as an integer, so every part must
        /// be numeric. The result is true when Revit's build is equal to or above the settings
        /// value.
        /// </summary>
        internal static bool IsRevitVersionNewer(string versionFromSettings, string givenRevitVersion)
        {
            var revitVersionparts = givenRevitVersion.Split('.').Select(t => int.Parse(t)).ToList();
            var versionToCheckParts = versionFromSettings.Split('.').Select(t => int.Parse(t)).ToList();

            return CheckVersion(revitVersionparts, versionToCheckParts, 0);
        }

        /// <summary>
        /// Walks the parts from index i: the first greater Revit part returns true, the first
        /// smaller one returns false, and equality at index 3 returns true, so four parts are
        /// compared. For example, "2024.2.0.12" against "2024.2.1.0" is equal at indexes 0 and 1
        /// and returns false at index 2.
        /// </summary>
        private static bool CheckVersion(List<int> revitVersion, List<int> versionToCheck, int i)
        {
            if(revitVersion[i] > versionToCheck[i])
            {
                return true;
            }
            else if(revitVersion[i] == versionToCheck[i])
            {
                if(i == 3)
                {
                    return true;
                }
                else
                {
                    return CheckVersion(revitVersion, versionToCheck, ++i);
                }
            }
            else
            {
                return false;
            }
        }
    }
}
