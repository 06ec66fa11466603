/*
 * Serves an image file, resized by the shared Images helper, from the site's images folder. The
 * file name is first looked up as a CMS attachment so that any stored crop rectangle can be passed
 * along. When the helper returns a path, that file is sent back; when it returns null, the
 * response is a 404.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Trellis.Models;
using Trellis.Services;
using Staticlink.Net.Images;
using Staticlink.Utility.Web;
using Trellis.Helpers;
using Trellis.Filters;

using Staticlink.Prima;
using Staticlink.Utility.File;
using Staticlink.Utility.Mvc;
using Trellis;

namespace Trellis.Controllers
{
	[HandleError]
	public class ImageController : Controller
    {
		private ICmsService cmsService_ { get; set; }
		public ImageController(ICmsService cmsService)
		{
			this.cmsService_ = cmsService;
		}

		public virtual ActionResult Index(string widthStr, string heightStr, string options, string filename)
        {			
			// The crop values stay zero when the file name has no attachment record in the CMS
			// service.
			int cropX = 0;
			int cropY = 0;
			int cropWidth = 0;
			int cropHeight = 0;

			var attachmentInfo = this.cmsService_.GetAttachmentInfo(filename);
			if (attachmentInfo != null)
			{
				cropX = attachmentInfo.CropX;
				cropY = attachmentInfo.CropY;
				cropWidth = attachmentInfo.CropWidth;
				cropHeight = attachmentInfo.CropHeight;
			}

			var imageDir = Server.MapPath("~/site/images");
			string result = Images.ResizeImage(imageDir, widthStr, heightStr, options, filename, cropX, cropY, cropWidth, cropHeight);
			// A null result from ResizeImage is the only case that becomes a 404; any non-null
			// value is treated as a path relative to imageDir.
			if (result != null)
			{
				// The result is the resized file, under the images folder; its content type follows
				// the file name.
				return File(System.IO.Path.Combine(imageDir, result), MimeMapping.GetMimeMapping(filename));
			}
			else
			{				
				return new HttpNotFoundResult();
			}
		}
    }
}
