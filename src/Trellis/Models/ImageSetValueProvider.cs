/*
 * Defines plain data holders for image set views, with no logic of their own. One holds a single
 * attachment's original and stored file names and its position. Another holds a paged grid of
 * AttachmentInfo items shown in a set number of columns. The last holds source and thumbnail
 * directories with a list of file paths.
 */
using System.Web;
using System.Web.Mvc;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq;
using System.Data.SqlClient;
using MimeTypes;
using Staticlink.Cms.Models;
using Staticlink.Cms.Repositories;
using Staticlink.Cms.Extensions;
using Staticlink.Extensions;
using Trellis.Services;
using Trellis.Models;
using Staticlink.Net.Repositories;
using DataModel;

namespace Trellis.Models
{
    public class ImageSetGridAttachmentViewModel
    {
        public int ImageSetId { get; set; }
        public string OriginalName { get; set; }
        public string FileName { get; set; }
        public int Position { get; set; }
    }

    public class ImageSetGridViewModel
    {
        public int ImageSetId { get; set; }
        public int Columns { get; set; }
        /// <summary>
        /// Page and PageSize are stored as given; nothing here checks their range or whether paging
        /// starts at zero or one.
        /// </summary>
        public int Page { get; set; }
        public int PageSize { get; set; }
        public List<AttachmentInfo> Attachments { get; set; } 
    }

    public class ImageSetThumbsViewModel
    {
        public string SourceDir { get; set; }
        public string ThumbDir { get; set; }
        public IList<string> Filepaths { get; set; }
    }
}
