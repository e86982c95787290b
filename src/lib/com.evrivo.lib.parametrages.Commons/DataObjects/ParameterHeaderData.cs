using com.evrivo.lib.parametrages.Commons.Enums;

namespace com.evrivo.lib.parametrages.Commons.DataObjects
{
    public class ParameterHeaderData
    {
        public List<ParameterHeaderColumn> EntityHeaders { get; set; } = new();

        public bool Addable { get; set; }

        public bool Deletable { get; set; }

        /// <summary>Full name of a child entity → the child's property that holds the parent's Id.</summary>
        public Dictionary<string, string> ChildsData { get; set; } = new();

        public class ParameterHeaderColumn
        {
            /// <summary>Label; also the key of ForeignData and the displayName of GetSelectValues.</summary>
            public string Name { get; set; } = "";

            public string PropertyName { get; set; } = "";

            public EParameterType EParameterType { get; set; }

            public bool IsRequired { get; set; }

            /// <summary>What the document upload accepts.</summary>
            public string? DocTypes { get; set; }

            /// <summary>Shown as a column of the grid.</summary>
            public bool IsVisible { get; set; } = true;

            /// <summary>Shown as an input of the edit modal.</summary>
            public bool IsEditable { get; set; } = true;
        }
    }
}
