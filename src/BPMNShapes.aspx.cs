/*
 * Builds the page's diagram editor on the server when the page is first requested, before it is
 * rendered. Page_Load fills the symbol palette with two groups, four flow shapes and then two
 * connectors, and sets up the diagram with one starting node. Shared helpers build the palette
 * shapes and give every node, palette shape or diagram node, the same left and right ports.
 * Client-side behaviour is wired by naming script functions that the diagram calls on drop and on
 * node changes.
 */
using Syncfusion.JavaScript.DataVisualization.Models;
using Syncfusion.JavaScript.DataVisualization.Models.Diagram;
using System;
using System.Web.UI;

namespace WebApplication2
{
    public partial class BPMNShapes : Page
    {
        private string darkColor = "#C7D4DF";
        private string lightColor = "#f5f5f5";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request; postbacks skip it.
            if (!IsPostBack)
            {
                createSymbolPalette();
                GenerateBasicShapes();
                GenerateConnectors();
                GenerateDiagram();
            }
        }

        /// <summary>
        /// Sizes the palette and sets how its items are shown. It must run before the palette
        /// groups are added.
        /// </summary>
        public void createSymbolPalette()
        {
            symbolpalette.Height = "100%";
            symbolpalette.Width = "100%";
            symbolpalette.PaletteItemHeight = 50;
            symbolpalette.PaletteItemWidth = 56;
            symbolpalette.SelectedPaletteName = "Flow Shapes";
            symbolpalette.ShowPaletteItemText = false;
            // Links the palette to the diagram control by its id, so palette items are meant for
            // that diagram.
            symbolpalette.DiagramId = "DiagramContent";
        }

        /// <summary>
        /// Adds a "Connectors" group with two 40 by 40 diagonal links, one straight and one
        /// orthogonal.
        /// </summary>
        public void GenerateConnectors()
        {
            Palette palette = new Palette("Connectors");
            palette.Expanded = true;
            var segments = new Syncfusion.JavaScript.DataVisualization.Models.Collections.Collection();
            Segment segment = new Segment(Syncfusion.JavaScript.DataVisualization.DiagramEnums.Segments.Straight);
            segments.Add(segment);
            palette.Items.Add(new Connector { Name = "link1", Segments = segments, SourcePoint = new DiagramPoint(0, 0), TargetPoint = new DiagramPoint(40, 40), LineWidth = 1});

            // Each connector gets its own new segment collection rather than sharing the first.
            segments = new Syncfusion.JavaScript.DataVisualization.Models.Collections.Collection();
            segment = new Segment(Syncfusion.JavaScript.DataVisualization.DiagramEnums.Segments.Orthogonal);
            segments.Add(segment);
            palette.Items.Add(new Connector { Name = "link2", Segments = segments, SourcePoint = new DiagramPoint(0, 0), TargetPoint = new DiagramPoint(40, 40), LineWidth = 1 });
            symbolpalette.Palettes.Add(palette);
        }

        /// <summary>
        /// Builds the "Basic Shapes" group. Each shape is made by CreateNodes, given the two
        /// standard ports, then appended in order.
        /// </summary>
        public void GenerateBasicShapes()
        {
            Palette symbolModel = new Palette("Basic Shapes");
            symbolModel.Expanded = true;
            Node node = CreateNodes("Rectangle", "rectangle", null, null, "Process");
            this.AddPort(node);
            symbolModel.AppendChild(node);
            // In C# the doubled backslash keeps a literal backslash followed by n in the label
            // text, not a newline character.
            node = CreateNodes("Ellipse", "ellipse", null, null, "Start/\\nEnd");
            this.AddPort(node);
            symbolModel.AppendChild(node);
            // Polygon vertices given as points in a 0 to 100 space, here the four corners of a
            // slanted parallelogram.
            var points = new Syncfusion.JavaScript.DataVisualization.Models.Collections.Collection();
            points.Add(new DiagramPoint(25, 1));
            points.Add(new DiagramPoint(99, 1));
            points.Add(new DiagramPoint(75, 99));
            points.Add(new DiagramPoint(1, 99));
            node = CreateNodes("Parallelogram", "polygon", points, null, "Input/\\nOutput");
            this.AddPort(node);
            symbolModel.AppendChild(node);
            // Diamond vertices sit at the middle of each side: top (50,1), right, bottom, left.
            points = new Syncfusion.JavaScript.DataVisualization.Models.Collections.Collection();
            points.Add(new DiagramPoint(50, 1));
            points.Add(new DiagramPoint(100, 50));
            points.Add(new DiagramPoint(50, 100));
            points.Add(new DiagramPoint(1, 50));
            node = CreateNodes("Dimond", "polygon", points, null, "Decision");
            this.AddPort(node);
            symbolModel.AppendChild(node);
            symbolpalette.Palettes.Add(symbolModel);
        }

