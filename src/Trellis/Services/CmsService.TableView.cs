/*
 * Builds the model for viewing or editing one CMS table row. It resolves the entity type, then
 * either creates a new instance with column defaults or loads the existing row through the
 * matching repository on the unit of work. Finally it attaches a summary list for each "Childs"
 * and "Table" tab. Repositories are found as the unit-of-work property named tableName plus
 * "Repository".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using Staticlink.Cms.Database;
using Staticlink.Cms.Models;
using Trellis.Models;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
        #region Public Methods

        /// <summary>
        /// Returns null when neither the Trellis.Models name nor the repository yields an entity
        /// type.
        /// </summary>
        public object GetTableViewModel(string tableName, string tableSingleName, object id, string userProfileId)
        {

            // Type.GetType with a plain namespace-qualified name looks only in the calling
            // assembly and mscorlib, so other types fall back to the repository.
            var entityType = Type.GetType("Trellis.Models." + tableSingleName);
            if (entityType == null)
            {
                dynamic repository = unitOfWork_.GetType().GetProperty(tableName + "Repository").GetValue(unitOfWork_, null);
                entityType = repository.GetEntityType();
            }

            if (entityType != null)
            {
                var viewModel = new TableViewModel();
                viewModel.TableInfo = GetTableInfo(tableName, userProfileId);

                // An int 0 or an empty string means a new row; for example, id 5 loads a row and
                // id "" creates one.
                var createMode = id is int && (int) id == 0 || id is string && string.IsNullOrEmpty((string) id);
                if (createMode)
                {
                    viewModel.Row = Activator.CreateInstance(entityType);

                    // Only non-external tables get CreatedOn stamped.
                    if (!viewModel.TableInfo.External)
                        viewModel.Row.CreatedOn = DateTime.Now;

                    // Each non-empty default is converted by GetValue for its column and set on
                    // the property with the column's name.
                    foreach (var column in viewModel.TableInfo.Columns.Where(i => !string.IsNullOrEmpty(i.DefaultValue)))
                        viewModel.Row.GetType().GetProperty(column.Name).SetValue(viewModel.Row, GetValue(column, column.DefaultValue), null);
                }
                else
                {
                    dynamic repository = unitOfWork_.GetType().GetProperty(tableName + "Repository").GetValue(unitOfWork_, null);
                    var row = repository.GetById(id);

                    // A row that is not an Entity Framework dynamic proxy is fetched again through
                    // a new unit of work built with the same connection name.
                    if (row.GetType().Namespace != "System.Data.Entity.DynamicProxies")
                    {
                        var newUnitOfWork = Activator.CreateInstance(unitOfWork_.GetType(), unitOfWork_.GetConnectionName());
                        dynamic newRepository = newUnitOfWork.GetType().GetProperty(tableName + "Repository").GetValue(newUnitOfWork, null);
                        row = newRepository.GetById(id);
                    }
                    viewModel.Row = row;
                }

                if (viewModel.TableInfo.Tabs != null)
                {
                    viewModel.Childs = new List<SummaryViewModel>();
                    foreach (var tab in viewModel.TableInfo.Tabs.Where(i => i.Type.Equals("Childs")))
                    {
                        ShortTableInfo tableInfo = cmsDatabase_.GetShortTableInfo(tab.Table);
                        // String ids are quoted in the filter, so "Page" with id 7 gives PageId =
                        // 7, and with id "ab" gives PageId = "ab".
                        var filterCondition = id is string ? string.Format("{0}Id = \"{1}\"", tableSingleName, id) : string.Format("{0}Id = {1}", tableSingleName, id);
                        var summary = GetSummaryViewModel(tab.Table, 1, 0, tableInfo.PageSize, "", "", filterCondition, true, userProfileId);
                        viewModel.Childs.Add(summary);
                    }

                    viewModel.Tables = new List<SummaryViewModel>();

                    foreach (var tab in viewModel.TableInfo.Tabs.Where(i => i.Type.Equals("Table")))
                    {
                        // A tab's view name, when set, replaces its table name.
                        var table = string.IsNullOrEmpty(tab.ViewName) ? tab.Table : tab.ViewName;
                        ShortTableInfo tableInfo = cmsDatabase_.GetShortTableInfo(table);
                        var summary = GetSummaryViewModel(table, 1, 0, tableInfo.PageSize, "", "", "", false, userProfileId);
                        viewModel.Tables.Add(summary);
                    }
                }

                return viewModel;
            }
            return null;
        }

        #endregion
    }
}
