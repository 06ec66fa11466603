/*
 * Renders a partial view to a string using the controller's own context, view data and temp data.
 * It overwrites the controller's ViewData.Model along the way.
 */
using System.Web.Mvc;
using System.IO;

namespace Trellis.Helpers
{
	public static class TrellisControllerHelpers
	{		
		public static string RenderPartialView(this Controller controller, string viewName, object model)
		{
			// A null or empty name falls back to the current action's route value.
			if (string.IsNullOrEmpty(viewName))
			{
				viewName = controller.ControllerContext.RouteData.GetRequiredString("action");
			}

			controller.ViewData.Model = model;

			using (var sw = new StringWriter())
			{
				ViewEngineResult viewResult = ViewEngines.Engines.FindPartialView(controller.ControllerContext, viewName);

				ViewContext viewContext = new ViewContext(controller.ControllerContext, viewResult.View,
											controller.ViewData, controller.TempData, sw);

				viewResult.View.Render(viewContext, sw);

				return sw.GetStringBuilder().ToString();
			}
		}
	}
}
