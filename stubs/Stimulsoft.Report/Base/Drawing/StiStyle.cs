// Stand-in for the reporting engine's report styles: named styles, each a set of properties
// (colours, fonts...), that a report carries and that can be loaded from a style file.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Stimulsoft.Report;

namespace Stimulsoft.Base.Drawing
{
    public class StiStyle
    {
        public StiStyle(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        internal Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        internal XElement ToXml()
        {
            return new XElement("Style", new XAttribute("Name", Name ?? string.Empty),
                Properties.Select(p => new XAttribute(p.Key, p.Value)));
        }

        internal static StiStyle FromXml(XElement element)
        {
            var style = new StiStyle((string)element.Attribute("Name"));
            foreach (var attribute in element.Attributes().Where(a => a.Name.LocalName != "Name"))
                style.Properties[attribute.Name.LocalName] = attribute.Value;
            return style;
        }
    }

    public class StiStylesCollection : StiCollection<StiStyle>
    {
        /// <summary>
        /// Reads every Style element of a style file (an XML document such as
        /// &lt;Styles&gt;&lt;Style Name="Title" Color="Blue" /&gt;&lt;/Styles&gt;); a loaded style
        /// replaces the report's style of the same name.
        /// </summary>
        public void Load(string path)
        {
            foreach (var style in XDocument.Load(path).Descendants("Style").Select(StiStyle.FromXml))
            {
                RemoveAll(s => s.Name == style.Name);
                Add(style);
            }
        }
    }
}
