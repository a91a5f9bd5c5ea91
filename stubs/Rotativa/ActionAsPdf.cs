// Stand-in for Rotativa (not served by NuGet): ActionAsPdf renders an action of the current controller
// to PDF by handing its URL to Debian's wkhtmltopdf. No cookie goes with the inner request: the
// session cookie would make it wait on the session lock that the outer request holds.
using System;
using System.Diagnostics;
using System.IO;
using System.Web.Mvc;

namespace Rotativa
{
    public class ActionAsPdf : ActionResult
    {
        private readonly string action;
        private readonly object routeValues;

        public ActionAsPdf(string action, object routeValues = null)
        {
            this.action = action;
            this.routeValues = routeValues;
        }

        public string FileName { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            var request = context.HttpContext.Request;
            var url = request.Url.GetLeftPart(UriPartial.Authority) + new UrlHelper(context.RequestContext).Action(action, routeValues);
            var info = new ProcessStartInfo("wkhtmltopdf", "-q \"" + url + "\" -")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            info.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
            byte[] pdf;
            using (var process = Process.Start(info))
            using (var output = new MemoryStream())
            {
                process.StandardOutput.BaseStream.CopyTo(output);
                process.WaitForExit();
                pdf = output.ToArray();
            }
            var response = context.HttpContext.Response;
            response.ContentType = "application/pdf";
            if (!string.IsNullOrEmpty(FileName))
                response.AddHeader("Content-Disposition", "attachment; filename=" + FileName);
            response.BinaryWrite(pdf);
        }
    }
}
