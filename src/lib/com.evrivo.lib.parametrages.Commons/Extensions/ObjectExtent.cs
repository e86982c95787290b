/*
 * Copies an object through a Newtonsoft.Json round trip, so only members that serialize carry
 * over.
 */
using Newtonsoft.Json;

namespace com.evrivo.lib.parametrages.Commons.Extensions
{
    public static class ObjectExtent
    {
        public static T CloneFromJsonSerialisation<T>(this T source)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source))!;
        }
    }
}
