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
    
    #line 1 "..\..\Areas\Admin\Views\Trellis\Partials\Row.cshtml"
    using Trellis.Models;
    
    #line default
    #line hidden
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/Row.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_Row_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Areas_Admin_Views_Trellis_Partials_Row_cshtml()
        {
        }
        public override void Execute()
        {
            
            #line 2 "..\..\Areas\Admin\Views\Trellis\Partials\Row.cshtml"
            Layout = string.Empty;
            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 4 "..\..\Areas\Admin\Views\Trellis\Partials\Row.cshtml"
      Write(Html.Partial("Partials/AddHeader"));
            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 6 "..\..\Areas\Admin\Views\Trellis\Partials\Row.cshtml"
      Write(Html.Partial("Partials/Tabs"));
            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 8 "..\..\Areas\Admin\Views\Trellis\Partials\Row.cshtml"
      Write(Html.Partial("Partials/SaveFooter"));
            
            #line default
            #line hidden
WriteLiteral("\r\n");

        }
    }
}
#pragma warning restore 1591
