/*
 * Imports a product's Revit content into the open project once the user confirms it in a task
 * dialog. Execute initializes from the command data and asks via RequestImport. On Yes it calls
 * ImportData, which extracts the plugin data, optionally opens the matching template to import its
 * pipe types, then loads every family file under FamilyDirectories in one transaction. Subclasses
 * set AlrilinName, FamilyDirectories and IsPipeSystemIncluded in their constructors; these drive
 * the dialog text, the template pattern and which steps run. Any exception is logged, shown in an
 * error report form and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions
{
    /// <summary>
    ///     This class imports data into the revit system.
    /// </summary>
    public abstract class ImportActionBase : ImportBase, IExternalCommand
    {
        #region Properties

        /// <summary>
        ///     Name of the Alrilin -> used in the task dialog and in the information dialog after import
        /// </summary>
        protected string AlrilinName { get; set; }

        /// <summary>
        ///     DirectoryNames of the families that should be loaded into the project
        /// </summary>
        protected List<string> FamilyDirectories { get; set; }

        /// <summary>
        ///     Does this data include pipe systems. If true, the pipe types are imported from the template file.
        /// </summary>
        protected bool IsPipeSystemIncluded { get; set; }

        /// <summary>
        /// Glob pattern for the template file, rebuilt on each read from AlrilinName and the
        /// current data language; for AlrilinName Optipress-Aquaplus it becomes "RN
        /// Optipress-Aquaplus &lt;language&gt; R*.rte", where * matches any remaining text before
        /// the extension.
        /// </summary>
        private string TemplateName => $"RN {AlrilinName} {LanguageSelector.Instance.DataLanguage} R*.rte";

        #endregion

        #region Constructors

        protected ImportActionBase()
            : base()
        {
            // Pipe types are imported unless a subclass clears this; a subclass constructor runs
            // after this one, so setting it to false there takes effect.
            IsPipeSystemIncluded = true;
        }

        #endregion

        #region Public methods

        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            try
            {
                // Initialization runs before the first GetText call in RequestImport and before
                // the active document is touched.
                Initialize(commandData);
                Log.Information("Execute ImportAction for: {name}", AlrilinName);

                var result = RequestImport();

                // Answering No skips the import but still falls through to Result.Succeeded.
                if (result == TaskDialogResult.Yes)
                {
                    ImportData(commandData);
                    if (IsPipeSystemIncluded)
                    {
                        try
                        {
                            // Posted only after a pipe-system import; Revit runs a posted command
                            // after this external command has returned, not inside it.
                            var rcid =
                                RevitCommandId.LookupPostableCommandId((PostableCommand)37100);
                            commandData.Application.PostCommand(rcid);
                        }
                        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                        {
                            // happens, when the command is not available.
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while importing data.");
                var report = new ErrorReport.ErrorReport(e);
                var form = new ErrorReportForm(report);
                form.ShowDialog();

                // Rethrows after the report so Revit still sees the command fail; Succeeded is
                // returned only when nothing threw.
                throw;
            }

            return Result.Succeeded;
        }

        #endregion


        #region Private methods

        /// <summary>
        ///     Request the import of the Alrilin data
        /// </summary>
        /// <returns></returns>
        private TaskDialogResult RequestImport()
        {
            var mainInstruction = GetText("ImportDataIntoProjectDetailed");
            var mainContent = GetText("ImportDataIntoProjectDescription", AlrilinName, Environment.NewLine);

            // Without pipe systems both the instruction and the description switch to the variants
            // that leave out pipe types; the dialog title stays the same.
            if (!IsPipeSystemIncluded)
            {
                mainInstruction = GetText("ImportDataWithoutPipeTypeIntoProjectDetailed");
                mainContent = GetText("ImportDataWithoutPipeTypeIntoProjectDescription", AlrilinName, Environment.NewLine);
            }

            var taskDialog = new TaskDialog(GetText("ImportDataIntoProject"))
            {
                MainInstruction = mainInstruction,
                MainContent = mainContent,
                MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.Yes
            };

            // Yes is the default button, so pressing Enter confirms the import.
            return taskDialog.Show();
        }

        /// <summary>
        ///     Import the pipe types from the file RN Aquaplus RX.rte
        ///     Import the Aquaplus families
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="retryCounter"></param>
        private void ImportData(ExternalCommandData commandData, int retryCounter = 0)
        {
            var data = new PluginData();
            // The second attempt (retryCounter 1) removes the data directory first, so
            // ExtractPluginData writes the files anew instead of reusing what is there.
            if (retryCounter == 1)
            {
                data.DeleteDataDirectory();
            }
            var extractDirectory = data.ExtractPluginData();

            var destinationDocument = commandData.Application.ActiveUIDocument.Document;

            if (IsPipeSystemIncluded)
            {
                // Load template
                Document templateDocument = null;
                try
                {
                    // Single requires exactly one file matching TemplateName in the extract
                    // directory; no match or several matches throw.
                    var templateFilePath = Directory.GetFiles(extractDirectory, TemplateName).Single();
                    templateDocument = commandData.Application.Application.OpenDocumentFile(templateFilePath);
                }
                catch (Autodesk.Revit.Exceptions.FileNotFoundException exception)
                {
                    Log.Error(exception, "Error while loading template file from extract directory.");
                    // Retries once: attempt 0 calls itself with 1, which deletes and re-extracts
                    // the data; a failure on attempt 1 rethrows to Execute. The return keeps the
                    // first attempt from going on without a template.
                    if (retryCounter == 0)
                    {
                        ImportData(commandData, ++retryCounter);
                        return;
                    }
                    else
                    {
                        throw;
                    }
                }

                Log.Debug("Import the pipe types " + TemplateName);
                // Done by the base class with the template as source and the active project as
                // destination, before the family transaction opens.
                ImportPipeTypes(destinationDocument, templateDocument);
            }

            Log.Debug("Import the families");
            // All family loads share one transaction; if a load throws, the transaction is
            // disposed without Commit and Revit rolls back the families loaded so far.
            using (var transaction = new Autodesk.Revit.DB.Transaction(destinationDocument))
            {
                transaction.Start(GetText("ImportAlrilinFamilies", AlrilinName));

                FamilyDirectories.ForEach(d =>
                    {
                        var families = new DirectoryInfo(Path.Combine(extractDirectory, d));
                        // Each listed directory is searched recursively, so .rfa files in
                        // subfolders are loaded too; a listed directory missing from the extracted
                        // data makes GetFiles throw DirectoryNotFoundException.
                        families.GetFiles("*.rfa", SearchOption.AllDirectories).ToList()
                            .ForEach(f => destinationDocument.LoadFamily(f.FullName));
                    }
                );

                transaction.Commit();
            }
        }

        #endregion
    }
}
