// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A point or vector in feet, Revit's internal unit.
    /// </summary>
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double DistanceTo(XYZ source) =>
            Math.Sqrt(Math.Pow(X - source.X, 2) + Math.Pow(Y - source.Y, 2) + Math.Pow(Z - source.Z, 2));

        public bool IsAlmostEqualTo(XYZ source) => DistanceTo(source) < 1e-9;

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);
    }

    public class Line : Curve
    {
        private readonly XYZ[] _endPoints;

        private Line(XYZ endpoint1, XYZ endpoint2)
        {
            _endPoints = new[] { endpoint1, endpoint2 };
        }

        /// <summary>
        /// This stub does no length check, while Revit throws when the endpoints are closer than
        /// its short curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

        /// <summary>
        /// An index other than 0 or 1 gives IndexOutOfRangeException from the array here, unlike
        /// Revit, which throws its own argument exception.
        /// </summary>
        public override XYZ GetEndPoint(int index) => _endPoints[index];
    }

    public abstract class Location
    {
    }

    public class LocationCurve : Location
    {
        private Curve _curve;

        public LocationCurve(Curve curve)
        {
            _curve = curve;
        }

        /// <summary>
        /// Setting the curve moves the owner's end connectors with it.
        /// </summary>
        public Curve Curve
        {
            get => _curve;
            set
            {
                _curve = value;
                CurveChanged?.Invoke();
            }
        }

        internal Action CurveChanged { get; set; }
    }

    public class Transform
    {
        public static Transform Identity { get; } = new Transform();
    }

    public class ForgeTypeId
    {
        internal ForgeTypeId(string typeId, double unitsPerFoot)
        {
            TypeId = typeId;
            UnitsPerFoot = unitsPerFoot;
        }

        public string TypeId { get; }

        internal double UnitsPerFoot { get; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters", 0.3048);

        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters", 304.8);
    }

    /// <summary>
    /// Converts lengths between feet, Revit's internal unit, and the given unit.
    /// </summary>
    public static class UnitUtils
    {
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * unitTypeId.UnitsPerFoot;

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / unitTypeId.UnitsPerFoot;
    }
}
