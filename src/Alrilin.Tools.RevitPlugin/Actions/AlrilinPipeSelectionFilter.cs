using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

namespace Alrilin.Tools.RevitPlugin.Actions
{
    /// <summary>
    /// Lets the user pick only the maker's pipes; with a length in metres, only those longer than
    /// it.
    /// </summary>
    internal class AlrilinPipeSelectionFilter : ISelectionFilter
    {
        private readonly double _minimumLengthInMeter;

        internal AlrilinPipeSelectionFilter(double minimumLengthInMeter = 0)
        {
            _minimumLengthInMeter = minimumLengthInMeter;
        }

        public bool AllowElement(Element elem)
        {
            return elem is Pipe pipe
                && pipe.Name.StartsWith(Constants.RNPrefix)
                && UnitUtils.ConvertFromInternalUnits(pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble(), UnitTypeId.Meters) > _minimumLengthInMeter;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
