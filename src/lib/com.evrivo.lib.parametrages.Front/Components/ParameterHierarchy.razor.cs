/*
 * Shows a primary entity type together with a dependent secondary type. OnInitializedAsync loads
 * the primary's header data and uses the secondary type's full name to look up the property that
 * links the two. A missing link or a service failure is caught and shown through _showError and
 * _exception. When the primary side changes, the secondary Parameter component is reloaded and
 * then the Change callback fires. ReloadSecondaryParameter reloads without notifying.
 */
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Front.Services;
using Microsoft.AspNetCore.Components;

namespace com.evrivo.lib.parametrages.Front.Components
{
    public partial class ParameterHierarchy<TPrimaryEntity, TSecondaryEntity>
        where TPrimaryEntity : class, IParametrable, new()
        where TSecondaryEntity : class, IParametrable, new()
    {
        #region Properties

        private bool _showError;

        private ParametrableFrontException _exception;

        [Parameter]
        public EventCallback Change { get; set; }

        #endregion

        #region Localisation

        [Parameter]
        public string ControllerURL { get; set; }

        #endregion

        #region Datas

        private TPrimaryEntity _selectedEntity { get; set; }

        private Parameter<TSecondaryEntity> _secondaryParameter { get; set; }

        private ParameterHeaderData _headerData { get; set; }

        /// <summary>
        /// Holds the value ChildsData stores for the secondary type's full name. It stays null when
        /// that entry is missing, and the error path is taken instead.
        /// </summary>
        private string _childPropertyName { get; set; }

        #endregion

        #region Initialize
        protected override async Task OnInitializedAsync()
        {
            try
            {
                _headerData = await this.ParameterFrontService.GetParameterHeaderData<TPrimaryEntity>();

                string childEntityName = typeof(TSecondaryEntity).FullName;

                // ChildsData is keyed by full type name, so the secondary type must be registered
                // under exactly typeof(TSecondaryEntity).FullName, namespace included.
                if (_headerData.ChildsData.TryGetValue(childEntityName, out string value))
                {
                    _childPropertyName = value;
                }
                else
                {
                    // Thrown only to reach the catch below, so a missing parent-child
                    // configuration is displayed the same way as a failing service call. The
                    // current stack trace is recorded in the exception data itself.
                    throw new ParametrableFrontException(new()
                    {
                        Type = Commons.Enums.EParameterExceptionType.ErrorMethod,
                        Message = $"L'entité {typeof(TPrimaryEntity).FullName} n'est pas configuré comme parente de {childEntityName}",
                        StackTrace = new System.Diagnostics.StackTrace().ToString()
                    });
                }
            }
            catch (ParametrableFrontException ex)
            {
                this._showError = true;

                _exception = ex;
            }
        }

        #endregion

        #region Events

        private async Task OnPrimaryChange()
        {
            // The reload is awaited before Change fires, so the parent is notified only after the
            // secondary side has finished reloading.
            await _secondaryParameter.Reload();

            await Onchange();
        }

        private async Task ReloadSecondaryParameter()
        {
            await _secondaryParameter.Reload();
        }

        private async Task Onchange()
        {
            await Change.InvokeAsync();
        }

        #endregion

        #region Services

        [Inject]
        private ParameterFrontService ParameterFrontService { get; set; }

        #endregion

        #region Layout

        [Parameter]
        public string Class { get; set; } = "";

        [Parameter]
        public string ClassTable { get; set; } = "";

        [Parameter]
        public string Height { get; set; } = "100%";

        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public string PrimaryEntityName { get; set; } = "";

        [Parameter]
        public string SecondaryEntityName { get; set; } = "";

        #endregion
    }
}
