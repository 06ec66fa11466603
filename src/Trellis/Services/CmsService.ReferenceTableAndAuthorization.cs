/*
 * Builds one page of reference-table rows for display, and assembles the authorization views for a
 * user and for a role. GetReferenceTable looks up a repository by reflection from the table name
 * and builds a Dynamic LINQ where clause from the hidden values and the table's first filter. It
 * can gather first-letter indexes and narrow the rows to a chosen letter, then it orders, pages
 * and projects each entity into a Row. The two authorization methods start from the database's
 * default authorization and overlay stored XML authorization models through MergeAuthorizations.
 * For a user, each role is merged in before the user's own entry is considered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using DataModel;
using Staticlink.Cms.Cryptography;
using Staticlink.Cms.Database;
using Staticlink.Cms.Database.Arguments;
using Staticlink.Cms.Models;
using Staticlink.Net.Extensions;
using Staticlink.Net.Repositories;
using Staticlink.Net.Xml;
using Trellis.Models;
using ReferenceTableModel = Trellis.Models.ReferenceTableModel;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
        /// <summary>
        /// Fills the passed model in place and returns nothing; it may set PageSize,
        /// TableSingleName, FilterValues, AlfaIndexes, TotalRows and Rows. TableName must match a
        /// "&lt;TableName&gt;Repository" property on unitOfWork_, or the reflection lookup below
        /// yields null and GetValue throws.
        /// </summary>
        public void GetReferenceTable(ReferenceTableModel referenceTable, string userProfileId)
        {
            var tableInfo = GetTableInfo(referenceTable.TableName, userProfileId);

            // A PageSize of 0 takes the table's default, and this happens before paging so
            // Skip/Take below use the resolved size.
            if (referenceTable.PageSize == 0)
            {
                referenceTable.PageSize = tableInfo.PageSize;
            }

            referenceTable.TableSingleName = tableInfo.TableSingleName;

            var rows = new List<Row>();

            dynamic repository = unitOfWork_.GetType().GetProperty(referenceTable.TableName + "Repository").GetValue(unitOfWork_, null);

            IQueryable query = ((IQueryable)repository.AsQueryable());

            var primaryKeyName = tableInfo.PrimaryKeyName;
            // Only the first name in the comma-separated Column list is used for sorting, letter
            // indexes and StartsWith, so "Name,Code" gives "Name"; the full list still goes to
            // GetColumnValue.
            var columnName = referenceTable.Column.Split(',').FirstOrDefault();

            string orderByClause;
            if (string.IsNullOrEmpty(referenceTable.PageIndexAlfa))
            {
                // With no letter chosen, rows are ordered by SortPosition ascending when the table
                // has that column, otherwise by primary key descending.
                orderByClause = tableInfo.HasSortColumn ? "SortPosition asc" : primaryKeyName + " desc";
            }
            else
            {
                // The column name is spliced into Dynamic LINQ text, so it must first resolve to a
                // property path of the element type.
                if (!IsPropertyPath(query.ElementType, columnName))
                {
                    throw new ArgumentException("Unknown column: " + columnName);
                }

                orderByClause = columnName;
            }

            // Holds the number of the next @n placeholder; MakeHiddenValuesWhereClause advances it
            // by ref, so placeholders added later continue from there.
            var paramCount = 0;

            var whereClause = new StringBuilder();
            var whereValues = new List<object>();

            MakeHiddenValuesWhereClause(tableInfo, whereClause, whereValues, ref paramCount);

            // When no hidden-value parameter was added, "true" is written first so the " And ..."
            // appended below has a left side.
            if (paramCount == 0)
            {
                whereClause.Append("true");
            }

            var filterId = referenceTable.GenericFilterId.ToInt();

            if (tableInfo.Filters.Any())
            {
                // Only the table's first filter is applied, and its values are handed back to the
                // caller.
                var filterInfo = tableInfo.Filters.FirstOrDefault();
                referenceTable.FilterValues = filterInfo.FilterValues;

                if (filterId == 0)
                {
                    // With no filter chosen, the first filter value is used; a filter with no
                    // values keeps 0.
                    var firstValue = filterInfo.FilterValues.FirstOrDefault();
                    filterId = firstValue != null ? firstValue.Id : 0;
                }

                // With two hidden values, paramCount is 2, so this appends " And {Field} = @2" and
                // paramCount becomes 3, matching the index of filterId in whereValues.
                whereClause.Append(string.Format(" And {0} = @{1}", filterInfo.Field, paramCount++));
                whereValues.Add(filterId);
            }

            var whereText = whereClause.ToString();
            var whereArgs = whereValues.ToArray();

            if (referenceTable.ShowAlfaIndexes)
            {
                referenceTable.AlfaIndexes = new List<string>();

                // Enumerates every matching row with no paging and adds one entry per row, so the
                // list's count equals the number of matching rows.
                foreach (dynamic item in query.Where(whereText, whereArgs))
                {
                    string value = Convert.ToString(DataBinder.Eval(item, columnName));
                    // A null or empty value still counts as a row, but gives no letter.
                    referenceTable.AlfaIndexes.Add(value.Length > 0 ? value.Substring(0, 1).ToUpper() : string.Empty);
                }

                referenceTable.TotalRows = referenceTable.AlfaIndexes.Count();

                if (!string.IsNullOrEmpty(referenceTable.PageIndexAlfa))
                {
                    // The letter filter is applied to the unfiltered query, so the hidden-value
                    // and group filter clause is added again further down; the count taken here
                    // applies that clause too.
                    query = query.Where(columnName + ".StartsWith(@0)", referenceTable.PageIndexAlfa);
                    // Replaces the full count with the count of rows that start with the chosen
                    // letter and also pass the hidden-value and filter clause.
                    referenceTable.TotalRows = query.Where(whereText, whereArgs).Count();
                }

                // Values "apple", "Beta", "bob" and null give "A", "B", "B" and ""; sorting,
                // Distinct and dropping empties leave "A", "B".
                referenceTable.AlfaIndexes.Sort();
                referenceTable.AlfaIndexes = referenceTable.AlfaIndexes.Distinct().Where(i => i.Length > 0).ToList();
            }

            // Filtering and ordering come before Skip/Take so each page is cut from a fixed order.
            query = query.Where(whereText, whereArgs).OrderBy(orderByClause);

            if (referenceTable.ShowPagers)
            {
                // PageIndex is zero-based: PageIndex 2 with PageSize 20 skips 40 rows and takes
                // 20. Without pagers, every matching row is returned.
                query = query.Skip(referenceTable.PageIndex*referenceTable.PageSize)
                    .Take(referenceTable.PageSize);
            }

            foreach (dynamic item in query)
            {
                var row = new Row
                {
                    Id = item.GetType().GetProperty(primaryKeyName).GetValue(item, null),
                    Columns = new List<string>()
                };

                // Each row gets exactly one display string, built from the whole Column list.
                string columnValue = GetColumnValue(item, referenceTable.Column, tableInfo);

                row.Columns.Add(columnValue);
                rows.Add(row);
            }

            referenceTable.Rows = rows;
        }

        /// <summary>
        /// Walks a dot-separated path one segment at a time with a case-insensitive public instance
        /// property lookup, moving to each property's type. "Customer.Name" needs Customer on the
        /// type and then Name on Customer's type. A null or empty path, or an empty segment, fails.
        /// </summary>
        private static bool IsPropertyPath(Type type, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            foreach (var name in path.Split('.'))
            {
                var property = type.GetProperty(name,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null)
                {
                    return false;
                }

                type = property.PropertyType;
            }

            return true;
        }

        /// <summary>
        /// Overlays source onto destination in place, matching by ordinal string equality on Name.
        /// Groups, tables and links missing from destination are ignored, so nothing new is added.
        /// For a matching group, ShowInMenu is overwritten and each matching table or link is
        /// replaced by the source object.
        /// </summary>
        private void MergeAuthorizations(List<CmsGroup> source, List<CmsGroup> destination)
        {
            foreach (var group in source)
            {
                var index = destination.FindIndex(i => i.Name.Equals(group.Name));

                if (index >= 0)
                {
                    var cmsGroup = destination[index];

                    cmsGroup.ShowInMenu = group.ShowInMenu;

                    foreach (var table in group.Tables)
                    {
                        var tableIndex = cmsGroup.Tables.FindIndex(i => i.Name.Equals(table.Name));
                        if (tableIndex >= 0)
                        {
                            cmsGroup.Tables[tableIndex] = table;
                        }
                    }

                    foreach (var link in group.Links)
                    {
                        var linkIndex = cmsGroup.Links.FindIndex(i => i.Name.Equals(link.Name));
                        if (linkIndex >= 0)
                        {
                            cmsGroup.Links[linkIndex] = link;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no user is found. Roles are merged in the order of user.AspNetRoles,
        /// so a later role overrides an earlier one for the same names; then the user's own entry
        /// decides the final groups.
        /// </summary>
        public AuthUserViewModel GetUserAuthorization(dynamic userProfileId)
        {
            AspNetUser user = aspNetUsersRepository_.GetById(userProfileId);
            if (user != null)
            {
                var authorization = new AuthUserViewModel();
                authorization.CmsDescription = cmsDatabase_.GetDescription();
                authorization.UserProfileId = (string)userProfileId;
                authorization.UserName = user.UserName;

                var clone = cmsDatabase_.GetDefaultAuthorization();

                foreach (var role in user.AspNetRoles)
                {
                    // The Trellis flag is set whether or not the role has an authorization entry.
                    if (role.Name.Equals("Trellis"))
                    {
                        authorization.HasRoleTrellis = true;
                    }

                    var authorizationEntry = role.Authorizations.FirstOrDefault();

                    if (authorizationEntry != null)
                    {
                        var authorizationModel =
                            Xml.XmlDeserializeFromString(authorizationEntry.XmlData, typeof(AuthorizationModel)) as
                                AuthorizationModel;
                        // If the role's XML does not yield an AuthorizationModel, the as-cast
                        // gives null and that role adds nothing.
                        if (authorizationModel != null)
                        {
                            MergeAuthorizations(authorizationModel.CmsGroups, clone);
                        }
                    }
                }

                var authorizationUser = user.Authorizations.FirstOrDefault();

                if (authorizationUser != null)
                {
                    var userAuthorizationModel =
                        Xml.XmlDeserializeFromString(authorizationUser.XmlData, typeof(AuthorizationModel)) as
                            AuthorizationModel;

                    // When inheriting, the user's groups are laid over the role-merged defaults;
                    // otherwise the stored groups are used as they are and the defaults and role
                    // settings are dropped.
                    if (authorizationUser.InheritBaseAuthorization)
                    {
                        MergeAuthorizations(userAuthorizationModel.CmsGroups, clone);
                        authorization.InheritBaseAuthorization = true;
                        authorization.CmsGroups = clone;
                    }
                    else
                    {
                        authorization.CmsGroups = userAuthorizationModel.CmsGroups;
                    }
                }
                else
                {
                    // With no entry of its own, the user gets the defaults plus its roles, marked
                    // as inheriting.
                    authorization.InheritBaseAuthorization = true;
                    authorization.CmsGroups = clone;
                }

                return authorization;
            }

            return null;
        }

        /// <summary>
        /// Works like the user version for a single role, with no role-by-role merging.
        /// SingleOrDefault throws if more than one role has this id or the role has more than one
        /// authorization entry.
        /// </summary>
        public AuthRoleViewModel GetRoleAuthorization(string roleId)
        {
            var role = aspNetRolesRepository_.AsQueryable().SingleOrDefault(i => i.Id == roleId);

            if (role != null)
            {
                var authorization = new AuthRoleViewModel();
                authorization.CmsDescription = cmsDatabase_.GetDescription();
                authorization.RoleId = roleId;
                authorization.RoleName = role.Name;

                var clone = cmsDatabase_.GetDefaultAuthorization();

                var authorizationEntry = role.Authorizations.SingleOrDefault();

                if (authorizationEntry != null)
                {
                    var authorizationModel =
                        Xml.XmlDeserializeFromString(authorizationEntry.XmlData, typeof(AuthorizationModel)) as
                            AuthorizationModel;

                    if (authorizationEntry.InheritBaseAuthorization)
                    {
                        MergeAuthorizations(authorizationModel.CmsGroups, clone);
                        authorization.InheritBaseAuthorization = true;
                        authorization.CmsGroups = clone;
                    }
                    else
                    {
                        authorization.CmsGroups = authorizationModel.CmsGroups;
                    }
                }
                else
                {
                    // With no stored entry, the role sees the default authorization unchanged,
                    // marked as inheriting.
                    authorization.InheritBaseAuthorization = true;
                    authorization.CmsGroups = clone;
                }

                return authorization;
            }

            return null;
        }
    }
}
