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
        public LoginViewModel AccesUser(LoginViewModel model)
        {
            var sessionModel = new LoginViewModel();
            var bllo = new UserDal();
            int idUser = bllo.GetUser(model.nickNameOrEmail, model.accessKey);

            // Consultamos si tiene rol de aministrador
            int idRol = bllo.GetRolByIdUser(idUser);
            string rolName = bllo.GetRolNameByIdUser(idRol);

            sessionModel.idUser = idUser;
            sessionModel.ROL_NAME = rolName;
            sessionModel.accessKey = model.accessKey;
            sessionModel.nickNameOrEmail = model.nickNameOrEmail;
            return sessionModel;

        }

        public LoginViewModel ChangePasswordUser(LoginViewModelNewUser model)
        {
            var sessionModel = new LoginViewModel();
            var bllo = new UserDal();
            var dt = bllo.GetInfoUserById(int.Parse(model.idUser));

            sessionModel.nickNameOrEmail = dt.Rows[0]["USER_NAME"].ToString();
            sessionModel.accessKey = dt.Rows[0]["PASSWORD"].ToString();

            int idUser = int.Parse(dt.Rows[0]["RowId"].ToString());

            // Consultamos si tiene rol de aministrador
            int idRol = bllo.GetRolByIdUser(idUser);
            string rolName = bllo.GetRolNameByIdUser(idRol);


            int enabledSystem = int.Parse(dt.Rows[0]["EnableSystem"].ToString());
            int insertAppIdEnabled = int.Parse(dt.Rows[0]["InsertAppId"].ToString());

            sessionModel.idUser = idUser;
            sessionModel.ROL_NAME = rolName;

            // Actualizamos Acceso de nuevo usuario a la aplicacion
            var update = bllo.UpateUser(sessionModel, enabledSystem, insertAppIdEnabled, model.accessKeyConfirm);

            return sessionModel;

        }
        public Boolean IsadminRol()
        {
            bool isAdmin = false;
            var model = HttpContext.Current.Session["sessionString"] as LoginViewModel;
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

        public MailDataModel GetfoUserByMail(string mail)
        {
            MailDataModel model = new MailDataModel();
            var me = new UserDal();
            DataTable aul = me.GerInfoUserByMail(mail);
            model.firstName = aul.Rows[0]["USER_NAME"].ToString();
            model.lastName = "";
            model.email = aul.Rows[0]["USER_NAME"].ToString();
            model.id = Int32.Parse(aul.Rows[0]["RowId"].ToString());
            return model;
        }
    }
}
