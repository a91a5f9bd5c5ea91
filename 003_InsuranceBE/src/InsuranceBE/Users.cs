/*
 * Manages user accounts, applications, roles and the links joining them, all through
 * CoreBE.SQLServerControl against the database named by the connection string each method
 * receives. Every method creates its own SQLServerControl, sets its ConnectionString and then runs
 * a query, insert or update, so no state is kept between calls. Name lookups resolve a name to its
 * RowId and return 0 when there is no single match, and the insert methods use these lookups to
 * skip duplicates. AddNewUser chains the role, app and user steps and then records a USER_ROL_APP
 * row linking the three ids.
 */
using System;
using System.Data;

namespace InsuranceBE
{
    /// <summary>
    /// Has no fields, so an instance can be shared and methods can be called in any order.
    /// </summary>
    public class Users
    {
        /// <summary>
        /// Returns the user's RowId on success, or 0 when the role or app name does not resolve to
        /// exactly one row; in that case nothing is inserted.
        /// </summary>
        public int AddNewUser(int userId, int appId, string connectionString, string newUserName, string newUserPassword, string rolName,string appName)
        {
            //validar que exista el rol
            int rolId = ValidateRolExist(connectionString, rolName);
            // The role is checked first, so an unknown role stops the call before the app lookup
            // or any insert.
            if(rolId!=0)
            {
                //validar que exista el app;
                int insertAppid = ValidateAppExist(connectionString, appName);
                if(insertAppid!=0)
                {
                    // When the user name already exists, InsertUser returns the existing RowId
                    // rather than 0, so the link row below is still added for that existing user.
                    int insertUserId=InsertUser(userId, appId, connectionString, newUserName, newUserPassword);
                    // The int returned for the new link row is not checked; the caller gets only
                    // the user id.
                    InsertUserRolApp(userId, appId, connectionString, insertUserId, rolId, insertAppid);                    
                    return insertUserId;
                }
            }
            // Reached when either lookup returned 0.
            return 0;
        }
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null stays null, and concatenating null adds nothing to the query text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Returns the RowId of the user whose name and password both match, or 0 when no row or
        /// more than one row matches.
        /// </summary>
        public int ValidateUserPassword(string ConnectionString, string userName,string password)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            // The password is compared with the result of dbo.DecryptCL applied to the stored
            // PASSWORD column, not with the stored column itself.
            DataSet dsQuery = objCore.RunQuery("SELECT RowId,USER_NAME,PASSWORD=dbo.DecryptCL(PASSWORD) FROM USERS WHERE USER_NAME='"+EscapeSql(userName)+"' AND dbo.DecryptCL(PASSWORD)='"+EscapeSql(password)+"'");
            if (dsQuery.Tables.Count > 0)
            {
                // Exactly one row is required; duplicates are treated the same as no match.
                if (dsQuery.Tables[0].Rows.Count == 1)
                {
                    return (int)dsQuery.Tables[0].Rows[0]["RowId"];
                }
            }
            return 0;
        }
        /// <summary>
        /// Looks the name up first so repeated calls do not add a second row for the same name.
        /// </summary>
        public int InsertUser(int userId, int appId, string ConnectionString, string userName, string password)
        {
            int existingUserId = ValidateUserExist(ConnectionString, userName);
            if (existingUserId != 0)
                return existingUserId;

            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            string[] column = { "USER_NAME", "PASSWORD" };
            object[] value = { userName, password };
            // userId and appId are handed to InsertInTable with the table name, columns and
            // values; the int it returns is passed back as-is.
            return objCore.InsertInTable(userId,appId,"USER", column, value);
        }
        /// <summary>
        /// Overwrites both USER_NAME and PASSWORD of the row updateUserId, passing enableSystem and
        /// the calling userId and appId through to UpdateInTable.
        /// </summary>
        public bool UpdateUser(int updateUserId, int enableSystem,int userId, int appId, string ConnectionString, string userName, string password)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            string[] column = { "USER_NAME", "PASSWORD" };            
            object[] value = { userName, password };
            return objCore.UpdateInTable(updateUserId,enableSystem,userId, appId,"USER", column, value);
        }
        /// <summary>
        /// Password-only overload: it rewrites the current USER_NAME unchanged so UpdateInTable can
        /// receive the same two columns as the other overload.
        /// </summary>
        public bool UpdateUser(int updateUserId, int enableSystem, int userId, int appId, string ConnectionString, string password)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            string[] column = { "USER_NAME", "PASSWORD" };
            // If updateUserId matches no row, Rows[0] on the next line throws instead of returning
            // false.
            DataTable dtUser=QueryUserById(ConnectionString,updateUserId);
            object[] value = { dtUser.Rows[0]["USER_NAME"].ToString(), password };
            return objCore.UpdateInTable(updateUserId, enableSystem,userId, appId,"USER", column, value);
        }
        /// <summary>
        /// Returns the RowId for an exact name match, or 0 when there is no row or more than one.
        /// </summary>
        public int ValidateUserExist(string ConnectionString, string userName)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT RowId,USER_NAME FROM USERS WHERE USER_NAME='" + EscapeSql(userName) + "'");
            if (dsQuery.Tables.Count > 0)
            {
                if (dsQuery.Tables[0].Rows.Count == 1)
                {
                    return (int)dsQuery.Tables[0].Rows[0]["RowId"];
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns only rows with EnableSystem=1; Tables[0] is read without a count check, unlike
        /// the lookup methods.
        /// </summary>
        public DataTable QueryUser(string ConnectionString)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT [RemoteId],[SystemStatus],[Modified],[InsertById],[LastUpdateById],[InsertAppId],[LastUpdateAppId]," +
                                                " [CreatedDate],[LastUpdateDate],[EnableSystem],[USER_NAME], [PASSWORD]  FROM USERS " +
                                                " WHERE EnableSystem=1 ");
            DataTable dtResult = dsQuery.Tables[0];
            return dtResult;
        }
        /// <summary>
        /// Unlike QueryUser, this has no EnableSystem filter, so disabled users are returned too.
        /// </summary>
        public DataTable QueryUserById(string ConnectionString,int userId)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            // The PASSWORD column in the result holds the dbo.DecryptCL output, which is what
            // UpdateUser reads USER_NAME from alongside.
            DataSet dsQuery = objCore.RunQuery(" SELECT [RowId],[RemoteId],[SystemStatus],[Modified],[InsertById],[LastUpdateById],[InsertAppId],[LastUpdateAppId]," +
                                                " [CreatedDate],[LastUpdateDate],[EnableSystem],[USER_NAME],[PASSWORD]=dbo.DecryptCL([PASSWORD]) " +
                                                " FROM USERS where RowId="+userId);
            DataTable dtResult = dsQuery.Tables[0];
            return dtResult;
        }

        #region APP
        /// <summary>
        /// Same single-match rule as ValidateUserExist, applied to APP_NAME.
        /// </summary>
        public int ValidateAppExist(string ConnectionString, string appName)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT RowId,APP_NAME FROM APP WHERE APP_NAME='" + EscapeSql(appName) + "'");
            if (dsQuery.Tables.Count > 0)
            {
                if (dsQuery.Tables[0].Rows.Count == 1)
                {
                    return (int)dsQuery.Tables[0].Rows[0]["RowId"];
                }
            }
            return 0;
        }
        public DataTable QueryApp(string ConnectionString)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT * FROM APP WHERE EnableSystem=1");
            DataTable dtResult = dsQuery.Tables[0];
            return dtResult;
        }
        /// <summary>
        /// Returns the APP_NAME for the id, or an empty string when no row exists.
        /// </summary>
        public string QueryAppNameById(string ConnectionString, int appId)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT RowId,APP_NAME FROM APP WHERE RowId="+appId );
            if (dsQuery.Tables.Count > 0)
            {
                // Any row count above zero is accepted here, taking the first, unlike the
                // exactly-one rule of the name lookups.
                if (dsQuery.Tables[0].Rows.Count >0)
                {
                    return (string)dsQuery.Tables[0].Rows[0]["APP_NAME"];
                }
            }
            return "";
        }
        /// <summary>
        /// Returns 0 when the name already exists, otherwise the value from InsertInTable, so
        /// callers cannot tell a duplicate from an insert that returned 0.
        /// </summary>
        public int InsertApp(int userId, int appId, string ConnectionString, string appName, string description)
        {
            if (ValidateAppExist(ConnectionString, appName) != 0)
                return 0;

            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            string[] column = { "APP_NAME", "DESCRIPTION"};
            object[] value = { appName, description };
            return objCore.InsertInTable(userId, appId, "APP", column, value);
        }
        /// <summary>
        /// Overwrites APP_NAME and DESCRIPTION of row updateAppId and returns UpdateInTable's bool.
        /// </summary>
        public bool UpdateApp(int updateAppId, int enableSystem, int userId, int appId, string ConnectionString, string appName, string Description)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            string[] column = { "APP_NAME", "DESCRIPTION" };
            object[] value = { appName, Description };
            return objCore.UpdateInTable(updateAppId, enableSystem,userId,appId,"APP", column, value);
        }
        #endregion
        #region ROL
        /// <summary>
        /// Returns the ROL RowId for an exact ROL_NAME match, or 0 when none or several match.
        /// </summary>
        public int ValidateRolExist(string ConnectionString, string rolName)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT RowId,ROL_NAME FROM ROL WHERE ROL_NAME='" + EscapeSql(rolName) + "'");
            if (dsQuery.Tables.Count > 0)
            {
                if (dsQuery.Tables[0].Rows.Count == 1)
                {
                    return (int)dsQuery.Tables[0].Rows[0]["RowId"];
                }
            }
            return 0;
        }
        /// <summary>
        /// Returns all ROL rows with EnableSystem=1.
        /// </summary>
        public DataTable QueryRol(string ConnectionString)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT * FROM ROL WHERE EnableSystem=1");
            DataTable dtResult = dsQuery.Tables[0];
            return dtResult;
        }
        /// <summary>
        /// Returns ROL_NAME for the first row with this id, or an empty string when none exists.
        /// </summary>
        public string QueryRolNameById(string ConnectionString, int rolId)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT RowId,ROL_NAME FROM ROL WHERE RowId=" + rolId);
            if (dsQuery.Tables.Count > 0)
            {
                if (dsQuery.Tables[0].Rows.Count > 0)
                {
                    return (string)dsQuery.Tables[0].Rows[0]["ROL_NAME"];
                }
            }
            return "";
        }
        /// <summary>
        /// Returns 0 when the role name already exists; otherwise inserts ROL_NAME and DESCRIPTION.
        /// </summary>
        public int InsertRol(int userId, int appId, string ConnectionString, string rolName, string description)
        {
            if (ValidateRolExist(ConnectionString, rolName) != 0)
                return 0;

            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            string[] column = { "ROL_NAME", "DESCRIPTION" };
            object[] value = { rolName, description };
            return objCore.InsertInTable(userId, appId, "ROL", column, value);
        }
        /// <summary>
        /// Overwrites ROL_NAME and DESCRIPTION of row updateRolId and returns UpdateInTable's bool.
        /// </summary>
        public bool UpdateRol(int updateRolId, int enableSystem, int userId, int appId, string ConnectionString, string rolName, string Description)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            string[] column = { "ROL_NAME", "DESCRIPTION" };
            object[] value = { rolName, Description };
            return objCore.UpdateInTable(updateRolId, enableSystem,userId,appId,"ROL", column, value);
        }
        #endregion
        #region USER-ROL-APP
        /// <summary>
        /// Returns every enabled link row, without filtering by user.
        /// </summary>
        public DataTable QueryUserRolApp(string ConnectionString)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT * FROM USER_ROL_APP WHERE EnableSystem=1");
            DataTable dtResult = dsQuery.Tables[0];
            return dtResult;
        }
        /// <summary>
        /// Returns the enabled link rows whose USER_ID equals userId, one per role and app pairing.
        /// </summary>
        public DataTable QueryRolApp(string ConnectionString,int userId)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT * FROM USER_ROL_APP WHERE EnableSystem=1 AND USER_ID="+userId);
            DataTable dtResult = dsQuery.Tables[0];
            return dtResult;
        }
        /// <summary>
        /// Returns the ROL_ID of the first enabled link for this user and app, or 0 when there is
        /// none.
        /// </summary>
        public int QueryRolByUserIdAppId(string ConnectionString, int userId, int appId)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            DataSet dsQuery = objCore.RunQuery("SELECT * FROM USER_ROL_APP WHERE EnableSystem=1 AND USER_ID=" + userId+ " AND APP_ID="+appId );
            if (dsQuery.Tables.Count > 0)
            {
                DataTable dtResult = dsQuery.Tables[0];
                if(dtResult.Rows.Count >0)
                {
                    // With several matching rows only the first is used, in whatever order the
                    // query returns them.
                    return (int)dtResult.Rows[0]["ROL_ID"];
                }
            }
            return 0;
        }
        /// <summary>
        /// userId and appId go to InsertInTable as in the other inserts, while insertUserId,
        /// insertRolId and insertAppId are the values stored in the link row.
        /// </summary>
        public int InsertUserRolApp(int userId, int appId, string ConnectionString, int insertUserId, int insertRolId, int insertAppId)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            string[] column = { "USER_ID", "ROL_ID", "APP_ID" };
            object[] value = { insertUserId, insertRolId, insertAppId };
            return objCore.InsertInTable(userId,appId,"USER_ROL_APP", column, value);
        }
        /// <summary>
        /// rowId selects the link row; its USER_ID, ROL_ID and APP_ID are all overwritten with the
        /// update values.
        /// </summary>
        public bool UpdateUserRolApp(int rowId,int enableSystem,int userId, int appId, string ConnectionString, int updateUserId, int updateRolId, int updateAppId)
        {
            CoreBE.SQLServerControl objCore = new CoreBE.SQLServerControl();
            objCore.ConnectionString = ConnectionString;
            string[] column = {  "USER_ID", "ROL_ID", "APP_ID"};
            object[] value = { updateUserId, updateRolId, updateAppId };
            return objCore.UpdateInTable(rowId,enableSystem,userId,appId, "USER_ROL_APP", column, value);
        }
        #endregion
    }
}
