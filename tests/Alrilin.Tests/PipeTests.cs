/*
 * Covers three pipe actions: the numbering walk of NumberPipesAction, reached by reflection
 * through its private NumberPipes method and _allPipesFlattened field; the type and length rules
 * of AlrilinPipeSelectionFilter; and the cut length that GetPipeLength of SplittPipeActionBase
 * works out. The numbering test builds a small network of pipes joined by a tee, a valve and an
 * elbow. End picks a connector by index, from a fitting's MEP model or from a pipe's own connector
 * manager.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Alrilin.Tools.RevitPlugin.Actions;
using Alrilin.Tools.RevitPlugin.Actions.NumberPipesAction;
using Alrilin.Tools.RevitPlugin.Actions.SplittPipeActions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Xunit;

namespace Alrilin.Tests;

public class PipeTests
{
    /// <summary>
    /// Fittings sit on these shared points, and the pipes meet there.
    /// </summary>
    private static readonly XYZ Tee = new(10, 0, 0);
    private static readonly XYZ Elbow = new(30, 0, 0);

    private static Connector End(Element element, int index) =>
        (element is FamilyInstance fitting ? fitting.MEPModel.ConnectorManager : ((MEPCurve)element).ConnectorManager).Connectors.ElementAt(index);

    [Fact]
    public void NumberPipesNumbersFromTheRootAlongTheLongestRunThenTheBranch()
    {
        var document = new Document("Project");
        var level = new Level(document, "Level 1");
        var type = new PipeType(document, "RN 81081 Optipress-Aquaplus 1.4520");
        // Root runs 10 long to the tee, main 20 to the elbow, end 20 beyond it, while the branch
        // is only 5 long, so the run through the elbow is the longest.
        var root = new Pipe(document, type, level, new XYZ(0, 0, 0), Tee);
        var main = new Pipe(document, type, level, Tee, Elbow);
        var branch = new Pipe(document, type, level, Tee, new XYZ(10, 5, 0));
        var end = new Pipe(document, type, level, Elbow, new XYZ(30, 20, 0));
        // The tee has three connectors and the valve and elbow two each, all placed on the meeting
        // point.
        var tee = new FamilyInstance(document, "Tee", BuiltInCategory.OST_PipeFitting, Tee, Tee, Tee);
        var valve = new FamilyInstance(document, "Valve", BuiltInCategory.OST_PipeFitting, Tee, Tee);
        var elbow = new FamilyInstance(document, "Elbow", BuiltInCategory.OST_PipeFitting, Elbow, Elbow);
        End(root, 1).ConnectTo(End(tee, 0));
        End(tee, 1).ConnectTo(End(main, 0));
        // The branch hangs off the tee's third connector behind an inline valve, so the walk must
        // pass through a fitting that is not a tee.
        End(tee, 2).ConnectTo(End(valve, 0));
        End(valve, 1).ConnectTo(End(branch, 0));
        End(main, 1).ConnectTo(End(elbow, 0));
        End(elbow, 1).ConnectTo(End(end, 0));
        var action = new NumberPipesAction();

        typeof(NumberPipesAction).GetMethod("NumberPipes", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(action, new object[] { document, root, "EG" });

        // Root, main and end get EG1 to EG3 along the long run, and the branch is numbered last as
        // EG4, each mark being the prefix "EG" plus a running count.
        Assert.Equal(new[] { "EG1", "EG2", "EG4", "EG3" },
            new[] { root, main, branch, end }.Select(p => p.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString()));
        var numbered = (ICollection)typeof(NumberPipesAction).GetField("_allPipesFlattened", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(action)!;
        // Only the four pipes are collected, not the fittings.
        Assert.Equal(4, numbered.Count);
    }

    [Fact]
    public void PipeSelectionFilterAllowsOnlyTheMakersPipesLongerThanTheLength()
    {
        var document = new Document("Project");
        var level = new Level(document, "Level 1");
        var makersType = new PipeType(document, "RN 81081 Optipress-Aquaplus 1.4520");
        // Dividing by 0.3048 turns metres into feet, so this pipe is 7 m long and the next one 5
        // m.
        var sevenMeters = new Pipe(document, makersType, level, new XYZ(0, 0, 0), new XYZ(7 / 0.3048, 0, 0));
        var fiveMeters = new Pipe(document, makersType, level, new XYZ(0, 0, 0), new XYZ(5 / 0.3048, 0, 0));
        var otherPipe = new Pipe(document, new PipeType(document, "Standard"), level, new XYZ(0, 0, 0), new XYZ(30, 0, 0));

        // The default filter accepts the maker's 5 m pipe. It rejects the "Standard" pipe of about
        // 30 ft, and it rejects the type element itself.
        Assert.True(new AlrilinPipeSelectionFilter().AllowElement(fiveMeters));
        Assert.False(new AlrilinPipeSelectionFilter().AllowElement(otherPipe));
        Assert.False(new AlrilinPipeSelectionFilter().AllowElement(makersType));
        Assert.True(new AlrilinPipeSelectionFilter(6).AllowElement(sevenMeters));
        // With 6 passed in, the 7 m pipe passes and the 5 m pipe fails.
        Assert.False(new AlrilinPipeSelectionFilter(6).AllowElement(fiveMeters));
    }

    [Fact]
    public void SplittingLengthAddsTheDiametersAllowanceInFeetAndRefusesAnUnlistedDiameter()
    {
        var getPipeLength = typeof(SplittPipeActionBase).GetMethod("GetPipeLength", BindingFlags.NonPublic | BindingFlags.Instance)!;
        // The arguments are a diameter of 22 and a length of 6, followed by two out slots that
        // Invoke fills in this array.
        var arguments = new object[] { 22.0, 6.0, null, null };

        getPipeLength.Invoke(new SplittSinglePipeAction(), arguments);

        // For diameter 22 the first result is 6 m plus 0.0065 m, and the second is 0.053 m, both
        // returned in feet.
        Assert.Equal(6.0065 / 0.3048, (double)arguments[2], 9);
        Assert.Equal(0.053 / 0.3048, (double)arguments[3], 9);
        // Diameter 23 is not listed, and reflection wraps the NotSupportedException that results
        // in a TargetInvocationException.
        var error = Assert.Throws<TargetInvocationException>(() => getPipeLength.Invoke(new SplittSinglePipeAction(), new object[] { 23.0, 6.0, null, null }));
        Assert.IsType<System.NotSupportedException>(error.InnerException);
    }
}
