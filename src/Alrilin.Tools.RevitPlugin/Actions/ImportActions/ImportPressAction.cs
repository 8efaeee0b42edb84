/*
 * Manual-transaction command whose only own code sets a single entry in FamilyDirectories and a
 * matching AlrilinName.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions
{
    [Transaction(TransactionMode.Manual)]
    public class ImportPressAction : ImportActionBase
    {
        public ImportPressAction()
        {
            FamilyDirectories = new List<string> { "Optifitt-Press" };
            AlrilinName = "Optifitt-Press";
        }
    }
}
