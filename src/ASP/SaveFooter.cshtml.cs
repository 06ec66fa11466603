namespace ASP
{
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 3 "..\..\Areas\Admin\Views\Trellis\Partials\SaveFooter.cshtml"
    using Trellis.Models;
    
    #line default
    #line hidden
    using Trellis;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/SaveFooter.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_SaveFooter_cshtml : System.Web.Mvc.WebViewPage<CmsBaseViewModel>
    {
        public _Areas_Admin_Views_Trellis_Partials_SaveFooter_cshtml()
        {
        }
        public override void Execute()
        {
            
            #line 6 "..\..\Areas\Admin\Views\Trellis\Partials\SaveFooter.cshtml"
  
    if (!Model.ReadOnly)
    {

        if (Model.TableInfo.HasAdd || Model.TableInfo.HasEdit)
        {

            
            #line default
            #line hidden
WriteLiteral("    <div>\r\n        <span");

WriteLiteral(" id=\"save\"");

WriteLiteral(" class=\"button\"");

WriteLiteral(">Opslaan</span>\r\n    </div>\r\n");

            
            #line 17 "..\..\Areas\Admin\Views\Trellis\Partials\SaveFooter.cshtml"
        }
    }

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
