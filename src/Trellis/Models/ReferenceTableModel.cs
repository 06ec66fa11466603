/*
 * View model for listing a reference table: its rows, paging values, alphabetical index letters
 * and filter values, plus flags that turn the pagers and the index letters on or off.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Trellis.Models
{
    public class ReferenceTableModel
    {
        public string Column { get; set; }
        public bool Nullable { get; set; }
        public List<string> AlfaIndexes { get; set; }
        public string PageIndexAlfa { get; set; }
        public string TableName { get; set; }
        public string TableSingleName { get; set; }
        public int TotalRows { get; set; }
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public IList<Row> Rows { get; set; }
        public string GenericFilterId { get; set; }
        public bool ShowPagers { get; set; }
        public bool ShowAlfaIndexes { get; set; }

        public List<Staticlink.Cms.Models.FilterValue> FilterValues { get; set; }
    }
}
