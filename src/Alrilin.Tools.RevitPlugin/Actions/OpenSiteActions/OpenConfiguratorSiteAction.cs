/*
 * Revit command that opens the configurator web page for the current UI language, with
 * Constants.TrackingCode appended, through the default browser.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System;
using System.Diagnostics;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;

namespace Alrilin.Tools.RevitPlugin.Actions.OpenSiteActions;

[Transaction(TransactionMode.Manual)]
class OpenConfiguratorSiteAction : IExternalCommand {
  public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
    try {
      Log.Information("Execute OpenConfiguratorSiteAction");
      var url = "https://www.vendor.example/" + LanguageSelector.Instance.UILanguage.ToString().ToLower() + "/configurator.html" + Constants.TrackingCode;

      ProcessStartInfo Info = new(url) {
        UseShellExecute = true,
      };

      Process.Start(Info);
    } catch (Exception ex) {
      Log.Error(ex, "Error while opening the Configurator web page.");

      // Failures are logged and shown in the modal error report dialog, then rethrown so Revit
      // still receives the exception.
      new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
      throw;
    }

    return Result.Succeeded;
  }
}
