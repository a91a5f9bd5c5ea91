/*
 * Reads the LoginViewModel kept in session under "sessionString" and checks its ROL_NAME against
 * RolType names; a refused request is redirected to the site root, which the default route maps to
 * Login/Index.
 */
using System.Web;
using System.Web.Mvc;
using Insurance.Models;

namespace Insurance.Utils
{
    // Deja pasar al Administrador a toda pagina y al Asociado solo a las marcadas con RolType.Associate
    public class AuthorizeSession : AuthorizeAttribute
    {
        private readonly RolType rol;

        public AuthorizeSession(RolType rol)
        {
            this.rol = rol;
        }

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            var model = httpContext.Session["sessionString"] as LoginViewModel;
            if (model == null) return false;
            // The match is exact and case-sensitive, so a role spelled otherwise than the enum
            // name is refused.
            if (model.ROL_NAME == RolType.Administrator.ToString()) return true;
            return model.ROL_NAME == RolType.Associate.ToString() && rol == RolType.Associate;
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            filterContext.Result = new RedirectResult("~/");
        }
    }
}
