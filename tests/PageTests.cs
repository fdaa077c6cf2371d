/*
 * Starts the site's src behind nginx once per test class through an xUnit class fixture, then
 * checks the JSON that BPMNShapes.aspx hands its SymbolPalette and Diagram widgets. Site owns the
 * two server processes and keeps the first GET response in FirstPage, which every test reads
 * instead of fetching again. The postback test feeds the page's hidden fields back twice and
 * requires the same widget JSON both times.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

// Serves the repo's src/ through fastcgi-mono-server4 behind nginx, as the README starts it.
public sealed class Site : IAsyncLifetime
{
    /// <summary>
    /// Four steps up from an output folder shaped like tests/bin/Debug/net8.0 reaches the folder
    /// that holds both src and nginx.conf.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    readonly List<Process> servers = new();
    public HttpClient Http { get; } = new() { BaseAddress = new Uri("http://127.0.0.1:8080/") };
    public string FirstPage { get; private set; } = "";

    public async Task InitializeAsync()
    {
        // Port 9000 here and port 8080 in the HttpClient are tied together only by the nginx.conf
        // that nginx loads from Root.
        servers.Add(Process.Start("fastcgi-mono-server4", [$"/applications=/:{Root}/src", "/socket=tcp:127.0.0.1:9000"])!);
        servers.Add(Process.Start("nginx", ["-p", Root, "-c", "nginx.conf"])!);
        // The first request compiles the page, which takes seconds.
        for (var tries = 0; ; tries++)
        {
            // GetStringAsync also throws HttpRequestException on an error status, so a failed
            // first compile is retried too. The filter stops at tries == 120, so the 121st failure
            // propagates after about two minutes.
            try { FirstPage = await Http.GetStringAsync("BPMNShapes.aspx"); return; }
            catch (HttpRequestException) when (tries < 120) { await Task.Delay(1000); }
        }
    }

    public Task DisposeAsync()
    {
        // Killing the whole tree also stops the worker processes that nginx forks.
        foreach (var server in servers) server.Kill(entireProcessTree: true);
        return Task.CompletedTask;
    }
}

public class PageTests(Site site) : IClassFixture<Site>
{
    /// <summary>
    /// The two ports each node is expected to carry: x 0 and x 1, both at y 0.5.
    /// </summary>
    const string Ports = """[{"name":"inport","offset":{"x":0,"y":0.5}},{"name":"outport","offset":{"x":1,"y":0.5}}]""";

    /// <summary>
    /// Takes the argument of the first .ejName( call up to "); });", the shape Render writes. It
    /// gives an empty string if nothing matches, and since '.' does not cross newlines, the JSON
    /// must sit on one line.
    /// </summary>
    static string Widget(string page, string name) => Regex.Match(page, $@"\.ej{name}\((.*?)\); \}}\);").Groups[1].Value;

    [Fact]
    public void PaletteHoldsBothPalettesAndEveryItem()
    {
        var palette = Widget(site.FirstPage, "SymbolPalette");
        // Each fragment is checked on its own with Contains, so their order and the cut-off tails
        // (fill colours, the rest of the ellipse path) are not pinned.
        string[] parts =
        [
            """{"paletteItemHeight":50,"paletteItemWidth":56,"selectedPaletteName":"Flow Shapes","showPaletteItemText":false,"diagramId":"DiagramContent","palettes":[{"name":"Basic Shapes","expanded":true,"items":[{"name":"Rectangle","width":40,"height":30,"offsetX":20,"offsetY":30,"shape":"rectangle","fillColor""",
            """{"name":"Ellipse","width":40,"height":30,"offsetX":20,"offsetY":30,"shape":"path","pathData":"M 120 24.9999 C 120 38.8072""",
            """{"name":"Parallelogram","width":40,"height":30,"offsetX":20,"offsetY":30,"shape":"polygon","points":[{"x":25,"y":1},{"x":99,"y":1},{"x":75,"y":99},{"x":1,"y":99}],"fillColor""",
            """{"name":"Dimond","width":40,"height":30,"offsetX":20,"offsetY":30,"shape":"polygon","points":[{"x":50,"y":1},{"x":100,"y":50},{"x":50,"y":100},{"x":1,"y":50}],"fillColor""",
            """{"name":"Connectors","expanded":true,"items":[{"name":"link1","segments":[{"type":"straight"}],"sourcePoint":{"x":0,"y":0},"targetPoint":{"x":40,"y":40},"lineWidth":1},{"name":"link2","segments":[{"type":"orthogonal"}],"sourcePoint":{"x":0,"y":0},"targetPoint":{"x":40,"y":40},"lineWidth":1}]}],"height":"100%","width":"100%"}""",
        ];
        foreach (var part in parts) Assert.Contains(part, palette);
        Assert.Contains("""$("#DiagramContent").ejDiagram(""", site.FirstPage);
        // These are verbatim strings, so @"Start/\\nEnd" expects the JSON text Start/\\nEnd: the
        // label holds a real backslash followed by n, not a line break.
        foreach (var caption in new[] { "Process", @"Start/\\nEnd", @"Input/\\nOutput", "Decision" })
            Assert.Contains($$""","fillColor":"white","borderWidth":2,"ports":{{Ports}},"labels":[{"text":"{{caption}}"}]}""", palette);
    }

    [Fact]
    public void DiagramHoldsItsNodeAndTheHandlersThePageDefines()
    {
        // 3 is Resize (1) | SkipSelect (2), sent as a number because the enum is flagged. The node
        // sets no shape and no labels, so neither key appears.
        Assert.Equal($$"""{"selectorConstraints":3,"onClientNodeCollectionChange":"nodecollectionchange","onClientDrop":"drop","model":{"nodes":[{"name":"rect","width":100,"height":100,"offsetX":200,"offsetY":200,"ports":{{Ports}}}]},"height":"100%","width":"100%"}""",
            Widget(site.FirstPage, "Diagram"));
        // The handler properties hold only function names, so the page must define those functions
        // itself.
        Assert.Contains("function nodecollectionchange(args)", site.FirstPage);
        Assert.Contains("function drop(args)", site.FirstPage);
    }

    [Fact]
    public async Task PostbacksRenderTheSamePaletteAndDiagram()
    {
        var page = site.FirstPage;
        // A second postback carries the view state that the first one saved again.
        for (var postback = 0; postback < 2; postback++)
        {
            // Only hidden inputs written as name, id, value in that order are carried back; each
            // pass reads them from the previous response.
            var fields = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            Assert.Contains("__VIEWSTATE", fields.Keys);
            var answer = await site.Http.PostAsync("BPMNShapes.aspx", new FormUrlEncodedContent(fields));
            // An error status throws here and fails the test before the widgets are compared.
            page = await answer.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
            Assert.Equal(Widget(site.FirstPage, "SymbolPalette"), Widget(page, "SymbolPalette"));
            Assert.Equal(Widget(site.FirstPage, "Diagram"), Widget(page, "Diagram"));
        }
    }
}
