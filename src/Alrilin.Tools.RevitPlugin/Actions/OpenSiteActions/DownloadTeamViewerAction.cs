using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
using System.Diagnostics;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;

namespace Alrilin.Tools.RevitPlugin.Actions.OpenSiteActions;

[Transaction(TransactionMode.Manual)]
public class DownloadTeamViewerAction : IExternalCommand {

  public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
    try {
      Log.Information("Execute DownloadTeamViewerAction");
      // The download page of TeamViewer QuickSupport, in the UI language.
      var url = "https://www.teamviewer.com/" + LanguageSelector.Instance.UILanguage.ToString().ToLower() + "/download/windows/";

      // UseShellExecute makes Windows open the URL in the default browser; without the shell,
      // Process.Start would treat the URL as a program to run.
      ProcessStartInfo Info = new(url) {
        UseShellExecute = true,
      };

      Process.Start(Info);
    } catch (Exception ex) {
      Log.Error(ex, "Error while opening the TeamViewer download page.");

      new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
      throw;
    }

    return Result.Succeeded;
  }
}
