using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions;

/// <summary>
/// Brings the maker's pipe systems that the project already holds up to the current data.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class UpdateDataAction : ImportBase, IExternalCommand
{
    /// <summary>
    /// Returns Cancelled before any template is read when the Revit build is too old or the user
    /// answers No; any exception is logged, reported and rethrown.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            Initialize(commandData);
            Log.Information("Execute UpdateDataAction");

            // The ribbon offers the command only from the published minimum Revit build on.
            if (!VersionCheck.IsRevitVersionNewer(RemoteSettings.Instance.GetValue(Constants.SettingsMinimumVersionBuild), commandData))
                return Result.Cancelled;

            var taskDialog = new TaskDialog(GetText("UpdateData"))
            {
                MainInstruction = GetText("UpdateDataInProjectInstruction"),
                MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.Yes
            };

            if (taskDialog.Show() != TaskDialogResult.Yes)
                return Result.Cancelled;

            var extractDirectory = new PluginData().ExtractPluginData();
            var project = commandData.Application.ActiveUIDocument.Document;

            // Renamed first, so the project's old type names are found under the template names.
            RenamePipeTypes(project);

            foreach (var templateFile in Directory.GetFiles(extractDirectory, "*.rte"))
            {
                var template = commandData.Application.Application.OpenDocumentFile(templateFile);
                try
                {
                    // Only templates that share at least one pipe or flexible pipe type with the
                    // project are imported, so types the project never used are not added.
                    if (ExistingPipeTypePresentInProject<PipeType>(project, template).Any()
                        || ExistingPipeTypePresentInProject<FlexPipeType>(project, template).Any())
                    {
                        Log.Debug("Update the pipe types of " + templateFile);
                        ImportPipeTypes(project, template);
                    }
                }
                finally
                {
                    // Closing without saving in finally releases each template even when the
                    // import throws, and leaves the extracted file unchanged.
                    template.Close(false);
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error while updating the data.");
            new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
            throw;
        }

        return Result.Succeeded;
    }
}
