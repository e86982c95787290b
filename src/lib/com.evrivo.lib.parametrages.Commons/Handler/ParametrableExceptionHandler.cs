/*
 * Describes an error with a category, message and stack trace, chained through
 * InnerExceptionHandler for nested causes.
 */
using com.evrivo.lib.parametrages.Commons.Enums;

namespace com.evrivo.lib.parametrages.Commons.Handler
{
    public class ParametrableExceptionHandler
    {
        public EParameterExceptionType Type { get; set; }

        public string Message { get; set; } = "";

        public string StackTrace { get; set; } = "";

        public ParametrableExceptionHandler? InnerExceptionHandler { get; set; }
    }
}
