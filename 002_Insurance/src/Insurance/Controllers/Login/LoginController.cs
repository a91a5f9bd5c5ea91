/*
 * Handles sign-in, password change and password-reset mail. A successful login or password change
 * stores the session model and its user id in Session and then redirects by role. The reset reuses
 * AsociadosController's activation mail for the account found by that mail address.
 */
using System;
using System.Web.Mvc;
using Insurance.Bl;
using Insurance.Controllers.Asociados;
using Insurance.Models;
using Insurance.Utils;
using Resources;

namespace Insurance.Controllers.Login
{
    public class LoginController : Controller
    {
        public ActionResult Index()
        {
            return View(new LoginViewModel());
        }

        [HttpPost]
        public ActionResult Index(LoginViewModel model)
        {
            try
            {
                // Any exception from AccesUser or SignIn shows the generic error label and returns
                // the form with what was typed.
                return SignIn(new SessionBl().AccesUser(model));
            }
            catch (Exception)
            {
                ViewBag.error = ResourceLabel.LblError;
                return View(model);
            }
        }

        [HttpPost]
        public ActionResult ChangePassword(LoginViewModelNewUser model)
        {
            return SignIn(new SessionBl().ChangePasswordUser(model));
        }

        public ActionResult ForgotPassword()
        {
            return View();
        }

        [HttpPost]
        public ActionResult ForgotPassword(string mail)
        {
            try
            {
                // Envia la liga de activacion igual que al dar de alta un asociado
                new AsociadosController().sendMailAsociado(new SessionBl().GetInfoUserByMail(mail));
                ViewBag.message = ResourceLabel.LblResetPasswordMail;
            }
            catch (Exception)
            {
                // Any failure, whether in looking up the mail or in sending, shows the not-found
                // label.
                ViewBag.message = ResourceLabel.LblNoFound;
            }
            return View();
        }

        private ActionResult SignIn(LoginViewModel session)
        {
            // idUser is also stored on its own because ClientesController reads Session["idUser"]
            // and parses it as an int.
            Session["sessionString"] = session;
            Session["idUser"] = session.idUser;
            // Only administrators go to the insurer page, and every other role lands on
            // certificates.
            if (session.ROL_NAME == RolType.Administrator.ToString()) return RedirectToAction("Aseguradora", "Aseguradora");
            return RedirectToAction("GetCertificados", "Certificados");
        }
    }
}
