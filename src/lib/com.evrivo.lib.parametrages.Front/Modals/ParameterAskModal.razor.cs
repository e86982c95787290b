/*
 * Wraps the shared FormModal as a small confirmation dialog. It shows a title and plain text
 * content, and passes Validation as FormModal's validate-click action.
 */
using System;
using com.evrivo.lib.modals.GenericModals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace com.evrivo.lib.parametrages.Front.Modals;

public class ParameterAskModal : ComponentBase
{
    #region Properties

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public string? Content { get; set; }

    [Parameter]
    public bool IsShown { get; set; } = false;

    /// <summary>
    /// Setting this does not change IsShown locally. It only raises IsShownChanged, so the parent
    /// owns the visibility and must pass the new value back for the modal to open or close.
    /// </summary>
    public bool BoundIsShown
    {
        get => IsShown;
        set => IsShownChanged.InvokeAsync(value);
    }

    [Parameter]
    public EventCallback<bool> IsShownChanged { get; set; }

    [Parameter]
    public Action? Validation { get; set; }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FormModal>(0);
        builder.AddAttribute(1, "Title", Title);
        builder.AddAttribute(2, "OnClickValider", Validation);
        builder.AddAttribute(3, "Class", ModalClasses.SmallModal);
        builder.AddAttribute(4, "IsShown", BoundIsShown);
        builder.AddAttribute(5, "IsShownChanged", EventCallback.Factory.Create<bool>(this, value => BoundIsShown = value));
        builder.AddAttribute(6, "ChildContent", new RenderFragment(childBuilder =>
        {
            // Content is added as text rather than markup, so any HTML in it is shown escaped.
            childBuilder.AddContent(7, Content);
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Methods

    private void _validation()
    {
        Validation!();
    }

    #endregion
}
