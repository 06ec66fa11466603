using System.Web;
using System.Web.Mvc;
using System.Data.SqlClient;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel.DataAnnotations;
using Staticlink.Extensions;
using Staticlink.Net.Repositories;
using Staticlink.Cms.Repositories;
using Trellis.Code;
using Trellis.Services;

namespace Trellis.Models
{
    public class TrellisConstants
    {
        public const string ImageDir = "~/site/images";
        public const string SecureImageDir = "~/secure/images";
        public const string AdminDir = "~/Areas/Admin";
        public const string DefaultAttachmentImage = "~/Areas/Admin/Content/Images/paperclip.png";
        public const int DefaultImageMaxWidth = 1000;
        public const int LargeImageSize = 1000000; /* 1 MB */
        public const string ImageSetTableName = "ImageSets";
        public const string ImageSetTableSingleName = "ImageSet";
        /// <summary>
        /// Resolves to "~/site/images/imagesets", so moving ImageDir moves image sets with it.
        /// </summary>
        public const string ImageSetsDir = ImageDir + "/imagesets";
        /// <summary>
        /// Written as a regular expression character class body; keep it in step with the client
        /// scripts named beside it.
        /// </summary>
        public const string ValidImageChars = "a-zA-Z0-9-()";//sync with images.js and ui.js
        public const int ImageSetThumbWidth = 43;
        /// <summary>
        /// Beyond this many numbered copies of one name, uploads get a changed filename instead of
        /// a higher number.
        /// </summary>
        public const int MaxFileIncrementNumber = 1000; /* Number of files with the same name on the server the application will help with before resorting to change the filename */
    }
}
