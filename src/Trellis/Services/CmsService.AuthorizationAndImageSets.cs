/*
 * Implements the authorization and image-set operations of the CMS service over repositories that
 * share one unit of work, so each method stages changes and persists them with a single Commit.
 * Authorization rights come in as a client tree, are serialized to XML and stored per user or per
 * role. GetTableInfo merges a user's stored rights into the table metadata, and IsAuthorized reads
 * those merged flags. Image sets are grids of attachments addressed by 1-based Position within an
 * ImageSetId, and row operations shift positions by whole rows. Failures while writing user and
 * error logs are signalled to Elmah rather than thrown.
 */
using Staticlink.Cms.Database;
using Staticlink.Cms.Models;
using Staticlink.Net.Repositories;
using Staticlink.Net.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Trellis.Models;
using DataModel;
using Elmah;
using Microsoft.AspNet.Identity;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
        /// <summary>
        /// Walks the client tree as groups, then table or link nodes (told apart by addClass), then
        /// right nodes matched by title; unknown titles are ignored. It builds an
        /// AuthorizationModel, serializes it to XML and upserts the Authorization row for the user,
        /// or for the role when userProfileId is null, returning the row's Id read after Commit.
        /// </summary>
        public int SaveAuthorization(DynaTree dynaTree, bool inheritBaseAuthorization, string userProfileId, string roleId, string trellisUserName)
        {
            var authorizationModel = new AuthorizationModel();
            authorizationModel.InheritBaseAuthorization = inheritBaseAuthorization;
            authorizationModel.CmsGroups = new List<CmsGroup>();

            foreach (var groups in dynaTree.children)
            {
                var cmsGroup = new CmsGroup { Name = groups.title, Tables = new List<TableAuthorization>(), Links = new List<LinkAuthorization>() };
                // Counts shown tables plus shown links in this group, so a group with at least one
                // visible item appears in the menu.
                var numberOfShows = 0;

                // Only nodes tagged itemTable are tables; itemLink nodes are handled by the second
                // loop, and nodes with any other class are dropped.
                foreach (var tables in groups.children.Where(i => i.addClass.Equals("itemTable")))
                {
                    var tableAuthorization = new TableAuthorization { Name = tables.title };
                    foreach (var tableRights in tables.children)
                    {
                        switch (tableRights.title)
                        {
                            case "Add":
                                tableAuthorization.Add = tableRights.select;
                                break;
                            case "Delete":
                                tableAuthorization.Delete = tableRights.select;
                                break;
                            case "Edit":
                                tableAuthorization.Edit = tableRights.select;
                                break;
                            case "View":
                                tableAuthorization.View = tableRights.select;
                                break;
                            case "Show":
                                tableAuthorization.Show = tableRights.select;
                                if (tableAuthorization.Show) numberOfShows++;
                                break;
                            // The Columns node holds one child per column, each with its own Edit
                            // and Show right nodes.
                            case "Columns":
                                tableAuthorization.Columns = new List<ColumnAuthorization>();
                                foreach (var columns in tableRights.children)
                                {
                                    var columnAuthorization = new ColumnAuthorization { Name = columns.title };
                                    foreach (var columnRights in columns.children)
                                    {
                                        switch (columnRights.title)
                                        {
                                            case "Edit":
                                                columnAuthorization.Edit = columnRights.select;
                                                break;
                                            case "Show":
                                                columnAuthorization.Show = columnRights.select;
                                                break;
                                        }
                                    }

                                    tableAuthorization.Columns.Add(columnAuthorization);
                                }
                                break;
                        }
                    }

                    cmsGroup.Tables.Add(tableAuthorization);
                }

                foreach (var links in groups.children.Where(i => i.addClass.Equals("itemLink")))
                {
                    var linkAuthorization = new LinkAuthorization { Name = links.title };
                    foreach (var linkRights in links.children)
                    {
                        switch (linkRights.title)
                        {
                            case "Show":
                                linkAuthorization.Show = linkRights.select;
                                if (linkAuthorization.Show) numberOfShows++;
                                break;
                        }
                    }

                    cmsGroup.Links.Add(linkAuthorization);
                }

                // ShowInMenu is only ever set to true here; a group with no shown items keeps the
                // model's default.
                if (numberOfShows > 0) cmsGroup.ShowInMenu = true;

                authorizationModel.CmsGroups.Add(cmsGroup);
            }

            var xmlString = authorizationModel.XmlSerializeToString();
            // A non-null userProfileId selects the user's row and ignores roleId; otherwise the
            // row is looked up by role. SingleOrDefault throws if two rows match.
            var authorization = authorizationsRepository_.AsQueryable().SingleOrDefault(i => (userProfileId == null) ? i.RoleId == roleId : i.AspNetUserId == userProfileId);
            if (authorization == null)
            {
                // Only one of AspNetUserId and RoleId is meaningful for a new row, following the
                // same choice as the lookup above.
                authorization = new Authorization { CreatedOn = DateTime.Now, AspNetUserId = userProfileId, RoleId = roleId };
                authorizationsRepository_.Add(authorization);
            }

            authorization.UpdatedOn = DateTime.Now;
            authorization.UpdatedBy = trellisUserName;
            authorization.InheritBaseAuthorization = inheritBaseAuthorization;
            authorization.XmlData = xmlString;
            unitOfWork_.Commit();

            return authorization.Id;
        }

        /// <summary>
        /// Rebuilds the stored authorization from defaults and always sets
        /// InheritBaseAuthorization. For a user, each role's stored XML is merged into the
        /// defaults; for a role, the defaults are stored as they are. Returns the owner id only
        /// when a new row had to be created, and an empty string otherwise; if the user or role
        /// does not exist, nothing is written.
        /// </summary>
        public string ResetAuthorization(string trellisUserName, string userProfileId, string roleId)
        {
            Authorization authorization = null;
            var resetId = string.Empty;
            var authorizationModel = new AuthorizationModel { InheritBaseAuthorization = true };

            // userProfileId takes precedence; roleId is looked at only when no user id is given.
            if (userProfileId != null)
            {
                var aspNetUser = aspNetUsersRepository_.GetById(userProfileId);
                if (aspNetUser != null)
                {
                    authorizationModel.CmsGroups = cmsDatabase_.GetDefaultAuthorization();
                    foreach (var aspNetRole in aspNetUser.AspNetRoles)
                    {
                        // Only the first Authorization of each role is merged; a role without one,
                        // or whose XML does not deserialize to an AuthorizationModel, contributes
                        // nothing.
                        var authorizationObj = aspNetRole.Authorizations.FirstOrDefault();
                        if (authorizationObj != null)
                        {
                            var roleAuthorizationModel = Xml.XmlDeserializeFromString(authorizationObj.XmlData, typeof(AuthorizationModel)) as AuthorizationModel;
                            if (roleAuthorizationModel != null)
                            {
                                // The role's groups are passed first and the default groups
                                // second, so the result accumulates in
                                // authorizationModel.CmsGroups across all of the user's roles.
                                MergeAuthorizations(roleAuthorizationModel.CmsGroups, authorizationModel.CmsGroups);
                            }
                        }
                    }

                    authorization = authorizationsRepository_.SingleOrDefault(i => i.AspNetUserId == userProfileId);
                    if (authorization == null)
                    {
                        authorization = new Authorization { CreatedOn = DateTime.Now, AspNetUserId = userProfileId };
                        authorizationsRepository_.Add(authorization);
                        resetId = userProfileId;
                    }
                }
            }
            else if (roleId != null)
            {
                var aspNetRole = aspNetRolesRepository_.SingleOrDefault(i => i.Id == roleId);
                if (aspNetRole != null)
                {
                    authorizationModel.CmsGroups = cmsDatabase_.GetDefaultAuthorization();

                    authorization = authorizationsRepository_.SingleOrDefault(i => i.RoleId == roleId);
                    if (authorization == null)
                    {
                        authorization = new Authorization { CreatedOn = DateTime.Now, RoleId = roleId };
                        authorizationsRepository_.Add(authorization);
                        resetId = roleId;
                    }
                }
            }

            // authorization stays null when the user or role was not found, which skips the write
            // entirely.
            if (authorization != null)
            {
                authorization.UpdatedOn = DateTime.Now;
                authorization.UpdatedBy = trellisUserName;
                authorization.InheritBaseAuthorization = true;
                var xmlString = authorizationModel.XmlSerializeToString();
                authorization.XmlData = xmlString;

                unitOfWork_.Commit();
            }

            return resetId;
        }

        /// <summary>
        /// Removes the stored authorization of a user (found through the user's own Authorizations)
        /// or of a role (found through the repository). The returned id is empty unless the owner
        /// exists but has no authorization row, in which case the owner's id is returned and
        /// nothing is deleted.
        /// </summary>
        public string DeleteAuthorization(string trellisUserName, string userProfileId, string roleId)
        {
            Authorization authorization = null;
            var ownerId = string.Empty;

            if (userProfileId != null)
            {
                var aspNetUser = aspNetUsersRepository_.GetById(userProfileId);
                if (aspNetUser != null)
                {
                    authorization = aspNetUser.Authorizations.FirstOrDefault();
                    if (authorization == null)
                    {
                        ownerId = userProfileId;
                    }
                }
            }
            else if (roleId != null)
            {
                var aspNetRole = aspNetRolesRepository_.SingleOrDefault(i => i.Id == roleId);
                if (aspNetRole != null)
                {
                    authorization = authorizationsRepository_.SingleOrDefault(i => i.RoleId == roleId);
                    if (authorization == null)
                    {
                        ownerId = roleId;
                    }
                }
            }

            if (authorization != null)
            {
                authorizationsRepository_.Delete(authorization);
                unitOfWork_.Commit();
            }

            return ownerId;
        }

        /// <summary>
        /// Loads the table's metadata and overlays the user's effective rights on it. The match
        /// uses tableInfo.TableName, not the name passed in, so both must resolve to the same
        /// configured table.
        /// </summary>
        private TableInfo GetTableInfo(string tableName, string userProfileId)
        {
            var tableInfo = cmsDatabase_.GetTableInfo(tableName);
            var effectiveTableName = tableInfo.TableName;

            var authUserInfo = GetUserAuthorization(userProfileId);
            var tableAuth = authUserInfo.CmsGroups.Where(i => i.Tables != null).SelectMany(i => i.Tables).Where(j => j.Name.Equals(effectiveTableName)).FirstOrDefault();

            tableInfo.HasAdd = tableAuth.Add;
            tableInfo.HasDelete = tableAuth.Delete;
            tableInfo.HasEdit = tableAuth.Edit;
            tableInfo.HasView = tableAuth.View;
            // The authorization column stays on only if the table already allows it and the user
            // holds the Trellis role.
            tableInfo.HasAuthorization = tableInfo.HasAuthorization && authUserInfo.HasRoleTrellis;

            // Counts the action columns the grid renders; Add is not counted because it is not a
            // per-row column. Example: View and Edit true, Delete false, authorization on gives 3,
            // and with 5 header titles TotalTableColumns is 8.
            tableInfo.TotalCrudColumns = 0;
            if (tableInfo.HasView) tableInfo.TotalCrudColumns++;
            if (tableInfo.HasEdit) tableInfo.TotalCrudColumns++;
            if (tableInfo.HasDelete) tableInfo.TotalCrudColumns++;
            if (tableInfo.HasAuthorization) tableInfo.TotalCrudColumns++;

            tableInfo.TotalHeaderColumns = tableInfo.HeaderTitles.Count;
            tableInfo.TotalTableColumns = tableInfo.TotalCrudColumns + tableInfo.TotalHeaderColumns;

            // Column rights whose names match no column in the table metadata are skipped; columns
            // with no stored right keep their metadata values.
            foreach (var column in tableAuth.Columns)
            {
                var columnInfo = tableInfo.Columns.SingleOrDefault(i => i.Name.Equals(column.Name));
                if (columnInfo != null)
                {
                    columnInfo.Editable = column.Edit;
                    columnInfo.ShowInEditView = column.Show;
                }
            }

            return tableInfo;
        }

        /// <summary>
        /// Recomputes the table info on every call; any right other than Add, Delete, Edit or View
        /// yields false.
        /// </summary>
        public bool IsAuthorized(string tableName, string userProfileId, Rights right, string column = "")
        {
            var tableInfo = GetTableInfo(tableName, userProfileId);
            switch (right)
            {
                case Rights.Add:
                    return tableInfo.HasAdd;
                case Rights.Delete:
                    return tableInfo.HasDelete;
                case Rights.Edit:
                    return tableInfo.HasEdit;
                case Rights.View:
                    return tableInfo.HasView;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Writes a login-style log row and returns its Id. An empty userId writes nothing and
        /// returns 0.
        /// </summary>
        public int LogTrellisUser(string ipAddress, string userId, LogMessages logMessage)
        {
            var id = 0;
            if (!string.IsNullOrEmpty(userId))
            {
                try
                {
                    var userLog = new TrellisUserLog
                    {
                        State = 0,
                        CreatedOn = DateTime.Now,
                        UpdatedOn = DateTime.Now,
                        UpdatedBy = "System",
                        IpAddress = ipAddress,
                        AspNetUserId = userId,
                        LogMessageId = (int)logMessage
                    };

                    trellisUserLogsRepository_.Add(userLog);
                    unitOfWork_.Commit();

                    // Read after Commit so the returned value is the id of the stored row.
                    id = userLog.Id;
                }
                catch (Exception ex)
                {
                    ErrorSignal.FromCurrentContext().Raise(ex);
                }
            }

            return id;
        }

        /// <summary>
        /// Records a text entry with the caller's IP address; as above, failures go to Elmah and
        /// are not rethrown.
        /// </summary>
        public void LogErrorUser(string ipAddress, string logText)
        {
            try
            {
                var errorLog = new ErrorUserLog
                {
                    State = 0,
                    CreatedOn = DateTime.Now,
                    UpdatedOn = DateTime.Now,
                    UpdatedBy = "System",
                    IpAddress = ipAddress,
                    LogText = logText
                };

                errorUserLogsRepository_.Add(errorLog);
                unitOfWork_.Commit();
            }
            catch (Exception ex)
            {
                ErrorSignal.FromCurrentContext().Raise(ex);
            }
        }

        /// <summary>
        /// Finds the newsletter configured on the table by exact, case-sensitive name; the result
        /// is null when none matches.
        /// </summary>
        public NewsletterInfo GetNewsletterInfo(string tableName, string newsletterName)
        {
            var tableInfo = cmsDatabase_.GetTableInfo(tableName);
            var newsletterInfo = tableInfo.Newsletters.FirstOrDefault(i => i.Name.Equals(newsletterName));

            if (newsletterInfo != null) return newsletterInfo;

            return null;
        }

        /// <summary>
        /// Deletes orphaned image files in three passes: the root directory, its thumbs folder (not
        /// recursed) and its cache folder including all subfolders. The attachment query is shared
        /// by all passes, and the returned list holds the full path of every deleted file.
        /// </summary>
        public IList<string> CleanImagesDirectory(string directoryPath)
        {
            var resultList = new List<string>();
            var tableDictionary = cmsDatabase_.GetShortTableInfoDictionary();
            var queryable = attachmentsRepository_.AsQueryable();

            CleanDirectory(tableDictionary, queryable, directoryPath, resultList);
            // Paths are joined with a backslash, so the thumbs and cache folders are expected as
            // Windows subdirectories of directoryPath.
            CleanDirectory(tableDictionary, queryable, directoryPath + @"\thumbs", resultList);
            CleanDirectory(tableDictionary, queryable, directoryPath + @"\cache", resultList, true);

            return resultList;
        }

        private void CleanDirectory(IDictionary<string, ShortTableInfo> tableDictionary, 
            IQueryable<Attachment> queryable, string directoryPath, IList<string> resultList, bool recurse = false)
        {
            if (Directory.Exists(directoryPath))
            {
                // Group 1 greedily takes the path up to a backslash, and group 2 lazily takes the
                // table name before the first "-digits-digits-" run. Example:
                // C:\img\news-12-3-photo.jpg yields table name news.
                var pattern = @"(.*)\\(.*?)-([0-9]+?)-([0-9]+?)-(.*)"; // validate filename tablename-primarykey-primarykey
                foreach (var file in Directory.EnumerateFiles(directoryPath))
                {
                    var match = Regex.Match(file, pattern);
                    // Files whose names do not fit the pattern, or whose table is not in the
                    // dictionary, are always kept.
                    if (match.Success)
                    {
                        var tableName = match.Groups[2].Value;

                        if (tableDictionary.ContainsKey(tableName))
                        {
                            // Matches against the bare file name, since attachment Name holds
                            // names without a directory; a file with no attachment row of that
                            // name is deleted.
                            if (queryable.Where("Name == @0", Path.GetFileName(file)).FirstOrDefault() == null)
                            {
                                resultList.Add(file);
                                File.Delete(file);
                            }
                        }
                    }
                }

                // Only the cache pass recurses, and each nested call also recurses, so the whole
                // cache tree is scanned.
                if (recurse)
                {
                    foreach (var innerDirPath in Directory.GetDirectories(directoryPath))
                    {
                        CleanDirectory(tableDictionary, queryable, innerDirPath, resultList, true);
                    }
                }
            }
        }

        /// <summary>
        /// Pages the directory's files newest first by last write time; page is zero-based, so page
        /// 2 with pageSize 10 skips 20 files. A missing directory gives an empty list.
        /// </summary>
        public IList<string> GetImageSetFiles(string imageSetDir, int imageSetId, int page, int pageSize)
        {
            var resultList = new List<string>();
            if (Directory.Exists(imageSetDir))
            {
                var directoryInfo = new DirectoryInfo(imageSetDir);
                foreach (var file in directoryInfo.EnumerateFiles().OrderByDescending(i => i.LastWriteTime).Skip(page * pageSize).Take(pageSize).Select(i => i.Name))
                {
                    resultList.Add(file);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Positions are 1-based, so page 0 with pageSize 12 gives minPosition 1 and maxPosition
        /// 13, selecting positions 1 to 12. Empty slots produce no entry, so the list can be
        /// shorter than pageSize.
        /// </summary>
        public ImageSetGridViewModel GetImageSetGridViewModel(int imageSetId, int page, int pageSize, int columns)
        {
            var minPosition = (page * pageSize) + 1;
            var maxPosition = minPosition + pageSize;

            var queryable = attachmentsRepository_.AsQueryable().Where(i => i.ImageSetId == imageSetId && i.Position >= minPosition && i.Position < maxPosition).OrderBy(i => i.Position);
            // Missing crop values are returned as 0, and Position is returned as text.
            var attachments = queryable.Select(i => new AttachmentInfo {Position = i.Position.ToString(),Name = i.Name,
                Description = i.Description, CropX = i.CropX ?? 0, CropY = i.CropY ?? 0, CropWidth = i.CropWidth ?? 0,
                CropHeight = i.CropHeight ?? 0, OriginalName = i.OriginalName}).ToList();

            return new ImageSetGridViewModel { ImageSetId = imageSetId, Columns = columns, Page = page, PageSize = pageSize, Attachments = attachments };
        }

        /// <summary>
        /// Upserts the attachment in one grid slot, identified by set and position; an existing
        /// slot has its file names overwritten.
        /// </summary>
        public void SaveImageSetAttachment(int imageSetId, string fileName, string attachmentFileName, int position)
        {
            var attachment = attachmentsRepository_.AsQueryable().Where(i => i.ImageSetId == imageSetId && i.Position == position).FirstOrDefault();
            if (attachment == null)
            {
                attachment = new Attachment { Position = (short)position, ImageSetId = imageSetId };
                attachmentsRepository_.Add(attachment);
            }

            attachment.OriginalName = fileName;
            attachment.Name = attachmentFileName;

            unitOfWork_.Commit();
        }

        /// <summary>
        /// Swaps two slots. If the drop slot is empty, the dragged attachment simply moves there;
        /// if the drag slot is empty, nothing changes.
        /// </summary>
        public void DropGridFile(int imageSetId, int dragPosition, int dropPosition)
        {
            var queryable = attachmentsRepository_.AsQueryable();
            var dragAttachment = queryable.Where(i => i.ImageSetId == imageSetId && i.Position == dragPosition).FirstOrDefault();
            if (dragAttachment != null)
            {
                var dropAttachment = queryable.Where(i => i.ImageSetId == imageSetId && i.Position == dropPosition).FirstOrDefault();
                if (dropAttachment != null)
                {
                    // Both positions are changed before a single Commit, so the swap is persisted
                    // together.
                    dropAttachment.Position = (short)dragPosition;
                }

                dragAttachment.Position = (short)dropPosition;
                unitOfWork_.Commit();
            }
        }

        public void DeleteGridFile(int imageSetId, int position)
        {
            var attachment = attachmentsRepository_.AsQueryable().Where(i => i.ImageSetId == imageSetId && i.Position == position).FirstOrDefault();
            if (attachment != null)
            {
                attachmentsRepository_.Delete(attachment);
                unitOfWork_.Commit();
            }
        }

        /// <summary>
        /// Inserts an empty row before the row that holds position by shifting every later
        /// attachment down one row. Example: position 7 with 3 columns gives 6, floor(6/3)*3 = 6,
        /// so positions 7 and up move by 3 and slots 7 to 9 become empty.
        /// </summary>
        public void ImageSetGridAddRow(int imageSetId, int position, int gridColumns)
        {
            // Converts the 1-based position to 0-based so that the floor lands on the end of the
            // previous row.
            position = position - 1;
            var gridPosition = (int)Math.Floor((double)position / gridColumns) * gridColumns;

            var queryable = attachmentsRepository_.AsQueryable().Where(i => i.ImageSetId == imageSetId && i.Position > gridPosition);
            var gridColumnsAsShort = (short)gridColumns;
            foreach (var attachment in queryable)
            {
                attachment.Position = (short)(attachment.Position + gridColumnsAsShort);
            }
            unitOfWork_.Commit();
        }

        /// <summary>
        /// Deletes every attachment in the row holding position and moves later rows up by one row.
        /// Example: position 7 with 3 columns gives start 6 and end ceil(7/3)*3 = 9, so positions 7
        /// to 9 are deleted and position 10 becomes 7.
        /// </summary>
        public void ImageSetGridDeleteRow(int imageSetId, int position, int gridColumns, string imageDir, string cacheDir)
        {
            var startGridPosition = (int)Math.Floor((double)(position - 1) / gridColumns) * gridColumns;
            var endGridPosition = (int)Math.Ceiling((double)position / gridColumns) * gridColumns;
            var queryable = attachmentsRepository_.AsQueryable();

            // ToList loads the row's attachments before any deletion, so the query is not
            // enumerated while attachments are being removed. Each one is handed to
            // DeleteAttachment together with the image and cache directories.
            foreach (var attachment in queryable.Where(i => i.ImageSetId == imageSetId && i.Position > startGridPosition && i.Position <= endGridPosition).ToList())
            {
                DeleteAttachment(attachment, imageDir, cacheDir);
            }

            // A fresh query is run for the shift; it uses the same end bound, so only attachments
            // past the deleted row move.
            queryable = attachmentsRepository_.AsQueryable().Where(i => i.ImageSetId == imageSetId && i.Position > endGridPosition);
            var gridColumnsAsShort = (short)gridColumns;
            foreach (var attachment in queryable)
            {
                attachment.Position = (short)(attachment.Position - gridColumnsAsShort);
                this.unitOfWork_.ModifyState(attachment);
            }
            unitOfWork_.Commit();
        }

        /// <summary>
        /// Returns null when the slot has no attachment, and an empty string when the attachment
        /// has no description, so callers can tell the two cases apart.
        /// </summary>
        public string GetImageSetImageDescription(int imageSetId, int position)
        {
            var attachment = attachmentsRepository_.AsQueryable().Where(i => i.ImageSetId == imageSetId && i.Position == position).FirstOrDefault();
            if (attachment != null)
            {
                if (attachment.Description != null) return attachment.Description;
                else return string.Empty;
            }

            return null;
        }

        /// <summary>
        /// Returns null on success and an error message text when the slot has no attachment, in
        /// which case nothing is saved.
        /// </summary>
        public string SaveImageSetImageDescription(int imageSetId, int position, string description)
        {
            var attachment = attachmentsRepository_.AsQueryable().Where(i => i.ImageSetId == imageSetId && i.Position == position).FirstOrDefault();
            if (attachment != null)
            {
                attachment.Description = description;
                unitOfWork_.Commit();
                return null;
            }

            return "Fout: afbeelding niet gevonden, omschrijving is niet opgeslagen.";
        }

        /// <summary>
        /// Uses the same row bounds as ImageSetGridDeleteRow: with 3 columns, position 5 covers
        /// slots 4 to 6. The result is true when none of those slots holds an attachment.
        /// </summary>
        public bool ImageSetGridIsRowEmpty(int imageSetId, int position, int gridColumns)
        {
            var startGridPosition = (int)Math.Floor((double)(position - 1) / gridColumns) * gridColumns;
            var endGridPosition = (int)Math.Ceiling((double)position / gridColumns) * gridColumns;

            var exists = attachmentsRepository_.AsQueryable().Any(i => i.ImageSetId == imageSetId && i.Position > startGridPosition && i.Position <= endGridPosition);
            return !exists;
        }
    }
}
