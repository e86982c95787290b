/*
 * Wraps HttpClient GET, POST and DELETE calls so callers see failures only as
 * ParametrableFrontException. Each public method sends its request and maps a transport-level
 * HttpRequestException to one shared prebuilt exception. It then passes the response to
 * HandleResponse, which throws when the status is not successful. A successful response is
 * returned to the caller unread.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Handler;
using com.evrivo.lib.parametrages.Front.Services;

namespace com.evrivo.lib.parametrages.Front.Extensions
{
    internal static class HttpClientExtent
    {
        /// <summary>
        /// Only HttpRequestException is translated here; any other exception from GetAsync, such as
        /// a cancellation, reaches the caller unchanged.
        /// </summary>
        public static async Task<HttpResponseMessage> HandledGet(this HttpClient httpClient, Uri uri)
        {
            HttpResponseMessage response;
            try
            {
                response = await httpClient.GetAsync(uri);
            }
            catch (HttpRequestException)
            {
                // The same static instance is thrown on every transport failure, so no per-call
                // detail is added.
                throw _exception;               
            }
            await HandleResponse(response);
            return response;
        }

        public static async Task<HttpResponseMessage> HandledPost(this HttpClient httpClient, Uri uri, StringContent content)
        {
            HttpResponseMessage response;
            try
            {
                response = await httpClient.PostAsync(uri, content);
            }
            catch (HttpRequestException)
            {
                throw _exception;
            }
            await HandleResponse(response);
            return response;
        }

        public static async Task<HttpResponseMessage> HandledDelete(this HttpClient httpClient, Uri uri)
        {
            HttpResponseMessage response;
            try
            {
                response = await httpClient.DeleteAsync(uri);
            }
            catch (HttpRequestException)
            {
                throw _exception;
            }
            await HandleResponse(response);
            return response;
        }

        /// <summary>
        /// A non-success status always ends in a throw. The server's error body is expected to be
        /// JSON shaped like ParametrableExceptionHandler.
        /// </summary>
        private static async Task HandleResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                ParametrableExceptionHandler exceptionHandler = null!;
                try
                {
                    exceptionHandler = await response.Content.ReadFromJsonAsync<ParametrableExceptionHandler>();
                }
                catch (Exception ex)
                {
                    // If the body cannot be parsed, a generic Parametrable error is thrown
                    // instead, carrying the parse exception's stack trace.
                    throw new ParametrableFrontException(new ParametrableExceptionHandler()
                    {
                        Type = EParameterExceptionType.Parametrable,
                        Message = "Une erreur inconnue s'est produite",
                        StackTrace = ex.StackTrace!
                    });
                }
                
                throw new ParametrableFrontException(exceptionHandler);
            }
        }

        /// <summary>
        /// ControllerUri is read into the message once, when this field is initialized, so later
        /// config changes do not alter the text.
        /// </summary>
        private static ParametrableFrontException _exception = new ParametrableFrontException(new ParametrableExceptionHandler()
        {
            Message = $"Le controller à l'adresse {ParameterFrontService.Config.ControllerUri} n'est pas disponible.",
            StackTrace = "",
            Type = EParameterExceptionType.ControllerAccessFail
        });
        
    }
}
