/*
 * Edits one string property of an entity as a colour. OnInitialized loads the value named by
 * HeaderData.PropertyName into _data, and UpdateValue writes _data back to EntityData.
 */
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using Microsoft.AspNetCore.Components;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs
{
    public partial class ParameterInputColor<T>
        where T : class, IParametrable, new()
    {
        #region Parameters

        [Parameter]
        public ParameterEntityData<T> EntityData { get; set; }

        [Parameter]
        public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; }

        #endregion

        #region Datas

        private string _data { get; set; }

        #endregion

        #region Events
        private void UpdateValue()
        {
            EntityData.SetPropertyValue(HeaderData.PropertyName, _data);
        }

        #endregion

        #region Initialize

        protected override void OnInitialized()
        {
            // A null or non-string value falls back to white. The call below stores that default
            // on the entity at once, so the entity holds a colour even if the user never edits it.
            _data = EntityData.GetPropertyValue(HeaderData.PropertyName) as string ?? "rgb(255,255,255)";

            UpdateValue();
        }

        #endregion
    }
}
