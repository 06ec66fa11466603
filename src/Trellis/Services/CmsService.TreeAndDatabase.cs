/*
 * Builds a nested tree of CMS table rows by reflecting over the unit of work's repositories, and
 * forwards database create and update calls. GetTreeViewModel starts from rows whose PageId is
 * null. GetChilds loads and orders one table's rows, copies their header columns as strings, and
 * recurses into the child table named by the table's first "Tree" view, filtering on the parent's
 * Id. Page index and size are only stored on the result, not applied to the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using Staticlink.Cms.Database;
using Staticlink.Cms.Models;
using Trellis.Models;
using DataModel;
using DataModel.Models;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
        TreeViewModel GetChilds(string tableName, string whereClause, string userProfileId)
        {
            TreeViewModel tableView = new TreeViewModel();
            tableView.TableInfo = this.GetTableInfo(tableName, userProfileId);
            tableView.Rows = new List<TreeRow>();

            // The repository is found by naming convention, so a tableName of "Page" needs a
            // PageRepository property on unitOfWork_.
            dynamic rep = unitOfWork_.GetType().GetProperty(tableName + "Repository").GetValue(unitOfWork_, null);
            IQueryable query = rep.AsQueryable();
            string pk = tableView.TableInfo.PrimaryKeyName;

            string orderBy = string.Empty;
            // Tables with a sort column keep their manual order; the others show the highest key
            // first.
            if (tableView.TableInfo.HasSortColumn)
            {
                orderBy = "SortPosition asc";
            }
            else
            {
                orderBy = pk + " desc";
            }

            // Rows are read into a list so each table's query is fully enumerated before the
            // recursive calls below start further queries.
            List<object> items = new List<object>();
            foreach (var row in query.Where(whereClause).OrderBy(orderBy))
            {
                items.Add(row);
            }

            foreach (var row in items)
            {
                TreeRow treeRow = new TreeRow();
                // The primary key must be an int, or this cast throws.
                treeRow.Id = (int)row.GetType().GetProperty(pk).GetValue(row, null);

                treeRow.Columns = new List<string>();
                foreach (var ht in tableView.TableInfo.HeaderTitles)
                {
                    var value = row.GetType().GetProperty(ht.Name).GetValue(row, null);

                    // Null values become empty strings, so Columns stays aligned with
                    // HeaderTitles.
                    if (value != null)
                    {
                        treeRow.Columns.Add(value.ToString());
                    }
                    else
                    {
                        treeRow.Columns.Add(string.Empty);
                    }
                }

                var view = tableView.TableInfo.Views.Where(i => i.Type.Equals("Tree")).FirstOrDefault();
                if (view != null)
                {
                    // With a TableSingleName of "Page" and Id 7, this gives "PageId = 7" on the
                    // child table; recursion stops at a table with no Tree view.
                    string wClause = tableView.TableInfo.TableSingleName + "Id = " + treeRow.Id;
                    string childTableName = view.ChildTable;
                    treeRow.Childs = this.GetChilds(childTableName, wClause, userProfileId);
                }

                tableView.Rows.Add(treeRow);
            }

            return tableView;
        }

        public TreeViewModel GetTreeViewModel(string tableName, int viewId, int pageIndex, int pageSize, string userProfileId)
        {
            // "PageId = null" selects the root rows that have no parent.
            TreeViewModel tableView = this.GetChilds(tableName, "PageId = null", userProfileId);
            tableView.ViewId = viewId;
            tableView.PageIndex = pageIndex;
            tableView.PageSize = pageSize;
            return tableView;
        }

        public bool CreateDatabase()
        {
            return cmsDatabase_.Create();
        }

        public bool UpdateDatabase()
        {
            return cmsDatabase_.Update();
        }
    }
}
