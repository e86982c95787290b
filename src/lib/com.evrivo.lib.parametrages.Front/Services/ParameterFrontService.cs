/*
 * Client for the parameter controller over HTTP. Each call builds a request URI from the static
 * ControllerUri, an action name and query values. It then sends the request through the
 * HandledGet, HandledPost or HandledDelete extensions and, for reads, reads the response as the
 * expected type. Entity calls name the entity by the generic type's full name and its assembly's
 * full name. Config.ControllerUri must be set before any call or URL helper, since every method
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Anum.Commons.Attributes;
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Extensions;
using com.evrivo.lib.parametrages.Commons.Handler;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Extensions;
using Newtonsoft.Json;
using Radzen;

namespace com.evrivo.lib.parametrages.Front.Services
{
    [Service]
    public class ParameterFrontService
    {
        /// <summary>
        /// Static, so one URI is shared by every instance of the service in the process; setting it
        /// again replaces it for all of them.
        /// </summary>
        public static class Config
        {
            private static Uri? _controllerUri;

            public static Uri ControllerUri
            {
                get
                {
                    // Reading it before a value is set throws a NotConfigured exception, which
                    // ParameterErrorModal titles "Erreur de configuration".
                    if (_controllerUri == null)
                    {
                        throw new ParametrableFrontException(new ParametrableExceptionHandler
                        {
                            Type = EParameterExceptionType.NotConfigured,
                            Message = "Le ControllerUri du ParameterFrontService n'a pas été défini lors de l'initialisation de l'application",
                            StackTrace = ""
                        });
                    }
                    return _controllerUri;
                }
                set => _controllerUri = value;
            }
        }

        private readonly HttpClient _httpClient;
        private readonly UrlEncoder _urlEncoder = UrlEncoder.Default;

        public ParameterFrontService()
        {
            // Each service instance creates its own HttpClient and uses it for every request it
            // sends.
            _httpClient = new HttpClient();
        }

        #region GET

        public async Task<ParameterHeaderData> GetParameterHeaderData<T>() where T : class, IParametrable, new()
        {
            // The type is sent as two query values: the class's namespace-qualified name and the
            // assembly's full display name, which includes version, culture and public key token.
            var parameters = new Dictionary<string, string>
            {
                { "EntityName", typeof(T).FullName! },
                { "AssemblyName", typeof(T).Assembly.FullName! }
            };

            var uri = UriExtent.Combine(ParameterFrontService.Config.ControllerUri, parameters, "GetParameterHeaderData");

            var response = await _httpClient.HandledGet(uri);
            return await response.ReadAsync<ParameterHeaderData>();
        }

        public async Task<ParameterEntitiesData<T>> GetParameterEntitiesData<T>() where T : class, IParametrable, new()
        {
            var parameters = new Dictionary<string, string>
            {
                { "EntityName", typeof(T).FullName! },
                { "AssemblyName", typeof(T).Assembly.FullName! }
            };

            var uri = UriExtent.Combine(ParameterFrontService.Config.ControllerUri, parameters, "GetParameterEntitiesData");

            var response = await _httpClient.HandledGet(uri);
            return await response.ReadAsync<ParameterEntitiesData<T>>();
        }

        public async Task<Dictionary<string, string>> GetSelectValues<T>(string displayName) where T : class, IParametrable, new()
        {
            var parameters = new Dictionary<string, string>
            {
                { "EntityName", typeof(T).FullName! },
                { "AssemblyName", typeof(T).Assembly.FullName! },
                { "displayName", displayName }
            };

            var uri = UriExtent.Combine(ParameterFrontService.Config.ControllerUri, parameters, "GetSelectValues");

            var response = await _httpClient.HandledGet(uri);
            return await response.ReadAsync<Dictionary<string, string>>();
        }

        #endregion

        public async Task AddOrUpdate<T>(ParametersFormData<T> data) where T : class, IParametrable, new()
        {
            var parameters = new Dictionary<string, string>
            {
                { "EntityName", typeof(T).FullName! },
                { "AssemblyName", typeof(T).Assembly.FullName! }
            };

            var uri = UriExtent.Combine(ParameterFrontService.Config.ControllerUri, parameters, "AddOrUpdate");

            // Only data.SerializedObject is posted, as a UTF-8 JSON body written by Newtonsoft;
            // the entity type names travel in the query string.
            var sendData = new StringContent(JsonConvert.SerializeObject(data.SerializedObject), Encoding.UTF8, "application/json");

            await _httpClient.HandledPost(uri, sendData);
        }

        public async Task Delete<T>(string entityId) where T : class, IParametrable, new()
        {
            var parameters = new Dictionary<string, string>
            {
                { "EntityName", typeof(T).FullName! },
                { "AssemblyName", typeof(T).Assembly.FullName! },
                { "entityId", entityId }
            };

            var uri = UriExtent.Combine(ParameterFrontService.Config.ControllerUri, parameters, "Delete");

            // Sends a DELETE for the entity whose id is entityId, within the type named by the
            // query values.
            await _httpClient.HandledDelete(uri);
        }

        #region URL

        /// <summary>
        /// Builds a link without sending anything. Only idDocument is passed, so the link is not
        /// tied to an entity type.
        /// </summary>
        public Uri GetDownloadUri(string idDocument)
        {
            var parameters = new Dictionary<string, string>
            {
                { "idDocument", idDocument }
            };

            return UriExtent.Combine(ParameterFrontService.Config.ControllerUri, parameters, "GetDocument");
        }

        public static string GetDocumentControllerAddUrl()
        {
            // Returns only the path, without scheme or host, and appends AddDocument with no
            // separator. For example, a ControllerUri whose path is /api/params/ gives
            // /api/params/AddDocument.
            return $"{ParameterFrontService.Config.ControllerUri.AbsolutePath}AddDocument";
        }
        #endregion
    }
}
