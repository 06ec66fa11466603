/*
 * Model for a set of checkboxes tied to a column and its reference table, with each item keyed by
 * its value.
 */
using System.Collections.Generic;
using System.Web;
using Staticlink.Cms.Models;

namespace Trellis.Models
{
	public class Checkbox
    {
		public string ColumnName { get; set; }
		public string ReferenceTableName { get; set; }
		public string ReferenceTableSingleName { get; set; }
		
		public IDictionary<object, CheckboxItem> CheckboxItems { get; set; }		
		
		public Checkbox() { }
    }
}
