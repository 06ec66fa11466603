#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Data.SqlTypes;
    using System.IO;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.SessionState;
    using System.Web.WebPages;
    using System.Web.WebPages.Html;
    using Trellis;
    using Trellis.Models;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Areas/Admin/Views/Trellis/Partials/ImageSet.cshtml")]
    public class _Areas_Admin_Views_Trellis_Partials_ImageSet_cshtml : System.Web.Mvc.WebViewPage<TableViewModel>
    {
        public _Areas_Admin_Views_Trellis_Partials_ImageSet_cshtml()
        {
        }
        public override void Execute()
        {


WriteLiteral("<div");

WriteAttribute("class"
, Tuple.Create(" class=\""
, 44)
, Tuple.Create("\"", 125)
, Tuple.Create(Tuple.Create("", 52)
, Tuple.Create("tabElement", 52)
, true)
, Tuple.Create(Tuple.Create(" ", 62)
, Tuple.Create<System.Object, System.Int32>(Model.ActiveTab == ViewBag.Tab.Id ? "active" : string.Empty
, 63)
, false)
);

WriteLiteral(" data-tablename=\"");

            
             Write(Model.TableInfo.TableName);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" data-tablesinglename=\"");

            
             Write(Model.TableInfo.TableSingleName);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(" data-tabid=\"");

            
             Write(ViewBag.Tab.Id);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"imageSet\"");

WriteLiteral(" data-imagesetid=\"");

            
             Write(Model.Row.Id);

            
            #line default
            #line hidden
WriteLiteral("\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"imageSetThumbsWrapper\"");

WriteLiteral(">\r\n            <span");

WriteLiteral(" class=\"wrapperTitle\"");

WriteLiteral(">Afbeeldingen</span>\r\n            <div");

WriteLiteral(" class=\"imageSetThumbs\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"imageSetThumbsImages\"");

WriteLiteral("></div>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"inputFileWrapper\"");

WriteLiteral(">\r\n                Upload\r\n                <input");

WriteLiteral(" type=\"file\"");

WriteLiteral(" multiple");

WriteLiteral(" class=\"imageSetInputFile\"");

WriteLiteral(" />\r\n                <span");

WriteLiteral(" class=\"progressBar\"");

WriteLiteral("></span>\r\n            </div>\r\n        </div><div");

WriteLiteral(" class=\"imageSetGridWrapper\"");

WriteLiteral(">\r\n            <span");

WriteLiteral(" class=\"wrapperTitle\"");

WriteLiteral(">Layout raster</span>\r\n            <div");

WriteLiteral(" class=\"imageSetGrid\"");

WriteLiteral("></div>\r\n            <div");

WriteLiteral(" class=\"imageSetGridBottom\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" class=\"button delete disabled\"");

WriteLiteral(">Verwijderen</span><span");

WriteLiteral(" class=\"button description disabled\"");

WriteLiteral(">Omschrijving</span><span");

WriteLiteral(" class=\"button crop disabled\"");

WriteLiteral(">Bijsnijden</span><span");

WriteLiteral(" class=\"rightAlign\"");

WriteLiteral("><span");

WriteLiteral(" class=\"button addRow disabled\"");

WriteLiteral(">Rij invoegen</span><span");

WriteLiteral(" class=\"button deleteRow disabled\"");

WriteLiteral(">Rij verwijderen</span></span>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n" +
"\r\n<script>\r\n    $(\".imageSet\").imageset({\r\n        imageSetId: ");

           Write(Model.Row.Id);

