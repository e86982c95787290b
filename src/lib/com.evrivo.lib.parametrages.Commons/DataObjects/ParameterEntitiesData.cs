/*
 * Carries the rows of one parametrable entity type; the list starts empty.
 */
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace com.evrivo.lib.parametrages.Commons.DataObjects
{
    public class ParameterEntitiesData<T> where T : class, IParametrable, new()
    {
        public IEnumerable<ParameterEntityData<T>> Datas { get; set; } = new List<ParameterEntityData<T>>();
    }
}
