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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/SetActiveTable.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_SetActiveTable_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Areas_Admin_Views_Trellis_Partials_SetActiveTable_cshtml()
        {
        }
        public override void Execute()
        {
WriteLiteral("<script>    \r\n");

            
            #line 2 "..\..\Areas\Admin\Views\Trellis\Partials\SetActiveTable.cshtml"
  
    if (!Model.ReadOnly && Model.TableInfo.HasEdit)
    {
        var script = @"
            if (!$("".columnHeader"").hasClass(""active""))
            {
                setDragAndDropTable();
            };
        ";
        
            
            #line default
            #line hidden
            
            #line 11 "..\..\Areas\Admin\Views\Trellis\Partials\SetActiveTable.cshtml"
   Write(Html.Raw(script));

            
            #line default
            #line hidden
            
            #line 11 "..\..\Areas\Admin\Views\Trellis\Partials\SetActiveTable.cshtml"
                         ;
    }

            
            #line default
            #line hidden
WriteLiteral("\r\n    setActiveTable(\"");

            
            #line 16 "..\..\Areas\Admin\Views\Trellis\Partials\SetActiveTable.cshtml"
         Write(Model.TableInfo.TableName);

            
            #line default
            #line hidden
WriteLiteral("\");        \r\n</script>\r\n");

        }
    }
}
#pragma warning restore 1591
