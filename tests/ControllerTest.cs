/*
 * Gives each test class an in-process ParameterController served by ASP.NET Core, and points
 * ParameterFrontService's static configuration at it. xUnit calls InitializeAsync before each test
 * and DisposeAsync after it, and each run builds a new controller, so every test starts against an
 * empty in-memory store. Store and Stored go through ParameterFrontService, the same client the
 * rendered components use. Upload posts multipart form data directly with its own HttpClient.
 */
using Bunit;
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Services;
using com.evrivo.lib.parametrages.Stubs;
using Example;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Radzen;
using Xunit;

// ParameterFrontService.Config and HttpClientExtent's cached exception are static: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Front.Tests;

/// <summary>Renders the components against the controller stand-in, started on a free port of this machine with the example's entities.</summary>
public abstract class ControllerTest : BunitContext, IAsyncLifetime
{
    private WebApplication _controller = null!;

    protected readonly ParameterFrontService Service = new();

    protected readonly HttpClient Http = new();

    protected ControllerTest()
    {
        // In loose mode, JS calls that no test has set up return defaults instead of failing the
        // render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddRadzenComponents();
        Services.AddScoped<ParameterFrontService>();
    }

    async Task IAsyncLifetime.InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets the operating system choose a free loopback port. The chosen address can
        // only be read back from Urls after StartAsync.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        _controller = builder.Build();
        var controller = new ParameterController();
        Entities.Register(controller);
        controller.Map(_controller, "/api/Parameter/");
        await _controller.StartAsync();
        // The prefix ends in a slash so that relative URIs such as AddDocument resolve beneath it.
        // Without that slash they would replace the last path segment instead.
        ParameterFrontService.Config.ControllerUri = new Uri(_controller.Urls.First() + "/api/Parameter/");
    }

    async Task IAsyncLifetime.DisposeAsync() => await _controller.DisposeAsync();

    protected async Task<T> Store<T>(T entity) where T : class, IParametrable, new()
    {
        // Returns the same instance it stored, so a test can reuse it, for example as a grid's
        // Parent.
        await Service.AddOrUpdate(ParametersFormData<T>.Build(new ParameterEntityData<T> { Data = entity }));
        return entity;
    }

    protected async Task<List<ParameterEntityData<T>>> Stored<T>() where T : class, IParametrable, new()
    {
        return (await Service.GetParameterEntitiesData<T>()).Datas.ToList();
    }

    /// <summary>Posts a file to AddDocument as RadzenUpload does; answers the raw response, the new id as a JSON string.</summary>
    protected async Task<string> Upload(string fileName)
    {
        // The file content is fixed, so JobTests can compare what GetDocument returns. The
        // controller reads the first form file, whatever the part is named.
        var content = new MultipartFormDataContent { { new ByteArrayContent("flag"u8.ToArray()), "file", fileName } };
        var response = await Http.PostAsync(new Uri(ParameterFrontService.Config.ControllerUri, "AddDocument"), content);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Upload answers the id as a quoted JSON string. Deserializing removes the quotes, so the id
    /// can be used as a property value or in a query.
    /// </summary>
    protected async Task<string> UploadId(string fileName) => JsonConvert.DeserializeObject<string>(await Upload(fileName))!;
}
