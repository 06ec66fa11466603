/*
 * Declares the CMS back-end contract: building summary, tree and table view models, saving and
 * deleting rows, managing attachments and image-set grid files, reading and editing authorization,
 * logging users, and creating or updating the database. Only signatures appear here, so all
 * behaviour comes from an implementation. Tables are addressed by name, often paired with a
 * singular name. Many calls carry a userProfileId alongside the table name.
 */
using System.Collections.Generic;
using Staticlink.Cms.Models;
using Trellis.Models;

namespace Trellis.Services
{
    public interface ICmsService
    {
        int UpdateCheckboxes(object id, string tableName, string tableSingleName, IList<Checkbox> Checkboxes);
 
        /// <summary>
        /// The AddAttachmentResult return lets callers tell the Added, Updated and Error outcomes
        /// apart.
        /// </summary>
        AddAttachmentResult AddAttachment(int id, int position, string originalName, string fileName, string tableName, string tableSingleName);
        ValidInfo CheckAttachmentType(string tableName, int position, string checkType);
        IList<string> CleanImagesDirectory(string directoryPath);

        bool CreateDatabase();

        /// <summary>
        /// Callers pass the image and cache directories explicitly, so the method works against
        /// whatever locations the caller supplies.
        /// </summary>
        int DeleteAttachment(int id, int position, string tableName, string tableSingleName, string imageDir, string cacheDir);
        bool DeleteCachedFile(string baseDir, string filename);
        void DeleteGridFile(int imageSetId, int position);
        int DeleteRow(object Id, string tableName);
        /// <summary>
        /// Takes both the dragged-from and dropped-on positions within one image set.
        /// </summary>
        void DropGridFile(int imageSetId, int dragPosition, int dropPosition);

        AttachmentInfo GetAttachmentInfo(string filename);
        string GetColumnValue(object item, string columnNames, TableInfo tableInfo);
        AttachmentInfo GetImageConstraints(int id, int position, string tableName, string tableSingleName);
        IList<string> GetImageSetFiles(string imageSetDir, int imageSetId, int page, int pageSize);
        ImageSetGridViewModel GetImageSetGridViewModel(int imageSetId, int page, int pageSize, int columns);
        string GetImageSetImageDescription(int imageSetId, int position);
        
        CmsViewModel GetMainCmsViewModel(string userProfileId);
        NewsletterInfo GetNewsletterInfo(string tableName, string newsletterName);
        void GetReferenceTable(ReferenceTableModel referenceTable, string userProfileId);
        SummaryViewModel GetSummaryViewModel(string tableName, int viewId, int pageIndex, int pageSize, string sortColumnName, string sortColumnDirection, string filter, bool isFilterChildRows, string userProfileId);
        /// <summary>
        /// Returns object rather than a typed view model, so callers that need specific members
        /// must cast.
        /// </summary>
        object GetTableViewModel(string tableName, string tableSingleName, object id, string userProfileId);
        TreeViewModel GetTreeViewModel(string tableName, int viewId, int pageIndex, int pageSize, string userProfileId);
        string GetViewType(string tableName, int viewId, string userProfileId);

        /// <summary>
        /// ImageSetGridAddRow, ImageSetGridDeleteRow and ImageSetGridIsRowEmpty all take the same
        /// imageSetId, position and gridColumns triple, and the delete also needs the image and
        /// cache directories.
        /// </summary>
        void ImageSetGridAddRow(int imageSetId, int position, int gridColumns);
        void ImageSetGridDeleteRow(int imageSetId, int position, int gridColumns, string imageDir, string cacheDir);
        bool ImageSetGridIsRowEmpty(int imageSetId, int position, int gridColumns);

        /// <summary>
        /// The column parameter has a default value, so callers may omit it for checks that do not
        /// name a column.
        /// </summary>
        bool IsAuthorized(string tableName, string userProfileId, Rights right, string column = "");

        void LogErrorUser(string ipAddress, string logText);
        int LogTrellisUser(string ipAddress, string userId, LogMessages logMessage);

        void SaveImageSetAttachment(int imageSetId, string fileName, string attachmentFileName, int position);
        string SaveImageSetImageDescription(int imageSetId, int position, string description);
        object SaveRow(object row, string tableName, IList<AttachmentFields> attachmentFields, string userProfileId);

        bool SetImageBorders(int id, int position, string color, int percentage, string tableName, string tableSingleName, string baseDir);
        bool SetImageConstraints(int id, int position, short cropX, short cropY, short cropWidth, short cropHeight, string tableName, string tableSingleName);

        bool SortAttachments(SortAttachmentsInfo sortAttachmentsInfo);

        bool SortTable(SortTableInfo sortTableInfo);

        bool UpdateDatabase();

        #region Authorization
        /// <summary>
        /// Unlike the other authorization members, userProfileId is typed object here instead of
        /// string.
        /// </summary>
        AuthUserViewModel GetUserAuthorization(object userProfileId);
        AuthRoleViewModel GetRoleAuthorization(string roleId);
        /// <summary>
        /// ResetAuthorization and DeleteAuthorization take the same three parameters and both
        /// return a string.
        /// </summary>
        string ResetAuthorization(string trellisUserName, string userProfileId, string roleId);
        int SaveAuthorization(DynaTree dynaTree, bool inheritBaseAuthorization, string userProfileId, string roleId, string trellisUserName);
        string DeleteAuthorization(string trellisUserName, string userProfileId, string roleId);
        #endregion
    }
}
