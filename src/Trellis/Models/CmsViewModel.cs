/*
 * Carries a CMS description and its list of GroupInfo groups for a view, with no logic of its own.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.ComponentModel.DataAnnotations;
using System.Data.Objects.DataClasses;
using System.Data.Metadata.Edm;
using Staticlink.Cms.Models;

namespace Trellis.Models
{
    public class CmsViewModel
    {
        public string Description { get; set; }
        public IList<GroupInfo> SlCmsGroups { get; set; }
    }
}
