/*
 * Manual-transaction command that only fills FamilyDirectories with two entries, the shared
 * Constants.Optiflex folder plus its own, and sets AlrilinName.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions
{
    [Transaction(TransactionMode.Manual)]
    public class ImportFlowpressAction : ImportActionBase
    {
        public ImportFlowpressAction()
        {
            FamilyDirectories = new List<string> { Constants.Optiflex, "Optiflex-Flowpress" };
            AlrilinName = "Optiflex-Flowpress";
        }
    }
}
