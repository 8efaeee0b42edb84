// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ConnectorType
    {
        Invalid = 0,
        End = 1,
        Curve = 2,
        Physical = 3,
        Logical = 4
    }

    /// <summary>
    /// The system that joined connectors belong to.
    /// </summary>
    public class MEPSystem
    {
        internal MEPSystem()
        {
        }
    }

    public class ConnectorSet : IEnumerable<Connector>
    {
        private readonly List<Connector> _connectors;

        internal ConnectorSet(IEnumerable<Connector> connectors)
        {
            _connectors = connectors.ToList();
        }

        public IEnumerator<Connector> GetEnumerator() => _connectors.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// An end connector of a pipe or a fitting; connecting joins both sides into one system.
    /// </summary>
    public class Connector
    {
        private readonly List<Connector> _references = new List<Connector>();

        internal Connector(Element owner, int id, XYZ origin)
        {
            Owner = owner;
            Id = id;
            Origin = origin;
        }

        public Element Owner { get; }

        public int Id { get; }

        public XYZ Origin { get; private set; }

        public ConnectorType ConnectorType => ConnectorType.End;

        public MEPSystem MEPSystem { get; private set; }

        public bool IsConnected => _references.Any();

        public ConnectorSet AllRefs => new ConnectorSet(_references);

        public void ConnectTo(Connector connector)
        {
            var system = MEPSystem ?? connector.MEPSystem ?? new MEPSystem();
            MEPSystem = system;
            connector.MEPSystem = system;
            _references.Add(connector);
            connector._references.Add(this);
        }

        /// <summary>
        /// A connector that moves away from the spot where it was joined is no longer connected.
        /// </summary>
        internal void MoveTo(XYZ origin)
        {
            if (origin.IsAlmostEqualTo(Origin))
            {
                return;
            }

            _references.ForEach(c => c._references.Remove(this));
            _references.Clear();
            Origin = origin;
        }
    }

    public class ConnectorManager
    {
        private readonly List<Connector> _connectors;

        internal ConnectorManager(Element owner, XYZ[] origins)
        {
            _connectors = origins.Select((origin, index) => new Connector(owner, index, origin)).ToList();
        }

        public ConnectorSet Connectors => new ConnectorSet(_connectors);

        public ConnectorSet UnusedConnectors => new ConnectorSet(_connectors.Where(c => !c.IsConnected));
    }

    public class MEPCurveType : ElementType
    {
        public MEPCurveType(Document document, string name)
            : base(document, null, name)
        {
        }
    }

    /// <summary>
    /// A pipe or flex pipe: its name is its type's name, and it has an end connector at each end
    /// of its curve.
    /// </summary>
    public class MEPCurve : Element
    {
        private readonly LocationCurve _location;

        public MEPCurve(Document document, MEPCurveType type, Level level, XYZ start, XYZ end)
            : base(document, null)
        {
            ChangeTypeId(type.Id);
            ReferenceLevel = level;
            _location = new LocationCurve(Line.CreateBound(start, end));
            ConnectorManager = new ConnectorManager(this, new[] { start, end });
            _location.CurveChanged = () => ConnectorManager.Connectors.ToList().ForEach(c => c.MoveTo(_location.Curve.GetEndPoint(c.Id)));
        }

        public override string Name
        {
            get => Document.GetElement(GetTypeId())?.Name;
            set { }
        }

        public override Location Location => _location;

        public Level ReferenceLevel { get; }

        public ConnectorManager ConnectorManager { get; }

        /// <summary>
        /// The length is read from the curve, in feet.
        /// </summary>
        public override Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (parameterId != BuiltInParameter.CURVE_ELEM_LENGTH)
            {
                return base.get_Parameter(parameterId);
            }

            var length = new Parameter();
            length.Set(_location.Curve.GetEndPoint(0).DistanceTo(_location.Curve.GetEndPoint(1)));
            return length;
        }
    }
}
