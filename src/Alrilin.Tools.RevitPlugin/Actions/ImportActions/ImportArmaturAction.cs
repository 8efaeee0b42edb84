using System.Collections.Generic;
using Autodesk.Revit.Attributes;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions;

/// <summary>
///     Import Alrilin Data of the Optiarmatur into a Revit application.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class ImportArmaturAction : ImportActionBase
{
    public ImportArmaturAction()
    {
        FamilyDirectories = new List<string> { "Optiarmatur" };
        AlrilinName = "Optiarmatur";
        // Without pipe systems no template is opened, the import dialog uses the text without pipe
        // types, and no command is posted afterwards.
        IsPipeSystemIncluded = false;
    }
}
