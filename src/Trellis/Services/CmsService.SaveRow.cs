/*
 * Saves one row of a table chosen by name, reaching its repository through reflection and dynamic
 * calls on the unit of work's "<table>Repository" property. The primary key decides the path: an
 * empty key inserts the row, while any other key loads the stored entity and copies onto it every
 * editable, edit-view, non-Reflect column. An update also stamps UpdatedOn and UpdatedBy when the
 * entity type declares them, and syncs attachment descriptions. For a new row, after the first
 * commit, child rows are created for each auto-create "Childs" tab and committed again, and the
 * key generated on insert is returned.
 */
using Elmah;
using Staticlink.Cms.Enums;
using Staticlink.Cms.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using System.Linq.Dynamic;
using Trellis.Models;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
        public object SaveRow(object row, string tableName, IList<AttachmentFields> attachmentFields, string userProfileId)
        {
            // The unit of work must expose a property with exactly this name, otherwise
            // GetProperty yields null and GetValue throws.
            dynamic repository = unitOfWork_.GetType().GetProperty(tableName + "Repository").GetValue(unitOfWork_, null);
            dynamic primaryKey;
            bool isNew;

            TableInfo tableInfo = GetTableInfo(tableName, userProfileId);

            bool isExternal = tableInfo.External;
            string primaryKeyName = tableInfo.PrimaryKeyName;

            dynamic repositoryEntityType = repository.GetEntityType();
            if (!isExternal)
            {
                // For internal tables the key name is only checked for existence; the value is
                // always read from the row's Id property, whatever PrimaryKeyName says.
                if (repositoryEntityType.GetProperty(primaryKeyName) != null)
                {
                    primaryKey = ((dynamic)row).Id;
                }
                else
                {
                    // The missing key is logged through Elmah, and 0 is returned without saving
                    // anything.
                    ErrorSignal.FromCurrentContext().Raise(new Exception(String.Format("CmsService::SaveRow: primary key not found - PrimaryKeyName:{0}, Table:{1}",
                        primaryKeyName, tableName)));
                    primaryKey = 0;
                    return primaryKey;
                }
            }
            else
            {
                // External tables read the key through the configured key name instead of Id.
                primaryKey = row.GetType().GetProperty(primaryKeyName).GetValue(row, null);
            }


            // A row counts as new only when its key is null, int 0 or an empty string. Any other
            // key type always goes to the update branch.
            if (primaryKey == null || primaryKey is int && primaryKey == 0 || primaryKey is string && string.IsNullOrEmpty(primaryKey))
            {
                //add
                isNew = true;

                repository.Add(row);
            }
            else
            {
                //update
                isNew = false;

                // Only the listed columns are copied below, so every other column keeps its stored
                // value rather than the incoming one.
                var entity = repository.GetById(primaryKey);
                foreach (string j in (from i in tableInfo.Columns
                                      where i.Editable && i.ShowInEditView && !i.Type.Equals("Reflect")
                                      select i.Name))
                {
                    // Each listed column name must be a property on both the incoming row and the
                    // stored entity.
                    entity.GetType().GetProperty(j).SetValue(entity, row.GetType().GetProperty(j).GetValue(row, null), null);
                }


                // DeclaredProperties lists only properties declared on the entity type itself, not
                // inherited ones, so inherited UpdatedOn or UpdatedBy are not stamped.
                var entityProperties = (IEnumerable<System.Reflection.PropertyInfo>)repositoryEntityType.DeclaredProperties;

                if (entityProperties.Where(i => i.Name.Equals("UpdatedOn")).Any())
                    entity.UpdatedOn = DateTime.Now;

                if (entityProperties.Where(i => i.Name.Equals("UpdatedBy")).Any())
                {
                    // UpdatedBy is left unchanged when the profile id matches no user.
                    AspNetUser updatedBy = aspNetUsersRepository_.GetById(userProfileId);
                    if (updatedBy != null)
                        entity.UpdatedBy = updatedBy.UserName;
                }

                if (attachmentFields != null && attachmentFields.Any())
                {
                    object entityId = primaryKey;
                    foreach (AttachmentFields fieldToCompare in attachmentFields)
                    {
                        object position = fieldToCompare.Position;
                        // Dynamic LINQ builds the filter from the singular table name, e.g.
                        // "Product" gives "ProductId == @0 && Position == @1". Only the first
                        // match per position is touched, and only its description changes.
                        Attachment att = attachmentsRepository_.AsQueryable().Where(tableInfo.TableSingleName + "Id == @0 && Position == @1", entityId, position).FirstOrDefault();
                        if (att != null)
                        {
                            if (att.Description != fieldToCompare.Description)
                                att.Description = fieldToCompare.Description;
                        }
                    }
                }
            }


            // Committing before child creation lets the parent's generated Id be read when the
            // child rows are linked.
            unitOfWork_.Commit();

            if (isNew)
            {
                var tabsToCreate = tableInfo.Tabs.Where(i => i.Type.Equals("Childs") && i.AutoCreate);
                foreach (TabInfo tab in tabsToCreate)
                {
                    dynamic childRepository = unitOfWork_.GetType().GetProperty(tab.Table + "Repository").GetValue(unitOfWork_, null);
                    TableInfo childTableInfo = GetTableInfo(tab.Table, userProfileId);
                    // If no column has the tab's AutoCreateEnumField name, columnInfo is null and
                    // the next line throws.
                    ColumnInfo columnInfo = childTableInfo.Columns.Where(i => i.Name.Equals(tab.AutoCreateEnumField)).FirstOrDefault();

                    if (columnInfo.Type.Equals("SelectList"))
                    {
                        // One child row is created for each select-list value, with that value
                        // stored in the enum field.
                        foreach (string j in columnInfo.SelectList)
                        {
                            // The child type is looked up by name in the Trellis.Models namespace.
                            dynamic newChildRow = Activator.CreateInstance(Type.GetType("Trellis.Models." + childTableInfo.TableSingleName));
                            newChildRow.CreatedOn = DateTime.Now;
                            newChildRow.UpdatedOn = DateTime.Now;
                            newChildRow.State = (int)EntityState.Active;
                            newChildRow.UpdatedBy = "Trellis";
                            newChildRow.GetType().GetProperty(tab.AutoCreateEnumField).SetValue(newChildRow, j, null);
                            // Each child is linked through its "<parent singular>Id" property, set
                            // from the parent's Id.
                            newChildRow.GetType().GetProperty(tableInfo.TableSingleName + "Id").SetValue(newChildRow, ((dynamic)row).Id, null);

                            childRepository.Add(newChildRow);
                        }
                    }
                }
                unitOfWork_.Commit();
            }

            if (isNew) //key is generated on insert
            {
                if (isExternal)
                    primaryKey = row.GetType().GetProperty(primaryKeyName).GetValue(row, null);
                else
                    primaryKey = ((dynamic)row).Id;
            }

            return primaryKey;
        }
    }
}
