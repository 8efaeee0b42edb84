/*
 * Manual-transaction command whose only own code sets a single entry in FamilyDirectories and a
 * matching AlrilinName.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions
{
    [Transaction(TransactionMode.Manual)]
    public class ImportThermAction : ImportActionBase
    {
        public ImportThermAction()
        {
            FamilyDirectories = new List<string> { "Optipress-Therm" };
            AlrilinName = "Optipress-Therm";
        }
    }
}
