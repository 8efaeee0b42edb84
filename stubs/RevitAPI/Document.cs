// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A model held in memory: its elements in the order they were added.
    /// </summary>
    public class Document
    {
        private readonly List<Element> _elements = new List<Element>();
        private long _nextId = 1000;

        public Document(string title)
        {
            Title = title;
            Create = new Creation.Document(this);
        }

        public string Title { get; }

        public Creation.Document Create { get; }

        internal IEnumerable<Element> Elements => _elements;

        internal void Add(Element element)
        {
            element.Document = this;
            element.Id = new ElementId(_nextId++);
            _elements.Add(element);
        }

        public Element GetElement(ElementId id) => _elements.FirstOrDefault(e => e.Id == id);

        /// <summary>
        /// Deleting a type deletes the elements of that type too, as Revit does.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var deleted = _elements.Where(e => e.Id == elementId || e.GetTypeId() == elementId).ToList();
            deleted.ForEach(e => _elements.Remove(e));
            return deleted.Select(e => e.Id).ToList();
        }

        public bool LoadFamily(string filename)
        {
            new Family(this, Path.GetFileNameWithoutExtension(filename));
            return true;
        }

        public bool Close(bool saveModified)
        {
            return true;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        private readonly DB.Document _document;

        internal Document(DB.Document document)
        {
            _document = document;
        }

        /// <summary>
        /// A union fitting whose connectors join the two given ones.
        /// </summary>
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2)
        {
            var union = new FamilyInstance(_document, "Union", BuiltInCategory.OST_PipeFitting, connector1.Origin, connector2.Origin);
            var connectors = union.MEPModel.ConnectorManager.Connectors.ToList();
            connectors[0].ConnectTo(connector1);
            connectors[1].ConnectTo(connector2);
            return union;
        }
    }
}
