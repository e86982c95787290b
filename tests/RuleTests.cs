/*
 * Tests Commons rules directly, with no controller and no rendering. It covers how
 * ParameterEntityData formats each parameter type for display, how SetPropertyValue converts input
 * values to the property's type, and how UriExtent.Combine builds an escaped query.
 */
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Extensions;
using Example;
using Xunit;

namespace Front.Tests;

/// <summary>The Commons rules that the grid, the inputs and the service rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Has no Flag, so the Document case must format the unset value as an empty string.
    /// </summary>
    private static readonly Country France = new() { Name = "France", Population = 68, Independence = new DateTime(1789, 7, 14), Member = true };

    /// <summary>
    /// Numbers format plainly, dates day first with slashes, and booleans as Oui.
    /// </summary>
    [Theory]
    [InlineData(nameof(Country.Name), EParameterType.Text, "France")]
    [InlineData(nameof(Country.Population), EParameterType.Number, "68")]
    [InlineData(nameof(Country.Independence), EParameterType.Date, "14/07/1789")]
    [InlineData(nameof(Country.Member), EParameterType.Boolean, "Oui")]
    [InlineData(nameof(Country.Flag), EParameterType.Document, "")]
    public void GetPropertyValueFormat_formats_each_type(string property, EParameterType type, string expected)
    {
        Assert.Equal(expected, new ParameterEntityData<Country> { Data = France }.GetPropertyValueFormat(property, type));
    }

    [Fact]
    public void SetPropertyValue_converts_to_the_property_type()
    {
        var data = new ParameterEntityData<Country> { Data = new Country { Name = "France" } };
        // A double 68.0 from the number input must land in the int Population as 68, and a null
        // must clear the string Name.
        data.SetPropertyValue(nameof(Country.Population), 68.0);
        data.SetPropertyValue(nameof(Country.Independence), (DateTime?)new DateTime(1789, 7, 14));
        data.SetPropertyValue(nameof(Country.Name), null);

        Assert.Equal((68, new DateTime(1789, 7, 14), (string?)null), (data.Data.Population, data.Data.Independence, data.Data.Name));
    }

    [Fact]
    public void Combine_escapes_the_query()
    {
        // The space, the ampersand and the accented letter must all be percent-encoded, the
        // accented letter as its two UTF-8 bytes.
        var uri = UriExtent.Combine(new Uri("http://localhost/api/Parameter/"), new() { ["EntityName"] = "Example.City", ["displayName"] = "Pays & région" }, "GetSelectValues");

        Assert.Equal("http://localhost/api/Parameter/GetSelectValues?EntityName=Example.City&displayName=Pays%20%26%20r%C3%A9gion", uri.AbsoluteUri);
    }
}
