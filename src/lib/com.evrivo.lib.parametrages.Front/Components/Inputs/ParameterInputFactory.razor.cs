/*
 * Holds the parameters a generic input receives: the entity being edited, the header column naming
 * the property it edits, and a CSS class, for any T that is a class implementing IParametrable
 * with a parameterless constructor.
 */
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using Microsoft.AspNetCore.Components;

namespace com.evrivo.lib.parametrages.Front.Components.Inputs
{
    public partial class ParameterInputFactory<T>
        where T : class, IParametrable, new()
    {
        #region Parameters

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public ParameterEntityData<T> EntityData { get; set; }

        [Parameter]
        public ParameterHeaderData.ParameterHeaderColumn HeaderData { get; set; }

        #endregion
    }
}
