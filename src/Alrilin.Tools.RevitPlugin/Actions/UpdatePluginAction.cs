using System;
using System.Diagnostics;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;

namespace Alrilin.Tools.RevitPlugin.Actions;

/// <summary>
/// Downloads the installer of the newest plugin version and starts it; a cancelled download starts
/// nothing.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class UpdatePluginAction : IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            Log.Information("Execute UpdatePluginAction");

            var installerFile = new AzureClient().GetInstallerFile();
            if (installerFile == null)
                return Result.Cancelled;

            // UseShellExecute lets Windows open the downloaded file by its file-type association
            // instead of needing a directly executable path.
            Process.Start(new ProcessStartInfo(installerFile) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error while updating the plugin.");
            new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
            // Rethrowing after the report lets Revit record the command as failed.
            throw;
        }

        return Result.Succeeded;
    }
}
