/*
 * Rows and attachments of CMS tables are edited by name. A table name picks the unit of work's
 * "<name>Repository" property by reflection, and rows are then loaded, changed and deleted through
 * dynamic calls before unitOfWork_.Commit(). Attachments are found by a key column "<single
 * name>Id" on Attachment plus a position, built into Dynamic LINQ string predicates once
 * AttachmentKeyName has confirmed the column exists. Deleting an attachment removes its record
 * first, then the image file, its thumbnail and any cached copies.
 */
using Elmah;
using System;
using System.Collections.Generic;
using System.Linq;
using Valdero.Cms.Database;
using DataModel;
using Valdero.Cms.Caching;
using Trellis.Models;
using System.Linq.Dynamic;
using System.Web;
using System.IO;
using System.Web.Hosting;
using Valdero.Cms;
using Valdero.Cms.Models;
using Valdero.Data;
using Valdero.Data.Facility;
using Valdero.Net.Images;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
        /// <summary>
        /// For each checkbox group, the row's collection property named by ReferenceTableName is
        /// edited in place. Checked items are added only if absent and unchecked ones are removed
        /// only if present, so resubmitting the same state changes nothing. The method returns 0 in
        /// every case.
        /// </summary>
        public int UpdateCheckboxes(object id, string tableName, string tableSingleName, IList<Checkbox> Checkboxes)
        {
            dynamic repository = unitOfWork_.GetType().GetProperty(tableName + "Repository").GetValue(unitOfWork_, null);
            var table = repository.GetById(id);

            foreach (var checkbox in Checkboxes)
            {
                // The collection and the reference repository are both found by the same reference
                // table name, so the row's property and the unit of work's repository must share
                // that name.
                var initialCheckboxIds = table.GetType().GetProperty(checkbox.ReferenceTableName).GetValue(table, null);
                dynamic checkboxRepository = unitOfWork_.GetType().GetProperty(checkbox.ReferenceTableName + "Repository").GetValue(unitOfWork_, null);

                foreach (var item in checkbox.CheckboxItems)
                {
                    // Each item's entity is loaded even when it is unchecked, because Remove needs
                    // the entity and not just its key.
                    var value = checkboxRepository.GetById(item.Key);
                    if (item.Value.Checked)
                    {
                        if (!initialCheckboxIds.Contains(value))
                            initialCheckboxIds.Add(value);
                    }
                    else
                    {
                        if (initialCheckboxIds.Contains(value))
                            initialCheckboxIds.Remove(value);
                    }
                    
                }
            }

            // One commit after all groups, so every checkbox change is saved together.
            unitOfWork_.Commit();

            return 0;
        }

        /// <summary>
        /// Loads the row by id through the repository named after the table, deletes it and
        /// commits; the method returns 0 in every case.
        /// </summary>
        public int DeleteRow(object Id, string tableName)
        {
            dynamic repository = unitOfWork_.GetType().GetProperty(tableName + "Repository").GetValue(unitOfWork_, null);
            var table = repository.GetById(Id);
            repository.Delete(table);
            unitOfWork_.Commit();
            return 0;
        }

        /// <summary>
        /// Turns a single table name into the Attachment key property, for example "Page" into
        /// "PageId", and throws ArgumentException when Attachment has no such property. Only a
        /// confirmed property name reaches the string predicates below.
        /// </summary>
        private static string AttachmentKeyName(string tableSingleName)
        {
            var property = typeof(Attachment).GetProperty(tableSingleName + "Id");
            if (property == null)
                throw new ArgumentException("Unknown table name.", "tableSingleName");
            return property.Name;
        }

        public int DeleteAttachment(int id, int position, string tableName, string tableSingleName, string imageDir, string cacheDir)
        {
            // With tableSingleName "Page", id 7 and position 2, the predicate reads "PageId == 7
            // && Position == 2"; id and position are ints, so only the checked key name comes from
            // text.
            var attachment = attachmentsRepository_.AsQueryable().Where(AttachmentKeyName(tableSingleName) + " == " + id + " && Position == " + position).FirstOrDefault();
            if (attachment != null)
            {
                // The private overload already commits; this second commit follows it.
                DeleteAttachment(attachment, imageDir, cacheDir);
                unitOfWork_.Commit();
            }

            return 0;
        }

        /// <summary>
        /// The record is deleted and committed before any file is touched, so if the commit fails
        /// no files are removed. Any exception, including one from a file delete, is reported to
        /// Elmah and swallowed, so the caller never sees the failure.
        /// </summary>
        private void DeleteAttachment(Attachment attachment, string imageDir, string cacheDir)
        {
            // The image sits directly in imageDir and its thumbnail in a "thumbs" subfolder, both
            // named after the stored file name.
            string file = string.Format("{0}\\{1}", imageDir, attachment.Name);
            string thumb = string.Format("{0}\\thumbs\\{1}", imageDir, attachment.Name);

            try
            {
                attachmentsRepository_.Delete(attachment);
                unitOfWork_.Commit();

                if (File.Exists(file))
                {
                    File.Delete(file);
                }

                if (File.Exists(thumb))
                {
                    File.Delete(thumb);
                }

                // imageDir and cacheDir are joined with no separator, so cacheDir must carry its
                // own leading separator.
                DeleteCachedFile(imageDir + cacheDir, attachment.Name);
            }
            catch (Exception ex)
            {
                ErrorSignal.FromCurrentContext().Raise(new Exception(ex.ToString()));
            }
        }

        /// <summary>
        /// Maps a MIME-like type to "Image", "Video" or "Generic" (for example, "image/png" gives
        /// "Image") and compares it with the configured type of the 1-based attachment slot. If
        /// position is beyond the configured slots, no check runs and the freshly built ValidInfo
        /// is returned unchanged.
        /// </summary>
        public ValidInfo CheckAttachmentType(string tableName, int position, string checkType)
        {
            string type;

            if (checkType.StartsWith("image"))
            {
                type = "Image";
            }
            else if (checkType.StartsWith("video"))
            {
                type = "Video";
            }
            else
            {
                type = "Generic";
            }

            var validationInfo = new ValidInfo();
            var tableInfo = cmsDatabase_.GetTableInfo(tableName);

            if (tableInfo.Attachments.Count >= position)
            {
                if (tableInfo.Attachments[position - 1].Type.Equals(type))
                {
                    validationInfo.IsValid = true;
                }
                else
                {
                    validationInfo.IsValid = false;
                    // The Dutch message names both the found and the expected type.
                    validationInfo.ErrorMessage = string.Format("Onjuist type '{0}' voor deze bijlage, verwacht type '{1}'!", type, tableInfo.Attachments[position - 1].Type);
                }
            }

            return validationInfo;
        }

        /// <summary>
        /// Upsert by key and position. A missing attachment is created with its key set by
        /// reflection; an existing one gets the new names, and its crop values are reset to 0 so
        /// the earlier file's crop is not reused. The earlier file on disk is not touched here.
        /// Returns Added or Updated to say which path ran.
        /// </summary>
        public AddAttachmentResult AddAttachment(int id, int position, string originalName, string fileName, string tableName, string tableSingleName)
        {
            AddAttachmentResult result;
            var attachment = attachmentsRepository_.AsQueryable().Where(AttachmentKeyName(tableSingleName) + " == " + id + " && Position == " + position).FirstOrDefault();
            if (attachment == null)
            {
                var newAttachment = new Attachment
                {
                    Position = (short)position,
                    OriginalName = originalName,
                    Name = fileName
                };
                newAttachment.GetType().GetProperty(tableSingleName + "Id").SetValue(newAttachment, id);
                attachmentsRepository_.Add(newAttachment);
                unitOfWork_.Commit();
                result = AddAttachmentResult.Added;
            }
            else
            {
                attachment.Name = fileName;
                attachment.OriginalName = originalName;
                attachment.CropHeight = 0;
                attachment.CropWidth = 0;
                attachment.CropX = 0;
                attachment.CropY = 0;
                unitOfWork_.Commit();
                result = AddAttachmentResult.Updated;
            }

            return result;
        }

        /// <summary>
        /// Stores the crop rectangle when the attachment exists; returns true even when none is
        /// found.
        /// </summary>
        public bool SetImageConstraints(int id, int position, short cropX, short cropY, short cropWidth, short cropHeight, string tableName, string tableSingleName)
        {
            var attachment = attachmentsRepository_.AsQueryable().Where(AttachmentKeyName(tableSingleName) + " == " + id + " && Position == " + position).FirstOrDefault();
            if (attachment != null)
            {
                attachment.CropX = cropX;
                attachment.CropY = cropY;
                attachment.CropWidth = cropWidth;
                attachment.CropHeight = cropHeight;
                unitOfWork_.Commit();
            }

            return true;
        }


        /// <summary>
        /// Clears the crop values, commits, and then has Images.AddBorder change the file in
        /// baseDir. Returns true whether or not an attachment was found.
        /// </summary>
        public bool SetImageBorders(int id, int position, string color, int percentage, string tableName, string tableSingleName, string baseDir)
        {
            var attachment = attachmentsRepository_.AsQueryable().Where(AttachmentKeyName(tableSingleName) + " == " + id + " && Position == " + position).FirstOrDefault();
            if (attachment != null)
            {
                attachment.CropX = 0;
                attachment.CropY = 0;
                attachment.CropWidth = 0;
                attachment.CropHeight = 0;
                unitOfWork_.Commit();

                Images.AddBorder(baseDir, attachment.Name, color, percentage);
            }

            return true;
        }

        /// <summary>
        /// Returns null when there is no attachment; null crop columns come back as 0.
        /// </summary>
        public AttachmentInfo GetImageConstraints(int id, int position, string tableName, string tableSingleName)
        {
            var attachment = attachmentsRepository_.AsQueryable().Where(AttachmentKeyName(tableSingleName) + " == " + id + " && Position == " + position).FirstOrDefault();
            if (attachment != null)
            {
                return new AttachmentInfo
                {
                    CropX = attachment.CropX ?? 0,
                    CropY = attachment.CropY ?? 0,
                    CropWidth = attachment.CropWidth ?? 0,
                    CropHeight = attachment.CropHeight ?? 0
                };
            }
            return null;
        }

        /// <summary>
        /// Looks up by stored file name rather than by key; SingleOrDefault throws if two
        /// attachments share that name.
        /// </summary>
        public AttachmentInfo GetAttachmentInfo(string filename)
        {
            var attachment = attachmentsRepository_.AsQueryable().SingleOrDefault(i => i.Name.Equals(filename));

            if (attachment != null)
            {
                return new AttachmentInfo
                {
                    CropHeight = attachment.CropHeight ?? 0,
                    CropWidth = attachment.CropWidth ?? 0,
                    CropX = attachment.CropX ?? 0,
                    CropY = attachment.CropY ?? 0,
                    Description = attachment.Description,
                    Id = attachment.Id,
                    Name = attachment.Name,
                    OriginalName = attachment.OriginalName,
                };
            }

            return null;

        }

        /// <summary>
        /// Deletes every file with this exact name in baseDir and all its subdirectories. A name
        /// containing '*' is rejected so it cannot match other files. Returns false if the
        /// directory is missing, the name is empty or has '*', or a delete fails; files deleted
        /// before that failure stay deleted.
        /// </summary>
        public bool DeleteCachedFile(string baseDir, string filename)
        {
            if (Directory.Exists(baseDir) && filename.Length > 0 && !filename.Contains('*'))
            {
                try
                {
                    Directory.GetFiles(baseDir, filename, SearchOption.AllDirectories).ToList().ForEach(file =>
                    {
                        File.Delete(file);
                    });
                }
                catch (Exception ex)
                {
                    ErrorSignal.FromCurrentContext().Raise(ex);
                    return false;
                }
            }
            else
                return false;

            return true;
        }

        public string GetViewType(String tableName, int viewId, String userProfileId)
        {
            // Returns null when the user's table info has no view with this id.
            return GetTableInfo(tableName, userProfileId).Views.Where(i => i.Id == viewId).Select(i => i.Type).FirstOrDefault();
        }

        /// <summary>
        /// SortPosition follows the order of RowIds, starting at 1: RowIds [9, 4] gives row 9
        /// position 1 and row 4 position 2.
        /// </summary>
        public bool SortTable(SortTableInfo sortTableInfo)
        {
            dynamic repository = unitOfWork_.GetType().GetProperty(sortTableInfo.TableName + "Repository").GetValue(unitOfWork_, null);
            int i = 1;
            foreach (int id in sortTableInfo.RowIds)
            {
                var row = repository.GetById(id);
                row.SortPosition = i++;
            }
            unitOfWork_.Commit();

            return true;
        }

        public bool SortAttachments(SortAttachmentsInfo sortAttachmentsInfo)
        {
            // Dynamic LINQ treats the single "=" here as equality, selecting every attachment of
            // the row.
            var attachments = attachmentsRepository_.AsQueryable().Where(AttachmentKeyName(sortAttachmentsInfo.TableSingleName) + "  = " + sortAttachmentsInfo.Id).OrderBy(i => i.Position).ToList();

            foreach (var attachment in attachments)
            {
                // Positions lists old positions in their new order, and each attachment takes the
                // 1-based index of its old position. With [3, 1, 2], old 3 becomes 1, old 1
                // becomes 2 and old 2 becomes 3; an old position missing from the list gets -1 + 1
                // = 0.
                attachment.Position = (short)(sortAttachmentsInfo.Positions.FindIndex(j => j == attachment.Position) + 1);
            }

            unitOfWork_.Commit();

            return true;
        }
    }
}
