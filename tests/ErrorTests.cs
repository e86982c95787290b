/*
 * Checks the error path end to end. It covers the title ParameterErrorModal shows for each
 * exception type and which types ExceptionInfo details. It also covers three failures of a
 * rendered Parameter grid, each of which must surface as text in the medium modal: an entity the
 * controller never registered, a port with nothing listening, and an unset ControllerUri. The
 * tests that overwrite ParameterFrontService.Config rely on ControllerTest's InitializeAsync
 * setting it again before the next test.
 */
using System.Net;
using System.Net.Sockets;
using Bunit;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Handler;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Components;
using com.evrivo.lib.parametrages.Front.Modals;
using com.evrivo.lib.parametrages.Front.Services;
using Example;
using Xunit;

namespace Front.Tests;

/// <summary>The error modal, and each way a call to the controller fails ending in it.</summary>
public class ErrorTests : ControllerTest
{
    /// <summary>
    /// Never registered with the controller, so loading its grid makes the controller answer with a
    /// NotConfigured error and status 400.
    /// </summary>
    public class Unregistered : IParametrable
    {
        public string Id { get; set; } = "";
    }

    /// <summary>
    /// Builds an exception with a message, a stack trace and an inner handler. ExceptionInfo's
    /// detail can then be detected by looking for both the trace and the inner message.
    /// </summary>
    private static ParametrableFrontException Exception(EParameterExceptionType type) => new(new ParametrableExceptionHandler
    {
        Type = type,
        Message = "Panne",
        StackTrace = "Trace",
        InnerExceptionHandler = new ParametrableExceptionHandler { Message = "Inner" }
    });

    /// <summary>
    /// Technical and NotFound expect the same title; each other type expects its own.
    /// </summary>
    [Theory]
    [InlineData(EParameterExceptionType.Technical, "Erreur interne")]
    [InlineData(EParameterExceptionType.NotFound, "Erreur interne")]
    [InlineData(EParameterExceptionType.NotConfigured, "Erreur de configuration")]
    [InlineData(EParameterExceptionType.DB_Configuration, "Erreur de configuration lié à la base de donnée")]
    [InlineData(EParameterExceptionType.Network, "Erreur réseau")]
    [InlineData(EParameterExceptionType.Required, "Attention")]
    public void Error_modal_titles_by_exception_type(EParameterExceptionType type, string title)
    {
        var cut = Render<ParameterErrorModal>(p => p.Add(x => x.Exception, Exception(type)).Add(x => x.IsShown, true));

        Assert.Equal(title, cut.Find(".form-modal-title").TextContent);
    }

    [Theory]
    [InlineData(EParameterExceptionType.Technical, true)]
    [InlineData(EParameterExceptionType.Required, false)]
    public void Exception_info_details_only_technical_types(EParameterExceptionType type, bool detailed)
    {
        var text = Render<ExceptionInfo>(p => p.Add(x => x.Handler, Exception(type).ExceptionHandler)).Markup;

        Assert.Contains("Panne", text);
        // For Technical both the trace and the inner message must appear. For Required at least
        // one of them must be absent.
        Assert.Equal(detailed, text.Contains("Trace") && text.Contains("Inner"));
    }

    [Fact]
    public void Controller_error_answer_ends_in_the_error_modal()
    {
        var cut = Render<Parameter<Unregistered>>();

        // The grid's first call reaches the controller, which is keyed by full type name. Its
        // error message must reach the modal unchanged.
        cut.WaitForAssertion(() => Assert.Contains($"L'entité {typeof(Unregistered).FullName} n'est pas configurée", cut.Find(".form-modal-medium").TextContent), TimeSpan.FromSeconds(5));
        Assert.Equal("Erreur de configuration", cut.Find(".form-modal-title").TextContent);
    }

    [Fact]
    public void Unreachable_controller_ends_in_the_error_modal()
    {
        // Binding port 0 and stopping at once yields a port that was free and now has no listener,
        // so the grid's call cannot connect.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        ParameterFrontService.Config.ControllerUri = new Uri($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/api/Parameter/");
        listener.Stop();

        var cut = Render<Parameter<Country>>();

        cut.WaitForAssertion(() => Assert.Contains("n'est pas disponible", cut.Find(".form-modal-medium").TextContent), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public void Unset_controller_uri_ends_in_the_error_modal()
    {
        // With no base URI the service fails before sending any request. The modal must carry the
        // configuration title.
        ParameterFrontService.Config.ControllerUri = null!;

        var cut = Render<Parameter<Country>>();

        cut.WaitForAssertion(() => Assert.Contains("Le ControllerUri du ParameterFrontService n'a pas été défini", cut.Find(".form-modal-medium").TextContent), TimeSpan.FromSeconds(5));
        Assert.Equal("Erreur de configuration", cut.Find(".form-modal-title").TextContent);
    }
}
