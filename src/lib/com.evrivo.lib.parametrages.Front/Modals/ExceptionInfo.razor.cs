/*
 * Shows the details of a ParametrableExceptionHandler. The message is always shown. For Technical,
 * NotConfigured, NotFound, DB_Configuration and Network types it also shows a collapsible stack
 * trace and the inner exception's handler, which is rendered by a nested instance of this same
 * component. Each nesting level decides from its own Type whether its details appear.
 */
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Handler;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace com.evrivo.lib.parametrages.Front.Modals;

public class ExceptionInfo : ComponentBase
{
    #region Properties

    [Parameter]
    public ParametrableExceptionHandler? Handler { get; set; }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Blazor matches frames between renders by sequence number, so keep each number unique and
        // constant for its source position when editing.
        builder.AddMarkupContent(0, "<b>Message : </b>");
        // Handler is dereferenced without a check, so the parent must always pass one. For
        // Required and other unlisted types, rendering stops after the message.
        builder.AddContent(1, Handler!.Message);

        if (Handler.Type is EParameterExceptionType.Technical
            or EParameterExceptionType.NotConfigured
            or EParameterExceptionType.NotFound
            or EParameterExceptionType.DB_Configuration
            or EParameterExceptionType.Network)
        {
            if (Handler.StackTrace != null)
            {
                builder.OpenElement(2, "details");
                builder.AddAttribute(3, "class", "error-modal-detail-container");
                builder.AddMarkupContent(4, "<summary><b>Stack Trace :</b></summary>\n            ");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "error-modal-detail-message ");
                builder.OpenElement(7, "code");
                builder.AddContent(8, Handler.StackTrace);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (Handler.InnerExceptionHandler != null)
            {
                builder.AddMarkupContent(9, "<hr>\n        ");
                builder.OpenElement(10, "details");
                builder.AddAttribute(11, "class", "error-modal-detail-container");
                builder.AddMarkupContent(12, "<summary><b>Inner Exception :</b></summary>\n            ");
                // The recursion ends at the first handler with no InnerExceptionHandler, and each
                // level adds one more nested details block.
                builder.OpenComponent<ExceptionInfo>(13);
                builder.AddAttribute(14, "Handler", Handler.InnerExceptionHandler);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
    }

    #endregion
}