WriteLiteral(",\r\n        thumbsContainer: \".imageSetThumbsImages\",\r\n        thumbsUpload: \".imag" +
"eSetInputFile\",\r\n        thumbsUploadImageMaxWidth: 1000,\r\n        thumbsUploadProgres" +
"sBar: \".progressBar\",\r\n        thumbsPageSize: 32,\r\n        gridContainer: \".imageSetG" +
"rid\",\r\n        gridColumns: 7,\r\n        gridPageSize: 28,\r\n        addRow: \".addRow\",\r\n  " +
"      deleteRow: \".deleteRow\",\r\n        gridImageDroppedCallback: gridImageDroppedCal" +
"lback,\r\n        thumbDroppedCallback: thumbDroppedCallback\r\n    });\r\n\r\n    function gridI" +
"mageDroppedCallback() {\r\n        gridImageCallback();\r\n    };\r\n\r\n    function thumbDropp" +
"edCallback() {\r\n        gridImageCallback();\r\n    };\r\n\r\n    function gridImageCallback()" +
"\r\n    {\r\n        var gridElement = $(\".gridElement.active\");\r\n        if (gridElement." +
"length > 0)\r\n        {\r\n            setActiveImageElements(gridElement);\r\n        }\r\n   " +
" }\r\n\r\n    function setActiveImageElements(element)\r\n    {\r\n        $(\".gridElement\").r" +
"emoveClass(\"active\");\r\n        $(\".imageSetThumbsImages img\").removeClass(\"active\");    " +
"   \r\n        $(\".imageSetGridBottom .button\").removeClass(\"disabled\");\r\n\r\n        if (" +
"$(element).hasClass(\"gridElement\"))\r\n        {\r\n            $(element).addClass(\"active" +
"\");            \r\n            if ($(element).has(\"img\").length == 0)\r\n            {\r\n     " +
"           $(\".button.description, .button.crop, .button.delete\", \".imageSetGridBottom\"" +
").addClass(\"disabled\");\r\n            }\r\n        }\r\n        else {\r\n            $(elemen" +
"t).addClass(\"active\");\r\n            $(\".imageSetGridBottom .button\").addClass(\"disabled" +
"\");\r\n            $(\".button.delete\", \".imageSetGridBottom\").removeClass(\"disabled\");\r\n   " +
"     }\r\n    }\r\n\r\n    $(\".imageSetGridWrapper\").click(function (event) {\r\n        var g" +
"ridElement = $(event.target).closest(\".gridElement\");\r\n        if (gridElement.length > " +
"0)\r\n        {\r\n            if ($(gridElement).hasClass(\"active\"))\r\n            {\r\n     " +
"           $(gridElement).removeClass(\"active\")\r\n                $(\".imageSetGridBottom ." +
"button\").addClass(\"disabled\");\r\n            }\r\n            else {\r\n                setA" +
"ctiveImageElements(gridElement);\r\n            }\r\n        }\r\n    });\r\n\r\n    $(\".imageSetThu" +
"mbsWrapper\").click(function (event) {\r\n        if (event.target.nodeName == \"IMG\")\r\n       " +
" {\r\n            var img = event.target;\r\n            if ($(img).hasClass(\"active\"))\r\n   " +
"         {\r\n                $(img).removeClass(\"active\")\r\n                $(\".imageSetGridB" +
"ottom .button\").addClass(\"disabled\");\r\n            }\r\n            else {\r\n              " +
"  setActiveImageElements(img);\r\n            }\r\n        }\r\n    });\r\n\r\n\r\n    $(\".imageSetG" +
"ridBottom .button.delete\").click(function() {\r\n        if (!$(this).hasClass(\"disabled" +
"\"))\r\n        {\r\n            var gridElement = $(\".imageSetGridWrapper .gridElement.active" +
"\");\r\n            if (gridElement.length > 0)\r\n            {\r\n                var posit" +
"ion = $(gridElement).attr(\"data-gridposition\");\r\n                var dataResponse = {\r\n   " +
"                 imageSetId : ");

           Write(Model.Row.Id);

WriteLiteral(",\r\n                    position : position\r\n                };\r\n                ajax" +
"Post(dataResponse, \"trellis/DeleteGridFile\", gridElement, null, null, null, null, gridI" +
"mageCallback);\r\n                ");

WriteLiteral(@"
            }
            else {
                var imageElement = $("".imageSetThumbsWrapper img.active"");
                var sourceFile = $(imageElement).attr(""data-sourcefilename"");
                var thumbFile = $(imageElement).attr(""src"");
                confirmDialog(
                    ""Afbeelding "" + $(imageElement).attr(""data-filename"") + "" verwijderen?"" ,
                    ""Verwijderen"",
                    function() {
                        $("".imageSetGridBottom .button"").addClass(""disabled"")                        
                        var dataResponse = {
                            sourceFile : sourceFile,
                            thumbFile : thumbFile
                        }
                        ajaxPost(dataResponse, ""trellis/DeleteThumbFile"", imageElement, null, true);                    
                    }
                )
            }
        }
    });

    $("".imageSetGridBottom .button.crop"").click(function() {
        if (!$(this).hasClass(""disabled""))
        {
            var imageInfo = getGridImageInfo();
            cropImage.popWindowCropImage(imageInfo);            
        }
    });

    $("".imageSetGridBottom .button.description"").click(function() {
        if (!$(this).hasClass(""disabled""))
        {
            var imageInfo = getGridImageInfo();
            cropImage.setDescription(imageInfo);            
        }
    });


    function getGridImageInfo()
    {
        var imageInfo = {};
        var gridElement = $("".imageSetGridWrapper .gridElement.active"");
        imageInfo.id = $(gridElement).closest("".imageSet"").attr(""data-imagesetid"");
        imageInfo.position = $(gridElement).attr(""data-gridposition"");
        imageInfo.fileLink = $(""img"", gridElement).attr(""data-filelink"");
        imageInfo.filename = imageInfo.fileLink.split('/').pop();
        imageInfo.attachmentFilename = $(""img"", gridElement).attr(""src"").split('/').pop();
        imageInfo.tableName = """);

            
             Write("ImageSets");

            
            #line default
            #line hidden
WriteLiteral("\";\r\n        imageInfo.tableSingleName = \"");

            
             Write("ImageSet");

            
            #line default
            #line hidden
WriteLiteral(@""";
        imageInfo.useSecureDirectory = false;
        imageInfo.aspectRatio = 0;
        return imageInfo;
    }

    " +
"\r\n</script>");

        }
    }
}
#pragma warning restore 1591
