/*
 * Numbers a connected pipe network with a user-chosen prefix, writing each number into the pipe's
 * Mark parameter. Execute asks for the prefix and lets the user pick a starting pipe. NumberPipes
 * then builds a PipeTree from that pipe with a breadth-first BuildTree walk across fittings and
 * numbers the tree one path at a time. GetConnectedPipes finds the pipes on the far side of a
 * fitting leg, passing through intermediate family instances. _allPipesFlattened holds every tree
 * node: BuildTree fills and deduplicates it, NumberPipes picks the next pipe from it, and Execute
 * reports its count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Alrilin.Shared.Core;
using Alrilin.Tools.RevitPlugin.ErrorReport;
using Serilog;
using Constants = Alrilin.Tools.RevitPlugin.Constants;

namespace Alrilin.Tools.RevitPlugin.Actions.NumberPipesAction;

/// <summary>
/// Manual transaction mode: the command opens and commits its own transaction in NumberPipes.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class NumberPipesAction : ActionBase, IExternalCommand
{
    #region Fields

    /// <summary>
    /// One node per pipe reached from the picked pipe, root included, in discovery order.
    /// </summary>
    private readonly List<PipeTree> _allPipesFlattened = new();

    #endregion


    #region Public methods

    public Result Execute(
        ExternalCommandData commandData,
        ref string message,
        ElementSet elements)
    {
        try
        {
            Initialize(commandData);
            Log.Information("Execute NumberPipesAction");

            var doc = commandData.Application.ActiveUIDocument.Document;
            // Null means the dialog was not confirmed; an empty prefix is not null and numbers the
            // pipes with bare counts such as 1, 2, 3.
            var prefix = RequestPrefix();
            if (prefix == null)
                return Result.Cancelled;
            Pipe selectedPipe;
            try
            {
                var selection = commandData.Application.ActiveUIDocument.Selection;
                // PickObject throws OperationCanceledException when the user cancels the pick,
                // handled below as a cancel rather than an error; no transaction has started yet,
                // so nothing is changed.
                var selPipeRef = selection.PickObject(ObjectType.Element, new AlrilinPipeSelectionFilter(), GetText("PleasePickAnyPipe"));
                selectedPipe = doc.GetElement(selPipeRef.ElementId) as Pipe;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException exception)
            {
                Log.Error(exception, "User aborted pipe selection");
                return Result.Cancelled;
            }

            // Runs only after both prompts succeed; all Mark changes happen inside its single
            // transaction.
            NumberPipes(doc, selectedPipe, prefix);

            // The reported count is the number of tree nodes, which equals the number of pipes
            // that received a mark, since numbering continues until no node is left unnumbered.
            var taskDialog = new TaskDialog(GetText("NumberPipesTitle"))
            {
                MainContent = GetText("NumberPipesSuccessMessage", _allPipesFlattened.Count),
                MainIcon = TaskDialogIcon.TaskDialogIconInformation,
                CommonButtons = TaskDialogCommonButtons.Ok,
                DefaultButton = TaskDialogResult.Ok
            };

            taskDialog.Show();
        }
        catch (Exception e)
        {
            Log.Error(e, "Error while numbering the pipes.");
            var report = new ErrorReport.ErrorReport(e);
            var form = new ErrorReportForm(report);
            form.ShowDialog();

            // Rethrown after the report so Revit still registers the failure.
            throw;
        }

        return Result.Succeeded;
    }

    #endregion


    #region Private methods

    /// <summary>
    ///     Request the prefix from the user.
    /// </summary>
    /// <returns></returns>
    private string RequestPrefix()
    {
        var form = new RequestPrefixForm();
        var window = new Window
        {
            Title = GetText("NumberPipesTitle"),
            Content = form,
            Width = 400,
            Height = 250,
            ResizeMode = ResizeMode.NoResize,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            Icon = BitmapFrame.Create(new Uri(Constants.ImagePackPath + "Logo-Alrilin.ico"))
        };
        var dialogResult = window.ShowDialog();

        // ShowDialog returns true only when the Number button set DialogResult; Cancel or closing
        // the window yields false, which maps to null here.
        return dialogResult == true ? form.PrefixText : null;
    }

    /// <summary>
    ///     Iterates thru the tree from leaf to root.
    ///     Get pipe from the collection according to the name convention for pipe names.
    ///     Add pipe to the collection according to the settings.
    /// </summary>
    /// <param name="document"></param>
    /// <param name="selectedPipe"></param>
    /// <param name="prefix"></param>
    private void NumberPipes(Autodesk.Revit.DB.Document document, Pipe selectedPipe, string prefix)
    {
        var counter = 1;

        // The picked pipe becomes the root, with no parent and a total length equal to its own
        // length.
        var rootPipeTree = new PipeTree(selectedPipe);
        _allPipesFlattened.Add(rootPipeTree);
        BuildTree(rootPipeTree);

        using (var transaction = new Autodesk.Revit.DB.Transaction(document))
        {
            // start the transaction:
            transaction.Start(GetText("NumberAlrilinPipes"));
            var failureHandlingOptions = transaction.GetFailureHandlingOptions();
            if (failureHandlingOptions != null) // null options means there are no failures pending.
            {
                // The suppressor becomes this transaction's failures preprocessor, so failures
                // raised by the mark changes pass through it at Commit.
                failureHandlingOptions.SetFailuresPreprocessor(new Actions.ImportActions.WarningSuppressor());
                transaction.SetFailureHandlingOptions(failureHandlingOptions);
            }

            // Each pass numbers one run from the numbered part of the tree out to an end. It takes
            // the unnumbered pipe with the greatest length from the root, marks the unnumbered
            // chain above it with a placeholder, then numbers that chain top-down. Example: root A
            // 1000 mm with children B 500 mm (total 1500) and C 2000 mm (total 3000), and D 200 mm
            // under C (total 3200). Pass 1 picks D, climbs to A, and numbers A 1, C 2, D 3. Pass 2
            // picks B, stops at the numbered A, and numbers B 4.
            while (true)
            {
                var pipeTreesBeforeNumbering = _allPipesFlattened.Where(p => string.IsNullOrEmpty(p.PipeNumber)).ToList();
                if (pipeTreesBeforeNumbering.Count < 1)
                    break;

                // get the pipe with the most total length:
                var pipeTree = pipeTreesBeforeNumbering.OrderByDescending(p => p.PipeTotalLength).First();

                // Go up and add numbers
                while (pipeTree.Parent != null)
                {
                    // The placeholder marks the path back down. The climb stops at the first pipe
                    // whose parent already has a number, or at the root, which never gets the
                    // placeholder because its Parent is null.
                    pipeTree.PipeNumber = "{NUMBER}";
                    if (pipeTree.Parent == null || !string.IsNullOrEmpty(pipeTree.Parent.PipeNumber))
                        break;
                    pipeTree = pipeTree.Parent;
                }

                // Numbering starts at the top of the chain: the root or the highest unnumbered
                // pipe under a numbered parent. The counter runs across all passes, so no number
                // repeats.
                pipeTree.PipeNumber = prefix + counter++;
                pipeTree.Pipe.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(pipeTree.PipeNumber);

                // Stops at a pipe without children; the chosen pipe is normally that end, since a
                // child's total length is its parent's total plus its own.
                while (pipeTree.Children.Any())
                {
                    // There is either no child or just one child has not been numbered yet.
                    pipeTree = pipeTree.Children.Single(p => p.PipeNumber == "{NUMBER}");

                    // Set pipe number:
                    pipeTree.PipeNumber = prefix + counter++;
                    pipeTree.Pipe.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(pipeTree.PipeNumber);
                }
            }

            transaction.Commit();
        }
    }

    /// <summary>
    /// Breadth-first walk from the root. For each pipe taken from the queue, every connected leg is
    /// followed through the family instance on it, and each newly found pipe becomes a child of the
    /// current pipe and is queued. A pipe is added only the first time it is found, so each pipe
    /// below the root has one parent and the walk cannot loop back. Pipes joined directly to other
    /// pipes, with no family instance between them, are not followed.
    /// </summary>
    private void BuildTree(PipeTree rootPipeTree)
    {
        Queue<PipeTree> queue = new();
        queue.Enqueue(rootPipeTree);
        while (queue.Count > 0)
        {
            // Get the current node
            var currentPipeTree = queue.Dequeue();

            var pipe = currentPipeTree.Pipe;

            // get all connectors of the pipe:
            var connectors = pipe.ConnectorManager.Connectors;
            foreach (Autodesk.Revit.DB.Connector connector in connectors)
            {
                // Connectors without a system or without a connection are logged and skipped.
                if (connector.MEPSystem == null)
                {
                    Log.Information("BuildTree diagnostic: pipe {PipeId} connector at {Origin} has no MEPSystem", pipe.Id, connector.Origin);
                    continue;
                }
                if (!connector.IsConnected)
                {
                    Log.Information("BuildTree diagnostic: pipe {PipeId} connector at {Origin} is not connected", pipe.Id, connector.Origin);
                    continue;
                }
                foreach (Autodesk.Revit.DB.Connector connected in connector.AllRefs)
                {
                    // Only physical or end refs are followed; other connector types in AllRefs,
                    // such as logical ones, are logged and skipped.
                    if (connected.ConnectorType != ConnectorType.Physical &&
                        connected.ConnectorType != ConnectorType.End)
                    {
                        Log.Information("BuildTree diagnostic: pipe {PipeId} connector at {Origin} ref has ConnectorType {Type}, owner {OwnerId} ({OwnerType})",
                            pipe.Id, connector.Origin, connected.ConnectorType, connected.Owner?.Id, connected.Owner?.GetType().Name);
                        continue;
                    }

                    // The neighbour must be a family instance such as a fitting; a ref owned by a
                    // pipe or anything else is logged and skipped.
                    if (connected.Owner is not FamilyInstance connectedFamilyInstance)
                    {
                        Log.Information("BuildTree diagnostic: pipe {PipeId} connector at {Origin} ref owner {OwnerId} ({OwnerType}) is not a FamilyInstance",
                            pipe.Id, connector.Origin, connected.Owner?.Id, connected.Owner?.GetType().Name);
                        continue;
                    }

                    // get other connectors of the fitting:
                    foreach (Autodesk.Revit.DB.Connector familyConnector in connectedFamilyInstance.MEPModel.ConnectorManager.Connectors)
                    {
                        // skip the connector we came from
                        if (connected.Id == familyConnector.Id)
                            continue;

                        // get connected pipes to the other connector
                        // add connected pipes as children
                        var subPipes = GetConnectedPipes(familyConnector);
                        Log.Information("BuildTree diagnostic: pipe {PipeId} -> fitting {FittingId} ({FittingName}) leg at {Origin} (connected={Connected}) found {Count} pipe(s): {Ids}",
                            pipe.Id, connectedFamilyInstance.Id, connectedFamilyInstance.Name, familyConnector.Origin, familyConnector.IsConnected,
                            subPipes.Count, string.Join(",", subPipes.Select(p => p.Id)));
                        foreach (var subPipe in subPipes)
                        {
                            // Dedup by element id against every node so far, which also keeps the
                            // walk from returning toward the parent or revisiting a pipe reached
                            // over another fitting.
                            if (_allPipesFlattened.Exists(p => p.Pipe.Id == subPipe.Id))
                                continue;

                            // The child's total length is fixed here from the current pipe's
                            // total, so the pipe that first discovers a pipe decides its total.
                            var subPipeTree = new PipeTree(subPipe, currentPipeTree);
                            _allPipesFlattened.Add(subPipeTree);
                            currentPipeTree.Children.Add(subPipeTree);

                            queue.Enqueue(subPipeTree);
                        }
                    }
                }
            }
        }
        Log.Information("BuildTree diagnostic: traversal finished, {Count} pipes total in the tree", _allPipesFlattened.Count);
    }

    /// <summary>
    /// Collects pipes reachable from the given fitting connector.
    /// If an in-between element (e.g. a valve with a Alrilin marking) is
    /// encountered instead of a Pipe itself, recurses through that element's
    /// connectors to find the next pipe on the other side.
    /// </summary>
    private static List<Pipe> GetConnectedPipes(Autodesk.Revit.DB.Connector fittingConnector)
    {
        // A ref owned by a pipe is taken as is. A ref owned by a family instance is passed through
        // by recursing on that instance's other connectors, skipping the one it was entered by, so
        // a leg joined to a valve that joins pipe P returns P. Refs owned by anything else add
        // nothing. Repeated pipes are dropped by BuildTree's id check.
        var result = new List<Pipe>();
        foreach (Autodesk.Revit.DB.Connector refConnector in fittingConnector.AllRefs)
        {
            if (refConnector.Owner is Pipe pipe)
            {
                result.Add(pipe);
                continue;
            }

            if (refConnector.Owner is not FamilyInstance familyInstance)
                continue;

            foreach (Autodesk.Revit.DB.Connector innerConnector in familyInstance.MEPModel.ConnectorManager.Connectors)
            {
                if (refConnector.Id == innerConnector.Id)
                    continue;
                result.AddRange(GetConnectedPipes(innerConnector));
            }
        }
        return result;
    }

    #endregion
}
