using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;

namespace Alrilin.Tools.RevitPlugin.Actions.AboutAction;

/// <summary>
/// Names the add-in and its file version.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class AboutAction : ActionBase, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            Initialize(commandData);
            Log.Information("Execute AboutAction");

            var taskDialog = new TaskDialog(GetText("AboutThisPlugin"))
            {
                MainInstruction = $"R. Alrilin AG – Revit Plugin {VersionCheck.GetPluginFileVersionInfoFormatted()}",
                MainContent = GetText("AboutText", VersionCheck.GetPluginFileVersionInfo()),
                MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                CommonButtons = TaskDialogCommonButtons.Ok,
                DefaultButton = TaskDialogResult.Ok
            };

            // Show blocks until the user closes the dialog, and its result is not used.
            taskDialog.Show();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error while showing the about dialog.");
            new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
            // The error is shown and then rethrown, so Revit still sees the command fail.
            // Succeeded is returned only after the dialog closes normally.
            throw;
        }

        return Result.Succeeded;
    }
}
