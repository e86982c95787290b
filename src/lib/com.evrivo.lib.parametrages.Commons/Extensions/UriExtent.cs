/*
 * Builds a URI relative to a base from an action and escaped key/value query pairs; with no pairs
 * the result ends in a bare "?".
 */
namespace com.evrivo.lib.parametrages.Commons.Extensions
{
    public static class UriExtent
    {
        public static Uri Combine(Uri baseUri, Dictionary<string, string> parameters, string action)
        {
            var query = string.Join("&", parameters.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value)}"));

            return new Uri(baseUri, $"{action}?{query}");
        }
    }
}
