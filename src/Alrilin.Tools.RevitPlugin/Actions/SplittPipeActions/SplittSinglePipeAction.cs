/*
 * Revit command that splits one picked pipe into pieces no longer than a length the user enters.
 * After the SplittPipeForm dialog returns true, the user picks an element through
 * AlrilinPipeSelectionFilter, which is built with the chosen length. The inherited TrySplittPipe
 * is then called on the remaining piece until it reports that the pipe fits.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;
using System;
using Window = System.Windows.Window;

namespace Alrilin.Tools.RevitPlugin.Actions.SplittPipeActions;

[Transaction(TransactionMode.Manual)]
public class SplittSinglePipeAction : SplittPipeActionBase, IExternalCommand {

  public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {
    try {
      Initialize(commandData);

      Log.Information("Execute SplittSinglePipeAction");

      var form = new SplittPipeForm {
        MainInstructionText = Resources.Resources.SplittSinglePipeTooltip
      };

      Window window = new() {
        Title = GetText("SplittPipe"),
        Content = form,
        Width = 400,
        Height = 230,
        ResizeMode = System.Windows.ResizeMode.NoResize,
        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
        Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(Constants.ImagePackPath + "Logo-Alrilin.ico"))
      };

      var dialogResult = window.ShowDialog();
      if (dialogResult is true) {
        var pipeLengthInMeter = form.PipeLength;

        var document = commandData.Application.ActiveUIDocument.Document;
        Pipe pipe;
        try {
          // The prompt reads form.PipeLength a second time, which parses the text again and yields
          // the same value in meters.
          Reference pipeReference = commandData.Application.ActiveUIDocument.Selection.PickObject(ObjectType.Element, new AlrilinPipeSelectionFilter(pipeLengthInMeter), GetText("PleasePickPipeGreater6m", form.PipeLength));
          pipe = document.GetElement(pipeReference.ElementId) as Pipe;
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException ex) {
          Log.Error(ex, "User aborted pipe selection");
          // Cancelling the pick raises OperationCanceledException. It is logged and the command
          // returns Cancelled without changing the document.
          return Result.Cancelled;
        }

        // Each pass commits one cut in its own transaction, and newPipe is the remainder that is
        // checked next.
        while (TrySplittPipe(document, pipe, pipeLengthInMeter, out Pipe newPipe)) {
          pipe = newPipe;
        }
      }
    } catch (Exception ex) {
      Serilog.Log.Error(ex, "Error while a single pipe.");

      new ErrorReportForm(new ErrorReport.ErrorReport(ex)).ShowDialog();
      throw;
    }

    return Result.Succeeded;
  }
}
