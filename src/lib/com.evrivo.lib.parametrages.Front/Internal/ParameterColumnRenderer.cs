/*
 * Renders one cell of a parameter grid as a Blazor component: it reads the column header's
 * parameter type and the row's entity data, and emits a span whose content depends on that type.
 * Text, number, date and boolean values appear as formatted text, and colors appear as a swatch.
 * Dropdown and document columns show a display string. Document cells also get a click handler
 * that opens a download address in a new browser tab. Header and Data must both be set before
 * rendering.
 */
using System;
using System.Threading.Tasks;
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace com.evrivo.lib.parametrages.Front.Internal
{
    public class ParameterColumnRenderer<TEntity> : ComponentBase where TEntity : class, IParametrable, new()
    {
        [Parameter]
        public ParameterHeaderData.ParameterHeaderColumn Header { get; set; } = default!;

        [Parameter]
        public ParameterEntityData<TEntity> Data { get; set; } = default!;

        [Inject]
        private IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        private ParameterFrontService ParameterFrontService { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "column-render-container");
            // Any type not listed here throws during rendering, so a new parameter type needs its
            // own case.
            switch (Header.EParameterType)
            {
                case EParameterType.Text:
                case EParameterType.Number:
                case EParameterType.Date:
                case EParameterType.Boolean:
                    builder.AddContent(2, Data.GetPropertyValueFormat(Header.PropertyName, Header.EParameterType));
                    break;
                case EParameterType.Color:
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "class", "column-render-color");
                    // The formatted value is placed directly after "background-color: ", so for
                    // Color columns it must already be a valid CSS color.
                    builder.AddAttribute(5, "style", "background-color: " + Data.GetPropertyValueFormat(Header.PropertyName, Header.EParameterType));
                    builder.CloseElement();
                    break;
                case EParameterType.DropdownList:
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "column-render-TextRender");
                    // Dropdown and document columns read ForeignData keyed by Header.Name, not by
                    // PropertyName.
                    builder.AddContent(8, Data.ForeignData[Header.Name]);
                    builder.CloseElement();
                    break;
                case EParameterType.Document:
                    // Blank or whitespace display text leaves the span empty, with no download
                    // control.
                    if (!string.IsNullOrWhiteSpace(Data.ForeignData[Header.Name]))
                    {
                        builder.OpenElement(9, "div");
                        builder.AddAttribute(10, "title", "Télécharger");
                        builder.AddAttribute(11, "class", "column-render-downloadDoc");
                        // EventCallback binds the click to DownloadDoc with this component as
                        // receiver, so Blazor re-renders it once the handler finishes.
                        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadDoc));
                        builder.OpenElement(13, "div");
                        builder.AddAttribute(14, "class", "column-render-text-render");
                        builder.AddContent(15, Data.ForeignData[Header.Name]);
                        builder.CloseElement();
                        builder.AddMarkupContent(16, "\n                    <i class=\"fa fa-download\" aria-hidden=\"true\"></i>");
                        builder.CloseElement();
                    }
                    break;
                default:
                    throw new Exception($"Le type de parametre {Header.EParameterType} n'est pas implémenté pour l'affichage de son contenu");
            }
            builder.CloseElement();
        }

        private async Task DownloadDoc()
        {
            // The address comes from the raw property value, not the display text. The
            // null-forgiving operators assume that value is present.
            var fileUri = ParameterFrontService.GetDownloadUri(Data.GetPropertyValue(Header.PropertyName)!.ToString()!);
            // Calls the browser's window.open with "_blank", so the file opens in a new tab and
            // the grid page stays loaded.
            await JSRuntime.InvokeVoidAsync("open", fileUri, "_blank");
        }
    }
}
