/*
 * Binding models used to edit and reorder table rows. RowBindModel carries one row of type T
 * together with its table names, tab id, checkbox groups and attachment fields. SortTableInfo and
 * SortAttachmentsInfo carry the new order for a table's rows or for an item's attachment
 * positions.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;
using System.ComponentModel.DataAnnotations;
using DataModel;
using Staticlink.Utility.Mvc;

namespace Trellis.Models
{
    public class AttachmentFields
    {
        public int Position { get; set; }
        public string Description { get; set; }

        public AttachmentFields()
        {         
        }
    }

    /// <summary>
    /// T is limited to reference types, so Row may be null when no row is bound.
    /// </summary>
    public class RowBindModel<T> where T : class
    {
        public string TableName { get; set; }
        public string TableSingleName { get; set; }
        public int TabId { get; set; }

        public IList<Checkbox> Checkboxes { get; set; }
        public IList<AttachmentFields> AttachmentFields { get; set; }

        public T Row { get; set; }
    }

    public class SortTableInfo
    {
        public string TableName { get; set; }

        public IList<int> RowIds { get; set; }
    }

    public class SortAttachmentsInfo
    {
        public int Id { get; set; }
        public string TableName { get; set; }
        public string TableSingleName { get; set; }
        public List<short> Positions { get; set; }
    }
}
