/*
 * Revit command that opens a language-specific web page in the default browser. The address is
 * built from the current UI language in lower case, a fixed page name and Constants.TrackingCode.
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
public class OpenBIMSiteAction : IExternalCommand {

  public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements) {
    try {
      Log.Information("Execute OpenBIMSiteAction");
      var url = "https://www.vendor.example/" + LanguageSelector.Instance.UILanguage.ToString().ToLower() + "/planungsdaten.html" + Constants.TrackingCode;

      // Shell execution hands the address to the system's default browser instead of treating it
      // as a program to run.
      ProcessStartInfo Info = new(url) {
        UseShellExecute = true,
      };

      Process.Start(Info);
    } catch (Exception ex) {
      Log.Error(ex, "Error while opening the BIM web page.");

      new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
      throw;
    }

    return Result.Succeeded;
  }
}
