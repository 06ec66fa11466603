/*
 * Extends CmsBaseViewModel with a list of rows plus paging, sorting, filtering and parent-table
 * fields.
 */
using System.Collections.Generic;
using Staticlink.Cms.Models;

namespace Trellis.Models {
    public class SummaryViewModel : CmsBaseViewModel {
        public int TabId { get; set; }
        public int PageIndex { get; set; }
        public int ViewId { get; set; }
        public string ParentTableName { get; set; }
        public string ParentTableSingleName { get; set; }
        /// <summary>
        /// Typed object, so the parent key can be of any type.
        /// </summary>
        public object ParentRowId { get; set; }
        public IList<Row> Rows { get; set; }
        public int TotalRows { get; set; }
        public int PageSize { get; set; }
        public string SortColumnName { get; set; }
        public string SortColumnDirection { get; set; }
        /// <summary>
        /// Filter is one string, while FilterDictionary maps string keys to FilterField entries.
        /// </summary>
        public string Filter { get; set; }
        public Dictionary<string, FilterField> FilterDictionary { get; set; }
        public bool IsChildTable { get; set; }
    }
}
