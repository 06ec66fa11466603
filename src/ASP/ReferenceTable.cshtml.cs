#pragma warning disable 1591
namespace ASP
{
    using System;
    using System.Linq;

    [System.CodeDom.Compiler.GeneratedCode("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/ReferenceTable.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_ReferenceTable_cshtml : System.Web.Mvc.WebViewPage<Trellis.Models.ReferenceTableModel>
    {
#line hidden

        public _Areas_Admin_Views_Trellis_Partials_ReferenceTable_cshtml()
        {
        }

        public override void Execute()
        {
            Layout = string.Empty;

WriteLiteral("\r\n\r\n");

WriteLiteral("    <table");

WriteLiteral(" data-tableName=\"");

Write(Model.TableName);

WriteLiteral("\"");

WriteLiteral(" data-tableSingleName=\"");

Write(Model.TableSingleName);

WriteLiteral("\"");

WriteLiteral("     \r\n        data-pageIndex=\"");

Write(Model.PageIndex);

WriteLiteral("\"");

WriteLiteral(" data-pageSize=\"");

Write(Model.PageSize);

WriteLiteral("\"");

WriteLiteral(">\r\n");



#line 9 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
            
#line default
#line hidden
            
#line 9 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
             if (Model.FilterValues != null && Model.FilterValues.Any())
            {

#line default
#line hidden

WriteLiteral("            <tr");

WriteLiteral(" class=\"refTableFilter\"");

WriteLiteral(">\r\n                <td>\r\n                    <select");

WriteLiteral(" id=\"GenericFilterId\"");

WriteLiteral(" name=\"GenericFilterId\"");

WriteLiteral(">\r\n");


#line 13 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                         foreach (var item in Model.FilterValues)
                        {

#line default
#line hidden

WriteLiteral("                            <option");

WriteAttribute("value", Tuple.Create(" value=\"", 609), Tuple.Create("\"", 632)
, Tuple.Create(Tuple.Create("", 617), Tuple.Create<System.Object, System.Int32>(item.Id
, 617), false)
);

WriteLiteral(" ");


#line 15 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                                                                      Write(item.Id.ToString().Equals(Model.GenericFilterId) ? "selected" : string.Empty);

#line default
#line hidden

WriteLiteral(">");


#line 15 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                                                                                                                                      Write(item.Description);

#line default
#line hidden

WriteLiteral("</option>\r\n");


#line 16 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                        }

#line default
#line hidden

WriteLiteral("                    </select>\r\n                </td>\r\n            </tr>\r\n");


#line 20 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
            }  
#line default
#line hidden

WriteLiteral("        <tr");

WriteLiteral(" class=\"refTablePager\"");

WriteLiteral(">\r\n            <td>\r\n");


#line 23 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                 if(Model.ShowPagers) {

#line default
#line hidden

WriteLiteral("                    <select");

WriteLiteral(" class=\"pageSizeSelect\"");

WriteLiteral(" name=\"pageSize\"");

WriteLiteral(" tabindex=\"2\"");

WriteLiteral(">\r\n");


#line 25 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                        for (int i = 5; i <= 100; i += 5)
                        {

#line default
#line hidden

WriteLiteral("                            <option");

WriteAttribute("value", Tuple.Create(" value=\"", 1194), Tuple.Create("\"", 1208)
, Tuple.Create(Tuple.Create("", 1202), Tuple.Create<System.Object, System.Int32>(i
, 1202), false)
);

WriteLiteral(" ");


#line 27 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                                                   Write(i == Model.PageSize ? "selected" : string.Empty);

#line default
#line hidden

WriteLiteral(">");


#line 27 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                                                                                                                                     Write(i);

#line default
#line hidden

WriteLiteral("</option>\r\n");


#line 28 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                        }

#line default
#line hidden

WriteLiteral("                    </select>\r\n");

WriteLiteral("                    <span>per pagina</span>\r\n");

WriteLiteral("                    <span");

WriteLiteral(" class=\"pagerButtons\"");

WriteLiteral(">\r\n                        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"first\"");

WriteLiteral(" value=\"Eerste\"");

WriteLiteral(" />\r\n                        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"previous\"");

WriteLiteral(" value=\"Vorige\"");

WriteLiteral(" />\r\n                        <span");

WriteLiteral(" id=\"pageIndex\"");

WriteLiteral(">");


#line 33 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                                                     Write(Model.PageIndex + 1);

#line default
#line hidden

WriteLiteral("</span> / <span");

WriteLiteral(" id=\"totalPages\"");

WriteLiteral(">");


#line 33 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                                                                                       Write(Math.Ceiling((double)Model.TotalRows / Model.PageSize));

#line default
#line hidden

WriteLiteral("</span>\r\n                        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"next\"");

WriteLiteral(" value=\"Volgende\"");

WriteLiteral(" />\r\n                        <input");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"last\"");

WriteLiteral(" value=\"Laatste\"");

WriteLiteral(" />\r\n                    </span>\r\n");


#line 35 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                 }
                
#line default
#line hidden

WriteLiteral("                ");


#line 36 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                 if(Model.ShowAlfaIndexes) {

#line default
#line hidden

WriteLiteral("                    <span");

WriteLiteral(" class=\"alfaButtons\"");

WriteLiteral(">\r\n");


#line 38 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                         foreach (string i in Model.AlfaIndexes)
                        {

#line default
#line hidden

WriteLiteral("                            <input");

WriteLiteral(" type=\"button\"");

WriteAttribute("class", Tuple.Create(" class=\"", 2221), Tuple.Create("\"", 2306)
, Tuple.Create(Tuple.Create("", 2229), Tuple.Create("alfaButton", 2229), true)
, Tuple.Create(Tuple.Create(" ", 2239), Tuple.Create<System.Object, System.Int32>(Model.PageIndexAlfa.Equals(i) ? "active" : string.Empty
, 2240), false)
);

WriteAttribute("value", Tuple.Create(" value=\"", 2307), Tuple.Create("\"", 2325)
, Tuple.Create(Tuple.Create("", 2315), Tuple.Create<System.Object, System.Int32>(i
, 2315), false)
);

WriteLiteral("/>\r\n");


#line 40 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                        }
                        
#line default
#line hidden

WriteLiteral("                    </span>\r\n");


#line 42 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                 }
                
#line default
#line hidden

WriteLiteral("            </td>\r\n        </tr>\r\n");


#line 45 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
         foreach (var item in Model.Rows)
        {

#line default
#line hidden

WriteLiteral("            <tr");

WriteAttribute("id", Tuple.Create(" id=\"", 2511), Tuple.Create("\"", 2523)
, Tuple.Create(Tuple.Create("", 2516), Tuple.Create<System.Object, System.Int32>(item.Id
, 2516), false)
);

WriteLiteral(" >\r\n");


#line 47 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                 foreach (var column in item.Columns)
                {

#line default
#line hidden

WriteLiteral("                    <td>");


#line 49 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                   Write(column);

#line default
#line hidden

WriteLiteral("</td>\r\n");


#line 50 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                }

#line default
#line hidden

WriteLiteral("            </tr>   \r\n");


#line 52 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
        }

#line default
#line hidden

WriteLiteral("    </table>\r\n\r\n    <script>\r\n        var ");


#line 56 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
      Write(string.Format("refTable{0}", Model.TableName));

#line default
#line hidden

WriteLiteral(" = {\r\n            tableName: \"");


#line 57 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                   Write(Model.TableName);

#line default
#line hidden

WriteLiteral("\",\r\n            totalPages: ");


#line 58 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                    Write(Math.Ceiling((double)Model.TotalRows / Model.PageSize));

#line default
#line hidden

WriteLiteral(",\r\n            column: \"");


#line 59 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                  Write(Model.Column);

#line default
#line hidden

WriteLiteral("\",\r\n            nullable: \"");


#line 60 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                   Write(Model.Nullable);

#line default
#line hidden

WriteLiteral("\",\r\n            pageIndex: ");


#line 61 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                  Write(Model.PageIndex);

#line default
#line hidden

WriteLiteral(",\r\n            pageIndexAlfa: \"");


#line 62 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                      Write(Model.PageIndexAlfa);

#line default
#line hidden

WriteLiteral("\",\r\n            pageSize: ");


#line 63 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                 Write(Model.PageSize);

#line default
#line hidden

WriteLiteral(",\r\n            genericFilterId: ");


#line 64 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                        Write(string.IsNullOrEmpty(Model.GenericFilterId) ? "0" : Model.GenericFilterId);

#line default
#line hidden

WriteLiteral(",\r\n            showPagers: ");


#line 65 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                   Write(Model.ShowPagers.ToString().ToLower());

#line default
#line hidden

WriteLiteral(",\r\n            showAlfaIndexes: ");


#line 66 "..\..\Areas\Admin\Views\Trellis\Partials\ReferenceTable.cshtml"
                        Write(Model.ShowAlfaIndexes.ToString().ToLower());

#line default
#line hidden

WriteLiteral("\r\n        }\r\n    </script>\r\n\r\n\r\n");

        }
    }
}
#pragma warning restore 1591
