/*
 * Handles a document property through an upload control. When an upload starts, UpdateName sets
 * _loading and records the first file name. When it completes, UpdateValue deserializes the
 * response as a JSON string and stores it on the entity. On failure, OnError clears the name and
 * value and builds an exception for display. OnInitialized restores the stored value and its
 * display name, and ClearData empties both.
 */
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Handler;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using Radzen;
using Radzen.Blazor;
using System.Diagnostics;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs
{
    public partial class ParameterInputDoc<T>
        where T : class, IParametrable, new() 
    {
        #region Parameters

        [Parameter]
        public ParameterEntityData<T> EntityData { get; set; }

        [Parameter]
        public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; }

        #endregion

        #region Component 

        private RadzenUpload _upload { get; set; }

        private string _fileName;

        #endregion

        #region Datas 

        private string _data { get; set; }

        private bool _loading { get; set; }

        private bool _showError;

        private ParametrableFrontException _exception;

        #endregion

        #region Events 

        private void UpdateName(UploadProgressArgs args)
        {
            _loading = true;

            // With null args, as passed by ClearData, the name becomes an empty string.
            _fileName = args?.Files?.FirstOrDefault()?.Name ?? "";
        }

        private async void OnError(UploadErrorEventArgs args)
        {
            _fileName = "";
            _data = "";
            _loading = false;
            _showError = true;

            _exception = new ParametrableFrontException(new()
            {
                Type = Commons.Enums.EParameterExceptionType.ErrorDocUpload,
                Message = "Une erreur s'est produite lors de l'envoi du document",
                StackTrace = args.Message
            });
        }

        private void UpdateValue(UploadCompleteEventArgs args)
        {
            _loading = false;
            // The response body must be a JSON string literal. Null args store null here, not an
            // empty string.
            _data = args is null ? null : JsonConvert.DeserializeObject<string>(args.RawResponse);

            EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
        }

        #endregion

        #region Initialize

        protected override void OnInitialized()
        {
            _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as string ?? "";

            // The display name comes from ForeignData keyed by the column's Name, not its
            // PropertyName.
            EntityData.ForeignData.TryGetValue(HeaderData.Name, out _fileName);
        }

        #endregion

        #region Methods

        private void ClearData()
        {
            // UpdateName sets _loading to true and the next call sets it back to false. The net
            // effect is that _loading ends false and the entity property is set to null.
            UpdateName(null);
            UpdateValue(null);
        }

        #endregion
    }
}
