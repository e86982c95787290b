/*
 * Holds the entity that an add or update sends. Build reuses the row's own entity object and
 * leaves it null when no row is given.
 */
using com.evrivo.lib.parametrages.Commons.Interfaces;

namespace com.evrivo.lib.parametrages.Commons.DataObjects
{
    public class ParametersFormData<T> where T : class, IParametrable, new()
    {
        /// <summary>The entity that AddOrUpdate serializes.</summary>
        public T? SerializedObject { get; set; }

        public static ParametersFormData<T> Build(ParameterEntityData<T>? data)
        {
            return new ParametersFormData<T> { SerializedObject = data?.Data };
        }
    }
}
