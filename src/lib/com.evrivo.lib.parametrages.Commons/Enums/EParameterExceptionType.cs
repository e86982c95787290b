/*
 * Categories stored in a ParametrableExceptionHandler's Type to tell failures apart.
 */
namespace com.evrivo.lib.parametrages.Commons.Enums
{
    public enum EParameterExceptionType
    {
        Technical,
        NotConfigured,
        NotFound,
        DB_Configuration,
        Network,
        ControllerAccessFail,
        Parametrable,
        Required,
        ErrorMethod,
        ErrorDocUpload
    }
}
