/*
 * Builds one page of a table's summary view. It loads the table's metadata and turns the raw
 * filter string into a dynamic LINQ predicate with positional parameters. It then picks a sort
 * order, gets the table's repository by reflection, counts the matching rows and projects the
 * requested page into rows of display strings. The predicate text in sb and the values in
 * paramList grow together, and paramCount is passed by ref through each helper that appends to
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using DataModel;
using Trellis.Models;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Text;
using System.Web.Mvc;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Linq.Expressions;
using System.Linq.Dynamic;
using Staticlink.Cms.Models;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
        public SummaryViewModel GetSummaryViewModel(string tableName, int viewId, int pageIndex, int pageSize, string sortColumnName, string sortColumnDirection, string filter, bool isFilterChildRows, string userProfileId)
        {
            var svm = new SummaryViewModel();
            svm.TableInfo = GetTableInfo(tableName, userProfileId);

            if (isFilterChildRows) //SRS 9.2
            {
                svm.TableInfo.Filters.Clear(); //clear filter settings for child tables only for child table display display
            }

            svm.Rows = new List<Row>();
            svm.ViewId = viewId;
            svm.PageIndex = pageIndex;
            svm.PageSize = pageSize;
            svm.SortColumnName = sortColumnName;
            svm.SortColumnDirection = sortColumnDirection;
            svm.Filter = filter; //the raw string
            svm.FilterDictionary = new Dictionary<string, FilterField>();

            var sb = new StringBuilder();
            List<object> paramList = new List<object>();
            int paramCount = 0;
            // An empty filter becomes the predicate "true", which matches every row and still
            // forms a valid expression when later clauses are joined with " AND ".
            if (string.IsNullOrEmpty(filter))
                sb.Append("true"); //all rows
            else
                if (filter.StartsWith("@Search="))
                {
                    sb.Append(MakeSearchFilter(svm.TableInfo, filter, ref paramCount, paramList));
                }
                else
                    if (isFilterChildRows) //SRS 9.2
                    {
                        // A child-row filter is appended as literal predicate text and adds no
                        // parameters.
                        sb.Append(filter);
                    }
                    else
                    {
                        svm.FilterDictionary = new Dictionary<string, FilterField>();
                        MakeFilter(filter, svm.TableInfo, svm.FilterDictionary, sb, paramList, ref paramCount);
                    }
            // This runs after whichever filter branch was taken, so hidden-value conditions apply
            // to every kind of filter.
            AppendHiddenValuesToFilter(svm.TableInfo, sb, paramList, ref paramCount);

            // The repository is found by the property name TableName + "Repository" on
            // unitOfWork_, so "Order" reads OrderRepository. If there is no such property,
            // GetProperty returns null and the GetValue call throws.
            dynamic repository = unitOfWork_.GetType().GetProperty(svm.TableInfo.TableName + "Repository").GetValue(unitOfWork_, null);
            IQueryable query = (IQueryable)repository.AsQueryable();
            var pk = svm.TableInfo.PrimaryKeyName;

            string sortExpression;
            if (string.IsNullOrEmpty(sortColumnName))
            {
                var columns = svm.TableInfo.Columns.Where(i => i.SortOrder > 0);
                if (columns.Any())
                {
                    var sb1 = new StringBuilder();
                    foreach (var element in columns.OrderBy(i => i.SortOrder))
                    {
                        sb1.Append(element.Name + " " + element.SortDirection.ToString() + ",");
                    }
                    // Drops the trailing comma the loop leaves behind; columns is non-empty here,
                    // so at least one comma exists.
                    sb1.Length--;
                    sortExpression = sb1.ToString();
                }
                else
                    if (svm.TableInfo.HasSortColumn)
                    {
                        sortExpression = "SortPosition asc";
                    }
                    else
                    {
                        // With no configured sort, rows are ordered by primary key, highest first.
                        sortExpression = pk + " desc";
                    }
            }
            else
            {
                // The caller's column name and direction are joined straight into the sort
                // expression.
                sortExpression = sortColumnName + " " + sortColumnDirection;
            }

            StringBuilder sbHiddenWhereClause = new StringBuilder();
            // The helper works on a copy of the counter, so the code can tell whether it added any
            // parameters. For example, if paramCount is 2 and the helper adds one,
            // hiddenParamCount becomes 3; the clause is then ANDed on and paramCount moves to 3.
            var hiddenParamCount = paramCount;
            MakeHiddenValuesWhereClause(svm.TableInfo, sbHiddenWhereClause, paramList, ref hiddenParamCount);
            if (hiddenParamCount > paramCount) //Only add hidden where clause if we added something
            {
                sb.Append(" AND ");
                sb.Append(sbHiddenWhereClause.ToString());
                paramCount = hiddenParamCount;
            }

            var result = query.Where(sb.ToString(), paramList.ToArray());
            // TotalRows counts every filtered row before paging.
            svm.TotalRows = result.Count();

            // pageIndex is zero-based, so pageIndex 2 with pageSize 20 skips 40 rows and takes
            // rows 41 to 60. The ordering is applied before Skip.
            foreach (dynamic element in result.OrderBy(sortExpression).Skip(pageIndex * pageSize).Take(pageSize))
            {
                var pkValue = element.GetType().GetProperty(pk).GetValue(element, null);
                Row row = new Row { Id = pkValue, Columns = new List<string>() };
                // Each header title adds exactly one string, so row.Columns lines up with
                // HeaderTitles by position.
                foreach (var titleRowColumn in svm.TableInfo.HeaderTitles) //these are the columns to pull out
                {
                    if (titleRowColumn.FieldType.StartsWith("Reference"))
                    {
                        string displayValueOfReferenceField = "";
                        // FirstOrDefault gives null when no column has this name, and the next
                        // line would then throw.
                        var columnDetails = svm.TableInfo.Columns.Where(i => i.Name.Equals(titleRowColumn.Name)).FirstOrDefault();
                        // The related entity is read through a property named after
                        // ReferenceTable.SingleName. If that property or its value is null, the
                        // cell stays an empty string.
                        var referenceColumnProperty = element.GetType().GetProperty(columnDetails.ReferenceTable.SingleName);
                        if (referenceColumnProperty != null)
                        {
                            var referenceColumnValue = referenceColumnProperty.GetValue(element, null);
                            if (referenceColumnValue != null)
                            {
                                // Reads the display column named by ReferenceTable.Column;
                                // Convert.ToString turns a null value into an empty string.
                                var referenceValue = referenceColumnValue.GetType().GetProperty(columnDetails.ReferenceTable.Column).GetValue(referenceColumnValue, null);
                                displayValueOfReferenceField = Convert.ToString(referenceValue);
                            }

                        }
                        row.Columns.Add(displayValueOfReferenceField);
                    }
                    else
                    {
                        string val = GetColumnValue(this, element, titleRowColumn.Name, svm.TableInfo);
                        row.Columns.Add(val);

                    }

                }
                svm.Rows.Add(row);
            }

            return svm;
        }
    }
}
