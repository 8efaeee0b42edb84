using System.Collections.Generic;
using Autodesk.Revit.Attributes;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions;

/// <summary>
///     Import Alrilin Data of the Aquaplus into a Revit application.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class ImportAquaplusAction : ImportActionBase
{
    public ImportAquaplusAction()
    {
        // The directory name must match a folder in the extracted plugin data; AlrilinName also
        // forms the template file pattern.
        FamilyDirectories = new List<string> { "Optipress-Aquaplus" };
        AlrilinName = "Optipress-Aquaplus";
    }
}
