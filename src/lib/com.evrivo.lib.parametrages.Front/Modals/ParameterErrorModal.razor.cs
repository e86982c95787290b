/*
 * Read-only medium FormModal that reports a ParametrableFrontException. GetTitle picks the title
 * from the exception's type, the body is an ExceptionInfo built from the exception's handler, and
 * the closing button reads Ok. The parent owns visibility through IsShown and IsShownChanged.
 */
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.modals.GenericModals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace com.evrivo.lib.parametrages.Front.Modals;

public class ParameterErrorModal : ComponentBase
{
    #region Properties

    [Parameter]
    public ParametrableFrontException? Exception { get; set; }

    [Parameter]
    public bool IsShown { get; set; } = false;

    /// <summary>
    /// The setter only forwards the new value to the parent through IsShownChanged.
    /// </summary>
    public bool BoundIsShown
    {
        get => IsShown;
        set => IsShownChanged.InvokeAsync(value);
    }

    [Parameter]
    public EventCallback<bool> IsShownChanged { get; set; }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FormModal>(0);
        // A null Exception gives an empty title; GetTitle is called only when an exception is set.
        builder.AddAttribute(1, "Title", Exception == null ? "" : GetTitle());
        builder.AddAttribute(2, "DisplayOpt", default(FormModal.DisplayOption));
        builder.AddAttribute(3, "FermerBtnText", "Ok");
        builder.AddAttribute(4, "ReadOnly", true);
        builder.AddAttribute(5, "Class", ModalClasses.MediumModal);
        builder.AddAttribute(6, "IsShown", BoundIsShown);
        builder.AddAttribute(7, "IsShownChanged", EventCallback.Factory.Create<bool>(this, value => BoundIsShown = value));
        builder.AddAttribute(8, "ChildContent", new RenderFragment(childBuilder =>
        {
            childBuilder.OpenComponent<ExceptionInfo>(9);
            childBuilder.AddAttribute(10, "Handler", Exception!.ExceptionHandler);
            childBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Maps the type to a French title. Technical and NotFound give "Erreur interne", while
    /// NotConfigured, DB_Configuration and Network each have their own title. Any other type, such
    /// as the Required error thrown by the edit modal's Send, falls back to "Attention".
    /// </summary>
    private string GetTitle()
    {
        if (this.Exception!.ExceptionHandler.Type == EParameterExceptionType.Technical ||
            this.Exception!.ExceptionHandler.Type == EParameterExceptionType.NotFound)
        {
            return "Erreur interne";
        }
        else if (this.Exception!.ExceptionHandler.Type == EParameterExceptionType.NotConfigured)
        {
            return "Erreur de configuration";
        }
        else if (this.Exception!.ExceptionHandler.Type == EParameterExceptionType.DB_Configuration)
        {
            return "Erreur de configuration lié à la base de donnée";
        }
        else if (this.Exception!.ExceptionHandler.Type == EParameterExceptionType.Network)
        {
            return "Erreur réseau";
        }

        return "Attention";
    }

    #endregion
}
