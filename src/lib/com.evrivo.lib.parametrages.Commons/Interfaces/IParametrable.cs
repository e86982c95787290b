/*
 * Contract for editable entities: each exposes a readable, settable string Id.
 */
namespace com.evrivo.lib.parametrages.Commons.Interfaces
{
    public interface IParametrable
    {
        string Id { get; set; }
    }
}
