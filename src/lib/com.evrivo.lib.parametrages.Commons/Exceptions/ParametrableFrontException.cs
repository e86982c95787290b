/*
 * An exception that carries a ParametrableExceptionHandler and takes its Message as the exception
 * message, so catchers can read the typed error details.
 */
using com.evrivo.lib.parametrages.Commons.Handler;

namespace com.evrivo.lib.parametrages.Commons.Exceptions
{
    public class ParametrableFrontException : Exception
    {
        public ParametrableExceptionHandler ExceptionHandler { get; }

        public ParametrableFrontException(ParametrableExceptionHandler exceptionHandler) : base(exceptionHandler.Message)
        {
            ExceptionHandler = exceptionHandler;
        }
    }
}
