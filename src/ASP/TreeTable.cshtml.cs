using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.UI;
namespace ASP {
    using System.IO;
    using System.Web;
    using System.Web.Helpers;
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
    #line 1 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
    using Trellis.Models;
    
    #line default
    #line hidden
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/TreeTable.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_TreeTable_cshtml : System.Web.Mvc.WebViewPage<TreeViewModel> {
        public System.Web.WebPages.HelperResult DisplayChilds(IList<TreeRow> Rows, int totalColumns, double width) {
            return new System.Web.WebPages.HelperResult(__razor_helper_writer => {
WriteLiteralTo(__razor_helper_writer, "    <table");

WriteAttributeTo(__razor_helper_writer, "width", Tuple.Create(" width=\"", 1235), Tuple.Create("\"", 1299)
, Tuple.Create(Tuple.Create("", 1243), Tuple.Create<System.Object, System.Int32>(getWidth(width).ToString(System.Globalization.CultureInfo.InvariantCulture)
, 1243), false)
, Tuple.Create(Tuple.Create("", 1298), Tuple.Create("%", 1298), true)
);

WriteAttributeTo(__razor_helper_writer, "class", Tuple.Create(" class=\"", 1300), Tuple.Create("\"", 1373)
, Tuple.Create(Tuple.Create("", 1308), Tuple.Create<System.Object, System.Int32>(Model.TableInfo.HasSortColumn ? "hasSortColumn" : string.Empty
, 1308), false)
);

WriteLiteralTo(__razor_helper_writer, " style=\"float: right\"");

WriteLiteralTo(__razor_helper_writer, " data-tabType=\"Summary\"");

WriteLiteralTo(__razor_helper_writer, " data-tabId=\"0\"");

WriteLiteralTo(__razor_helper_writer, " data-tableName=\"");

WriteTo(__razor_helper_writer, Model.TableInfo.TableName);

WriteLiteralTo(__razor_helper_writer, "\"");

WriteLiteralTo(__razor_helper_writer, " data-tableSingleName=\"");

WriteTo(__razor_helper_writer, Model.TableInfo.TableSingleName);

WriteLiteralTo(__razor_helper_writer, "\"");

WriteLiteralTo(__razor_helper_writer, ">\r\n\r\n");

                    
                    #line 20 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                     foreach (var row in Rows)
                    {
                        
                        
                        #line default
                        #line hidden
WriteLiteralTo(__razor_helper_writer, "            <tr");

WriteAttributeTo(__razor_helper_writer, "id", Tuple.Create(" id=\"", 1600), Tuple.Create("\"", 1612)
, Tuple.Create(Tuple.Create("", 1605), Tuple.Create<System.Object, System.Int32>(row.Id, 1605), false)
);

WriteLiteralTo(__razor_helper_writer, ">\r\n");

                            
                            #line 23 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                             if (Model.TableInfo.HasView)
                            {
                                
                                
                                #line default
                                #line hidden
WriteLiteralTo(__razor_helper_writer, "                    <td");

WriteLiteralTo(__razor_helper_writer, " class=\"_iconView\"");

WriteAttributeTo(__razor_helper_writer, "title", Tuple.Create(" title=\"", 1723), Tuple.Create("\"", 1767)
, Tuple.Create(Tuple.Create("", 1731), Tuple.Create<System.Object, System.Int32>(Model.TableInfo.TableName, 1731), false)
, Tuple.Create(Tuple.Create(" ", 1757), Tuple.Create("-", 1758), true)
, Tuple.Create(Tuple.Create(" ", 1759), Tuple.Create<System.Object, System.Int32>(row.Id, 1760), false)
);

WriteLiteralTo(__razor_helper_writer, "></td>\r\n");

                            
                            #line 26 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                            }
                            
                            #line default
                            #line hidden
WriteLiteralTo(__razor_helper_writer, "                ");

                            
                            #line 27 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                             if (Model.TableInfo.HasEdit)
                            {
                                
                                
                                #line default
                                #line hidden
WriteLiteralTo(__razor_helper_writer, "                    <td");

WriteLiteralTo(__razor_helper_writer, " class=\"_iconEdit\"");

WriteLiteralTo(__razor_helper_writer, "></td>\r\n");

                            
                            #line 29 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                            }
                            
                            #line default
                            #line hidden
WriteLiteralTo(__razor_helper_writer, "                ");

                            
                            #line 30 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                             if (Model.TableInfo.HasDelete)
                            {
                                
                                
                                #line default
                                #line hidden
WriteLiteralTo(__razor_helper_writer, "                    <td");

WriteLiteralTo(__razor_helper_writer, " class=\"_iconDelete\"");

WriteLiteralTo(__razor_helper_writer, "></td>\r\n");

                            
                            #line 32 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                            }
                            
                            #line default
                            #line hidden
WriteLiteralTo(__razor_helper_writer, "                ");

                            
                            #line 33 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                             foreach (var item in row.Columns)
                            {
                                
                                
                                #line default
                                #line hidden
WriteLiteralTo(__razor_helper_writer, "                    <td>");

                                
                                #line 35 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                                   WriteTo(__razor_helper_writer, item);

                                
                                #line default
                                #line hidden
WriteLiteralTo(__razor_helper_writer, "</td>\r\n");

                            
                            #line 36 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                            }
                            
                            #line default
                            #line hidden
WriteLiteralTo(__razor_helper_writer, "            </tr>   \r\n");

                            
                            #line 37 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"

                            if (row.Childs.Rows.Count > 0)
                            {
                                
                                
                                #line default
                                #line hidden
WriteLiteralTo(__razor_helper_writer, "                <tr>\r\n                    <td");

WriteAttributeTo(__razor_helper_writer, "colspan", Tuple.Create(" colspan=\"", 2338), Tuple.Create("\"", 2361)
, Tuple.Create(Tuple.Create("", 2348), Tuple.Create<System.Object, System.Int32>(totalColumns, 2348), false)
);

WriteLiteralTo(__razor_helper_writer, ">\r\n");

WriteLiteralTo(__razor_helper_writer, "                        ");

                        
                        #line 40 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                   WriteTo(__razor_helper_writer, DisplayChilds(row.Childs.Rows, totalColumns, width - 40));

                        
                        #line default
                        #line hidden
WriteLiteralTo(__razor_helper_writer, "\r\n                    </td>\r\n                </tr>\r\n");

                            
                            #line 43 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                            }
                        }
                    
                        #line default
                        #line hidden
WriteLiteralTo(__razor_helper_writer, "   </table>\r\n");

            
            #line 45 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
});
            
            #line default
            #line hidden
        }
        public int initialTableWidth = 630;
        
        #line 49 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
public double getWidth(double width)
    {
        if (width == initialTableWidth) return 100;
        return (100 - 40 / width * 100);
    }

    
        
        #line default
        #line hidden
        public _Areas_Admin_Views_Trellis_Partials_TreeTable_cshtml() {
        }
        public override void Execute() {
            
            
            #line 3 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
  
    Layout = string.Empty;

    
            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("\r\n");

WriteLiteral("\r\n");

            
            #line 11 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
if (Model.TableInfo.TotalCrudColumns == 0)
    {
        Model.TableInfo.TotalCrudColumns = 1;
        Model.TableInfo.TotalTableColumns += 1;
    }

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n<div");

WriteLiteral(" class=\"tableWrapper\"");

WriteLiteral(">\r\n<table");

WriteAttribute("class", Tuple.Create(" class=\"", 432), Tuple.Create("\"", 522)
, Tuple.Create(Tuple.Create("", 440), Tuple.Create("tabeElement", 440), true)
, Tuple.Create(Tuple.Create(" ", 451), Tuple.Create("tree", 452), true)
, Tuple.Create(Tuple.Create(" ", 456), Tuple.Create<System.Object, System.Int32>(Model.TableInfo.HasSortColumn ? "hasSortColumn" : string.Empty
, 457), false)
);

WriteLiteral(" data-tabId=\"");

            
            #line 15 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                                                                                                                           Write(Model.TabId);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" data-tabType=\"Tree\"");

WriteLiteral(" data-tableName=\"");

            
            #line 16 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                                                                                                                                                Write(Model.TableInfo.TableName);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral("    \r\n    data-tableSingleName=\"");

            
            #line 17 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                                                                                                            Write(Model.TableInfo.TableSingleName);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" data-viewId=\"");

            
            #line 17 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                                                                                                                                                        Write(Model.ViewId);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral("\r\n    data-pageIndex=\"");

            
            #line 18 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                              Write(Model.PageIndex);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" data-pageSize=\"");

            
            #line 18 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                                                                     Write(Model.PageSize);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" \r\n    data-sortColumnName=\"");

            
            #line 19 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                                    Write(Model.SortColumnName);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" data-sortColumnDirection=\"");

            
            #line 19 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                                                                            Write(Model.SortColumnDirection);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n\r\n");

WriteLiteral("    ");

            
            #line 22 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
Write(Html.Partial("Partials/ViewSelect"));

            
            #line default
            #line hidden
WriteLiteral("\r\n    <tr>\r\n        <td");

WriteAttribute("colspan", Tuple.Create(" colspan=\"", 949), Tuple.Create("\"", 993)
, Tuple.Create(Tuple.Create("", 959), Tuple.Create<System.Object, System.Int32>(Model.TableInfo.TotalTableColumns, 959), false)
);

WriteLiteral(">\r\n");

WriteLiteral("            ");

            
            #line 25 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
       Write(DisplayChilds(Model.Rows, Model.TableInfo.TotalTableColumns, initialTableWidth));

            
            #line default
            #line hidden
WriteLiteral("\r\n        </td>        \r\n    </tr>   \r\n</table>\r\n");

WriteLiteral("</div>\r\n");

WriteLiteral("\r\n");

WriteLiteral("\r\n<script>\r\n    var ");

            
            #line 31 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
       Write(string.Format("table{0}", Model.TableInfo.TableName));

            
            #line default
            #line hidden
WriteLiteral(" = {\r\n        tableName: \"");

            
            #line 32 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
               Write(Model.TableInfo.TableName);

            
            #line default
            #line hidden
WriteLiteral("\",\r\n        viewId: 0,\r\n        pageIndex: ");

            
            #line 34 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
              Write(Model.PageIndex);

            
            #line default
            #line hidden
WriteLiteral(",\r\n        pageSize: ");

            
            #line 35 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
             Write(Model.PageSize);

            
            #line default
            #line hidden
WriteLiteral(",\r\n        sortColumnName: \"");

            
            #line 36 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                  Write(Model.SortColumnName);

            
            #line default
            #line hidden
WriteLiteral("\",\r\n        sortColumnDirection: \"");

            
            #line 37 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
                         Write(Model.SortColumnDirection);

            
            #line default
            #line hidden
WriteLiteral("\",\r\n        filter: \"\",\r\n        readOnly: \"");

            
            #line 39 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
              Write(Model.ReadOnly);

            
            #line default
            #line hidden
WriteLiteral("\",\r\n        tabId: ");

            
            #line 40 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
          Write(Model.TabId);

            
            #line default
            #line hidden
WriteLiteral("\r\n    };\r\n</script>\r\n\r\n");

            
            #line 43 "..\..\Areas\Admin\Views\Trellis\Partials\TreeTable.cshtml"
Write(Html.Partial("Partials/SetActiveTable"));

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
