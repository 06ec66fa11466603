/*
 * Builds the data an edit view needs for one row held in the dynamic Row: the column values for a
 * tab, the attachment slots for a tab, the row's key as a string and a newsletter subscribers
 * table name. Column and attachment definitions come from TableInfo. Values are read from Row by
 * reflection or DataBinder.Eval. GetDataRowColumns also writes into the column definitions
 * themselves, setting Checked on child checkbox entries and adding to ReferenceList, so that state
 * stays on TableInfo after the call. Row must be set before calling any method except
 * GetNewsletterSubscribersTableName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using DataModel;
using Staticlink.Cms.Models;

namespace Trellis.Models
{
    public class TableViewModel : CmsBaseViewModel
    {
        public TableViewModel()
        {
            // Default is edit tab
            ActiveTab = 1;
        }

        public dynamic Row { get; set; }
        public IList<SummaryViewModel> Childs { get; set; }
        public IList<SummaryViewModel> Tables { get; set; }

        /// <summary>
        /// The result keeps this order: four standard columns for non-external tables, then
        /// SortPosition when the table has a sort column, then every column on this tab that is
        /// shown in the edit view, in TableInfo.Columns order.
        /// </summary>
        public IList<ColumnData> GetDataRowColumns(int tabId)
        {
            var columns = new List<ColumnData>();

            if (!TableInfo.External)
            {
                // Null CreatedOn, UpdatedOn or UpdatedBy values become an empty string. Id is
                // converted directly.
                columns.Add(new ColumnData { Name = "Id", Type = "Int", IsDefaultColumn = true, Description = "Id", Value = Row.Id.ToString() });
                columns.Add(new ColumnData { Name = "CreatedOn", Type = "DateTime", IsDefaultColumn = true, Description = "CreatedOn", Value = Row.CreatedOn != null ? Row.CreatedOn.ToString() : string.Empty });
                columns.Add(new ColumnData { Name = "UpdatedOn", Type = "DateTime", IsDefaultColumn = true, Description = "UpdatedOn", Value = Row.UpdatedOn != null ? Row.UpdatedOn.ToString() : string.Empty });
                columns.Add(new ColumnData { Name = "UpdatedBy", Type = "String", IsDefaultColumn = true, Description = "UpdatedBy", Value = Row.UpdatedBy != null ? Row.UpdatedBy.ToString() : string.Empty });
            }

            if (this.TableInfo.HasSortColumn)
            {
                columns.Add(new ColumnData { Name = "SortPosition", Type = "Int", IsDefaultColumn = true, Description = "SortPosition", Value = Row.SortPosition.ToString() });
            }

            foreach (
                var column in this.TableInfo.Columns.Where(i => i.TabId == tabId && i.ShowInEditView))
            {
                dynamic columnValue;

                // DataBinder.Eval accepts a dotted path such as "Customer.Name" and walks nested
                // properties. Every other type reads one public property of Row whose name must
                // match the column name exactly.
                if (column.Type.Equals("Reflect")) 
                {
                    columnValue = DataBinder.Eval(Row, column.Name);
                }
                else
                {
                    columnValue = Row.GetType().GetProperty(column.Name).GetValue(Row, null);
                }

                if (column.Type.Equals("ChildCheckbox"))
                {
                    // When the reference table names a primary key, that property is read from
                    // each child. When it names none, child.Id is used.
                    bool isForeignKey = true;
                    var primaryKeyName = column.ReferenceTable.PrimaryKeyName;
                    if (!string.IsNullOrEmpty(primaryKeyName))
                    {
                        isForeignKey = false;
                    }
    
                    // columnValue is enumerated here, so for this type the property must hold a
                    // collection. A child key found in ChildCheckboxList marks that entry Checked,
                    // and unknown keys are ignored. Nothing here sets an entry back to false.
                    foreach (var child in columnValue)
                    {
                        dynamic relationId;
                        if (isForeignKey)
                        {
                            relationId = child.Id;
                        }
                        else
                        {
                            relationId = child.GetType().GetProperty(primaryKeyName).GetValue(child, null);
                        }

                        if (column.ChildCheckboxList.ContainsKey(relationId))
                        {
                            column.ChildCheckboxList[relationId].Checked = true;
                        }
                    }
                }

                // Reference to another table
                if (column.ReferenceTable.IsPaged)
                {
                    // For paged references only the row currently linked through the SingleName
                    // property is added to ReferenceList, keyed by its primary key, so the list
                    // holds the current choice.
                    dynamic relatedRow = Row.GetType().GetProperty(column.ReferenceTable.SingleName).GetValue(Row, null);
                    if(relatedRow != null)
                    {
                        dynamic relatedKey = relatedRow.GetType().GetProperty(column.ReferenceTable.PrimaryKeyName).GetValue(relatedRow, null);
                        StringBuilder keyValue = new StringBuilder();
                        // Column holds comma-separated display column names whose values are
                        // joined with " - ". For "FirstName, LastName" with Ann and Lee, the
                        // builder ends as "Ann - Lee - ".
                        foreach (var displayColumn in column.ReferenceTable.Column.Split(','))
                        {
                            var value = DataBinder.Eval(relatedRow, displayColumn.Trim());
                            keyValue.Append(Convert.ToString(value));
                            keyValue.Append(" - ");
                        }
                        // Split returns at least one element, so at least one separator was
                        // appended. Cutting 3 characters removes the last " - " and turns "Ann -
                        // Lee - " into "Ann - Lee".
                        keyValue.Length -= 3;
                        column.ReferenceList.Add(relatedKey.ToString(), keyValue.ToString());
                    }
                }

                // A null value stays null here, unlike the standard columns, which use an empty
                // string. IsNewsletterSelectlist is true only when List is exactly "newsletters".
                columns.Add(new ColumnData
                {
                    Name = column.Name,
                    Description = column.Description,
                    Value = columnValue != null ? columnValue.ToString() : null,
                    Type = column.Type,
                    SelectList = column.SelectList,
                    ReferenceList = column.ReferenceList,
                    ChildCheckboxList = column.ChildCheckboxList,
                    TabId = tabId,
                    ReferenceTable = column.ReferenceTable,
                    IsDefaultColumn = false,
                    IsPrimaryKey = column.PrimaryKey,
                    Editable = column.Editable,
                    ShowInEditView = column.ShowInEditView,
                    Nullable = column.Nullable,
                    SortOrder = column.SortOrder,
                    SortDirection = column.SortDirection,
                    IsNewsletterSelectlist = column.List != null && column.List.Equals("newsletters"),
                    MaxStringLength = column.MaxStringLength
                });
            }

            return columns;
        }

        /// <summary>
        /// Slots are numbered by their position in TableInfo.Attachments across all tabs, starting
        /// at 1, and position advances even for skipped attachments. With attachments on tabs 1, 2
        /// and 1, tab 1 yields positions 1 and 3.
        /// </summary>
        public IList<AttachmentInfo> GetAttachments(int tabId)
        {
            var attachments = new List<AttachmentInfo>();
            int position = 1;
            // The cast requires Row.Attachments to be a HashSet<Attachment> at runtime.
            var attachmentsOfRow = (HashSet<Attachment>) Row.Attachments;
            foreach (var attachment in TableInfo.Attachments)
            {
                if (attachment.Tab == tabId)
                {
                    var attachmentInfo = new AttachmentInfo
                        {
                            Position = position.ToString(),
                            CmsDescription = attachment.Name,
                            MaxWidth = attachment.MaxWidth,
                            AttachmentType = attachment.Type,
                            AspectRatio = attachment.AspectRatio
                        };

                    // A slot with no stored attachment at this position keeps Id, names and
                    // description unset.
                    var attachmentOfRow = attachmentsOfRow.Where(i => i.Position == position).FirstOrDefault();
                    if (attachmentOfRow != null)
                    {
                        attachmentInfo.Id = (int)Row.Id;
                        attachmentInfo.OriginalName = attachmentOfRow.OriginalName;
                        attachmentInfo.Name = attachmentOfRow.Name;
                        attachmentInfo.Description = attachmentOfRow.Description;
                    }

                    attachments.Add(attachmentInfo);
                }

                position++;
            }

            return attachments;
        }

        /// <summary>
        /// External tables use the first column flagged PrimaryKey, read by reflection, or an empty
        /// string if no column is flagged. Other tables use Row.Id.
        /// </summary>
        public string GetPrimaryKeyValue()
        {
            if (TableInfo.External)
            {
                var pkColumn = TableInfo.Columns.FirstOrDefault(i => i.PrimaryKey);
                if (pkColumn != null)
                {
                    string pkName = pkColumn.Name;
                    dynamic pkValue = Row.GetType().GetProperty(pkName).GetValue(Row, null);
                    return pkValue.ToString();
                }
                return String.Empty;
            }

            return Row.Id.ToString();
        }

        public string GetNewsletterSubscribersTableName()
        {
            // Only the first newsletter entry is used, and the next line expects Newsletters to
            // contain at least one entry.
            var result = TableInfo.Newsletters.FirstOrDefault();
            return result.SubscribersTableName;
        }
    }
}
