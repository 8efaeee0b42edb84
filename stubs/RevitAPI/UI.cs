// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    /// <summary>
    /// Numbers of Revit's own commands; the add-in casts the number it posts.
    /// </summary>
    public enum PostableCommand
    {
    }

    public class RevitCommandId
    {
        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) => new RevitCommandId();
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }

        public Selection.Selection Selection { get; }
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application, UIDocument activeUIDocument)
        {
            Application = application;
            ActiveUIDocument = activeUIDocument;
        }

        public ApplicationServices.Application Application { get; }

        public UIDocument ActiveUIDocument { get; }

        /// <summary>
        /// Revit runs a posted command after the current one returns; the stand-in has none to run.
        /// </summary>
        public void PostCommand(RevitCommandId commandId)
        {
        }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }

    public enum TaskDialogIcon
    {
        TaskDialogIconInformation
    }

    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Retry = 16,
        Close = 32
    }

    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Retry = 4,
        Yes = 6,
        No = 7,
        Close = 8
    }

    /// <summary>
    /// The dialog is written to the console and answered with its default button, as a user
    /// pressing Enter does.
    /// </summary>
    public class TaskDialog
    {
        public TaskDialog(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public string MainInstruction { get; set; }

        public string MainContent { get; set; }

        public TaskDialogIcon MainIcon { get; set; }

        public TaskDialogCommonButtons CommonButtons { get; set; }

        public TaskDialogResult DefaultButton { get; set; }

        public TaskDialogResult Show()
        {
            Console.WriteLine(string.Join(Environment.NewLine, new[] { Title, MainInstruction, MainContent }.Where(t => !string.IsNullOrEmpty(t))));
            Console.WriteLine("-> " + DefaultButton);
            return DefaultButton;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Element
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// A pick takes the first element of the document that the filter allows; with none, the user
    /// has nothing to pick and cancels.
    /// </summary>
    public class Selection
    {
        private readonly Document _document;

        internal Selection(Document document)
        {
            _document = document;
        }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            var element = new FilteredElementCollector(_document).FirstOrDefault(selectionFilter.AllowElement);
            if (element == null)
            {
                throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
            }

            return new Reference(element);
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        public ElementId ElementId { get; }
    }
}
