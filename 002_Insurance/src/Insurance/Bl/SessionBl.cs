/*
 * Handles the user side of a session. It turns login credentials into a LoginViewModel holding the
 * user id and role name, finishes a new user's password change, reads the logged-in user back from
 * the ASP.NET session, and loads user data by mail. Login and password change both call UserDal in
 * the same order: user id, then role id, then role name. The session readers depend on a
 * LoginViewModel stored under "sessionString"; if that entry is missing or of another type, the
 * as-cast gives null and the property access throws NullReferenceException.
 */
using Insurance.Dal;
using Insurance.Models;
using Insurance.Utils;
using System;
using System.Web;
using Insurance.Models.Certificados;
using System.Data;

namespace Insurance.Bl
{
    public class SessionBl
    {
        /// <summary>
        /// Makes no pass or fail decision itself. The returned model echoes the submitted name and
        /// key and carries whatever id and role name the UserDal lookups return.
        /// </summary>
        public LoginViewModel AccesUser(LoginViewModel model)
        {
            var sessionModel = new LoginViewModel();
            var userDal = new UserDal();
            int idUser = userDal.GetUser(model.nickNameOrEmail, model.accessKey);

            // Consultamos si tiene rol de aministrador
            int idRol = userDal.GetRolByIdUser(idUser);
            string rolName = userDal.GetRolNameByIdUser(idRol);

            sessionModel.idUser = idUser;
            sessionModel.ROL_NAME = rolName;
            sessionModel.accessKey = model.accessKey;
            sessionModel.nickNameOrEmail = model.nickNameOrEmail;
            return sessionModel;

        }

        public LoginViewModel ChangePasswordUser(LoginViewModelNewUser model)
        {
            var sessionModel = new LoginViewModel();
            var userDal = new UserDal();
            // Only the first row is read; an id with no matching row makes Rows[0] throw
            // IndexOutOfRangeException.
            var dt = userDal.GetInfoUserById(int.Parse(model.idUser));

            sessionModel.nickNameOrEmail = dt.Rows[0]["USER_NAME"].ToString();
            sessionModel.accessKey = dt.Rows[0]["PASSWORD"].ToString();

            int idUser = int.Parse(dt.Rows[0]["RowId"].ToString());

            // Consultamos si tiene rol de aministrador
            int idRol = userDal.GetRolByIdUser(idUser);
            string rolName = userDal.GetRolNameByIdUser(idRol);


            // Both flags are read from the stored row and passed back unchanged to UpdateUser,
            // together with the confirmed key and the id and role just set on sessionModel.
            int enabledSystem = int.Parse(dt.Rows[0]["EnableSystem"].ToString());
            int insertAppIdEnabled = int.Parse(dt.Rows[0]["InsertAppId"].ToString());

            sessionModel.idUser = idUser;
            sessionModel.ROL_NAME = rolName;

            // Actualizamos Acceso de nuevo usuario a la aplicacion
            userDal.UpdateUser(sessionModel, enabledSystem, insertAppIdEnabled, model.accessKeyConfirm);

            return sessionModel;

        }
        public Boolean IsadminRol()
        {
            bool isAdmin = false;
            var model = HttpContext.Current.Session["sessionString"] as LoginViewModel;
            // Compares the stored role name with the enum name of RolType.Administrator using an
            // ordinal, case-sensitive match; any other name gives false.
            if (model.ROL_NAME.Equals(RolType.Administrator.ToString())) isAdmin = true;

            HttpContext.Current.Session["sessionString"] = model;
            return isAdmin;
        }
        public int GetIdUserSession()
        {
            var model = HttpContext.Current.Session["sessionString"] as LoginViewModel;
            HttpContext.Current.Session["sessionString"] = model;
            return model.idUser;
        }
        public String GetNameUserInSession()
        {
            var model = HttpContext.Current.Session["sessionString"] as LoginViewModel;
            HttpContext.Current.Session["sessionString"] = model;
            return model.nickNameOrEmail;
        }

        public MailDataModel GetInfoUserByMail(string mail)
        {
            MailDataModel model = new MailDataModel();
            var userDal = new UserDal();
            DataTable dtUser = userDal.GetInfoUserByMail(mail);
            // firstName and email both take USER_NAME, and lastName is left empty. As in
            // ChangePasswordUser, an empty result table makes Rows[0] throw.
            model.firstName = dtUser.Rows[0]["USER_NAME"].ToString();
            model.lastName = "";
            model.email = dtUser.Rows[0]["USER_NAME"].ToString();
            model.id = Int32.Parse(dtUser.Rows[0]["RowId"].ToString());
            return model;
        }
    }
}
