/*
 * Revit command that opens planungstool.html for the current UI language, with
 * Constants.TrackingCode appended, in the default browser.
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
public class OpenToolsSiteAction : IExternalCommand {

  public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements) {
    try {
      Log.Information("Execute OpenToolsSiteAction");
      var url = "https://www.vendor.example/" + LanguageSelector.Instance.UILanguage.ToString().ToLower() + "/planungstool.html" + Constants.TrackingCode;

      ProcessStartInfo Info = new(url) {
        UseShellExecute = true,
      };

      Process.Start(Info);
    } catch (Exception ex) {
      Log.Error(ex, "Error while opening the tools web page.");

      new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
      // The dialog is modal, so the exception is rethrown only after the user closes it.
      throw;
    }

    return Result.Succeeded;
  }
}
