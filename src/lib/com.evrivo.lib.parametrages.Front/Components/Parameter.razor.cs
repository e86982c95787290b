/*
 * A Blazor component that lists entities of type TEntity in a Radzen data grid, with add, edit and
 * delete actions handled through modal dialogs and an injected ParameterFrontService. On
 * initialization it fetches column header metadata and entity data together. From then on, the
 * grid's LoadData callback refetches the data, narrows it by parent and by an optional custom
 * filter, and sorts it by the first requested sort. Add, edit and delete each set a modal's
 * Validation callback and then show that modal; when the callback succeeds, OnUpdate reloads the
 * grid and raises Change. A ParametrableFrontException from the service is caught and shown in an
 * error modal instead of being rethrown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using com.evrivo.lib.parametrages.Commons.Exceptions;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Extensions;
using com.evrivo.lib.parametrages.Front.Services;
using com.evrivo.lib.parametrages.Front.Modals;
using com.evrivo.lib.parametrages.Front.Internal;

namespace com.evrivo.lib.parametrages.Front.Components;
public partial class Parameter<TEntity> : ComponentBase where TEntity : class, IParametrable, new()
{
    #region Parameter
    /// <summary>
    /// Raised by OnUpdate after a successful add, edit or delete, once the grid reload has
    /// finished.
    /// </summary>
    [Parameter]
    public EventCallback Change { get; set; }
    [Parameter]
    public string Class { get; set; } = "";
    [Parameter]
    public string ControllerURL { get; set; }
    [Parameter]
    public string Height { get; set; } = "100%";
    [Parameter]
    public string Width { get; set; } = "100%";
    /// <summary>
    /// Passed to the grid as AllowRowSelectOnRowClick, so clicking a row only selects it when this
    /// is true.
    /// </summary>
    [Parameter]
    public bool AllowSelection { get; set; }
    /// <summary>
    /// The component never reads this value; it only reports selection outward by raising
    /// SelectedEntityChanged from OnRowSelect.
    /// </summary>
    [Parameter]
    public TEntity SelectedEntity { get; set; }
    [Parameter]
    public EventCallback<TEntity> SelectedEntityChanged { get; set; }
    [Parameter]
    public EventCallback OnRowSelected { get; set; }
    [Parameter]
    public string EntityName { get; set; } = "";
    /// <summary>
    /// Applied in LoadData after the parent filter; rows are kept by matching the Ids of the
    /// entities it returns.
    /// </summary>
    [Parameter]
    public FitlerMethod CustomFilter { get; set; }
    /// <summary>
    /// AddEntity starts each new entity from CloneFromJsonSerialisation of this instance and then
    /// overwrites the clone's Id with a new Guid.
    /// </summary>
    [Parameter]
    public TEntity DefaultAdd { get; set; } = new TEntity();
    /// <summary>
    /// Used together with ChildPropertyName: whenever Parent is set, ChildPropertyName must name a
    /// string property of TEntity, because FilterByParent casts that property to string and
    /// AddEntity writes Parent.Id into it.
    /// </summary>
    [Parameter]
    public IParametrable Parent { get; set; }
    [Parameter]
    public string ChildPropertyName { get; set; }
    #endregion
    #region Internals
    /// <summary>
    /// Set at the end of OnInitializedAsync; the action column is rendered only after that, so the
    /// Addable and Deletable flags it uses come from the loaded header data and not from the empty
    /// default instance.
    /// </summary>
    private bool _isInitialized = false;
    /// <summary>
    /// Assigned by reference capture during rendering, so Reload and OnUpdate need at least one
    /// render to have happened first.
    /// </summary>
    private RadzenDataGrid<ParameterEntityData<TEntity>> _dataGrid;
    private IEnumerable<ParameterEntityData<TEntity>> _entityList { get; set; }
    private bool _isLoading = true;
    private int _count { get; set; }
    /// <summary>
    /// Bound two-way to the grid's Value; in single selection mode it holds at most one row, and
    /// OnRowSelect reads only the first one.
    /// </summary>
    private IList<ParameterEntityData<TEntity>> _selectedDatas { get; set; } = new List<ParameterEntityData<TEntity>>();
    private ParameterHeaderData _headerData = new ParameterHeaderData();
    /// <summary>
    /// Replaced on every fetch and then narrowed in place by the filters, so after a load its Datas
    /// holds only the rows that are shown; EditEntity searches this list.
    /// </summary>
    private ParameterEntitiesData<TEntity> _data { get; set; } = new ParameterEntitiesData<TEntity>();
    private bool _showError;
    private ParametrableFrontException _exception;
    private ParameterAskModal _askModal;
    private bool _showAsk;
    private ParameterEditModal<TEntity> _editModal;
    private bool _showEdit;
    #endregion
    #region Injections
    [Inject] private ParameterFrontService _parameterFrontService { get; set; }
    #endregion
    #region Render
    /// <summary>
    /// The render tree is built by hand, and every sequence number is a fixed constant tied to its
    /// position so that render diffing can match frames across renders; keep each number unique and
    /// unchanged when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Using the same value for width, min-width and max-width (and likewise for height) pins
        // the wrapper to exactly Width by Height.
        builder.AddAttribute(1, "style", $"width: {Width}; height: {Height}; max-width: {Width}; max-height: {Height}; min-width: {Width}; min-height: {Height}; ");
        builder.OpenComponent<RadzenDataGrid<ParameterEntityData<TEntity>>>(2);
        builder.AddAttribute(3, "AllowFiltering", false);
        builder.AddAttribute(4, "AllowPaging", false);
        builder.AddAttribute(5, "AllowRowSelectOnRowClick", AllowSelection);
        builder.AddAttribute(6, "AllowSorting", true);
        builder.AddAttribute(7, "class", Class + " parameter-table");
        builder.AddAttribute(8, "Count", _count);
        builder.AddAttribute(9, "Data", _entityList);
        builder.AddAttribute(10, "IsLoading", _isLoading);
        // Paging and filtering are off, and sorting is delegated to LoadData, which gets the
        // chosen column and direction through args.Sorts.
        builder.AddAttribute(11, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, LoadData));
        builder.AddAttribute(12, "RowSelect", EventCallback.Factory.Create<ParameterEntityData<TEntity>>(this, OnRowSelect));
        builder.AddAttribute(13, "SelectionMode", DataGridSelectionMode.Single);
        builder.AddAttribute(14, "Value", _selectedDatas);
        builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<IList<ParameterEntityData<TEntity>>>(this, value => _selectedDatas = value));
        builder.AddAttribute(16, "Columns", (RenderFragment)(columnsBuilder =>
        {
            // Only headers with IsVisible become columns; a column's Property is the name LoadData
            // receives back when the user sorts on it.
            foreach (var column in _headerData.EntityHeaders.Where(IsDisplayedColumn))
            {
                columnsBuilder.OpenComponent<RadzenDataGridColumn<ParameterEntityData<TEntity>>>(17);
                columnsBuilder.AddAttribute(18, "Property", column.PropertyName);
                columnsBuilder.AddAttribute(19, "Title", column.Name);
                columnsBuilder.AddAttribute(20, "TextAlign", TextAlign.Center);
                columnsBuilder.AddAttribute(21, "Template", (RenderFragment<ParameterEntityData<TEntity>>)(data => cellBuilder =>
                {
                    cellBuilder.OpenComponent<ParameterColumnRenderer<TEntity>>(22);
                    cellBuilder.AddAttribute(23, "Data", data);
                    cellBuilder.AddAttribute(24, "Header", column);
                    cellBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();
            }
            // The trailing action column has the add button in its header when Addable is set,
            // plus an edit button on every row and a delete button when Deletable is set.
            if (_isInitialized)
            {
                columnsBuilder.OpenComponent<RadzenDataGridColumn<ParameterEntityData<TEntity>>>(25);
                columnsBuilder.AddAttribute(26, "TextAlign", TextAlign.Center);
                columnsBuilder.AddAttribute(27, "Sortable", false);
                columnsBuilder.AddAttribute(28, "Width", "3rem");
                columnsBuilder.AddAttribute(29, "HeaderTemplate", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenElement(30, "div");
                    headerBuilder.AddAttribute(31, "style", "display: flex; flex-direction: row; align-items: center; justify-content: center;");
                    if (_headerData.Addable)
                    {
                        headerBuilder.OpenElement(32, "i");
                        headerBuilder.AddAttribute(33, "title", "Ajouter");
                        headerBuilder.AddAttribute(34, "class", "fa fa-plus add-on");
                        headerBuilder.AddAttribute(35, "aria-hidden", "true");
                        headerBuilder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddEntity));
                        headerBuilder.CloseElement();
                    }
                    headerBuilder.CloseElement();
                }));
                columnsBuilder.AddAttribute(37, "Template", (RenderFragment<ParameterEntityData<TEntity>>)(data => cellBuilder =>
                {
                    cellBuilder.OpenElement(38, "div");
                    cellBuilder.AddAttribute(39, "style", "display: flex; flex-direction: row; align-items: center; gap: 0.3rem; justify-content: center;");
                    cellBuilder.OpenElement(40, "i");
                    cellBuilder.AddAttribute(41, "title", "Modifier");
                    cellBuilder.AddAttribute(42, "class", "fa fa-edit edit-on");
                    cellBuilder.AddAttribute(43, "aria-hidden", "true");
                    // The handlers capture the row's Id, not the row, and look it up again or act
                    // on it when clicked.
                    cellBuilder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await EditEntity(data.Data.Id)));
                    cellBuilder.CloseElement();
                    if (_headerData.Deletable)
                    {
                        // A row that cannot be deleted gets an icon with no click handler, which
                        // keeps the column layout the same for every row.
                        if (data.CanBeDeleted)
                        {
                            cellBuilder.OpenElement(45, "i");
                            cellBuilder.AddAttribute(46, "title", "Supprimer");
                            cellBuilder.AddAttribute(47, "class", "fa fa-trash-alt trash-on");
                            cellBuilder.AddAttribute(48, "aria-hidden", "true");
                            cellBuilder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await DeleteEntity(data.Data.Id)));
                            cellBuilder.CloseElement();
                        }
                        else
                        {
                            cellBuilder.AddMarkupContent(50, "<i class=\"fa fa-trash-alt trash-off\" aria-hidden=\"true\"></i>");
                        }
                    }
                    cellBuilder.CloseElement();
                }));
                columnsBuilder.CloseComponent();
            }
        }));
        builder.AddAttribute(51, "EmptyTemplate", (RenderFragment)(emptyBuilder =>
        {
            emptyBuilder.OpenElement(52, "div");
            emptyBuilder.AddAttribute(53, "class", "parameter-empty-rows");
            emptyBuilder.AddContent(54, "Aucun élément " + EntityName + " n'est disponible");
            emptyBuilder.CloseElement();
        }));
        builder.AddComponentReferenceCapture(55, value => _dataGrid = (RadzenDataGrid<ParameterEntityData<TEntity>>)value);
        builder.CloseComponent();
        builder.CloseElement();

        // The three modals sit outside the grid wrapper; each visibility flag has a changed
        // callback, so a modal that closes itself also resets the matching _show field.
        builder.OpenComponent<ParameterErrorModal>(57);
        builder.AddAttribute(58, "Exception", _exception);
        builder.AddAttribute(59, "IsShown", _showError);
        builder.AddAttribute(60, "IsShownChanged", EventCallback.Factory.Create<bool>(this, value => _showError = value));
        builder.CloseComponent();

        builder.OpenComponent<ParameterAskModal>(62);
        builder.AddAttribute(63, "IsShown", _showAsk);
        builder.AddAttribute(64, "IsShownChanged", EventCallback.Factory.Create<bool>(this, value => _showAsk = value));
        builder.AddComponentReferenceCapture(65, value => _askModal = (ParameterAskModal)value);
        builder.CloseComponent();

        builder.OpenComponent<ParameterEditModal<TEntity>>(67);
        builder.AddAttribute(68, "IsShown", _showEdit);
        builder.AddAttribute(69, "IsShownChanged", EventCallback.Factory.Create<bool>(this, value => _showEdit = value));
        builder.AddComponentReferenceCapture(70, value => _editModal = (ParameterEditModal<TEntity>)value);
        builder.CloseComponent();
    }
    private bool IsDisplayedColumn(ParameterHeaderData.ParameterHeaderColumn column) => column.IsVisible;
    #endregion
    #region Loader
    /// <summary>
    /// The entity fetch is started before the header fetch is awaited, so both requests run at the
    /// same time. Only ParametrableFrontException is caught; any other exception leaves the
    /// component uninitialized.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            _isLoading = true;
            var TaskData = _parameterFrontService.GetParameterEntitiesData<TEntity>();
            _headerData = await _parameterFrontService.GetParameterHeaderData<TEntity>();
            _data = await TaskData;
        }
        catch (ParametrableFrontException exception)
        {
            _showError = true;
            _exception = exception;
        }
        // These lines sit outside the try, so loading ends and the action column appears even
        // after a failed fetch.
        _isLoading = false;
        _isInitialized = true;
        StateHasChanged();
    }
    /// <summary>
    /// Public, so a parent component can trigger a refresh. It refetches _data and then reloads the
    /// grid, which runs LoadData, which fetches and filters again.
    /// </summary>
    public async Task Reload()
    {
        _isLoading = true;
        _data = await _parameterFrontService.GetParameterEntitiesData<TEntity>();
        await _dataGrid.Reload();
        _isLoading = false;
    }
    /// <summary>
    /// The grid reload goes through LoadData, so the change just saved is fetched again before
    /// Change is raised.
    /// </summary>
    private async Task OnUpdate()
    {
        _isLoading = true;
        await _dataGrid.Reload();
        if (Change.HasDelegate) await Change.InvokeAsync();
        _isLoading = false;
    }
    #endregion
    #region DataGrid
    /// <summary>
    /// Sets loading and yields for one millisecond so the loading state renders before the fetch
    /// begins. Filtering then runs before sorting, with the parent filter applied before the custom
    /// one.
    /// </summary>
    private async Task LoadData(LoadDataArgs args)
    {
        try
        {
            _isLoading = true;
            StateHasChanged();
            await Task.Delay(1);
            _data = await _parameterFrontService.GetParameterEntitiesData<TEntity>();
            // Only the first sort descriptor is used. For example, a descending sort on Name
            // orders rows by GetPropertyValue("Name") in reverse; with no sort, rows keep the
            // order the service returned.
            SortOrder? sortOrder = args.Sorts?.FirstOrDefault()?.SortOrder;
            string sortProperty = args.Sorts?.FirstOrDefault()?.Property ?? "";
            if (!string.IsNullOrEmpty(ChildPropertyName))
            {
                FilterByParent();
            }
            if (CustomFilter != null)
            {
                ApplyCustomFilter();
            }
            if (!sortOrder.HasValue)
            {
                _entityList = _data.Datas;
            }
            else if (sortOrder == SortOrder.Ascending)
            {
                _entityList = _data.Datas.OrderBy(d => d.GetPropertyValue(sortProperty)).ToList();
            }
            else
            {
                _entityList = _data.Datas.OrderByDescending(d => d.GetPropertyValue(sortProperty)).ToList();
            }
            // The count is taken after filtering, so 10 fetched rows of which 3 match the parent
            // give a count of 3.
            _count = _data.Datas.Count();
        }
        catch (ParametrableFrontException exception)
        {
            _showError = true;
            _exception = exception;
        }
        // Outside the try, so the loading state ends even when the fetch failed.
        _isLoading = false;
        StateHasChanged();
        await Task.Delay(1);
    }
    /// <summary>
    /// Prepares the edit modal with a fresh row and sets its Validation callback. When invoked,
    /// that callback sends the entity, closes the modal and reloads through OnUpdate; if sending
    /// fails, the edit modal stays open and the error modal is shown.
    /// </summary>
    private void AddEntity()
    {
        var datas = new ParameterEntityData<TEntity>();
        _editModal.Title = "Ajout d'un élément " + EntityName;
        _editModal.HeaderData = _headerData;
        _editModal.Data = datas;
        _editModal.Data.Data = DefaultAdd.CloneFromJsonSerialisation();
        _editModal.Data.Data.Id = Guid.NewGuid().ToString();
        if (Parent != null)
        {
            // GetProperty throws on a null name, so an add with Parent set needs ChildPropertyName
            // to be set as well.
            var prop = typeof(TEntity).GetProperty(ChildPropertyName);
            prop.SetValue(_editModal.Data.Data, Parent.Id);
        }
        _editModal.Validation = async () =>
        {
            try
            {
                await _editModal.Send();
                _showEdit = false;
                await OnUpdate();
            }
            catch (ParametrableFrontException exception)
            {
                _showError = true;
                _exception = exception;
                StateHasChanged();
                await Task.Delay(1);
            }
        };
        _showEdit = true;
    }
    /// <summary>
    /// First throws if entityId is not among the currently loaded, filtered rows. The Validation
    /// flow is the same as in AddEntity.
    /// </summary>
    private async Task EditEntity(string entityId)
    {
        var datas = _data.Datas.First(p => p.Data.Id == entityId);
        _editModal.Title = "Modification d'un élément " + EntityName;
        _editModal.HeaderData = _headerData;
        _editModal.Data = datas;
        _editModal.Validation = async () =>
        {
            try
            {
                await _editModal.Send();
                _showEdit = false;
                await OnUpdate();
            }
            catch (ParametrableFrontException exception)
            {
                _showError = true;
                _exception = exception;
                StateHasChanged();
                await Task.Delay(1);
            }
        };
        _showEdit = true;
    }
    /// <summary>
    /// Only shows a confirmation; the delete request is sent only when the ask modal invokes
    /// Validation, and a failure keeps the ask modal open behind the error modal.
    /// </summary>
    private async Task DeleteEntity(string entityId)
    {
        _askModal.Title = "Attention";
        _askModal.Content = "Êtes-vous sûr de vouloir supprimer définitivement cet élément " + EntityName + " ?";
        _showAsk = true;
        _askModal.Validation = async () =>
        {
            try
            {
                await _parameterFrontService.Delete<TEntity>(entityId);
                _showAsk = false;
                await OnUpdate();
            }
            catch (ParametrableFrontException exception)
            {
                _showError = true;
                _exception = exception;
                StateHasChanged();
                await Task.Delay(1);
            }
        };
    }
    /// <summary>
    /// Yields before reading _selectedDatas so that the grid's ValueChanged update can be applied
    /// first. When nothing is selected, null is passed to SelectedEntityChanged.
    /// </summary>
    private async void OnRowSelect()
    {
        await Task.Delay(1);
        var selectedEntity = _selectedDatas.FirstOrDefault();
        var entity = selectedEntity?.Data;
        await SelectedEntityChanged.InvokeAsync(entity);
        await OnRowSelected.InvokeAsync();
    }
    #endregion
    #region CustomFilter
    /// <summary>
    /// Entities the filter returns are matched back to rows by Id, so a returned entity whose Id is
    /// not in the input has no effect.
    /// </summary>
    public delegate IEnumerable<TEntity> FitlerMethod(IEnumerable<TEntity> entities);
    /// <summary>
    /// With a null Parent no rows are shown; otherwise only rows whose ChildPropertyName value
    /// equals Parent.Id are kept.
    /// </summary>
    public void FilterByParent()
    {
        _data.Datas = Parent == null ? new List<ParameterEntityData<TEntity>>() :
            _data.Datas.Where(d => ((string)d.GetPropertyValue(ChildPropertyName)) == Parent.Id).ToList();
    }
    private void ApplyCustomFilter()
    {
        if (CustomFilter == null) { return; }
        // The filter's result is materialized with ToList, so CustomFilter runs once.
        IEnumerable<TEntity> entities = _data.Datas.Select(d => d.Data);
        entities = CustomFilter(entities).ToList();
        IEnumerable<string> ids = entities.Select(e => e.Id);
        // The original row order is kept: for rows A to E where the filter returns D and B, the
        // result is B then D.
        _data.Datas = _data.Datas.Where(d => ids.Contains(d.Data.Id)).ToList();
    }
    #endregion
}
