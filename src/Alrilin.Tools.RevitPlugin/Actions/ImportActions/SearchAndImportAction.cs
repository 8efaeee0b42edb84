/*
 * Runs the search-and-import command. It shows the selection form in a modal WPF window and
 * imports only when the dialog returns true. Each selected .rte file is opened and its pipe types
 * are imported into the active document, then every selected family is loaded inside one
 * transaction. Failure warnings are suppressed from the start of the import until the command
 * ends. Any exception is logged, shown in an error report and rethrown.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Alrilin.Shared.WPF;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;
using System;
using System.Linq;
using System.IO;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions;

[Transaction(TransactionMode.Manual)]
public class SearchAndImportAction : ImportBase, IExternalCommand
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            var form = new SearchAndImportForm();
            var searchAndImportWindow = new System.Windows.Window
            {
                Content = form,
                MinWidth = 300,
                MinHeight = 500,
                Width = 900,
                Height = 800,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri($"{Constants.ImagePackPath}Logo-Alrilin.ico")),
            };

            var dialogResult = searchAndImportWindow.ShowDialog();
            // ShowDialog gives null or false on cancel or close, so only the explicit true set by
            // the form's import handler continues.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                ImportData(commandData, form);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error while importing data.");
            new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
            // Because the exception is rethrown, the Succeeded result below is returned only when
            // no exception occurred.
            throw;
        }
        finally
        {
            // Warnings are suppressed only while this command imports.
            commandData.Application.Application.FailuresProcessing -= SuppressWarnings;
        }
        return Result.Succeeded;
    }

    private void ImportData(ExternalCommandData commandData, SearchAndImportForm searchAndImportForm)
    {
        Initialize(commandData);
        var project = commandData.Application.ActiveUIDocument.Document;
        
        // Attach event to suppress Warnings
        commandData.Application.Application.FailuresProcessing += SuppressWarnings;

        // Process selected pipes
        searchAndImportForm.SelectedPipes.ForEach(p =>
        {
            var doc = commandData.Application.Application.OpenDocumentFile(p.FullName);
            Log.Debug($"Import the selected pipe types {p.Name}");
            ImportPipeTypes(project, doc);
        });

        // Process selected families
        if (searchAndImportForm.SelectedFamilies.Any())
        {
            Log.Debug("Import the selected families");
            // Manual transaction mode means the command must open its own transaction before
            // LoadFamily changes the project. All selected families share this one transaction and
            // commit together.
            using (var tx = new Transaction(project))
            {
                tx.Start(GetText("ImportSelectedFamilies"));
                searchAndImportForm.SelectedFamilies.ForEach(f => { project.LoadFamily(f.FullName); });
                tx.Commit();
            }
        }
    }
}
