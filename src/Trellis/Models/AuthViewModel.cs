/*
 * View models for the authorization screens. The base class holds a description, an inherit flag
 * and the CMS groups; subclasses add user or role identity fields.
 */
using System.Collections.Generic;
using System.Web;
using Staticlink.Cms.Models;

namespace Trellis.Models
{
    public class AuthViewModel
    {
        public string CmsDescription { get; set; }
        public bool InheritBaseAuthorization { get; set; }
        public IList<CmsGroup> CmsGroups { get; set; }
    }

    public class AuthUserViewModel : AuthViewModel
    {
        public string UserProfileId { get; set; }
        public string UserName { get; set; }
        public bool HasRoleTrellis { get; set; }
    }

    public class AuthRoleViewModel : AuthViewModel
    {        
        public string RoleId { get; set; }
        public string RoleName { get; set; }        
    }   
}
