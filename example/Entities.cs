/*
 * Describes two editable entities and registers how each should be shown and edited. Country gets
 * six columns, and each column's PropertyName is taken with nameof, so renaming a property keeps
 * the mapping in step. City is registered as Country's child through CountryId. City's "Pays"
 * column is a dropdown list whose choices are read from Country and shown by their Name. Both
 * entities may be added and deleted.
 */
using com.evrivo.lib.parametrages.Commons.DataObjects;
using com.evrivo.lib.parametrages.Commons.Enums;
using com.evrivo.lib.parametrages.Commons.Interfaces;
using com.evrivo.lib.parametrages.Stubs;

namespace Example
{
    public class Country : IParametrable
    {
        public string Id { get; set; } = "";

        public string? Name { get; set; }

        public int Population { get; set; }

        public DateTime Independence { get; set; }

        public bool Member { get; set; }

        public string? Colour { get; set; }

        public string? Flag { get; set; }
    }

    public class City : IParametrable
    {
        public string Id { get; set; } = "";

        public string? Name { get; set; }

        public string? CountryId { get; set; }
    }

    public static class Entities
    {
        /// <summary>Registers Country and City with the controller stand-in, as the parameter controller would describe them.</summary>
        public static void Register(ParameterController controller)
        {
            controller.Register<Country>(new ParameterHeaderData
            {
                Addable = true,
                Deletable = true,
                ChildsData = { [typeof(City).FullName!] = nameof(City.CountryId) },
                EntityHeaders =
                {
                    new() { Name = "Nom", PropertyName = nameof(Country.Name), EParameterType = EParameterType.Text, IsRequired = true },
                    new() { Name = "Population", PropertyName = nameof(Country.Population), EParameterType = EParameterType.Number },
                    new() { Name = "Indépendance", PropertyName = nameof(Country.Independence), EParameterType = EParameterType.Date },
                    new() { Name = "Membre", PropertyName = nameof(Country.Member), EParameterType = EParameterType.Boolean },
                    new() { Name = "Couleur", PropertyName = nameof(Country.Colour), EParameterType = EParameterType.Color },
                    new() { Name = "Drapeau", PropertyName = nameof(Country.Flag), EParameterType = EParameterType.Document, DocTypes = "image/*" }
                }
            });
            controller.Register<City>(new ParameterHeaderData
            {
                Addable = true,
                Deletable = true,
                EntityHeaders =
                {
                    new() { Name = "Nom", PropertyName = nameof(City.Name), EParameterType = EParameterType.Text, IsRequired = true },
                    new() { Name = "Pays", PropertyName = nameof(City.CountryId), EParameterType = EParameterType.DropdownList }
                }
            }, new() { ["Pays"] = (typeof(Country), nameof(Country.Name)) });
        }
    }
}
