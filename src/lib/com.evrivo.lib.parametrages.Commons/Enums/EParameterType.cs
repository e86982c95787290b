/*
 * Column kinds; Date and Boolean also change how GetPropertyValueFormat renders values.
 */
namespace com.evrivo.lib.parametrages.Commons.Enums
{
    public enum EParameterType
    {
        Text,
        Number,
        Date,
        Boolean,
        Color,
        DropdownList,
        Document
    }
}
