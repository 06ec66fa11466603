/*
 * Registers the admin area's client assets with ASP.NET bundling: one script bundle and one style
 * bundle, each built from files under ~/Areas/Admin. RegisterBundles only adds entries to the
 * BundleCollection it is given.
 */
using System.Web;
using System.Web.Optimization;

namespace Trellis
{
    public class BundleConfig
    {
        // For more information on Bundling, visit http://go.microsoft.com/fwlink/?LinkId=301862
        public static void RegisterBundles(BundleCollection bundles)
        {
            // Scripts are concatenated in the listed order, so jQuery and jQuery UI must stay
            // ahead of the plugins and the scripts that use them. The {version} token matches a
            // versioned file name, such as a jQuery file with a version number in its name.
            bundles.Add(new ScriptBundle("~/bundles/trellis").Include(
                "~/Areas/Admin/Scripts/jquery-{version}.js",
                "~/Areas/Admin/Scripts/jquery-ui-{version}.js",
                "~/Areas/Admin/Scripts/jquery-ui-timepicker-addon.js",
				"~/Areas/Admin/Scripts/jquery-ui-timepicker-nl.js",
                "~/Areas/Admin/Scripts/jquery.tablednd.js",
                "~/Areas/Admin/Scripts/spin.js",
                "~/Areas/Admin/Scripts/trellisLoader.js",
                "~/Areas/Admin/Scripts/scripts.js",
                "~/Areas/Admin/Scripts/sammy-0.7.4.js",
                "~/Areas/Admin/Scripts/trellis.js",
                "~/Areas/Admin/Scripts/groupMenu.js",
                "~/Areas/Admin/Scripts/jquery.dynatree.js",
                "~/Areas/Admin/Scripts/jquery.Jcrop.js",
                "~/Areas/Admin/Scripts/jquery.upload.js",
                "~/Areas/Admin/Scripts/uploadFile.js",
                "~/Areas/Admin/Scripts/cropImage.js",
                "~/Areas/Admin/Scripts/jquery.imageset.js",
                "~/Areas/Admin/Scripts/fixedLengthTextArea.js"
                ));

            // CssRewriteUrlTransform turns relative url() paths into absolute ones, so images
            // still resolve when the CSS is served from the bundle's own virtual path. Reset.css
            // gets no transform, so any relative URLs in it stay as written.
            bundles.Add(new StyleBundle("~/Areas/Admin/Content/trelliscss")
                .Include("~/Areas/Admin/Content/Reset.css")
                .Include("~/Areas/Admin/Content/Trellis.css",
                         new CssRewriteUrlTransform())
                .Include("~/Areas/Admin/Content/jquery-ui-{version}.custom.css",
                         new CssRewriteUrlTransform())
                .Include("~/Areas/Admin/Content/jquery-ui-timepicker-addon.css",
                         new CssRewriteUrlTransform())
                .Include("~/Areas/Admin/Content/ui.dynatree.css",
                         new CssRewriteUrlTransform())
                .Include("~/Areas/Admin/Content/jquery.Jcrop.css",
                         new CssRewriteUrlTransform()));

        }
    }
}
