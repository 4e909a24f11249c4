// Stand-in for the Gecko DOM wrappers (Geckofx): a document holding elements by id, each with
// attributes and a title. Nothing parses markup; elements are added by whoever fills the document.
using System;
using System.Collections.Generic;

namespace Gecko.DOM
{
    public class GeckoElement
    {
        private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>();

        public GeckoElement(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public string GetAttribute(string name)
        {
            return _attributes.TryGetValue(name, out var value) ? value : null;
        }

        public void SetAttribute(string name, string value)
        {
            _attributes[name] = value;
        }
    }

    public class GeckoDomDocument
    {
        private readonly Dictionary<string, GeckoElement> _elements = new Dictionary<string, GeckoElement>();

        public string Title { get; set; } = string.Empty;

        public GeckoElement GetElementById(string id)
        {
            return id != null && _elements.TryGetValue(id, out var element) ? element : null;
        }

        public void AppendElement(GeckoElement element)
        {
            _elements[element.Id] = element;
        }
    }
}

namespace Gecko.Events
{
    // Stand-in for the Gecko DOM mouse event arguments; the add-in reads no member of it.
    public class DomMouseEventArgs : EventArgs
    {
    }
}
