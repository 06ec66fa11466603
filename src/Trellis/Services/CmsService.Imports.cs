using System.Web;
using System.Data.Linq.Mapping;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Web.Security;
using System.Web.Caching;
using MimeTypes;
using Staticlink.Cms.Models;
using Staticlink.Cms.Extensions;
using Staticlink.Extensions;
using Trellis.Models;
using Staticlink.Net.Repositories;
using DataModel;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
    }
}
