/*
 * Checks three add-in helpers: comparing the running Revit build against a minimum build,
 * detecting a newer plugin version from the assembly's file version, and looking up localized text
 * with arguments for the selected UI language.
 */
using System.Diagnostics;
using Alrilin.Tools.RevitPlugin;
using Alrilin.Tools.RevitPlugin.Actions;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace Alrilin.Tests;

public class AddInTests
{
    /// <summary>
    /// Texts makes the protected GetText of ActionBase callable from the test.
    /// </summary>
    private class Texts : ActionBase
    {
        public string Text(string key, params object[] args) => GetText(key, args);
    }

    [Fact]
    public void RevitVersionCountsFromTheMinimumBuildOn()
    {
        var commandData = new ExternalCommandData(new UIApplication(new Application(LanguageType.German, "25.0.2.419"), new UIDocument(new Document("Project"))));

        Assert.True(VersionCheck.IsRevitVersionNewer("25.0.2.419", commandData));
        Assert.True(VersionCheck.IsRevitVersionNewer("25.0.1.500", "25.0.2.419"));
        Assert.False(VersionCheck.IsRevitVersionNewer("25.0.2.420", "25.0.2.419"));
    }

    [Fact]
    public void NewPluginVersionIsOnlyOneAboveTheAssemblysFileVersion()
    {
        var version = FileVersionInfo.GetVersionInfo(typeof(VersionCheck).Assembly.Location);

        Assert.True(VersionCheck.IsNewPluginVersionAvailable(version.FileMajorPart, version.FileMinorPart, version.FileBuildPart + 1));
        Assert.False(VersionCheck.IsNewPluginVersionAvailable(version.FileMajorPart, version.FileMinorPart, version.FileBuildPart));
        // Lowering the major part by one outweighs raising both minor and build parts, so the
        // major part decides first.
        Assert.False(VersionCheck.IsNewPluginVersionAvailable(version.FileMajorPart - 1, version.FileMinorPart + 1, version.FileBuildPart + 1));
    }

    [Fact]
    public void GetTextGivesTheTextOfTheUILanguageWithItsArguments()
    {
        // UILanguage lives on a shared singleton, so the finally block sets it back to DE for any
        // test that runs later.
        LanguageSelector.Instance.UILanguage = LanguageSelector.Languages.FR;
        try
        {
            Assert.Equal("4 tubes ont été numérotés.", new Texts().Text("NumberPipesSuccessMessage", 4));
        }
        finally
        {
            LanguageSelector.Instance.UILanguage = LanguageSelector.Languages.DE;
        }
    }
}
