/*
 * Loads a user's identity, application and role for one application, and records in Validate
 * whether every lookup succeeded. Each constructor calls one Query overload right away: the first
 * checks a user name and password, the second loads the user by id. Both then resolve the
 * application name, the user's role for that application and the role name through Users. Each
 * Query starts by clearing earlier values, so calling Query again on the same object replaces the
 * previous result.
 */
using System.Data;
using CoreBE;

namespace InsuranceBE
{
    public class User
    {
        public int UserId;
        public int RolId;
        public int AppId;
        public string UserName;
        /// <summary>
        /// Filled from the caller's password or the stored PASSWORD column; only this class reads
        /// or writes it.
        /// </summary>
        private string Password;
        public string AppName;
        public string RolName;

        /// <summary>
        /// Resets UserId, the name fields, Password and Validate before each lookup.
        /// </summary>
        public void CleanValues()
        {
            UserId = 0;
            UserName = "";
            Password = "";
            AppName = "";
            RolName = "";
            Validate = false;
        }

        public bool Validate = false;

        public User(int _appId, string _userName, string connectionString, string _password)
        {
            Query(_appId, _userName, connectionString, _password);
        }

        public User(int _userId, int _appId, string connectionString)
        {
            Query(_userId, _appId, connectionString);
        }

        public void Query(int _appId, string _userName, string connectionString, string _password)
        {
            CleanValues();
            UserName = _userName;
            Password = _password;
            Users users = new Users();

            //1. VALIDA USUARIO
            UserId = users.ValidateUserPassword(connectionString, _userName, _password);
            // A user id of 0 from ValidateUserPassword means the user name and password did not
            // match.
            if (UserId != 0)
            {
                // Set early and cleared by any later failed step, so Validate is meaningful only
                // after Query returns.
                Validate = true;

                // 4. BUSCA APPNAME
                AppName = users.QueryAppNameById(connectionString, _appId);
                // An empty name means the application id was not found, and AppId is then not
                // assigned.
                if (AppName != "")
                {
                    // Must be assigned before the role lookup, which reads AppId.
                    AppId = _appId;

                    // 2. BUSCA ROL POR USUARIO
                    RolId = users.QueryRolByUserIdAppId(connectionString, UserId, AppId);

                    // 3. ES VALIDO EL APP ID?
                    if (AppId > 0)
                    {
                        //4. BUSCA APPNAME
                        AppName = users.QueryAppNameById(connectionString, AppId);
                    }
                    else
                    {
                        Validate = false;
                    }

                    // A role id of 0 or less means the user has no role in this application.
                    // AppName stays filled even though Validate becomes false.
                    if (RolId > 0)
                    {
                        //4. BUSCA ROLENAME
                        RolName = users.QueryRolNameById(connectionString, RolId);
                    }
                    else
                    {
                        Validate = false;
                    }
                }
                else
                {
                    Validate = false;
                }
            }
            else
            {
                Validate = false;
            }
        }

        public void Query(int _userId, int _appId, string connectionString)
        {
            CleanValues();
            Users users = new Users();

            //1. VALIDA USUARIO
            DataTable dt = users.QueryUserById(connectionString, _userId);
            // With no matching row the fields stay as CleanValues left them, so Validate stays
            // false.
            if (dt.Rows.Count == 0)
            {
            }
            else
            {
                // The cast expects RowId to come back as an int. A null or other type throws here.
                UserId = (int)dt.Rows[0]["RowId"];
                UserName = dt.Rows[0]["USER_NAME"].ToString();
                Password = dt.Rows[0]["PASSWORD"].ToString();
                if (UserId != 0)
                {
                    Validate = true;

                    // 4. BUSCA APPNAME
                    AppName = users.QueryAppNameById(connectionString, _appId);
                    if (AppName != "")
                    {
                        AppId = _appId;

                        // 2. BUSCA ROL POR USUARIO
                        RolId = users.QueryRolByUserIdAppId(connectionString, UserId, AppId);

                        // 3. ES VALIDO EL APP ID?
                        if (AppId > 0)
                        {
                            //4. BUSCA APPNAME
                            AppName = users.QueryAppNameById(connectionString, AppId);
                        }
                        else
                        {
                            Validate = false;
                        }

                        if (RolId > 0)
                        {
                            //4. BUSCA ROLENAME
                            RolName = users.QueryRolNameById(connectionString, RolId);
                        }
                        else
                        {
                            Validate = false;
                        }
                    }
                    else
                    {
                        Validate = false;
                    }
                }
                else
                {
                    Validate = false;
                }

            }
        }


    }
}
