/*
 * Revit command that copies schedules from a template file in the plugin's data folder into the
 * active project. It opens the template inside an import transaction, copies each schedule that is
 * neither a template nor view-specific, and commits. A schedule rejected with an ArgumentException
 * is logged and skipped. Any other exception is logged, shown in an error report dialog and
 * rethrown, so the transaction is never committed. Whenever the template was opened, it is closed
 * without saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;
using Transform = Autodesk.Revit.DB.Transform;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions
{
    [Transaction(TransactionMode.Manual)]
    public class ImportSchedulesAction : ActionBase, IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document templateDocument = null;
            try
            {
                var pluginData = new PluginData().ExtractPluginData();
                var activeDocument = commandData.Application.ActiveUIDocument.Document;
                using (var transaction = new Transaction(activeDocument, "Import Schedules"))
                {
                    transaction.Start();
                    
                    templateDocument = commandData.Application.Application.OpenDocumentFile(Path.Combine(pluginData, "Schedules", "Vorlage_Zuschnittsliste.rte"));

                    foreach (var ele in new FilteredElementCollector(templateDocument)
                        .OfClass(typeof(ViewSchedule))
                        .Cast<ViewSchedule>())
                    {
                        if (ele.IsTemplate || ele.ViewSpecific)
                            continue;

                        try
                        {
                            // One schedule per call, so a single rejected schedule does not stop
                            // the others from being copied.
                            ElementTransformUtils.CopyElements(templateDocument,new List<ElementId> { ele.Id },activeDocument,Transform.Identity,new CopyPasteOptions());
                        }
                        catch (Autodesk.Revit.Exceptions.ArgumentException ex)
                        {
                            Log.Warning("Schedule '" + ele.Name + "' could not be copied: " + ex.Message);
                        }
                    }

                    transaction.Commit();
                }
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error while importing the schedules.");
                new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
                throw;
            }
            finally
            {
                templateDocument?.Close(false);
            }
        }
    }
}
