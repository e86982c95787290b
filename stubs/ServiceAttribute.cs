// Stand-in for Anum.Commons.Attributes.ServiceAttribute (outside library, not available): the marker
// that asks the host to register the class as a service. The host registers it itself.
namespace Anum.Commons.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }
}
