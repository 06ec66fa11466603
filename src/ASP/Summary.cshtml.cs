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
    
    #line 2 "..\..\Areas\Admin\Views\Trellis\Partials\Summary.cshtml"
    using Trellis.Models;
    
    #line default
    #line hidden
    using Trellis;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/Summary.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_Summary_cshtml : System.Web.Mvc.WebViewPage<SummaryViewModel>
    {
        public _Areas_Admin_Views_Trellis_Partials_Summary_cshtml()
        {
        }
        public override void Execute()
        {
            
            #line 4 "..\..\Areas\Admin\Views\Trellis\Partials\Summary.cshtml"
Layout = string.Empty;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 6 "..\..\Areas\Admin\Views\Trellis\Partials\Summary.cshtml"
Write(Html.Partial("Partials/AddHeader"));

            
            #line default
            #line hidden
WriteLiteral("\r\n<div");

WriteLiteral(" class=\"tableWrapper\"");

WriteLiteral(">\r\n");

            
            #line 8 "..\..\Areas\Admin\Views\Trellis\Partials\Summary.cshtml"
Write(Html.Partial("Partials/SummaryTable"));

            
            #line default
            #line hidden
WriteLiteral("\r\n</div>");

        }
    }
}
#pragma warning restore 1591
