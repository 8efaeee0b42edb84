// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        internal abstract bool PassesFilter(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory _category;

        public ElementCategoryFilter(BuiltInCategory category)
        {
            _category = category;
        }

        internal override bool PassesFilter(Element element) => element.Category?.BuiltInCategory == _category;
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly IList<ElementFilter> _filters;

        public LogicalOrFilter(IList<ElementFilter> filters)
        {
            _filters = filters;
        }

        internal override bool PassesFilter(Element element) => _filters.Any(f => f.PassesFilter(element));
    }

    /// <summary>
    /// The elements of one document that pass every filter applied so far.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document _document;
        private readonly List<Func<Element, bool>> _filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            _document = document ?? throw new Exceptions.ArgumentNullException("document");
        }

        public FilteredElementCollector OfClass(Type type)
        {
            _filters.Add(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            _filters.Add(filter.PassesFilter);
            return this;
        }

        /// <summary>
        /// Unlike Revit, which throws when a collector with no filter applied is enumerated, this
        /// stub then yields every element of the document.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() =>
            _document.Elements.Where(e => _filters.All(f => f(e))).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }
}
