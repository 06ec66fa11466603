using System.Web.Mvc;
using System.Web.UI;
namespace ASP {
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc.Html;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using System.Web.WebPages.Html;
    using Elmah;
    using Microsoft.AspNet.Identity;
    using Microsoft.Owin.Security;
    using Trellis;
    using Trellis.Areas.Admin.Controllers;
    using Trellis.Areas.Admin.Models;
    using Trellis.BLL;
    using Trellis.BLL.ServerTimeLogic;
    using Trellis.Controllers;
    using Trellis.DAL;
    using Trellis.Entities;
    using Trellis.Helpers;
    using Trellis.Helpers.MdmController;
    using Trellis.Helpers.Search;
    using Trellis.Models;
    using System.Net.Http.Headers;
    using System.Web.Http;
    using Trellis.BLL.Common;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/View.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_View_cshtml : System.Web.Mvc.WebViewPage<dynamic> {
        public _Areas_Admin_Views_Trellis_Partials_View_cshtml() {
        }
        public override void Execute() {
            
            
            #line 3 "..\..\Areas\Admin\Views\Trellis\Partials\View.cshtml"
  
    Layout = string.Empty;

    
            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

WriteLiteral("\r\n");

            
            #line 8 "..\..\Areas\Admin\Views\Trellis\Partials\View.cshtml"
Write(Html.Partial("Partials/Tabs"));

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

        }
    }
}
#pragma warning restore 1591
