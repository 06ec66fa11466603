/*
 * Flat property bag for one column and its value: type, display and edit flags, sort settings, and
 * optional lookup lists for choices, references and child checkboxes.
 */
using System.Collections.Generic;
using Staticlink.Cms.Models;

namespace Trellis.Models {
    public class ColumnData {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
        public IList<string> SelectList { get; set; }
        public IDictionary<string, string> ReferenceList { get; set; }
        /// <summary>
        /// Keys are typed object, so any key type fits.
        /// </summary>
        public IDictionary<object, CheckboxItem> ChildCheckboxList { get; set; }
        public int TabId { get; set; }
        public ReferenceTable ReferenceTable { get; set; }
        public bool IsDefaultColumn { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool Editable { get; set; }
        public bool ShowInEditView { get; set; }
        public bool Nullable { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// The SortOrder type here is separate from the int SortOrder property above.
        /// </summary>
        public SortOrder SortDirection { get; set; }
        public bool IsNewsletterSelectlist { get; set; }
        public int MaxStringLength { get; set; }
    }
}
