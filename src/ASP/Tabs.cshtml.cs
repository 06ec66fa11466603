namespace ASP
{
    // Areas/Admin/Views/Trellis/Partials/Tabs.cshtml

    #region 
    using System;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    
    #line 2 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
    using Staticlink.Cms.Models;
    
    #line default
    #line hidden
    
    #line 3 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
    using Trellis.Models;
    
    #line default
    #line hidden
    using System.Web.UI.WebControls;
    #endregion

    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/Tabs.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_Tabs_cshtml : System.Web.Mvc.WebViewPage<Trellis.Models.TableViewModel>
    {

    public override void Execute()
    {


    
    #line 5 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
Layout = string.Empty;

    
    #line default
    #line hidden
WriteLiteral("\r\n");

WriteLiteral("\r\n");





WriteLiteral("\r\n");




     bool IsReadOnlyTable = Model.ReadOnly;

    
    #line default
    #line hidden

    
    #line 11 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
     bool hasDelete = Model.TableInfo.HasDelete;

    
    #line default
    #line hidden

    
    #line 12 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
     var readOnlyAttr = IsReadOnlyTable ? "readonly=true" : string.Empty;

    
    #line default
    #line hidden

    
    #line 13 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
     var readOnly = IsReadOnlyTable ? "true" : string.Empty;

    
    #line default
    #line hidden

    
    #line 14 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
     var isDisabled = IsReadOnlyTable ? "disabled=true" : string.Empty;

    
    #line default
    #line hidden

    
    #line 16 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
     var primaryKey = Model.GetPrimaryKeyValue();

    
    #line default
    #line hidden

    
    #line 18 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
     string tableSingleName;

    
    #line default
    #line hidden

    
    #line 19 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
     if (string.IsNullOrEmpty(Model.TableInfo.EntityClassName)) { tableSingleName = Model.TableInfo.TableSingleName; }
    else { tableSingleName = Model.TableInfo.EntityClassName; }

    
    #line default
    #line hidden

    
    #line 23 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
      bool useReadOnlyAttr = false; 
        string imageName = string.Empty;
        string[] _imageTypes={ ".png", ".jpg", ".jpeg", ".gif", ".tiff", ".tif", ".bmp" };
    
    #line default
    #line hidden
WriteLiteral("\r\n\r\n<ul");

WriteLiteral(" id=\"tabHeaders\"");

WriteLiteral(">\r\n");


    
    #line 30 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
     var tabCount = 0;
        foreach (var tab in Model.TableInfo.Tabs)
        {
            tabCount++;

    
    #line default
    #line hidden
WriteLiteral("        <li>    \r\n            <span");

WriteAttribute("class", Tuple.Create(" class=\"", 1062), Tuple.Create("\"", 1223)
, Tuple.Create(Tuple.Create("", 1070), Tuple.Create("button", 1070), true)
, Tuple.Create(Tuple.Create(" ", 1076), Tuple.Create("tab", 1077), true)
, Tuple.Create(Tuple.Create(" ", 1080), Tuple.Create<System.Object, System.Int32>((tab.Id == Model.ActiveTab ? "active" : string.Empty), 1081), false)
, Tuple.Create(Tuple.Create(" ", 1137), Tuple.Create<System.Object, System.Int32>((primaryKey.Equals("0") && !tab.Type.Equals("TableColumns") ? "inActive" : string.Empty), 1138), false)
);

WriteLiteral(" data-tabId=\"");

    
    #line 34 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
Write(tab.Id);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(">");

    
    #line 34 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                    Write(tab.Name);

    
    #line default
    #line hidden
WriteLiteral("</span>\r\n        </li>\r\n");


    
    #line 36 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
        }        

    
    #line default
    #line hidden
WriteLiteral("\r\n</ul>    \r\n\r\n<div");

WriteLiteral(" id=\"tabsWrapper\"");

WriteLiteral(">    \r\n");


    
    #line 40 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
     foreach (var tab in Model.TableInfo.Tabs)
    {
        if (tab.Type.Equals("TableColumns"))
        {        

    
    #line default
    #line hidden
WriteLiteral("                <table");

WriteAttribute("class", Tuple.Create(" class=\"", 1487), Tuple.Create("\"", 1560)
, Tuple.Create(Tuple.Create("", 1495), Tuple.Create("tabElement", 1495), true)
, Tuple.Create(Tuple.Create(" ", 1505), Tuple.Create<System.Object, System.Int32>((tab.Id==Model.ActiveTab ? "active" : string.Empty), 1506), false)
);

WriteLiteral(" data-tabId=\"");

    
    #line 42 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                   Write(tab.Id);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-tabType=\"TableColumns\"");

WriteLiteral(" data-id=\"");

    
    #line 42 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                     Write(primaryKey);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-tableName=\"");

    
    #line 42 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                      Write(Model.TableInfo.TableName);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-tableSinglename=\"");

    
    #line 42 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                                                                                     Write(tableSingleName);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(">                    \r\n");



    
    #line 43 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                 foreach (var item in Model.GetDataRowColumns(tab.Id))
                {
                    if (!IsReadOnlyTable)
                    {
                        // read only fields                        
                        if (!item.Editable)
                        {
                            if (!useReadOnlyAttr)
                            {
                                readOnlyAttr = "readonly=true";
                                readOnly = "true";                                
                                isDisabled = "disabled=true";
                                useReadOnlyAttr = true;
                            }
                        }
                        else
                        {
                            if (useReadOnlyAttr)
                            {
                                readOnlyAttr = string.Empty;
                                readOnly = string.Empty;                                
                                isDisabled = string.Empty;
                                useReadOnlyAttr = false;
                            }
                        }                        
                    }

                    // primary keys or default columns are hidden
                    if (item.IsDefaultColumn || item.IsPrimaryKey)
                    {

    
    #line default
    #line hidden
WriteLiteral("                                <tr");

WriteLiteral(" style=\"display: none;\"");

WriteLiteral(">\r\n                                    <td");

WriteLiteral(" colspan=\"2\"");

WriteLiteral(">\r\n                                        <input");

WriteLiteral(" type=\"hidden\"");

WriteAttribute("value", Tuple.Create(" value=\"", 3173), Tuple.Create("\"", 3198)
            , Tuple.Create(Tuple.Create("", 3181), Tuple.Create<System.Object, System.Int32>(item.Value, 3181), false)
);

WriteAttribute("name", Tuple.Create(" name=\"", 3199), Tuple.Create("\"", 3222)
            , Tuple.Create(Tuple.Create("", 3206), Tuple.Create<System.Object, System.Int32>(item.Name, 3206), false)
);

WriteLiteral(" />\r\n                                    </td>\r\n                                </tr>\r\n");


    
    #line 96 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                    }
                    else
                    {

    
    #line default
    #line hidden
WriteLiteral("                                <tr>\r\n                                    <td");

WriteLiteral(" class=\"description\"");

WriteLiteral(">\r\n");

WriteLiteral("                                        ");

    
    #line 103 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                     Write(item.Description);

    
    #line default
    #line hidden
WriteLiteral(" \r\n                                    </td>\r\n                                    <td");

WriteLiteral(" class=\"field\"");

WriteLiteral(">\r\n");


    
    #line 105 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                         if (item.Type.Equals("Bit"))
                                        {                                           
                                       if (item.Nullable)
                                      {

    
    #line default
    #line hidden
WriteLiteral("                                                <label><input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" value=\"True\"");

WriteAttribute("name", Tuple.Create(" name=\"", 3983), Tuple.Create("\"", 4006)
            , Tuple.Create(Tuple.Create("", 3990), Tuple.Create<System.Object, System.Int32>(item.Name, 3990), false)
);

WriteLiteral(" ");

    
    #line 109 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                 Write((item.Value != null && item.Value.Equals("True") ? "checked" : string.Empty));

    
    #line default
    #line hidden
WriteLiteral(" ");

    
    #line 109 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                             Write(isDisabled);

    
    #line default
    #line hidden
WriteLiteral(" /> Ja </label> \r\n");


WriteLiteral("                                                <label><input");

WriteLiteral(" type=\"radio\"");

WriteLiteral(" value=\"False\"");

WriteAttribute("name", Tuple.Create(" name=\"", 4219), Tuple.Create("\"", 4242)
            , Tuple.Create(Tuple.Create("", 4226), Tuple.Create<System.Object, System.Int32>(item.Name, 4226), false)
);

WriteLiteral(" ");

    
    #line 110 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                  Write((item.Value != null && item.Value.Equals("False") ? "checked" : string.Empty));

    
    #line default
    #line hidden
WriteLiteral(" ");

    
    #line 110 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                               Write(isDisabled);

    
    #line default
    #line hidden
WriteLiteral(" /> Nee </label>\r\n");


    
    #line 111 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                      }
                                      else
                                      {

    
    #line default
    #line hidden
WriteLiteral("                                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteAttribute("value", Tuple.Create(" value=\"", 4582), Tuple.Create("\"", 4607)
            , Tuple.Create(Tuple.Create("", 4590), Tuple.Create<System.Object, System.Int32>(item.Value, 4590), false)
);

WriteAttribute("name", Tuple.Create(" name=\"", 4608), Tuple.Create("\"", 4631)
            , Tuple.Create(Tuple.Create("", 4615), Tuple.Create<System.Object, System.Int32>(item.Name, 4615), false)
);

WriteLiteral(" ");

    
    #line 113 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                          Write((item.Value !=null && item.Value.Equals("True") ? "checked" : string.Empty));

    
    #line default
    #line hidden
WriteLiteral(" ");

    
    #line 113 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                 Write(isDisabled);

    
    #line default
    #line hidden
WriteLiteral(" />                                        \r\n");


    
    #line 114 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                      }
                                        }
                                        else if (item.Type.Equals("Memo"))
                                        {
                                            
    
    #line default
    #line hidden
WriteLiteral("                                            <textarea");

WriteAttribute("name", Tuple.Create(" name=\"", 5051), Tuple.Create("\"", 5074)
            , Tuple.Create(Tuple.Create("", 5058), Tuple.Create<System.Object, System.Int32>(item.Name, 5058), false)
);

WriteLiteral(">");

    
    #line 118 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                Write(item.Value);

    
    #line default
    #line hidden
WriteLiteral("</textarea>\r\n");



WriteLiteral("                                            <script>\r\n                                                CKEDITOR.replace(\"");

    
    #line 120 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                    Write(item.Name);

    
    #line default
    #line hidden
WriteLiteral("\", \r\n                                                { \r\n                                                    readOnly: \"");

    
    #line 122 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                           Write(IsReadOnlyTable);

    
    #line default
    #line hidden
WriteLiteral("\" === \"True\" || \"");

    
    #line 122 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                       Write(readOnly);

    
    #line default
    #line hidden
WriteLiteral("\" === \"true\",\r\n                                                    filebrowserUploadUrl:  \'");

    
    #line 123 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                       Write(Url.Content("~/Areas/Admin/ckeditor/Upload.ashx"));

    
    #line default
    #line hidden
WriteLiteral("\',\r\n                                                    filebrowserImageUploadUrl:  \'");

    
    #line 124 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                       Write(Url.Content("~/Areas/Admin/ckeditor/Upload.ashx"));

    
    #line default
    #line hidden
WriteLiteral("\',\r\n                                                    customConfig: \'");

    
    #line 125 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                              Write(Url.Content("~/Areas/Admin/scripts/ckeditorConfig.js"));

    
    #line default
    #line hidden
WriteLiteral("\',\r\n                                                    on: {\r\n                                                            instanceReady: function() {\r\n                                                            this.document.appendStyleSheet(\'");

    
    #line 127 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                       Write(Url.Content("~/Areas/Admin/content/ckeditorStyles.css"));

    
    #line default
    #line hidden
WriteLiteral("\')\r\n                                                        }\r\n                                                    }\r\n                                                });\r\n                                            </script>\r\n");



    
    #line 136 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
                                        else if (item.Type.Equals("MemoFixedLength"))
                                        {

    
    #line default
    #line hidden
WriteLiteral("                                            <div");

WriteLiteral(" class=\"memoFixedLengthWrapper\"");

WriteLiteral(">\r\n                                                <span");

WriteLiteral(" class=\"remainingChars\"");

WriteLiteral(">Resterende karakters: </span><span");

WriteLiteral(" class=\"charsLeft\"");

WriteLiteral(">");

    
    #line 139 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                        Write(item.MaxStringLength - (item.Value != null ? item.Value.Length : 0));

    
    #line default
    #line hidden
WriteLiteral("</span>\r\n                                                <textarea");

WriteAttribute("name", Tuple.Create(" name=\"", 6882), Tuple.Create("\"", 6905)
            , Tuple.Create(Tuple.Create("", 6889), Tuple.Create<System.Object, System.Int32>(item.Name, 6889), false)
);

WriteLiteral(" class=\"memoFixedLength\"");

WriteLiteral(" data-maxlength=\"");

    
    #line 140 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                                   Write(item.MaxStringLength);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(">");

    
    #line 140 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                                                       Write(item.Value);

    
    #line default
    #line hidden
WriteLiteral("</textarea>\r\n                                            </div>\r\n");



    
    #line 142 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
                                        else if (item.Type.Equals("SelectList"))
                                        {
                                            if (item.IsNewsletterSelectlist)
                                            {
                                                imageName = item.Value;
                                            }
                                           
    
    #line default
    #line hidden
WriteLiteral("                                            <select");

WriteAttribute("name", Tuple.Create(" name=\"", 7593), Tuple.Create("\"", 7616)
            , Tuple.Create(Tuple.Create("", 7600), Tuple.Create<System.Object, System.Int32>(item.Name, 7600), false)
);

WriteLiteral(" ");

    
    #line 148 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                   Write(isDisabled);

    
    #line default
    #line hidden
WriteLiteral(">\r\n");


    
    #line 149 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                             foreach (var key in item.SelectList)
                                            {
                                                
    
    #line default
    #line hidden
WriteLiteral("                                                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 7841), Tuple.Create("\"", 7855)
            , Tuple.Create(Tuple.Create("", 7849), Tuple.Create<System.Object, System.Int32>(key, 7849), false)
);

WriteLiteral(" ");

    
    #line 151 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                    Write((key.Equals(item.Value) ? "selected" : string.Empty));

    
    #line default
    #line hidden
WriteLiteral(">");

    
    #line 151 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                      Write(key);

    
    #line default
    #line hidden
WriteLiteral("</option>\r\n");


    
    #line 152 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                            }

    
    #line default
    #line hidden
WriteLiteral("                                            </select>\r\n");



    
    #line 154 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
            else if (item.Type.StartsWith("Reference"))
                                        {
                                            if (item.ReferenceTable.IsPaged || item.ReferenceTable.UseFilter)
                                            {

    
    #line default
    #line hidden
WriteLiteral("                                                <div");

WriteLiteral(" class=\"referenceTable\"");

WriteLiteral(" data-name=\"");

    
    #line 158 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                   Write(item.Name);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" \r\n                                                    data-tableName=\"");

    
    #line 159 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                               Write(item.ReferenceTable.Name);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" \r\n                                                    data-column=\"");

    
    #line 160 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                             Write(item.ReferenceTable.Column);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral("  \r\n                                                    data-showPagers=\"");

    
    #line 161 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                 Write(item.ReferenceTable.ShowPagers);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" \r\n                                                    data-showAlfaIndexes=\"");

    
    #line 162 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                     Write(item.ReferenceTable.ShowAlfaIndexes);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" \r\n                                                    data-pageSize=\"");

    
    #line 163 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                              Write(item.ReferenceTable.PageSize);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" ");

    
    #line 163 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                     Write(isDisabled);

    
    #line default
    #line hidden
WriteLiteral(">\r\n");


    
    #line 164 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                    if (item.Nullable && item.Editable && !Model.ReadOnly) 
                                                    {

    
    #line default
    #line hidden
WriteLiteral("                                                        <span");

WriteAttribute("class", Tuple.Create(" class=\"", 9292), Tuple.Create("\"", 9391)
, Tuple.Create(Tuple.Create("", 9300), Tuple.Create("customCheckbox", 9300), true)
, Tuple.Create(Tuple.Create(" ", 9314), Tuple.Create("delete", 9315), true)
, Tuple.Create(Tuple.Create(" ", 9321), Tuple.Create<System.Object, System.Int32>((string.IsNullOrEmpty(item.Value) ? "checked" : string.Empty), 9322), false)
);

WriteLiteral("></span>\r\n");


    
    #line 165 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                    }

    
    #line default
    #line hidden
WriteLiteral("                                                    ");

    
    #line 167 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                    if (string.IsNullOrEmpty(item.Value))
                                                    {

    
    #line default
    #line hidden
WriteLiteral("                                                        <span");

WriteLiteral(" class=\"referenceValue\"");

WriteLiteral(">");

    
    #line 169 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                        Write(item.ReferenceList.FirstOrDefault().Value);

    
    #line default
    #line hidden
WriteLiteral("</span>\r\n");


    
    #line 170 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                    }
                                                    else if (item.ReferenceList.ContainsKey(item.Value))
                                                    {

    
    #line default
    #line hidden
WriteLiteral("                                                        <span");

WriteLiteral(" class=\"referenceValue\"");

WriteLiteral(">");

    
    #line 172 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                        Write(item.ReferenceList[item.Value]);

    
    #line default
    #line hidden
WriteLiteral("</span>\r\n");


    
    #line 173 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                    }

    
    #line default
    #line hidden
WriteLiteral("                                                    <span");

WriteLiteral(" class=\"dropDownButton\"");

WriteLiteral("></span>\r\n                                                    <input");

WriteLiteral(" style=\"display: none\"");

WriteLiteral(" type=\"text\"");

WriteAttribute("value", Tuple.Create(" value=\"", 10415), Tuple.Create("\"", 10440)
            , Tuple.Create(Tuple.Create("", 10423), Tuple.Create<System.Object, System.Int32>(item.Value, 10423), false)
);

WriteAttribute("name", Tuple.Create(" name=\"", 10441), Tuple.Create("\"", 10464)
            , Tuple.Create(Tuple.Create("", 10448), Tuple.Create<System.Object, System.Int32>(item.Name, 10448), false)
);

WriteLiteral(" />\r\n                                                </div>\r\n");


    
    #line 176 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                            }
                                            else
                                            {
                                                
    
    #line default
    #line hidden
WriteLiteral("                                            <select");

WriteAttribute("name", Tuple.Create(" name=\"", 10721), Tuple.Create("\"", 10744)
            , Tuple.Create(Tuple.Create("", 10728), Tuple.Create<System.Object, System.Int32>(item.Name, 10728), false)
);

WriteLiteral(" data-tableName=\"");

    
    #line 178 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                           Write(item.ReferenceTable.Name);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-column=\"");

    
    #line 178 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                            Write(item.ReferenceTable.Column);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" ");

    
    #line 178 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                          Write(isDisabled);

    
    #line default
    #line hidden
WriteLiteral(">\r\n");


    
    #line 179 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                 foreach (var key in item.ReferenceList)
                                                {
                                                    
    
    #line default
    #line hidden
WriteLiteral("                                                    <option");

WriteAttribute("value", Tuple.Create(" value=\"", 11069), Tuple.Create("\"", 11087)
            , Tuple.Create(Tuple.Create("", 11077), Tuple.Create<System.Object, System.Int32>(key.Key, 11077), false)
);

WriteLiteral(" ");

    
    #line 181 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                         Write((key.Key.Equals(item.Value) ? "selected" : string.Empty));

    
    #line default
    #line hidden
WriteLiteral(">");

    
    #line 181 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                           Write(key.Value);

    
    #line default
    #line hidden
WriteLiteral("</option>\r\n");


    
    #line 182 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                }

    
    #line default
    #line hidden
WriteLiteral("                                            </select>\r\n");


    
    #line 184 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                            }
                                        }                                          
                                        else if (item.Type.Equals("Money"))
                                        {
                                            decimal amount;
                                            if(!decimal.TryParse(item.Value,out amount))
                                            {
                                                amount = 0;
                                            }
                                            var amountString = amount.ToString("C").Substring(2);
                                            
    
    #line default
    #line hidden
WriteLiteral("                                            <div");

WriteLiteral(" class=\"money\"");

WriteLiteral(">\r\n                                                <input");

WriteLiteral(" class=\"euro\"");

WriteLiteral(" type=\"text\"");

WriteAttribute("value", Tuple.Create(" value=\"", 12091), Tuple.Create("\"", 12166)
            , Tuple.Create(Tuple.Create("", 12099), Tuple.Create<System.Object, System.Int32>(string.IsNullOrEmpty(item.Value) ? "" : amountString, 12099), false)
);

WriteAttribute("name", Tuple.Create(" name=\"", 12167), Tuple.Create("\"", 12190)
            , Tuple.Create(Tuple.Create("", 12174), Tuple.Create<System.Object, System.Int32>(item.Name, 12174), false)
);

WriteLiteral(" ");

    
    #line 200 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                             Write(readOnlyAttr);

    
    #line default
    #line hidden
WriteLiteral(" />\r\n                                                <span");

WriteLiteral(" class=\"euro\"");

WriteLiteral(">€</span>\r\n                                            </div>\r\n");


    
    #line 204 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
                                        else if (item.Type.Equals("Date"))
                                        {
                                            
    
    #line default
    #line hidden
WriteLiteral("                                            <input");

WriteLiteral(" class=\"date\"");

WriteLiteral(" type=\"text\"");

WriteAttribute("value", Tuple.Create(" value=\"", 12584), Tuple.Create("\"", 12703)
            , Tuple.Create(Tuple.Create("", 12592), Tuple.Create<System.Object, System.Int32>(string.IsNullOrEmpty(item.Value) ? "" : string.Format("{0:dd-MM-yyyy}", item.Value.AsDateTime()), 12592), false)
);

WriteAttribute("name", Tuple.Create(" name=\"", 12704), Tuple.Create("\"", 12727)
            , Tuple.Create(Tuple.Create("", 12711), Tuple.Create<System.Object, System.Int32>(item.Name, 12711), false)
);

WriteAttribute("readonly", Tuple.Create(" readonly=\"", 12728), Tuple.Create("\"", 12753)
            , Tuple.Create(Tuple.Create("", 12739), Tuple.Create<System.Object, System.Int32>(readOnly, 12739), false)
);

WriteLiteral(" />\r\n");


    
    #line 206 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
            else if (item.Type.Equals("DateTime"))
                                        {
                                                
    
    #line default
    #line hidden
WriteLiteral("                                            <input");

WriteLiteral(" class=\"dateTime\"");

WriteLiteral(" type=\"text\"");

WriteAttribute("value", Tuple.Create(" value=\"", 13047), Tuple.Create("\"", 13172)
            , Tuple.Create(Tuple.Create("", 13055), Tuple.Create<System.Object, System.Int32>(string.IsNullOrEmpty(item.Value) ? "" : string.Format("{0:dd-MM-yyyy HH:mm}", item.Value.AsDateTime()), 13055), false)
);

WriteAttribute("name", Tuple.Create(" name=\"", 13173), Tuple.Create("\"", 13196)
            , Tuple.Create(Tuple.Create("", 13180), Tuple.Create<System.Object, System.Int32>(item.Name, 13180), false)
);

WriteAttribute("readonly", Tuple.Create(" readonly=\"", 13197), Tuple.Create("\"", 13222)
            , Tuple.Create(Tuple.Create("", 13208), Tuple.Create<System.Object, System.Int32>(readOnly, 13208), false)
);

WriteLiteral(" />\r\n");


    
    #line 208 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
                                        else if (item.Type.Equals("ChildCheckbox"))
                                        {
                                            
    
    #line default
    #line hidden
WriteLiteral("                                            <span");

WriteLiteral(" class=\"checkbox\"");

WriteLiteral(" data-columnName=\"");

    
    #line 210 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                          Write(item.Name);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-referenceTableName=\"");

    
    #line 210 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                         Write(item.ReferenceTable.Name);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-referenceTableSingleName=\"");

    
    #line 210 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                            Write(item.ReferenceTable.SingleName);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n");


    
    #line 211 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                 foreach (var i in item.ChildCheckboxList)
                                                {
                                                    dynamic key = i;
                                                    
    
    #line default
    #line hidden
WriteLiteral("                                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" data-description=\"");

    
    #line 214 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                           Write(key.Value.Description);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteAttribute("value", Tuple.Create(" value=\"", 13942), Tuple.Create("\"", 13959)
            , Tuple.Create(Tuple.Create("", 13950), Tuple.Create<System.Object, System.Int32>(key.Key, 13950), false)
);

WriteLiteral(" ");

    
    #line 214 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                          Write(key.Value.Checked==true ? "checked=true" : string.Empty);

    
    #line default
    #line hidden
WriteLiteral(" ");

    
    #line 214 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                              Write(isDisabled);

    
    #line default
    #line hidden
WriteLiteral("> ");

    
    #line 214 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                                                              Write(key.Value.Description);

    
    #line default
    #line hidden
WriteLiteral("<br />\r\n");


    
    #line 215 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                }

    
    #line default
    #line hidden
WriteLiteral("                                            </span>                                     \r\n");


    
    #line 217 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
                                        else if (item.Type.Equals("Int"))
                                        {
                                            
    
    #line default
    #line hidden
WriteLiteral("                                            <input");

WriteLiteral(" type=\"text\"");

WriteAttribute("value", Tuple.Create(" value=\"", 14440), Tuple.Create("\"", 14465)
            , Tuple.Create(Tuple.Create("", 14448), Tuple.Create<System.Object, System.Int32>(item.Value, 14448), false)
);

WriteAttribute("name", Tuple.Create(" name=\"", 14466), Tuple.Create("\"", 14489)
            , Tuple.Create(Tuple.Create("", 14473), Tuple.Create<System.Object, System.Int32>(item.Name, 14473), false)
);

WriteLiteral(" ");

    
    #line 219 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                             Write(readOnlyAttr);

    
    #line default
    #line hidden
WriteLiteral(" />\r\n");


    
    #line 220 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
                                        else if (item.Type.Equals("Reflect"))
                                        {
                                            
    
    #line default
    #line hidden
WriteLiteral("                                            <span");

WriteLiteral(" class=\"autoWidth reflect\"");

WriteLiteral(">");

    
    #line 222 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                               Write(item.Value);

    
    #line default
    #line hidden
WriteLiteral("</span>\r\n");


    
    #line 223 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
                                        else
                                        {
                                            
    
    #line default
    #line hidden
WriteLiteral("                                            <input");

WriteLiteral(" class=\"autoWidth\"");

WriteLiteral(" type=\"text\"");

WriteAttribute("value", Tuple.Create(" value=\"", 14996), Tuple.Create("\"", 15021)
            , Tuple.Create(Tuple.Create("", 15004), Tuple.Create<System.Object, System.Int32>(item.Value, 15004), false)
);

WriteAttribute("name", Tuple.Create(" name=\"", 15022), Tuple.Create("\"", 15045)
            , Tuple.Create(Tuple.Create("", 15029), Tuple.Create<System.Object, System.Int32>(item.Name, 15029), false)
);

WriteLiteral(" ");

    
    #line 225 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                             Write(readOnlyAttr);

    
    #line default
    #line hidden
WriteLiteral(" />\r\n");


    
    #line 226 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                        }
                                
    
    #line default
    #line hidden
WriteLiteral("                                    </td>        \r\n                                " +
"</tr>    \r\n");


    
    #line 229 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                    }
                }

    
    #line default
    #line hidden
WriteLiteral("                </table>\r\n");


    
    #line 232 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
        }
        else if (tab.Type.Equals("Childs"))
        {            
            var child = Model.Childs.Where( k => k.TableInfo.TableName.Equals(tab.Table)).FirstOrDefault();
            if (child != null)
            {
                child.TabId = tab.Id;
                child.ActiveTab = Model.ActiveTab;
                child.ParentTableName = Model.TableInfo.TableName;
                child.ParentTableSingleName = Model.TableInfo.TableSingleName;
                child.ParentRowId = primaryKey;
                child.IsChildTable = true;
        
                // read only tables
                if (Model.ReadOnly)
                {
                    // alle buttons uit table summary verwijderen
                    child.ReadOnly = Model.ReadOnly;
                    child.TableInfo.HasAdd = false;
                    child.TableInfo.HasDelete = false;
                    child.TableInfo.HasEdit = false;
                    child.TableInfo.TotalCrudColumns -= 2;
                    child.TableInfo.TotalTableColumns -= 2;
                }
                else{
                    child.ReadOnly = false;
                }
                
                
    
    #line default
    #line hidden
    
    #line 260 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
           Write(Html.Partial("Partials/SummaryTable", child));

    
    #line default
    #line hidden
    
    #line 260 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                      
            }
        }
        else if (tab.Type.Equals("Attachments"))
        {
            bool showDescriptions = Model.TableInfo.AttachmentsAttributes.ShowDescriptions;
            bool useSecureDirectory = Model.TableInfo.AttachmentsAttributes.UseSecureDirectory;
            string filePath;
            if (useSecureDirectory)
            {
                filePath = "~/secure/images";
            }
            else {
                filePath = "~/site/images";
            }

    
    #line default
    #line hidden
WriteLiteral("                <table");

WriteAttribute("class", Tuple.Create(" class=\"", 17249), Tuple.Create("\"", 17322)
, Tuple.Create(Tuple.Create("", 17257), Tuple.Create("tabElement", 17257), true)
, Tuple.Create(Tuple.Create(" ", 17267), Tuple.Create<System.Object, System.Int32>((tab.Id == Model.ActiveTab ? "active" : string.Empty), 17268), false)
);

WriteLiteral(" data-tabid=\"");

    
    #line 276 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                 Write(tab.Id);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-tabtype=\"Attachments\"");

WriteLiteral(" data-useSecureDirectory=\"");

    
    #line 276 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                Write(useSecureDirectory);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-id=\"");

    
    #line 276 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                                                                                       Write(primaryKey);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-tablename=\"");

    
    #line 276 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                                                                                                                    Write(Model.TableInfo.TableName);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" data-tablesinglename=\"");

    
    #line 276 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                                                                                                                                                                           Write(Model.TableInfo.TableSingleName);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n                    <tr>\r\n                        <td");

WriteAttribute("colspan", Tuple.Create(" colspan=\"", 17590), Tuple.Create("\"", 17651)
            , Tuple.Create(Tuple.Create("", 17600), Tuple.Create<System.Object, System.Int32>(string.Format("{0}",showDescriptions ? "4" : "3"), 17600), false)
);

WriteLiteral(">\r\n                            <table");

WriteLiteral(" class=\"attachmentThumbs\"");

WriteLiteral(">\r\n                                <tr");

WriteLiteral(" class=\"thumbs\"");

WriteLiteral(">\r\n");


    
    #line 279 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                         foreach (var attachment in Model.GetAttachments(tab.Id))
                                        {
                                            if (!string.IsNullOrEmpty(attachment.Name))
                                            {
                                                 string imageSource;                                             
                                                 var fileName = Url.Content(filePath + "/" + attachment.Name);
                                                var isGeneric = attachment.AttachmentType.Equals("Generic");
                                                string extension = Path.GetExtension(attachment.Name);
                                                if(!_imageTypes.Contains(extension))
                                                {
                                                    isGeneric = true;
                                                }
                                                float asratio = attachment.AspectRatio;                                                
                                                if (isGeneric)
                                                {                                                    
                                                    imageSource = Url.Content("~/Areas/Admin/Content/Images/paperclip.png");                                                    
                                                }
                                                else
                                                {                                                    
                                                    imageSource = Url.Content(filePath + "/thumbs/" + attachment.Name);
                                                }                                                   
                                                

    
    #line default
    #line hidden
WriteLiteral("                                            <td ");

    
    #line 303 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                           Write((asratio > 0 ? "data-aspectRatio=" + asratio : string.Empty));

    
    #line default
    #line hidden
WriteLiteral(" data-position=\"");

    
    #line 303 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                              Write(attachment.Position);

    
    #line default
    #line hidden
WriteLiteral("\" ");

    
    #line 303 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                                                                 Write((isGeneric ? "class=attachmentGeneric" : "class=attachmentImage"));

    
    #line default
    #line hidden
WriteLiteral(">\r\n");


    
    #line 304 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                 if (isGeneric)
                                                {

    
    #line default
    #line hidden
WriteLiteral("                                                    <a");

WriteAttribute("href", Tuple.Create(" href=\"", 19707), Tuple.Create("\"", 19723)
            , Tuple.Create(Tuple.Create("", 19714), Tuple.Create<System.Object, System.Int32>(fileName, 19714), false)
);

WriteAttribute("download", Tuple.Create(" download=\"", 19724), Tuple.Create("\"", 19759)
            , Tuple.Create(Tuple.Create("", 19735), Tuple.Create<System.Object, System.Int32>(attachment.OriginalName, 19735), false)
);

WriteLiteral(">\r\n                                                        <img");

WriteAttribute("title", Tuple.Create(" title=\"", 19823), Tuple.Create("\"", 19847)
            , Tuple.Create(Tuple.Create("", 19831), Tuple.Create<System.Object, System.Int32>(attachment.Name, 19831), false)
);

WriteAttribute("src", Tuple.Create(" src=\"", 19848), Tuple.Create("\"", 19868)
            , Tuple.Create(Tuple.Create("", 19854), Tuple.Create<System.Object, System.Int32>(imageSource, 19854), false)
);

WriteLiteral(" />\r\n                                                    </a>\r\n");


    
    #line 309 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                }
                                                else
                                                {

    
    #line default
    #line hidden
WriteLiteral("                                                    <img");

WriteAttribute("title", Tuple.Create(" title=\"", 20144), Tuple.Create("\"", 20168)
            , Tuple.Create(Tuple.Create("", 20152), Tuple.Create<System.Object, System.Int32>(attachment.Name, 20152), false)
);

WriteAttribute("src", Tuple.Create(" src=\"", 20169), Tuple.Create("\"", 20189)
            , Tuple.Create(Tuple.Create("", 20175), Tuple.Create<System.Object, System.Int32>(imageSource, 20175), false)
);

WriteLiteral(" data-filelink=\"");

    
    #line 312 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                   Write(fileName);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" />\r\n");


    
    #line 313 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                }
                                                
    
    #line default
    #line hidden
WriteLiteral("                                            </td>\r\n");


    
    #line 315 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                            }
                                        }

    
    #line default
    #line hidden
WriteLiteral("                                </tr>\r\n                            </table>\r\n" +
"                        </td>\r\n                    </tr>\r\n");


    
    #line 319 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                     foreach (var attachment in Model.GetAttachments(tab.Id))
                    {

    
    #line default
    #line hidden
WriteLiteral("                        <tr");

WriteLiteral(" data-position=\"");

    
    #line 321 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                 Write(attachment.Position);

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n                            <td>\r\n");

WriteLiteral("                                ");

    
    #line 323 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                           Write(attachment.CmsDescription);

    
    #line default
    #line hidden
WriteLiteral("\r\n                            </td>\r\n");


    
    #line 326 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                             if (!IsReadOnlyTable & hasDelete)
                            {

    
    #line default
    #line hidden
WriteLiteral("                                <td ");

    
    #line 328 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                Write(string.IsNullOrEmpty(attachment.Name) ? string.Empty : "class=_iconDelete");

    
    #line default
    #line hidden
WriteLiteral("></td>\r\n");


    
    #line 329 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                            }
                            else
                            {

    
    #line default
    #line hidden
WriteLiteral("                                <td></td>\r\n");


    
    #line 332 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                            }

    
    #line default
    #line hidden
WriteLiteral("                            ");

    
    #line 333 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                             if (showDescriptions)
                            {
                                var strReadOnlyDescription = "";
                                if (!IsReadOnlyTable && string.IsNullOrEmpty(attachment.OriginalName))
                                {
                                    strReadOnlyDescription = "readonly=true";
                                }

    
    #line default
    #line hidden
WriteLiteral("                                <td");

WriteLiteral(" class=\"field\"");

WriteLiteral(">\r\n                                    <input");

WriteLiteral(" class=\"autoWidth\"");

WriteLiteral(" type=\"text\"");

WriteAttribute("value", Tuple.Create(" value=\"", 21764), Tuple.Create("\"", 21795)
            , Tuple.Create(Tuple.Create("", 21772), Tuple.Create<System.Object, System.Int32>(attachment.Description, 21772), false)
);

WriteLiteral(" name=\"Description\"");

WriteLiteral(" ");

    
    #line 340 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                    Write(IsReadOnlyTable ? "readonly=true" : string.Empty);

    
    #line default
    #line hidden
WriteLiteral(" ");

    
    #line 340 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                            Write(strReadOnlyDescription);

    
    #line default
    #line hidden
WriteLiteral(" />\r\n                                </td>\r\n");


    
    #line 342 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                            }

    
    #line default
    #line hidden
WriteLiteral("                            <td");

WriteLiteral(" class=\"styleInputFile\"");

WriteLiteral(">\r\n                                <span");

WriteLiteral(" class=\"fileName\"");

WriteLiteral(">");

    
    #line 344 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                          Write(attachment.OriginalName);

    
    #line default
    #line hidden
WriteLiteral("&nbsp;</span>\r\n");


    
    #line 345 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                 if (!IsReadOnlyTable)
                                {
                                    
    
    #line default
    #line hidden
WriteLiteral("                                    <span");

WriteLiteral(" class=\"button browseButton uploadFile\"");

WriteLiteral(">Uploaden<span");

WriteLiteral(" class=\"progressBar\"");

WriteLiteral("></span></span>\r\n");


WriteLiteral("                                    <div");

WriteLiteral(" class=\"inputFileWrapper\"");

WriteLiteral(">\r\n                                        <input");

WriteLiteral(" type=\"file\"");

WriteLiteral(" class=\"inputFile\"");

WriteLiteral(" data-maxwidth=\"");

    
    #line 348 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                                                                                    Write(attachment.MaxWidth.ToString());

    
    #line default
    #line hidden
WriteLiteral("\"");

WriteLiteral(" />\r\n                                    </div>\r\n");


    
    #line 350 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                }

    
    #line default
    #line hidden
WriteLiteral("                            </td>\r\n                        </tr>\r\n");


    
    #line 353 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                    }

    
    #line default
    #line hidden
WriteLiteral("                </table>\r\n");


    
    #line 355 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
        }
        else if (tab.Type.Equals("Table"))
        {
            var table = Model.Tables.Where(k => k.TableInfo.TableName.Equals(tab.Table)).FirstOrDefault();
            if (table != null)
            {
                table.TabId = tab.Id;
                table.ActiveTab = Model.ActiveTab;
                table.ParentTableName = Model.TableInfo.TableName;
                table.ParentTableSingleName = Model.TableInfo.TableSingleName;
                table.ParentRowId = primaryKey;
                table.IsChildTable = false;

                // read only tables
                if (Model.ReadOnly)
                {
                    // alle buttons uit table summary verwijderen
                    table.ReadOnly = Model.ReadOnly;
                    table.TableInfo.HasAdd = false;
                    table.TableInfo.HasDelete = false;
                    table.TableInfo.HasEdit = false;
                    table.TableInfo.TotalCrudColumns -= 2;
                    table.TableInfo.TotalTableColumns -= 2;
                }
                else{
                    table.ReadOnly = false;
                }


    
    #line default
    #line hidden
    
    #line 385 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
           Write(Html.Partial("Partials/SummaryTable", table));

    
    #line default
    #line hidden
    
    #line 385 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                     
            }
        }
        else if (tab.Type.Equals("Newsletter"))
        {
            var newsletter = new CmsNewsletterViewModel()
            {
                TableInfo = Model.TableInfo,
                ReadOnly = Model.ReadOnly,
                ActiveTab = Model.ActiveTab,
                Template = imageName,
                TabId = tab.Id,
                RowId = primaryKey,
                DateSent = Model.Row.DateSent,
                SendCount = Model.Row.SendCount,
                SubscribersTableName = Model.GetNewsletterSubscribersTableName()
            };
    
    #line default
    #line hidden
    
    #line 398 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
           Write(Html.Partial("Partials/Newsletter", newsletter));

    
    #line default
    #line hidden
    
    #line 398 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                  
        }
        else if (tab.Type.Equals("ImageSet"))
        {
            ViewBag.Tab = tab;
    
    #line default
    #line hidden
    
    #line 401 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
           Write(Html.Partial("Partials/ImageSet", Model));

    
    #line default
    #line hidden
    
    #line 401 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                                                   
        }
    }

    
    #line default
    #line hidden
WriteLiteral("\r\n    <div");

WriteLiteral(" class=\"referenceTableContainer\"");

WriteLiteral(" tabindex=\"-1\"");

WriteLiteral(">\r\n    </div>    \r\n</div>\r\n\r\n<script>\r\n    var ");

    
    #line 407 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
  Write(string.Format("table{0}",Model.TableInfo.TableName));

    
    #line default
    #line hidden
WriteLiteral(" = {\r\n        tableName: \"");

    
    #line 408 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
               Write(Model.TableInfo.TableName);

    
    #line default
    #line hidden
WriteLiteral("\",\r\n        tableSingleName: \"");

    
    #line 409 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                     Write(Model.TableInfo.TableSingleName);

    
    #line default
    #line hidden
WriteLiteral("\",\r\n        readOnly: \"");

    
    #line 410 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
               Write(Model.ReadOnly);

    
    #line default
    #line hidden
WriteLiteral("\",\r\n        pageIndex: 0,\r\n        pageSize: ");

    
    #line 412 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
             Write(Model.TableInfo.PageSize);

    
    #line default
    #line hidden
WriteLiteral(",\r\n        viewId: 0,\r\n        id: \"");

    
    #line 414 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
          Write(primaryKey);

    
    #line default
    #line hidden
WriteLiteral("\"\r\n    };        \r\n</script>\r\n\r\n<script>\r\n    $(function() {\r\n        $(\'.inputFile" +
"\').change(function () {\r\n            if (this.value) {        \r\n                " +
"// $(this).siblings(\'.fileName\').text(this.value.split(\'\\\\\').pop());\r\n            " +
"    var file = $(this)[0].files[0];\r\n                var id = $(\"table.active\").a" +
"ttr(\"data-id\");\r\n                var position = $(this).closest(\"tr\").attr(\"data-" +
"position\");\r\n                var maxWidth = $(this).attr(\"data-maxWidth\");\r\n     " +
"           // var aspectRatio = $(this).attr(\"data-aspectRatio\");\r\n               " +
" var tableName = $(\"table.active\").attr(\"data-tableName\");\r\n                var t" +
"ableSingleName = $(\"table.active\").attr(\"data-tableSingleName\");\r\n               " +
" var activeTab = $(\"table.active\").attr(\"data-tabId\");\r\n                var useSec" +
"ureDirectory = $(\"table.active\").attr(\"data-useSecureDirectory\");\r\n              " +
"  var progressBar = $(this).parent().siblings(\".browseButton\").children(\".progres" +
"sBar\");\r\n                ajaxUpload(file, id, position, maxWidth, tableName, tabl" +
"eSingleName, useSecureDirectory, progressBar, activeTab);\r\n            }\r\n        " +
"});\r\n    })\r\n   \r\n    function ajaxUpload(file, id, position, maxWidth, tableNa" +
"me, tableSingleName, useSecureDirectory, progressBar, activeTab) {         \r\n      " +
"  var loaderElement = $(progressBar).parent().parent()[0];\r\n        trellisLoader" +
".showLoader(loaderElement);\r\n        var formData = new FormData();\r\n        for" +
"mData.append(\'file\', file);\r\n        formData.append(\'id\', id);\r\n        formDa" +
"ta.append(\'position\', position);\r\n        formData.append(\'maxWidth\', maxWidth);\r" +
"\n        formData.append(\'tableName\', tableName);\r\n        formData.append(\'tableS" +
"ingleName\', tableSingleName);\r\n        formData.append(\'useSecureDirectory\', use" +
"SecureDirectory);\r\n        formData.append(\'activeTab\', activeTab);\r\n        $" +
".upload(\"Trellis/UploadFile\", formData)\r\n        .progress(function(progressEven" +
"t, upload) {\r\n            dumpProgress(progressEvent, upload, progressBar);\r\n   " +
"     })\r\n        .done(function(errorMessage) {\r\n            trellisLoader.remov" +
"eLoader(loaderElement);\r\n            if (errorMessage)\r\n            {\r\n            " +
"    showMessage(errorMessage);\r\n            }\r\n            var sammyApp = Sammy(" +
"\'#main\');\r\n            sammyApp.refresh();\r\n            progressBar.css(\"width\"" +
", \"0\");            \r\n        })\r\n        .fail(function(jqXHR, textStatus, error" +
"Thrown) {    \r\n            trellisLoader.removeLoader(loaderElement);\r\n           " +
" if (jqXHR.status == 401)\r\n            {\r\n                var returnUrl = window" +
".location.pathname +\r\n                        window.location.search +\r\n         " +
"               window.location.hash;\r\n                window.location.href = \"Tr" +
"ellis/Login?returnUrl=\" + encodeURIComponent(returnUrl);\r\n            }\r\n        " +
"    showMessage(errorThrown);\r\n        });\r\n    }\r\n\t\r\n    function resizeInput() " +
"{        \r\n        var inputLength = $(this).val().length;\r\n        if (inputLe" +
"ngth > 85) {\r\n            inputLength = 85;\r\n        }\r\n        $(this).attr(\'s" +
"ize\', inputLength);\r\n    }\r\n\r\n    function uploadFile (imageRow, file) {\r\n     " +
"   var id = $(\"table.active\").attr(\"data-id\");\r\n        var position = $(imag" +
"eRow).attr(\"data-position\");\r\n        var maxWidth = $(\"input[type=file]\", image" +
"Row).attr(\"data-maxWidth\");\r\n        var tableName = $(\"table.active\").attr(\"data" +
"-tableName\");\r\n        var tableSingleName = $(\"table.active\").attr(\"data-table" +
"SingleName\");\r\n        var activeTab = $(\"table.active\").attr(\"data-tabId\");\r\n " +
"       var progressBar = $(\".progressBar\", imageRow);\r\n        var useSecureDir" +
"ectory = $(\"table.active\").attr(\"data-useSecureDirectory\");\r\n        ajaxUpload" +
"(file, id, position, maxWidth, tableName, tableSingleName, useSecureDirectory, pr" +
"ogressBar, activeTab);\r\n    }\r\n\r\n    function getImageInfo(image)\r\n    {\r\n    " +
"    var imageInfo = {};\r\n        imageInfo.fileLink = $(image).attr(\"data-fileLi" +
"nk\");       \r\n        imageInfo.position = $(image).parent(\"td\").attr(\"data-pos" +
"ition\");\r\n        var aspectRatio = $(image).parent(\"td\").attr(\"data-aspectRatio" +
"\");\r\n        if (aspectRatio)\r\n        {\r\n            imageInfo.aspectRatio = asp" +
"ectRatio.replace(\",\", \".\");\r\n        }\r\n        imageInfo.filename = imageInfo." +
"fileLink.split(\'/\').pop();\r\n        var parentTable = $(image).closest(\"table.a" +
"ctive\");\r\n        imageInfo.id = $(parentTable).attr(\"data-id\")\r\n        image" +
"Info.tableName = $(parentTable).attr(\"data-tableName\")\r\n        imageInfo.tableS" +
"ingleName = $(parentTable).attr(\"data-tableSingleName\")    \r\n        imageInfo." +
"useSecureDirectory = $(parentTable).attr(\"data-useSecureDirectory\")\r\n        re" +
"turn imageInfo;\r\n    }\r\n</script>\r\n\r\n\r\n<script>\r\n    $(document).ready(functio" +
"n () {\r\n        $(\'.dateTime:not([readonly=true])\').datetimepicker();\r\n        $" +
"(\'.date:not([readonly=true])\').datetimepicker({ showTimepicker: false });\r\n        " +
"$(\'input.autoWidth\')\r\n            // event handler\r\n            // .keyup(resizeInpu" +
"t)\r\n            // resize on page load\r\n            .each(resizeInput);\r\n          " +
"      \r\n        setActiveTable(\"");

    
    #line 483 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
                  Write(Model.TableInfo.TableName);

    
    #line default
    #line hidden
WriteLiteral("\");\r\n\r\n        $(\"td.attachmentImage img\" ).click(function (event) {          " +
"\r\n            var imageInfo = getImageInfo(this);\r\n            if (\"");

    
    #line 486 "..\..\Areas\Admin\Views\Trellis\Partials\Tabs.cshtml"
             Write(IsReadOnlyTable);

    
    #line default
    #line hidden
WriteLiteral("\" === \"True\")\r\n            {\r\n                cropImage.showImage(imageInfo)" +
";        \r\n            }\r\n            else {\r\n                cropImage.popWindowCrop" +
"Image(imageInfo);        \r\n            }            \r\n        });\r\n\r\n        // dro" +
"p image\r\n        var imageRow = $(\"table[data-Tabtype=Attachments] tr[data-positi" +
"on]\");\r\n        $(imageRow).on(\r\n            \'dragover\',\r\n            function(e" +
") {\r\n                e.preventDefault();\r\n                e.stopPropagation()" +
";\r\n                $(this).css( { \"background-color\" : \"#96e0fc\"});\r\n            }" +
"\r\n        )\r\n        $(imageRow).on(\r\n            \'dragleave\',\r\n            func" +
"tion(e) {\r\n                e.preventDefault();\r\n                e.stopPropagatio" +
"n();\r\n                $(this).css( { \"background-color\" : \"#d3e6ef\"});\r\n            " +
"}\r\n        )\r\n        $(imageRow).on(\r\n            \'dragenter\',\r\n            funct" +
"ion(e) {\r\n                e.preventDefault();\r\n                e.stopPropagation();" +
"\r\n            }\r\n        )\r\n        $(imageRow).on(\r\n            \'drop\',\r\n          " +
"  function(e){\r\n                e.preventDefault();\r\n                e.stopPropag" +
"ation();\r\n                $(this).css( { \"background-color\" : \"#d3e6ef\"});\r\n\r\n    " +
"            var url = e.originalEvent.dataTransfer.getData(\'URL\'); // \'text/plain\'" +
"\r\n                if (url)\r\n                {\r\n                    if (url === " +
"\'about:blank\')\r\n                    {\r\n                        messageDialog(\"Kan deze" +
" url niet uploaden: \" + e.originalEvent.dataTransfer.getData(\'text/plain\'));\r\n     " +
"               }\r\n                    else {                        \r\n                    " +
"    uploadFile (this, url);\r\n                    }                    \r\n                }" +
"\r\n                else\r\n                {\r\n                    if (e.originalEven" +
"t.dataTransfer.files.length == 1)\r\n                    {\r\n                        uploa" +
"dFile (this, e.originalEvent.dataTransfer.files[0]);\r\n                    }\r\n      " +
"              else {\r\n                        messageDialog(\"Uploaden van meerdere" +
" files tegelijkertijd is niet mogelijk!\");\r\n                    }                " +
"      \r\n                }\r\n            }\r\n        );\r\n        //\r\n\r\n        // dr" +
"ag and drop sort images\r\n        $(\"table.attachmentThumbs tr.thumbs\").sortable(" +
"{ \r\n            appendTo: \"tr.thumbs\",\r\n            axis: \"x\",\r\n            contain" +
"ment: \"parent\",\r\n            tolerance: \"pointer\",\r\n            cursor: \"move\",\r\n " +
"           stop: function( event, ui ) {                \r\n                var paren" +
"tTable = $(this).closest(\"table[data-tabType=Attachments]\");\r\n                var" +
" id = $(parentTable).attr(\"data-id\");\r\n                var tableName = $(parentTa" +
"ble).attr(\"data-tableName\");\r\n                var tableSingleName = $(parentTable" +
").attr(\"data-tableSingleName\");\r\n                var positions = [];\r\n              " +
"  $(\"td.attachmentImage,td.attachmentGeneric\", this).each(function () {\r\n         " +
"           positions.push($(this).attr(\"data-position\"))\r\n                });    " +
"      \r\n                var sortAttachmentsInfo = { id: id, tableName: tableName, t" +
"ableSingleName: tableSingleName, positions: positions };\r\n                $.post(\"T" +
"rellis/SortAttachments\",\r\n                {\r\n                    sortAttachmentsInfo" +
"Json: JSON.stringify(sortAttachmentsInfo)\r\n                })\r\n                .don" +
"e(function (data) {\r\n                    var sammyApp = Sammy(\'#main\');\r\n           " +
"         sammyApp.refresh();\r\n                });                \r\n            },\r\n  " +
"          placeholder: \"sortable-placeholder\"            \r\n        });\r\n\r\n        $(\"" +
"table.attachmentThumbs tr.thumbs\").disableSelection();\r\n    });    \r\n</script>\r\n");

    }
    }
}
#pragma warning restore 1591
