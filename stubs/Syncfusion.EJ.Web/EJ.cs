// Stand-in for the Essential JS 1 web controls and diagram models, which are sold under a paid
// licence: only the members that src/ calls. Each control renders its element and hands the
// client widget what the page set, as JSON; the widget script that draws it is not part of this.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.UI;
using Syncfusion.JavaScript.DataVisualization.DiagramEnums;
using Syncfusion.JavaScript.DataVisualization.Models;
using Syncfusion.JavaScript.DataVisualization.Models.Collections;
using Syncfusion.JavaScript.DataVisualization.Models.Diagram;

namespace Syncfusion.JavaScript.DataVisualization.DiagramEnums
{
    public enum Segments { Straight, Orthogonal }

    public enum BasicShapes { Rectangle, Path, Polygon }

    [Flags]
    public enum SelectorConstraints { Resize = 1, SkipSelect = 2 }
}

namespace Syncfusion.JavaScript.DataVisualization.Models.Collections
{
    public class Collection : List<object> { }
}

namespace Syncfusion.JavaScript.DataVisualization.Models
{
    public class DiagramPoint
    {
        public DiagramPoint(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Port
    {
        public string Name { get; set; }
        public DiagramPoint Offset { get; set; }
    }

    public class Label
    {
        public string Text { get; set; }
    }

    public class Segment
    {
        public Segment(Segments type) { Type = type; }
        public Segments Type { get; set; }
    }

    public class Node
    {
        public Collection Ports { get; } = new Collection();
        public Collection Labels { get; } = new Collection();
    }

    public class BasicShape : Node
    {
        public string Name { get; set; }
        public double? Width { get; set; }
        public double? Height { get; set; }
        public double? OffsetX { get; set; }
        public double? OffsetY { get; set; }
        public BasicShapes? Shape { get; set; }
        public Collection Points { get; set; }
        public string PathData { get; set; }
        public string FillColor { get; set; }
        public double? BorderWidth { get; set; }
    }

    public class Connector
    {
        public string Name { get; set; }
        public Collection Segments { get; set; }
        public DiagramPoint SourcePoint { get; set; }
        public DiagramPoint TargetPoint { get; set; }
        public double? LineWidth { get; set; }
    }
}

namespace Syncfusion.JavaScript.DataVisualization.Models.Diagram
{
    public class Palette
    {
        public Palette(string name) { Name = name; }
        public string Name { get; set; }
        public bool? Expanded { get; set; }
        public Collection Items { get; } = new Collection();
        public void AppendChild(Node node) { Items.Add(node); }
    }

    public class DiagramModel
    {
        public Collection Nodes { get; } = new Collection();
    }
}

namespace Syncfusion.JavaScript.Web
{
    public abstract class EJControl : Control
    {
        public string Height { get; set; }
        public string Width { get; set; }

        // What the page set is kept as JSON in view state, so that a postback, where the page
        // sets nothing, renders the same widget.
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var settings = (IDictionary)Plain(this);
            if (settings.Count > 0)
                ViewState["settings"] = new JavaScriptSerializer().Serialize(settings);
        }

        // The client widget is the jQuery plug-in named "ej" and the control's class name.
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"{0}\"></div><script type=\"text/javascript\">jQuery(function ($) {{ $(\"#{0}\").ej{1}({2}); }});</script>",
                ClientID, GetType().Name, ViewState["settings"] ?? "{}");
        }

        // Turns this library's objects into dictionaries with camel-case keys, leaving out what
        // was never set: nulls and empty collections.
        private static object Plain(object value)
        {
            if (value is Enum)
                return value.GetType().IsDefined(typeof(FlagsAttribute), false) ? (object)Convert.ToInt32(value) : Camel(value.ToString());
            if (value == null || value is string || value.GetType().IsPrimitive)
                return value;
            if (value is IEnumerable items)
                return items.Cast<object>().Select(Plain).ToList();
            var plain = new Dictionary<string, object>();
            foreach (var property in value.GetType().GetProperties())
            {
                if (property.DeclaringType.Assembly != typeof(EJControl).Assembly)
                    continue;
                var member = Plain(property.GetValue(value));
                if (member != null && !(member is ICollection c && c.Count == 0))
                    plain[Camel(property.Name)] = member;
            }
            return plain;
        }

        private static string Camel(string name) => char.ToLowerInvariant(name[0]) + name.Substring(1);
    }

    public class SymbolPalette : EJControl
    {
        public int? PaletteItemHeight { get; set; }
        public int? PaletteItemWidth { get; set; }
        public string SelectedPaletteName { get; set; }
        public bool? ShowPaletteItemText { get; set; }
        public string DiagramId { get; set; }
        public Collection Palettes { get; } = new Collection();
    }

    public class Diagram : EJControl
    {
        public SelectorConstraints? SelectorConstraints { get; set; }
        public string OnClientNodeCollectionChange { get; set; }
        public string OnClientDrop { get; set; }
        public DiagramModel Model { get; } = new DiagramModel();
    }
}
