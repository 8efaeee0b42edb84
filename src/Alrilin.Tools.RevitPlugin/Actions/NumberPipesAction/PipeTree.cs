/*
 * Tree node for pipe numbering: one pipe, its parent and children, its assigned number, and its
 * length in millimetres summed from the root down.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace Alrilin.Tools.RevitPlugin.Actions.NumberPipesAction;

internal class PipeTree
{
    #region Constructors

    public PipeTree(Pipe currentPipe, PipeTree parentPipeTree = null)
    {
        Pipe = currentPipe;
        Parent = parentPipeTree;
        if (parentPipeTree != null)
            PipeTotalLengthParent = parentPipeTree.PipeTotalLength;
        Children = new List<PipeTree>();
    }

    #endregion

    #region Properties

    internal Pipe Pipe { get; }

    private double PipeLengthInMillimeter => UnitUtils.ConvertFromInternalUnits(
        Pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble(), UnitTypeId.Millimeters);

    internal double PipeTotalLengthParent { get; }

    /// <summary>
    /// The parent part is fixed at construction and the own length is read live, so a parent total
    /// of 1500 plus a 320 mm pipe gives 1820; a root gives just its own length.
    /// </summary>
    internal double PipeTotalLength => PipeTotalLengthParent + PipeLengthInMillimeter;

    internal PipeTree Parent { get; set; }

    internal List<PipeTree> Children { get; set; }

    internal string PipeNumber { get; set; }

    #endregion
}
