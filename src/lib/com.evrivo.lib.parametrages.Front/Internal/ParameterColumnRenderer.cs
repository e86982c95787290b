using System;
using System.Threading.Tasks;
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Services;
using Microsoft.AspNetCore.Components;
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

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "span");
            __builder.AddAttribute(1, "class", "column-render-container");
            switch (Header.EParameterType)
            {
                case EParameterType.Text:
                case EParameterType.Number:
                case EParameterType.Date:
                case EParameterType.Boolean:
                    __builder.AddContent(2, Data.GetPropertyValueFormat(Header.PropertyName, Header.EParameterType));
                    break;
                case EParameterType.Color:
                    __builder.OpenElement(3, "div");
                    __builder.AddAttribute(4, "class", "column-render-color");
                    __builder.AddAttribute(5, "style", "background-color: " + Data.GetPropertyValueFormat(Header.PropertyName, Header.EParameterType));
                    __builder.CloseElement();
                    break;
                case EParameterType.DropdownList:
                    __builder.OpenElement(6, "div");
                    __builder.AddAttribute(7, "class", "column-render-TextRender");
                    __builder.AddContent(8, Data.ForeignData[Header.Name]);
                    __builder.CloseElement();
                    break;
                case EParameterType.Document:
                    if (!string.IsNullOrWhiteSpace(Data.ForeignData[Header.Name]))
                    {
                        __builder.OpenElement(9, "div");
                        __builder.AddAttribute(10, "title", "Télécharger");
                        __builder.AddAttribute(11, "class", "column-render-downloadDoc");
                        __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(12, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, async () => { await DownloadDoc(); return; }));
                        __builder.OpenElement(13, "div");
                        __builder.AddAttribute(14, "class", "column-render-text-render");
                        __builder.AddContent(15, Data.ForeignData[Header.Name]);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(16, "\n                    <i class=\"fa fa-download\" aria-hidden=\"true\"></i>");
                        __builder.CloseElement();
                    }
                    break;
                default:
                    throw new Exception($"Le type de parametre {Header.EParameterType} n'est pas implémenté pour l'affichage de son contenu");
            }
            __builder.CloseElement();
        }

        private async Task DownloadDoc()
        {
            var fileUri = ParameterFrontService.GetDownloadUri(Data.GetPropertyValue(Header.PropertyName)!.ToString()!);
            await JSRuntime.InvokeVoidAsync("open", fileUri, "_blank");
        }
    }
}
