/*
 * Holds two MVC filters. NoCacheAttribute rewrites the response cache headers just before a result
 * runs, so clients and proxies neither store nor reuse it. TrellisAuthorizeAttribute follows the
 * same authorization steps as the framework's AuthorizeAttribute but handles failure its own way:
 * AJAX POSTs get a 401 with a JSON body, and any other request is redirected to the Trellis login
 * page.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace Trellis.Filters
{
	public class NoCacheAttribute : ActionFilterAttribute
	{
		public override void OnResultExecuting(ResultExecutingContext filterContext)
        {            
			// An expiry one day in the past makes any copy that is already cached count as stale
			// straight away.
			filterContext.HttpContext.Response.Cache.SetExpires(DateTime.UtcNow.AddDays(-1));
			filterContext.HttpContext.Response.Cache.SetValidUntilExpires(false);
			filterContext.HttpContext.Response.Cache.SetRevalidation(HttpCacheRevalidation.AllCaches);
			filterContext.HttpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);
			filterContext.HttpContext.Response.Cache.SetNoStore();

			base.OnResultExecuting(filterContext);
        }
	}

	public class TrellisAuthorizeAttribute : AuthorizeAttribute
	{
		public override void OnAuthorization(AuthorizationContext filterContext)
		{
			if (filterContext == null)
				throw new ArgumentNullException("filterContext");

			// Authorization results would be wrong inside a cached child action, so this case is
			// refused outright.
			if (OutputCacheAttribute.IsChildActionCacheActive(filterContext))
				throw new InvalidOperationException("AuthorizeAttribute cannot be used within a child action caching block.");

			// AllowAnonymous on either the action or its controller skips every check below.
			if (filterContext.ActionDescriptor.IsDefined(typeof(AllowAnonymousAttribute), inherit: true)
				|| filterContext.ActionDescriptor.ControllerDescriptor.IsDefined(typeof(AllowAnonymousAttribute), inherit: true))
			{
				return;
			}

			if (this.AuthorizeCore(filterContext.HttpContext))
            {
                HttpCachePolicyBase cachePolicy = filterContext.HttpContext.Response.Cache;
                // A proxy max age of zero and a validation callback make output-cached pages run
                // the authorization check again on each request, instead of being served to
                // someone who hasn't been authorized.
                cachePolicy.SetProxyMaxAge(new TimeSpan(0));
                cachePolicy.AddValidationCallback(this.CacheValidateHandler, null /* data */);
            }
            else
            {
				var request = filterContext.HttpContext.Request;
				// Only AJAX POSTs get a 401, which a script can detect; a redirect there would
				// hand the login page's HTML back to the script.
				if (request.HttpMethod == "POST" && request.IsAjaxRequest())
				{
					// Clear drops any output already written, so the body holds only the JSON
					// message.
					filterContext.HttpContext.Response.Clear();
					filterContext.HttpContext.Response.StatusCode = 401;

					filterContext.Result = new JsonResult { Data = "Unauthorized" };
				}
				else
				{
					filterContext.Result = new RedirectResult("/Admin/Trellis/Login");
				}
            }
		}

		/// <summary>
		/// Fits OnCacheAuthorization to the HttpCacheValidateHandler delegate shape by wrapping the
		/// raw HttpContext.
		/// </summary>
		private void CacheValidateHandler(HttpContext context, object data, ref HttpValidationStatus validationStatus)
        {
            validationStatus = this.OnCacheAuthorization(new HttpContextWrapper(context));
        }
	}
}
