/*
 * Edit dialog for one parametrable entity. Inside a small FormModal it lists a labelled input for
 * each editable header column, built by ParameterInputFactory from the shared entity data, and
 * marks required fields with an asterisk. Send checks every required column for a value. Only if
 * all have one does it post the entity through ParameterFrontService.AddOrUpdate; otherwise it
 * throws a Required exception with one message line per missing field, and nothing is sent.
 * Visibility uses the same parent-owned binding as the other modals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.evrivo.lib.modals;
using com.evrivo.lib.modals.GenericModals;
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Handler;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Components.Inputs;
using com.evrivo.lib.parametrages.Front.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace com.evrivo.lib.parametrages.Front.Modals;

public partial class ParameterEditModal<TEntity> : ComponentBase where TEntity : class, IParametrable, new()
{
    #region Properties

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public ParameterHeaderData? HeaderData { get; set; }

    [Parameter]
    public ParameterEntityData<TEntity>? Data { get; set; }

    [Parameter]
    public bool IsShown { get; set; } = false;

    /// <summary>
    /// The setter only forwards the value through IsShownChanged; IsShown changes when the parent
    /// re-renders with it.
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

    #region Injects
    [Inject]
    private ParameterFrontService? ParameterFrontService { get; set; }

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
        builder.AddAttribute(6, "ChildContent", new RenderFragment(RenderInputList));
        builder.CloseComponent();
    }

    private void RenderInputList(RenderTreeBuilder childBuilder)
    {
        childBuilder.OpenElement(7, "div");
        childBuilder.AddAttribute(8, "class", "edit-modal-input-list-container");

        // With no HeaderData the list is empty and only the container div is rendered. Columns
        // that are not editable are dropped by IsDisplayedField.
        IEnumerable<ParameterHeaderData.ParameterHeaderColumn> headers = HeaderData?.EntityHeaders.Where(IsDisplayedField)
            ?? new List<ParameterHeaderData.ParameterHeaderColumn>();

        foreach (var header in headers)
        {
            childBuilder.OpenElement(9, "div");
            childBuilder.AddAttribute(10, "class", "edit-modal-input-container");
            childBuilder.OpenElement(11, "div");
            childBuilder.AddAttribute(12, "class", "edit-modal-input-container-name");
            childBuilder.AddContent(13, header.Name);
            if (header.IsRequired)
            {
                childBuilder.AddMarkupContent(14, "<span> *</span>");
            }
            childBuilder.CloseElement();
            childBuilder.AddMarkupContent(15, "\n                ");
            childBuilder.OpenComponent<ParameterInputFactory<TEntity>>(16);
            childBuilder.AddAttribute(17, "Class", "edit-modal-input-container-input");
            // Every input receives the same Data instance along with its own header column. Send
            // later validates and posts that same object.
            childBuilder.AddAttribute(18, "EntityData", Data);
            childBuilder.AddAttribute(19, "HeaderData", header);
            childBuilder.CloseComponent();
            childBuilder.CloseElement();
        }
        childBuilder.CloseElement();

        // This test runs over all headers, editable or not, so the note's appearance does not
        // depend on which columns are listed.
        if (HeaderData?.EntityHeaders.Any(h => h.IsRequired) ?? false)
        {
            childBuilder.AddMarkupContent(20, "<h6>*: champ obligatoire</h6>");
        }
    }

    private bool IsDisplayedField(ParameterHeaderData.ParameterHeaderColumn field) => field.IsEditable;

    #endregion

    #region Methods

    public async Task Send()
    {
        // Validation runs before any network call. For example, with required columns Nom and Code
        // both empty, the message is "Le champ Nom est requis.\nLe champ Code est requis." and
        // AddOrUpdate is never reached.
        var errors = GetErrorsData();
        if (errors.Any())
        {
            throw new ParametrableFrontException(new ParametrableExceptionHandler
            {
                Type = EParameterExceptionType.Required,
                Message = string.Join("\n", errors),
                StackTrace = ""
            });
        }

        await ParameterFrontService!.AddOrUpdate(ParametersFormData<TEntity>.Build(Data));
    }

    private List<string> GetErrorsData()
    {
        var errors = new List<string>();

        // Checks every required column, including those not listed because they are not editable.
        // HeaderData and Data must be set before Send is called.
        foreach (var field in this.HeaderData!.EntityHeaders.Where(e => e.IsRequired))
        {
            var fieldValue = this.Data!.GetPropertyValue(field.PropertyName);
            // A value counts as missing when it is null or its ToString is empty. A numeric 0 or
            // false gives "0" or "False" and passes.
            if (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString()))
            {
                errors.Add($"Le champ {field.Name} est requis.");
            }
        }

        return errors;
    }

    #endregion
}
