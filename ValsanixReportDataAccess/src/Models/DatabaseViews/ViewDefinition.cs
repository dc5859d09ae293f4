/*
 * Describes one database view: its schema and name, the column list that the view repository fills
 * in later, and links to other views parsed from an XML string stored with the view.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Valsanix.Report.DataAccess.Models.DatabaseViews
{
    public class ViewDefinition
    {
        public readonly string Schema;
        public readonly string Name;
        public readonly List<Link> Links;
        public string FullName => $"{Schema}.{Name}";

        public List<ColumnDefinition> ColumnDefinitions { get; set; }

        /// <summary>
        /// Links stays null when the string is blank. Otherwise each Link element at any depth
        /// becomes a Link: its name attribute is optional, but view, from and to must exist or
        /// .Value throws. For example, &lt;Links&gt;&lt;Link view="dbo.B"&gt;&lt;Column from="Id"
        /// to="BId"/&gt;&lt;/Link&gt;&lt;/Links&gt; gives one link to dbo.B mapping Id to BId.
        /// </summary>
        public ViewDefinition(string schema, string name, string links)
        {
            Schema = schema;
            Name = name;
            ColumnDefinitions = new List<ColumnDefinition>();

            if (string.IsNullOrWhiteSpace(links))
                return;

            Links = XElement.Parse(links).Descendants("Link").Select(d => new Link
            {
                Name = d.Attribute("name")?.Value,
                View = d.Attribute("view").Value,
                Columns = d.Descendants("Column")
                    .Select(c => new ColumnLinkDefinition
                    {
                        From = c.Attribute("from")
                            .Value,
                        To = c.Attribute("to")
                            .Value
                    })
                    .ToList()
            }).ToList();
        }
    }

    public class Link
    {
        public string Name { get; set; }
        public string View { get; set; }
        public List<ColumnLinkDefinition> Columns { get; set; }
    }

    public class ColumnLinkDefinition
    {
        public string From { get; set; }
        public string To { get; set; }
    }
}
