/*
 * Manual-transaction command that only fills FamilyDirectories with two entries, the shared
 * Constants.Optiflex folder plus its own, and sets AlrilinName.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions
{
    [Transaction(TransactionMode.Manual)]
    public class ImportProfixAction : ImportActionBase
    {
        public ImportProfixAction()
        {
            FamilyDirectories = new List<string> { Constants.Optiflex, "Optiflex-Profix" };
            AlrilinName = "Optiflex-Profix";
        }
    }
}
