using Autodesk.Revit.DB;

namespace Alrilin.Tools.RevitPlugin.Actions.ImportActions
{
    /// <summary>
    /// On a duplicate type name while copying, the project's type is kept.
    /// </summary>
    internal class CopyUseDestination : IDuplicateTypeNamesHandler
    {
        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }
    }
}
