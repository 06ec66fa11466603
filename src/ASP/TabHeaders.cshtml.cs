namespace ASP {
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using WebMatrix.Data;
    using WebGrease;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/TabHeaders.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_TabHeaders_cshtml : System.Web.Mvc.WebViewPage<dynamic> {
        public _Areas_Admin_Views_Trellis_Partials_TabHeaders_cshtml() {
        }
        public override void Execute() {
WriteLiteral("<div>\r\n");
  
               if (Model.TableInfo.hasAdd) {

WriteLiteral("        <span");

WriteLiteral(" id=\"add\"");

WriteLiteral(" class=\"button\"");

WriteLiteral(">");

             Write(Model.TableInfo.HeaderSingleName);

WriteLiteral(" invoeren</span>\r\n");

               }
WriteLiteral("    <h2>");

         Write(Model.TableInfo.HeaderName);

WriteLiteral("</h2>\r\n</div>\r\n");

        }
    }
}
#pragma warning restore 1591
