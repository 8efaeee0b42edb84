/*
 * Revit command that splits every matching pipe in the active document into pieces no longer than
 * a length the user enters. The length comes from a modal SplittPipeForm dialog. Pipes qualify
 * when their name starts with Constants.RNPrefix, contains Constants.Optipress and their length
 * exceeds that maximum. Each one is passed repeatedly to the inherited TrySplittPipe, which
 * commits one transaction per cut.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using System;
using System.Linq;
using Window = System.Windows.Window;

namespace Alrilin.Tools.RevitPlugin.Actions.SplittPipeActions;

[Transaction(TransactionMode.Manual)]
public class SplittAllPipesAction : SplittPipeActionBase, IExternalCommand {

  public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
    try {
      Initialize(commandData);

      Serilog.Log.Information("Execute SplittAllPipesAction");

      var form = new SplittPipeForm {
        MainInstructionText = Resources.Resources.SplittAllPipeTooltip
      };

      Window window = new() {
        Title = GetText("SplittAllPipes"),
        Content = form,
        Width = 400,
        Height = 230,
        ResizeMode = System.Windows.ResizeMode.NoResize,
        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
        Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(Constants.ImagePackPath + "Logo-Alrilin.ico"))
      };

      var dialogResult = window.ShowDialog();
      // Cancel or closing the window leaves dialogResult false or null, so nothing changes and the
      // command still returns Succeeded.
      if (dialogResult is true) {
        var pipeLengthInMeter = form.PipeLength;

        var document = commandData.Application.ActiveUIDocument.Document;

        // ToList fixes the set of pipes before any split, so pieces created later are not
        // collected again.
        var pipes = new FilteredElementCollector(document)
                         .OfClass(typeof(Pipe))
                         .Where(p => p.Name.StartsWith(Constants.RNPrefix)
                                       && p.Name.Contains(Constants.Optipress)
                                       && UnitUtils.ConvertFromInternalUnits(p.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble(), UnitTypeId.Meters) > pipeLengthInMeter)
                         .Cast<Pipe>()
                         .ToList();

        for (int i = 0; i < pipes.Count; i++) {
          // Each successful split hands back the remaining piece, which replaces the list entry
          // and is split again until TrySplittPipe returns false.
          while (TrySplittPipe(document, pipes[i], pipeLengthInMeter, out Pipe newPipe)) {
            pipes[i] = newPipe;
          }
        }
      }
    } catch (Exception ex) {
      Serilog.Log.Error(ex, "Error while splitting pipes.");

      new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
      throw;
    }

    return Result.Succeeded;
  }
}