        public void AddPort(Node node, string name, float x, float y)
        {
            var port = new Port();
            port.Name = name;
            port.Offset = new DiagramPoint(x, y);
            node.Ports.Add(port);
        }

        /// <summary>
        /// Gives a node an "inport" at offset (0, 0.5) and an "outport" at (1, 0.5), the middles of
        /// the left and right edges in fractions of the node's size.
        /// </summary>
        public void AddPort(Node node)
        {
            this.AddPort(node, "inport", 0, 0.5f);
            this.AddPort(node, "outport", 1, 0.5f);
        }

        /// <summary>
        /// Returns a 40 by 30 shape centred at (20, 30). An unknown type leaves the shape kind at
        /// the library default.
        /// </summary>
        private Node CreateNodes(string name, string type, Syncfusion.JavaScript.DataVisualization.Models.Collections.Collection points, string color, string text)
        {

            var node = new BasicShape
            {
                Name = name,
                Width = 40,
                Height = 30,
                OffsetX = 40 / 2,
                OffsetY = 30
            };

            if (type == "polygon")
            {
                node.Shape = Syncfusion.JavaScript.DataVisualization.DiagramEnums.BasicShapes.Polygon;

                node.Points = points;
            }
            else if (type == "ellipse")
            {
                // The ellipse is drawn as a path, a rounded outline 120 by 50 in path units, not
                // as a built-in ellipse.
                node.PathData = "M 120 24.9999 C 120 38.8072 109.642 50 96.8653 50 L 23.135 50 C 10.3578 50 0 38.8072 0 24.9999 L 0 24.9999 C 0 11.1928 10.3578 0 23.135 0 L 96.8653 0 C 109.642 0 120 11.1928 120 24.9999 Z";
                node.Shape = Syncfusion.JavaScript.DataVisualization.DiagramEnums.BasicShapes.Path;
            }
            else if (type == "rectangle")
            {
                node.Shape = Syncfusion.JavaScript.DataVisualization.DiagramEnums.BasicShapes.Rectangle;
            }            
            // Every caller passes null, so every palette shape is filled white.
            node.FillColor = color == null ? "white" : color;
            node.BorderWidth = 2;
            node.Labels.Add(new Label
            {
                Text = text,
            });
            return node;
        }

        public void GenerateDiagram()
        {
            this.DiagramContent.Height = "100%";
            this.DiagramContent.Width = "100%";            
            // The selector is given the Resize and SkipSelect constraints.
            DiagramContent.SelectorConstraints = Syncfusion.JavaScript.DataVisualization.DiagramEnums.SelectorConstraints.Resize | Syncfusion.JavaScript.DataVisualization.DiagramEnums.SelectorConstraints.SkipSelect;
            // Names a client script function to run when the diagram's node collection changes.
            DiagramContent.OnClientNodeCollectionChange = "nodecollectionchange";
            GenerateDiagramNodes();
        }

        private void GenerateDiagramNodes()
        {
            // The single 100 by 100 node at (200, 200) has the same two ports as the palette
            // shapes.
            BasicShape node = new BasicShape
            {
                Name = "rect",
                Width = 100,
                Height = 100,
                OffsetX = 200,
                OffsetY = 200,

            };
            AddPort(node);
            // Names a client script function to run when an item is dropped onto the diagram.
            DiagramContent.OnClientDrop = "drop";
            DiagramContent.Model.Nodes.Add(node);
        }        
    }
}
