using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Staticlink.Cms.Models;

namespace Trellis.Models
{
    #region classes

    #region Model classes

    /// <summary>
    /// Row represents a row's primary key and column data.
    /// </summary>
    public class Row
    {
        /// <summary>
        /// Kept as object so a row can carry a primary key of any column type.
        /// </summary>
        public object Id { get; set; }
        public List<string> Columns { get; set; }
    }

    /// <summary>
    /// Shared base for table views; ReadOnly and ActiveTab drive how the form is rendered.
    /// </summary>
    public class CmsBaseViewModel
    {
        public bool ReadOnly { get; set; }
        public TableInfo TableInfo { get; set; }
        public int ActiveTab { get; set; }
    }

    #endregion Model classes

    #region Metadata classes

    /// <summary>
    /// FilterField represents a field's value and whether it should be exluded from the field list.
    /// </summary>
    public class FilterField
    {
        /// <summary>
        /// When true the field is left out of the field list; Value still holds the entered filter.
        /// </summary>
        public bool Exclude { get; set; }
        public string Value { get; set; }
    }

    #endregion
    #endregion classes
}
