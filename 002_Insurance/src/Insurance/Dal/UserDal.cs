using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Insurance.Models;
using System.Web.Configuration;
using InsuranceBE;

namespace Insurance.Dal
{
    /// <summary>
    /// Data access for user accounts, login checks and role lookups.
    /// </summary>
    public class UserDal
    {
        private string _Conection = string.Empty;

        public UserDal()
        {
            if (string.IsNullOrEmpty(_Conection))
            {
                _Conection = GetConnectionString("ConnectionAsociados");
            }
        }

        /// <summary>
        /// Metodo para obtener la informacion {nickname,first,last,email,image,enable,user,idcifrado} de la base.
        /// </summary>
        /// <param name="idUser">Recive Parametro entero por Id del usuario</param>
        /// <returns></returns>
        public System.Data.DataTable GetInfoUserById(int idUser)
        {
            InsuranceBE.Users users = new InsuranceBE.Users();
            System.Data.DataTable dataTable = users.QueryUserById(_Conection, idUser);
            return dataTable;
        }

        /// <summary>
        /// The id from ValidateUserExist goes straight into QueryUserById. Unlike GetUser, a 0
        /// result is not rejected here.
        /// </summary>
        public DataTable GetInfoUserByMail(string mail)
        {
            DataTable dataTable = new DataTable();
            InsuranceBE.Users users = new InsuranceBE.Users();
            int getId = users.ValidateUserExist(_Conection, mail);
            dataTable = users.QueryUserById(_Conection, getId);
            return dataTable;
        }

        /// <summary>
        /// Metodo para validar el acceso del usuario 
        /// </summary>
        /// <param name="name">Nombre de la cuenta o correo logueada</param>
        /// <param name="password">Password de acceso al sistema</param>
        /// <returns></returns>
        public int GetUser(string name, string password)
        {
            InsuranceBE.Users users = new InsuranceBE.Users();
            int userId = users.ValidateUserPassword(_Conection, name, password);
            // A 0 id from ValidateUserPassword means the credentials were not accepted. Callers
            // must catch this ArgumentException to tell a failed login apart from a successful
            // one.
            if (userId == 0) throw new ArgumentException("Acceso invalido");
            return userId;
        }

        /// <summary>
        /// Metodo para actualizar la informacion del usuario
        /// </summary>
        /// <param name="model">Datos de la cuenta del usuario</param>
        /// <param name="enable">Estado de habilitacion de la cuenta</param>
        /// <param name="InsertAppId">Id de la aplicacion</param>
        /// <param name="newPassword">Nuevo password de acceso al sistema</param>
        /// <returns></returns>
        public bool UpdateUser(LoginViewModel model, int enable, int InsertAppId, string newPassword)
        {
            InsuranceBE.Users users = new InsuranceBE.Users();
            // model.idUser fills two parameters of Users.UpdateUser, and the account name comes
            // from nickNameOrEmail.
            return users.UpdateUser(model.idUser, enable, model.idUser, InsertAppId, _Conection, model.nickNameOrEmail, newPassword);
        }

        /// <summary>
        /// Metodo para dar de alta un usuario con su rol en la aplicacion
        /// </summary>
        /// <param name="userName">Nombre de la cuenta o correo</param>
        /// <param name="password">Password de acceso al sistema</param>
        /// <param name="rolName">Nombre del rol</param>
        /// <param name="idUser">Id del usuario que da de alta</param>
        /// <returns>Id del nuevo usuario</returns>
        public int AddUser(string userName, string password, string rolName, int idUser)
        {
            InsuranceBE.Users users = new InsuranceBE.Users();
            // The application name "Insurance" is fixed here, so every user added through this
            // method is registered against it.
            return users.AddNewUser(idUser, 1, _Conection, userName, password, rolName, "Insurance");
        }

        /// <summary>
        /// Metodo para obtenr el rol de un usuario mediante el Id
        /// </summary>
        /// <param name="idUser">Id del usuario para validar</param>
        /// <returns></returns>
        public int GetRolByIdUser(int idUser)
        {
            InsuranceBE.Users users = new InsuranceBE.Users();
            DataTable dataTable = users.QueryRolApp(_Conection, idUser);
            // Only the first row is read. An empty result throws IndexOutOfRangeException. A null
            // ROL_ID turns into an empty string, which int.Parse rejects with FormatException.
            string idRol = dataTable.Rows[0]["ROL_ID"].ToString();
            return int.Parse(idRol);
        }

        /// <summary>
        /// Takes a role id, such as the one GetRolByIdUser returns, not a user id.
        /// </summary>
        public string GetRolNameByIdUser(int idRol)
        {
            InsuranceBE.Users users = new InsuranceBE.Users();
            string rolName = users.QueryRolNameById(_Conection, idRol);
            return rolName;

        }

        /// <summary>
        /// Metodo para obtener la conexion a la base de datos seleccionada
        /// </summary>
        /// <param name="pNombreConexión">Recibe parametro tipo string con el nonmbre de la conexion se que esta usando.</param>
        /// <returns></returns>
        public string GetConnectionString(string pNombreConexión)
        {
            string cadenaConexion = string.Empty;
            System.Configuration.Configuration oConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");
            if (oConfig.ConnectionStrings.ConnectionStrings.Count > 0)
            {
                var connectionString = oConfig.ConnectionStrings.ConnectionStrings[pNombreConexión];
                if (connectionString != null) cadenaConexion = connectionString.ConnectionString;
            }
            return cadenaConexion;
        }
    }
}
