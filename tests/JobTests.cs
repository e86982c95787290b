/*
 * Drives Parameter grids, their modals and ParameterHierarchy through bUnit against the controller
 * from ControllerTest. Each test checks both the rendered markup and what the controller stored,
 * read back through the service. Data are seeded with Store and uploads, and grids are rendered
 * with Grid, which returns only once the add icon is present. Interactions go through Do, so the
 * element found is the one acted on. Every wait shares one five-second limit, because the
 * components load over real HTTP calls.
 */
using Bunit;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Components;
using com.evrivo.lib.parametrages.Front.Modals;
using com.evrivo.lib.parametrages.Front.Services;
using Example;
using Microsoft.AspNetCore.Components;
using Radzen.Blazor;
using Xunit;

namespace Front.Tests;

/// <summary>One test a job of the design, driven through the components as a user drives them.</summary>
public class JobTests : ControllerTest
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Fills each kind of Country column: text, number, date, boolean, colour and, when a flag id
    /// from UploadId is given, document.
    /// </summary>
    private static Country France(string? flag = null) => new() { Id = "fr", Name = "France", Population = 68, Independence = new DateTime(1789, 7, 14), Member = true, Colour = "#0055A4", Flag = flag };

    /// <summary>
    /// A second country with only an id and a name. Its name sorts before France, which the sort
    /// test relies on.
    /// </summary>
    private static Country Austria => new() { Id = "at", Name = "Autriche" };

    /// <summary>
    /// Reads the rows of the grid-th parameter table on the page, because ParameterHierarchy
    /// renders a parent table and a child table. Each row collapses to its trimmed text, so tests
    /// match it with StartsWith.
    /// </summary>
    private static string[] Rows<T>(IRenderedComponent<T> cut, int grid = 0) where T : IComponent =>
        cut.FindAll(".parameter-table")[grid].QuerySelectorAll("tbody tr").Select(r => r.TextContent.Trim()).ToArray();

    /// <summary>Finds and acts in one turn of the renderer, so that no re-render of the grid comes between the two.</summary>
    private static void Do<T>(IRenderedComponent<T> cut, string selector, Action<AngleSharp.Dom.IElement> action) where T : IComponent =>
        cut.WaitForAssertion(() => cut.InvokeAsync(() => action(cut.Find(selector))).GetAwaiter().GetResult(), Wait);

    private IRenderedComponent<Parameter<T>> Grid<T>(Action<ComponentParameterCollectionBuilder<Parameter<T>>>? parameters = null)
        where T : class, IParametrable, new()
    {
        var cut = Render<Parameter<T>>(p => { p.Add(x => x.EntityName, typeof(T).Name); parameters?.Invoke(p); });
        // Waits for the add icon, so callers start from a grid whose first render has finished.
        cut.WaitForElement("i.fa-plus", Wait);
        return cut;
    }

    [Fact]
    public async Task Grid_lists_each_column_type_sorts_and_shows_an_empty_list()
    {
        // Rendered before anything is stored, so the empty-list message must appear.
        var empty = Grid<City>();
        empty.WaitForAssertion(() => Assert.Contains("Aucun élément City n'est disponible", empty.Markup), Wait);

        // Flag holds the uploaded document's id. The grid must show the file name, which the
        // controller supplies through ForeignData, not the id.
        await Store(France(await UploadId("flag.png")));
        await Store(Austria);
        await Store(new City { Id = "p", Name = "Paris", CountryId = "fr" });
        var countries = Grid<Country>();
        countries.WaitForAssertion(() => Assert.Equal(2, Rows(countries).Length), Wait);

        var cells = countries.FindAll("tbody tr")[0].QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray();
        // The boolean shows as Oui and the colour column has no text. The colour itself is checked
        // through the style on the next line.
        Assert.Equal(new[] { "France", "68", "14/07/1789", "Oui", "", "flag.png", "" }, cells);
        Assert.Contains("background-color: #0055A4", countries.Find(".column-render-color").GetAttribute("style"));
        var cities = Grid<City>();
        // The city's CountryId fr must show as France, the name of the referenced country.
        cities.WaitForAssertion(() => Assert.Equal("France", cities.Find("tbody td:nth-child(2)").TextContent.Trim()), Wait);

        // France was stored first. Sorting by the first sortable column must put Autriche on top.
        Do(countries, "th.rz-sortable-column div", e => e.Click());
        countries.WaitForAssertion(() => Assert.StartsWith("Autriche", Rows(countries)[0]), Wait);
    }

    [Fact]
    public async Task Add_posts_the_new_row_or_shows_the_required_field()
    {
        var cut = Grid<Country>();
        Do(cut, "i.fa-plus", e => e.Click());
        // Validating the empty add form must fail on the required name field, and nothing may be
        // posted.
        Do(cut, ".form-modal-valider", e => e.Click());
        cut.WaitForAssertion(() => Assert.Contains("Le champ Nom est requis.", cut.Find(".form-modal-medium").TextContent), Wait);
        Assert.Empty(await Stored<Country>());

        // Change raises the input's change event, which writes the value into the edited entity.
        Do(cut, "input.parameter-input-text", e => e.Change("Japon"));
        Do(cut, ".form-modal-valider", e => e.Click());
        cut.WaitForAssertion(() => Assert.StartsWith("Japon", Rows(cut).Single()), Wait);
        Assert.Equal("Japon", (await Stored<Country>()).Single().Data.Name);
    }

    [Fact]
    public async Task Edit_opens_the_row_and_saves_it()
    {
        await Store(France());
        var cut = Grid<Country>();
        Do(cut, "i.fa-edit", e => e.Click());
        // The edit modal must open with the stored name already in the text input.
        Assert.Equal("France", cut.WaitForElement("input.parameter-input-text", Wait).GetAttribute("value"));

        Do(cut, "input.parameter-input-text", e => e.Change("République française"));
        Do(cut, ".form-modal-valider", e => e.Click());
        cut.WaitForAssertion(() => Assert.StartsWith("République française", Rows(cut).Single()), Wait);
        Assert.Equal("République française", (await Stored<Country>()).Single().Data.Name);
    }

    [Fact]
    public async Task Delete_asks_then_removes_a_row_that_nothing_points_at()
    {
        await Store(France());
        await Store(Austria);
        await Store(new City { Id = "p", Name = "Paris", CountryId = "fr" });
        var cut = Grid<Country>();
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Length), Wait);
        // Paris points at France, so the controller reports France as not deletable and its row
        // shows the disabled trash icon.
        Assert.Contains("trash-off", cut.FindAll("tbody tr")[0].InnerHtml);

        // The second row is Austria, which nothing references, so its trash icon is active.
        Do(cut, "tbody tr:nth-child(2) i.trash-on", e => e.Click());
        cut.WaitForAssertion(() => Assert.Contains("Êtes-vous sûr de vouloir supprimer définitivement cet élément Country ?", cut.Find(".form-modal-small").TextContent), Wait);
        Do(cut, ".form-modal-valider", e => e.Click());
        cut.WaitForAssertion(() => Assert.Single(Rows(cut)), Wait);
        Assert.Equal("fr", (await Stored<Country>()).Single().Data.Id);

        // Checks ParameterAskModal on its own: its validate button must call the Validation
        // callback.
        var validated = false;
        var ask = Render<ParameterAskModal>(p => p.Add(x => x.IsShown, true).Add(x => x.Validation, () => validated = true));
        Do(ask, ".form-modal-valider", e => e.Click());
        Assert.True(validated);
    }

    [Fact]
    public async Task Selection_sets_the_selected_entity_and_raises_the_event()
    {
        await Store(France());
        Country? selected = null;
        var raised = new TaskCompletionSource();
        // Watches both the SelectedEntityChanged callback and OnRowSelected. The latter completes
        // a TaskCompletionSource so the test can await the event.
        var cut = Grid<Country>(p => p.Add(x => x.AllowSelection, true)
            .Add(x => x.SelectedEntityChanged, (Country c) => selected = c)
            .Add(x => x.OnRowSelected, () => raised.SetResult()));
        cut.WaitForAssertion(() => Assert.Single(Rows(cut)), Wait);

        Do(cut, "tbody td", e => e.Click());
        await raised.Task.WaitAsync(Wait);
        Assert.Equal("fr", selected?.Id);
    }

    [Fact]
    public async Task Filters_keep_the_custom_rows_and_the_parent_s_children()
    {
        var france = await Store(France());
        await Store(Austria);
        await Store(new City { Id = "p", Name = "Paris", CountryId = "fr" });
        await Store(new City { Id = "v", Name = "Vienne", CountryId = "at" });

        // CustomFilter receives the loaded entities. Only France has Member set, so Austria must
        // drop out.
        var members = Grid<Country>(p => p.Add(x => x.CustomFilter, entities => entities.Where(e => e.Member)));
        members.WaitForAssertion(() => Assert.StartsWith("France", Rows(members).Single()), Wait);
        // With ChildPropertyName but no Parent, no city may be listed, even though two are stored.
        var orphans = Grid<City>(p => p.Add(x => x.ChildPropertyName, nameof(City.CountryId)));
        orphans.WaitForAssertion(() => Assert.Contains("Aucun élément City", orphans.Markup), Wait);

        // With a Parent, only cities whose CountryId equals the parent's Id are listed. A city
        // added from this grid must get that CountryId.
        var children = Grid<City>(p => p.Add(x => x.Parent, france).Add(x => x.ChildPropertyName, nameof(City.CountryId)));
        children.WaitForAssertion(() => Assert.StartsWith("Paris", Rows(children).Single()), Wait);
        Do(children, "i.fa-plus", e => e.Click());
        Do(children, "input.parameter-input-text", e => e.Change("Lyon"));
        Do(children, ".form-modal-valider", e => e.Click());
        children.WaitForAssertion(() => Assert.Equal(2, Rows(children).Length), Wait);
        Assert.Equal("fr", (await Stored<City>()).Single(c => c.Data.Name == "Lyon").Data.CountryId);
    }

    [Fact]
    public async Task Hierarchy_lists_the_children_of_the_selected_row_or_shows_a_missing_link()
    {
        await Store(France());
        await Store(Austria);
        await Store(new City { Id = "p", Name = "Paris", CountryId = "fr" });
        await Store(new City { Id = "v", Name = "Vienne", CountryId = "at" });
        // Renders a parent grid of countries and a child grid of cities. The child rows are read
        // from table index 1.
        var cut = Render<ParameterHierarchy<Country, City>>();
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Length), Wait);

        // Clicking France's row must fill the child grid with Paris only.
        Do(cut, "tbody td", e => e.Click());
        cut.WaitForAssertion(() => Assert.StartsWith("Paris", Rows(cut, 1).Single()), Wait);

        // The reverse pairing is not configured, because Country's header lists City as a child
        // but not the other way round. The hierarchy must show the configuration message instead
        // of grids.
        var wrong = Render<ParameterHierarchy<City, Country>>();
        wrong.WaitForAssertion(() => Assert.Contains("n'est pas configuré comme parente de Example.Country", wrong.Markup), Wait);
    }

    [Fact]
    public async Task Inputs_write_their_values_into_the_edited_entity()
    {
        var countries = Grid<Country>();
        Do(countries, "i.fa-plus", e => e.Click());
        Do(countries, "input.parameter-input-text", e => e.Change("France"));
        Do(countries, ".parameter-input-number input", e => e.Change("68"));
        // The date picker reads its text through JS, and loose JSInterop would answer null. This
        // call is therefore set up to return the typed date.
        JSInterop.Setup<string>("Radzen.getInputValue", _ => true).SetResult("14/07/1789");
        Do(countries, "input.parameter-input-date", e => e.Change("14/07/1789"));
        Do(countries, ".parameter-input-checkbox .rz-chkbox-box", e => e.Click());
        // The first click opens the colour picker and the second one, after the hex input, closes
        // it so the value is taken.
        Do(countries, ".parameter-input-color", e => e.Click());
        Do(countries, ".parameter-input-color input[aria-label=Hex]", e => e.Input("0055A4"));
        Do(countries, ".parameter-input-color", e => e.Click());
        var upload = countries.FindComponent<RadzenUpload>().Instance;
        // RadzenUpload normally posts through the browser, which bUnit does not run. The file is
        // therefore posted directly, and the component's progress and completion handlers are
        // invoked with the raw response.
        var raw = await Upload("flag.png");
        await countries.InvokeAsync(() => upload.OnProgress(100, 4, 4, new[] { new Radzen.FileInfo { Name = "flag.png" } }, false));
        await countries.InvokeAsync(() => upload.OnComplete(raw, false));
        countries.WaitForAssertion(() => Assert.Equal("flag.png", countries.Find(".parameter-input-doc-file-name").TextContent), Wait);
        Do(countries, ".form-modal-valider", e => e.Click());
        countries.WaitForAssertion(() => Assert.Single(Rows(countries)), Wait);

        var stored = (await Stored<Country>()).Single();
        // The stored document is checked through its file name in ForeignData, under the header
        // label Drapeau.
        Assert.Equal((68, new DateTime(1789, 7, 14), true, "flag.png"), (stored.Data.Population, stored.Data.Independence, stored.Data.Member, stored.ForeignData["Drapeau"]));
        // The colour comes back as rgb(), not as hex: 00, 55 and A4 are 0, 85 and 164 in decimal.
        Assert.Equal("rgb(0, 85, 164)", stored.Data.Colour);

        Do(countries, "i.fa-edit", e => e.Click());
        // The document input's button clears the flag. After saving, Flag must be null or empty
        // and the file name must leave the grid.
        Do(countries, ".parameter-input-do-button", e => e.Click());
        Do(countries, ".form-modal-valider", e => e.Click());
        countries.WaitForAssertion(() => Assert.DoesNotContain("flag.png", countries.Find("tbody").TextContent), Wait);
        Assert.True(string.IsNullOrEmpty((await Stored<Country>()).Single().Data.Flag));

        var cities = Grid<City>();
        Do(cities, "i.fa-plus", e => e.Click());
        Do(cities, "input.parameter-input-text", e => e.Change("Paris"));
        // The dropdown option labelled France comes from GetSelectValues. Picking it must store
        // the country's Id, not its name.
        Do(cities, "li[aria-label=France]", e => e.Click());
        Do(cities, ".form-modal-valider", e => e.Click());
        cities.WaitForAssertion(() => Assert.Single(Rows(cities)), Wait);
        Assert.Equal(stored.Data.Id, (await Stored<City>()).Single().Data.CountryId);
    }

    [Fact]
    public async Task Download_opens_the_document_in_a_new_window()
    {
        var flag = await UploadId("flag.png");
        await Store(France(flag));
        var cut = Grid<Country>();
        // Clicking the download cell must make the grid ask the browser, through JS open, for
        // GetDocument.
        Do(cut, ".column-render-downloadDoc", e => e.Click());

        cut.WaitForAssertion(() => JSInterop.VerifyInvoke("open"), Wait);
        var open = JSInterop.VerifyInvoke("open");
        var uri = Assert.IsType<Uri>(open.Arguments[0]);
        // The id travels as the idDocument query, and the window target is _blank.
        Assert.Equal(("GetDocument", "?idDocument=" + flag, "_blank"), (uri.Segments.Last(), uri.Query, open.Arguments[1]));
        // Fetching that URI must return the bytes that Upload posted.
        Assert.Equal("flag", await Http.GetStringAsync(uri));
    }

    [Fact]
    public async Task Service_calls_the_controller()
    {
        await Store(France());
        await Store(new City { Id = "p", Name = "Paris", CountryId = "fr" });

        // Country's header must list City, by full type name, among its children.
        Assert.True((await Service.GetParameterHeaderData<Country>()).ChildsData.ContainsKey(typeof(City).FullName!));
        // GetSelectValues maps each country Id to its Name for City's Pays column.
        Assert.Equal(new Dictionary<string, string> { ["fr"] = "France" }, await Service.GetSelectValues<City>("Pays"));
        var paris = (await Stored<City>()).Single();
        Assert.Equal(("Paris", "France", true), (paris.Data.Name, paris.ForeignData["Pays"], paris.CanBeDeleted));
        // Paris points at France, so France cannot be deleted, while Paris, which nothing
        // references, can.
        Assert.False((await Stored<Country>()).Single().CanBeDeleted);

        await Service.Delete<City>("p");
        Assert.Empty(await Stored<City>());
        // The add URL for uploads is a path only, with no host.
        Assert.Equal("/api/Parameter/AddDocument", ParameterFrontService.GetDocumentControllerAddUrl());
        Assert.Equal(new Uri(ParameterFrontService.Config.ControllerUri, "GetDocument?idDocument=d"), Service.GetDownloadUri("d"));
    }
}
