/*
 * Builds a display string for one row by looking up each requested column in the table metadata,
 * reading its value from the item by reflection or data binding, formatting it by column type, and
 * joining the results with " - ".
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Profile;
using System.Web.UI;
using Valdero.Cms.Models;
using TableInfo = Valdero.Cms.Models.TableInfo;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
        public string GetColumnValue(dynamic item, string columnNames, TableInfo tableInfo)
        {
            var sb = new System.Text.StringBuilder();
            // Commas and spaces both separate names and empty entries are dropped, so "Name, City"
            // gives two names and a column name cannot contain a space.
            var split = columnNames.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var columnName in split)
            {
                var s = string.Empty;
                // SingleOrDefault throws if the metadata holds two columns with the same name;
                // names not in the metadata fall through to the data-binding branch below.
                var fieldInfo = tableInfo.Columns.SingleOrDefault(i => i.Name.Equals(columnName));
                if (fieldInfo != null)
                {
                    var type = fieldInfo.Type;
                    if (type.StartsWith("Reference"))
                    {
                        var tableColumn = tableInfo.Columns.Where(i => i.Name.Equals(columnName)).FirstOrDefault();
                        // A reference column is read in two steps: first the related object from
                        // the property named by ReferenceTable.SingleName, then its
                        // ReferenceTable.Column property; a null related object leaves the value
                        // empty.
                        var obj = item.GetType().GetProperty(tableColumn.ReferenceTable.SingleName).GetValue(item, null);
                        if (obj != null) 
                        {
                            s = Convert.ToString(obj.GetType().GetProperty(tableColumn.ReferenceTable.Column).GetValue(obj, null));
                        }
                    }
                    else if (type.Equals("Reflect"))
                    {
                        s = Convert.ToString(DataBinder.Eval(item, fieldInfo.Name));
                    }
                    else
                    {
                        // Here the item must have a property with exactly the column's name.
                        var v = item.GetType().GetProperty(columnName).GetValue(item, null);
                        if (v != null)
                        {
                            if (type.StartsWith("Bit"))
                            {
                                s = (v ? "Ja" : "Nee");
                            }
                            else if (type.Equals("DateTime"))
                            {
                                s = string.Format("{0:dd-MM-yyyy HH:mm}", v);
                            }
                            else if (type.Equals("Date"))
                            {
                                s = string.Format("{0:dd-MM-yyyy}", v);
                            }
                            else if (type.Equals("Money"))
                            {
                                // The "C" format uses the current culture's currency symbol and
                                // rules.
                                s = v.ToString("C");
                            }
                            else
                            {
                                s = v.ToString();
                            }
                        }
                    }
                }
                else
                {
                    s = Convert.ToString(DataBinder.Eval(item, columnName));
                }
                sb.Append(s);
                // Every column adds a separator, even when its value is empty, so values "Ann" and
                // "" produce "Ann -  - ", which is trimmed to "Ann - ".
                sb.Append(" - ");
            }
            // The check skips trimming when no column names were given, and an empty string is
            // returned.
            if (sb.Length >= 3)
            {
                sb.Length -= 3;
            }
            return sb.ToString();
        }
    }
}
