/*
 * Exercises the pipe-type import and the failure handler of ImportBase against an in-memory
 * project and a template document. Template builds a template with two pipe types, a flex pipe
 * type and "Standard". Names lists the sorted names of one element class, and Dialogs captures
 * what an action writes to the console, which the tests read as the prompts shown. The import
 * tests check which types end up in the project and which type each existing pipe then uses. The
 * last test checks that warnings are deleted while an error forces a rollback.
 */
using System;
using System.IO;
using System.Linq;
using Alrilin.Tools.RevitPlugin.Actions.ImportActions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Plumbing;
using Xunit;

namespace Alrilin.Tests;

public class ImportTests
{
    /// <summary>
    /// Import exposes the protected ImportPipeTypes and SuppressWarnings so the tests can call
    /// them.
    /// </summary>
    private class Import : ImportBase
    {
        public void Run(Document project, Document template) => ImportPipeTypes(project, template);

        public void Suppress(FailuresProcessingEventArgs args) => SuppressWarnings(this, args);
    }

    private static Document Template()
    {
        var template = new Document("RN Optipress-Aquaplus DE R2025");
        new PipeType(template, "RN 81081 Optipress-Aquaplus 1.4520");
        new PipeType(template, "RN 22 Optifitt 2 Press");
        new FlexPipeType(template, "RN 87133 Optiflex-Profix PE-Xc");
        // "Standard" is in the template, but the tests expect it missing from the project
        // afterwards, so the import leaves it out.
        new PipeType(template, "Standard");
        return template;
    }

    private static string[] Names<T>(Document document) =>
        new FilteredElementCollector(document).OfClass(typeof(T)).Select(e => e.Name).OrderBy(n => n).ToArray();

    private static string Dialogs(Action action)
    {
        // The previous writer is restored in finally, so an action that throws still leaves the
        // console as it was.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }

        return output.ToString();
    }

    [Fact]
    public void ImportPipeTypesRenamesCopiesAndMovesTheProjectsPipesToTheNewTypes()
    {
        var project = new Document("Project");
        var level = new Level(project, "Level 1");
        // This name differs from the template's "RN 81081 Optipress-Aquaplus 1.4520", yet its pipe
        // is expected to end up on the template's type.
        var oldType = new PipeType(project, "RN Optipress Aquaplus 1.4520");
        var pipe = new Pipe(project, oldType, level, new XYZ(0, 0, 0), new XYZ(10, 0, 0));
        // This type already has the template's name, but its id is still expected to disappear,
        // with its pipe moved to a new element of that name.
        var typeWithTwo = new PipeType(project, "RN 22 Optifitt 2 Press");
        var otherPipe = new Pipe(project, typeWithTwo, level, new XYZ(0, 5, 0), new XYZ(10, 5, 0));

        var dialogs = Dialogs(() => new Import().Run(project, Template()));

        // Some console output is expected here because the project already holds types that the
        // import replaces.
        Assert.NotEmpty(dialogs);
        Assert.Equal(new[] { "RN 22 Optifitt 2 Press", "RN 81081 Optipress-Aquaplus 1.4520" }, Names<PipeType>(project));
        Assert.Equal(new[] { "RN 87133 Optiflex-Profix PE-Xc" }, Names<FlexPipeType>(project));
        // A null from GetElement shows that both old type elements were deleted, not renamed in
        // place.
        Assert.Null(project.GetElement(oldType.Id));
        Assert.Null(project.GetElement(typeWithTwo.Id));
        Assert.Equal("RN 81081 Optipress-Aquaplus 1.4520", project.GetElement(pipe.Id).Name);
        Assert.Equal("RN 22 Optifitt 2 Press", project.GetElement(otherPipe.Id).Name);
    }

    [Fact]
    public void ImportPipeTypesAsksNothingWhenTheProjectHoldsNoneOfTheTypes()
    {
        var project = new Document("Project");

        var dialogs = Dialogs(() => new Import().Run(project, Template()));

        // With no matching types in the project, nothing is written, yet both pipe types are still
        // copied in.
        Assert.Empty(dialogs);
        Assert.Equal(new[] { "RN 22 Optifitt 2 Press", "RN 81081 Optipress-Aquaplus 1.4520" }, Names<PipeType>(project));
    }

    [Fact]
    public void SuppressWarningsDeletesWarningsAndRollsBackOnTheFirstError()
    {
        var warning = new FailureMessageAccessor(FailureSeverity.Warning, "overlap");
        var error = new FailureMessageAccessor(FailureSeverity.Error, "broken");
        // The warning comes before the error, so the handler meets one of each.
        var accessor = new FailuresAccessor(new[] { warning, error });
        var args = new FailuresProcessingEventArgs(accessor);

        new Import().Suppress(args);

        Assert.Equal(FailureProcessingResult.ProceedWithRollBack, args.ProcessingResult);
        // Only the warning is removed, and the error stays in the accessor alongside the rollback
        // result.
        Assert.Equal(new[] { error }, accessor.GetFailureMessages());

        args = new FailuresProcessingEventArgs(new FailuresAccessor(new[] { warning }));
        new Import().Suppress(args);
        // With nothing but warnings, processing continues.
        Assert.Equal(FailureProcessingResult.Continue, args.ProcessingResult);
    }
}
