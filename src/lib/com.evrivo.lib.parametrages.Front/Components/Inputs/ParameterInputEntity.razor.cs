/*
 * Edits a string property of an entity by choosing among options fetched from
 * ParameterFrontService. OnInitializedAsync loads the current value and the options for the
 * column, and UpdateValue writes the chosen value in _data back through EntityData.
 */
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Services;
using Microsoft.AspNetCore.Components;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs
{
    public partial class ParameterInputEntity<T>
        where T : class, IParametrable, new() 
    {
        #region Parameters

        [Parameter]
        public ParameterEntityData<T> EntityData { get; set; }

        [Parameter]
        public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; }

        #endregion

        #region Services

        [Inject]
        private ParameterFrontService _parameterFrontService { get; set; }

        #endregion

        #region Datas

        private string _data { get; set; } = "";

        /// <summary>
        /// Starts empty so the markup has a non-null collection to render before the asynchronous
        /// load below finishes.
        /// </summary>
        private Dictionary<string, string> _selectDatas { get; set; } = new();

        private bool _showError;

        private ParametrableFrontException _exception;

        #endregion

        #region Events
        private void UpdateValue()
        {
            EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
        }

        #endregion

        #region Initialize

        protected override async Task OnInitializedAsync()
        {
            try
            {
                _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as string ?? "";

                // Options are requested by the column's Name. A ParametrableFrontException from
                // this call or the line above sets _showError and keeps _exception for display.
                // Any other exception type is not caught.
                _selectDatas = await this._parameterFrontService.GetSelectValues<T>(HeaderData.Name);
            }
            catch (ParametrableFrontException ex)
            {
                _showError = true;

                _exception = ex;
            }
        }

        #endregion
    }
}
