// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_PipeFitting = -2008049,
        OST_PlumbingFixtures = -2001160
    }

    public enum BuiltInParameter
    {
        ALL_MODEL_MARK = -1001203,
        CURVE_ELEM_LENGTH = -1004005,
        RBS_PIPE_DIAMETER_PARAM = -1140231
    }

    /// <summary>
    /// Ids compare by value, as Revit's do.
    /// </summary>
    public class ElementId : IEquatable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        public ElementId(long value)
        {
            Value = value;
        }

        public long Value { get; }

        public bool Equals(ElementId other) => other is not null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.ToString();

        public static bool operator ==(ElementId left, ElementId right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(ElementId left, ElementId right) => !(left == right);
    }

    public class ElementSet
    {
    }

    public class Category
    {
        public Category(BuiltInCategory builtInCategory)
        {
            BuiltInCategory = builtInCategory;
        }

        public BuiltInCategory BuiltInCategory { get; }
    }

    /// <summary>
    /// A value of an element, in Revit's internal units (feet for lengths).
    /// </summary>
    public class Parameter
    {
        private double _double;
        private string _string;

        public double AsDouble() => _double;

        public string AsString() => _string;

        /// <summary>
        /// This stub always stores the value and returns true, while Revit returns false or throws
        /// when the parameter is read-only or holds another storage type.
        /// </summary>
        public bool Set(double value)
        {
            _double = value;
            return true;
        }

        public bool Set(string value)
        {
            _string = value;
            return true;
        }
    }

    /// <summary>
    /// Every element belongs to one document, which gives it its id.
    /// </summary>
    public class Element
    {
        private ElementId _typeId = ElementId.InvalidElementId;
        private Dictionary<BuiltInParameter, Parameter> _parameters = new Dictionary<BuiltInParameter, Parameter>();

        /// <summary>
        /// Unlike Revit, whose elements have no public constructors, this stub builds an element
        /// directly and adds it to the given document.
        /// </summary>
        public Element(Document document, string name)
        {
            Name = name;
            document.Add(this);
        }

        public Document Document { get; internal set; }

        public ElementId Id { get; internal set; }

        public virtual string Name { get; set; }

        public Category Category { get; protected set; }

        public virtual Location Location => null;

        public bool ViewSpecific { get; set; }

        public ElementId GetTypeId() => _typeId;

        public ElementId ChangeTypeId(ElementId typeId)
        {
            _typeId = typeId;
            return Id;
        }

        /// <summary>
        /// This stub creates a parameter the element lacks on its first request, unlike Revit,
        /// which returns null.
        /// </summary>
        public virtual Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (!_parameters.TryGetValue(parameterId, out var parameter))
            {
                parameter = new Parameter();
                _parameters[parameterId] = parameter;
            }

            return parameter;
        }

        /// <summary>
        /// The copy keeps the values but gets its own parameters; the document gives it its id.
        /// </summary>
        internal virtual Element Copy()
        {
            var copy = (Element)MemberwiseClone();
            copy._parameters = new Dictionary<BuiltInParameter, Parameter>(_parameters);
            return copy;
        }
    }

    public class ElementType : Element
    {
        public ElementType(Document document, string familyName, string name)
            : base(document, name)
        {
            FamilyName = familyName;
        }

        public string FamilyName { get; }

        /// <summary>
        /// This stub fixes the value at true, while Revit reports false for types it will not let
        /// be deleted.
        /// </summary>
        public bool CanBeDeleted => true;
    }

    public class Level : Element
    {
        public Level(Document document, string name)
            : base(document, name)
        {
        }
    }

    /// <summary>
    /// What Document.LoadFamily adds.
    /// </summary>
    public class Family : Element
    {
        public Family(Document document, string name)
            : base(document, name)
        {
        }
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Document document, string familyName, string name, BuiltInCategory category)
            : base(document, familyName, name)
        {
            Category = new Category(category);
        }
    }

    public class MEPModel
    {
        internal MEPModel(ConnectorManager connectorManager)
        {
            ConnectorManager = connectorManager;
        }

        public ConnectorManager ConnectorManager { get; }
    }

    /// <summary>
    /// A placed family, such as a fitting, with an end connector at each given origin.
    /// </summary>
    public class FamilyInstance : Element
    {
        public FamilyInstance(Document document, string name, BuiltInCategory category, params XYZ[] connectorOrigins)
            : base(document, name)
        {
            Category = new Category(category);
            MEPModel = new MEPModel(new ConnectorManager(this, connectorOrigins));
        }

        public MEPModel MEPModel { get; }
    }

    public class ViewSchedule : Element
    {
        public ViewSchedule(Document document, string name)
            : base(document, name)
        {
        }

        public bool IsTemplate { get; set; }
    }
}
