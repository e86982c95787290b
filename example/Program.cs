/*
 * Hosts the example app with interactive server Razor components and Radzen. It points
 * ParameterFrontService at the configured ControllerUri, registers the example entities on a
 * ParameterController and maps its endpoints under /api/Parameter/.
 */
using com.evrivo.lib.parametrages.Front.Services;
using com.evrivo.lib.parametrages.Stubs;
using Example;
using Example.Components;
using Radzen;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddRadzenComponents();
builder.Services.AddScoped<ParameterFrontService>();
// If ControllerUri is missing from configuration, the Uri constructor throws at startup.
ParameterFrontService.Config.ControllerUri = new Uri(builder.Configuration["ControllerUri"]!);

var app = builder.Build();
app.UseStaticFiles();
app.UseAntiforgery();

var controller = new ParameterController();
Entities.Register(controller);
controller.Map(app, "/api/Parameter/");

app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
