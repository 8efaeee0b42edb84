/*
 * Manual-transaction command whose only own code sets a single entry in FamilyDirectories and a
 * matching AlrilinName.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions
{
    [Transaction(TransactionMode.Manual)]
    public class ImportSerraAction : ImportActionBase
    {
        public ImportSerraAction()
        {
            FamilyDirectories = new List<string>
            {
                "Optifitt-Serra"
            };

            AlrilinName = "Optifitt-Serra";
        }
    }
}
