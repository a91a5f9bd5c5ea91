/*
 * Renders a named partial view, with its ViewData and TempData, into a string by building a
 * controller context from the current request and an empty private controller, so it only works
 * while a request is in progress.
 */
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Insurance.Utils
{
    public static class ViewExtensions
    {
        // Genera el HTML de una vista parcial (cuerpo de correo) con la peticion actual
        public static string RenderToString(PartialViewResult partialView)
        {
            var httpContext = new HttpContextWrapper(HttpContext.Current);
            // When no route matches the current URL, empty route data stands in so the context can
            // still be built.
            var routeData = RouteTable.Routes.GetRouteData(httpContext) ?? new RouteData();
            var context = new ControllerContext(httpContext, routeData, new MailController());
            var view = ViewEngines.Engines.FindPartialView(context, partialView.ViewName).View;
            using (var writer = new StringWriter())
            {
                view.Render(new ViewContext(context, view, partialView.ViewData, partialView.TempData, writer), writer);
                return writer.ToString();
            }
        }

        private class MailController : ControllerBase
        {
            protected override void ExecuteCore()
            {
            }
        }
    }
}
