/*
 * Wraps one SqlConnection and runs SQL Server text commands, stored procedures, schema listings,
 * and database or table DDL through it. Almost every command method first calls Connect when conn
 * is null or closed. It then builds a command on conn and attaches sqlTransaccion, so anything run
 * between StartTransaction and CommitTransaction or RollBackTransaction is part of that
 * transaction. Failures are recorded in Error, MessageError and MessageStackTrace. With ShowErrors
 * true, a failure is rethrown as an Exception carrying a coded prefix; otherwise the original
 * exception is rethrown. Connect and Disconnect differ: with ShowErrors false they just return
 * false. Callers finish with Disconnect, which closes and disposes conn.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace CoreBE
{
    //Clase para el control de SQLServer
    public class SQLServerControl
    {
        /// <summary>
        /// Any failing method sets this to true. Only Connect resets it to false, and only when it
        /// successfully opens a new connection.
        /// </summary>
        public bool Error;                          /* Para indicar si se presento un error */
        public string MessageError;                 /* Almacena el mensaje de error */
        public string MessageStackTrace;            /* Almacena el mensaje de StackTrace */
        public string DataBase;                     /* Almacena el nombre de la base de datos */
        /// <summary>
        /// Holds the return value of the last ExecuteNonQuery. SQL Server reports -1 when no row
        /// count applies, for example for DDL statements or when SET NOCOUNT is on.
        /// </summary>
        public int AffectedRows;                    /* Almacena el numero de filas afectadas por la ultima transaccion */
        /// <summary>
        /// Connect and Disconnect keep this in step with conn. The command methods test conn.State
        /// instead of reading this flag.
        /// </summary>
        public bool Connected;                      /* Para indicar si hay una conexion abierta hacia la base de datos */
        /// <summary>
        /// Only Connect reads this, and only when conn is not already open. Changing it while
        /// connected therefore has no effect until after Disconnect.
        /// </summary>
        public string ConnectionString;             /* Almacena la ultima cadena de conecion utilizda para la base de datos */

        //Valor de control
        public bool ShowErrors = true;                  /* Para indicar si se debe mostrar el mensaje del error */
        /// <summary>
        /// Connect replaces this with a new SqlConnection each time it opens one. Callers such as
        /// RunSpParametersManager must read conn after calling Connect, not before.
        /// </summary>
        public SqlConnection conn = new SqlConnection();                /* Almacena la conexion con la base de datos */
        /// <summary>
        /// Every command built on conn is given this transaction. While it is null, commands run
        /// without a transaction.
        /// </summary>
        private SqlTransaction sqlTransaccion;          /* Maneja la transaccion */
        /// <summary>
        /// Holds the last command built by any method; each call replaces it.
        /// </summary>
        private SqlCommand cm;

        //Mensajes de error
        private string ErrorConnectionString = "There is no connection available to connect to SQLServer. ";
        /// <summary>
        /// The coded messages from here down are placed in front of the underlying exception
        /// message when ShowErrors is true.
        /// </summary>
        private string NoConnectionError = "(1-001) There is no connection available to connect to SQLServer. ";
        private string DisconnectionError = "(1-002) Failed to disconnect with SQLServer. ";
        private string TransactionError = "(1-003) Error starting BeginTransaction in SQLServer.";
        private string SQLScriptError = "(1-004) Failed to execute the SQL script.";
        private string SQLQueryError = "(1-005) Failed to execute the SQL Query.";
        private string SaveTransactionError = "(1-006) Error while saving transaction in SQLServer.";
        private string CommitTransactionError = "(1-007) Error while comminting transaction in SQLServer.";

        /// <summary>
        /// Connect copies this into MessageError and MessageStackTrace when no connection string
        /// has been set.
        /// </summary>
        private string ErrorMessage = "No cuenta con una conexion disponible para conectar con SQLServer. ";
        private string ErrorMessageStackTrace = "No cuenta con una conexion disponible para conectar con SQLServer. ";


        //Creador del objeto conexion
        public SQLServerControl()
        {
            // A new instance starts with no open connection and ShowErrors on. ConnectionString
            // stays null, so Connect fails until Conection or the field supplies a value.
            this.Connected = false;
            this.ShowErrors = true;
            this.conn = new SqlConnection();
        }

        //Para asignar el nombre de la base de datos
        public void DatosBase(string DataBas)
        {
            // The value is only stored; Connect builds conn from ConnectionString alone.
            this.DataBase = DataBas;
        }

        //Para asignar la cadena de conexion
        public void Conection(string StringConection)
        {
            // The value is only stored. The connection opens on the next Connect, or on the first
            // command method that finds conn closed.
            this.ConnectionString = StringConection;
        }

        //Para realizar conexiones hacia SQLServer
        public bool Connect()
        {
            // The result is true when conn ends up open. It is false only after a failure with
            // ShowErrors off.
            bool bandera = false;

            //Checa si la conexion ya habia sido establecida
            if (this.conn != null && this.conn.State == System.Data.ConnectionState.Open)
            {
                this.Connected = true;
                bandera = true;
            }
            else
            {
                //Verifica si se ha definido la cadena de conexion
                if ((this.ConnectionString != String.Empty) && (this.ConnectionString != null))
                {
                    try
                    {
                        //Establece la conexion
                        this.conn = new SqlConnection(this.ConnectionString);
                        this.conn.Open();
                        this.Connected = true;
                        bandera = true;
                        this.Error = false;
                    }
                    //Mensaje de errror en caso de que la conexion falle
                    catch (Exception ex)
                    {
                        this.Error = true;
                        this.Connected = false;
                        bandera = false;
                        this.MessageError = ex.Message;
                        this.MessageStackTrace = ex.StackTrace;
                        if (this.ShowErrors)
                        {
                            // The method returns false instead of throwing only when ShowErrors is
                            // false. The command methods that call Connect ignore that result, so
                            // their later use of the unopened connection raises its own exception.
                            throw new Exception(this.NoConnectionError + ex.Message);
                        }
                    }
                }
                else
                {
                    this.Error = true;
                    this.Connected = false;
                    bandera = false;
                    this.MessageError = this.ErrorMessage;
                    this.MessageStackTrace = this.ErrorMessageStackTrace;
                    if (this.ShowErrors)
                    {
                        throw new Exception(this.ErrorConnectionString);
                    }
                }
            }
            return bandera;
        }

        //Para terminar la conexion ya establecida con la base de datos
        public bool Disconnect()
        {
            // The result starts as true, so a null or already closed connection counts as a
            // successful disconnect.
            bool bandera = true;

            if (this.conn != null)
            {
                if (this.conn.State == System.Data.ConnectionState.Open)
                {
                    //Cierra la conexion
                    try
                    {
                        bandera = true;
                        this.Connected = false;
                        this.conn.Close();
                        // After Dispose, the next Connect sees a connection that is not open and
                        // builds a new SqlConnection from ConnectionString.
                        this.conn.Dispose();
                    }
                    //Mensaje de errror en caso de que la desconexion falle
                    catch (Exception ex)
                    {
                        bandera = false;
                        this.Error = true;
                        this.MessageError = ex.Message;
                        this.MessageStackTrace = ex.StackTrace;
                        if (this.ShowErrors)
                        {
                            throw new Exception(this.DisconnectionError + ex.Message);
                        }
                    }
                }
            }
            return bandera;
        }

        //Para iniciar una transaccion
        public bool StartTransaction(String NameTransaccion = "")
        {
            bool flag = false;
            try
            {
                // A SqlConnection allows only one pending transaction. Calling this again before a
                // commit or rollback fails and goes to the catch below.
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                this.sqlTransaccion = this.conn.BeginTransaction(NameTransaccion);
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.TransactionError + ex.Message);
                }
                // This line is reached only when ShowErrors is false. In every case the method
                // either returns true or throws, and never returns false; the same holds for the
                // other command methods that have this catch.
                throw;
            }

            return flag;
        }

        //Para guardar una transaccion
        public bool SaveTransaction(String NameTransaccion = "")
        {
            bool flag = false;
            try
            {
                // Without an active transaction the call does nothing and returns false, and Error
                // is left as it was.
                if (this.sqlTransaccion != null)
                {
                    // This marks a savepoint named NameTransaccion inside the open transaction.
                    // RollBackTransaction calls Rollback with no name, which undoes the whole
                    // transaction rather than going back to this savepoint.
                    this.sqlTransaccion.Save(NameTransaccion);
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SaveTransactionError + ex.Message);
                }
                throw;
            }

            return flag;
        }

        //Para realizar una transaccion
        public bool CommitTransaction()
        {
            bool flag = false;
            try
            {
                if (this.sqlTransaccion != null)
                {
                    // After Commit the object stays in sqlTransaccion, because nothing in this
                    // class resets that field.
                    this.sqlTransaccion.Commit();
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.CommitTransactionError + ex.Message);
                }
                throw;
            }

            return flag;
        }
        //Para deshacer una transaccion
        public bool RollBackTransaction()
        {
            bool flag = false;
            try
            {
                // As in CommitTransaction, a null transaction does nothing and the method returns
                // false.
                if (this.sqlTransaccion != null)
                {
                    this.sqlTransaccion.Rollback();
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.CommitTransactionError + ex.Message);
                }
                throw;
            }

            return flag;
        }

        //Para ejecutar sentencias SQL tipo INSERT, DELETE, UPDATE ADD
        public bool RunScript(String SQLScript)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                // SQLScript is sent as plain text with no parameters. Use RunQueryWithParameters
                // when values must be passed as parameters.
                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                cm.CommandText = SQLScript;
                cm.CommandType = CommandType.Text;
                // The count from ExecuteNonQuery is stored in AffectedRows so the caller can read
                // it after the call.
                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }

        //Para ejecutar sentencias SQL tipo SELECT y retornar un DataSet
        public DataSet RunQuery(String SQLQuery)
        {
            DataSet dsRet = null;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                // The adapter uses the connection already open on conn, and Fill leaves it open
                // for later calls because it was open before Fill ran.
                SqlDataAdapter da = new SqlDataAdapter(SQLQuery, this.conn);
                da.SelectCommand.Transaction = this.sqlTransaccion;
                dsRet = new DataSet();
                // Results go into a table named SQLQuery; any further result sets become
                // SQLQuery1, SQLQuery2 and so on.
                da.Fill(dsRet, "SQLQuery");
            }
            catch (Exception ex)
            {
                dsRet = null;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLQueryError + ex.Message);
                }
                throw;
            }
            return dsRet;
        }

        //Lista las tablas de la base de datos
        public DataSet ListTables()
        {
            // INFORMATION_SCHEMA.TABLES also lists views; the TABLE_TYPE column tells base tables
            // and views apart.
            string SQLQuery = "SELECT * FROM INFORMATION_SCHEMA.TABLES";
            return RunQuery(SQLQuery);
        }

        //Lista los campos de una tabla
        public DataSet ListFields(String TableName)
        {
            // Single quotes in TableName are doubled before formatting, so O'Hara becomes O''Hara
            // inside the literal. A null name formats as an empty literal and returns no rows.
            // Only user tables match, and the comparison is against the bare object name without a
            // schema.
            String SQLQuery = String.Format(@"SELECT T.NAME AS [TABLE NAME], C.NAME AS [COLUMN NAME]
                                , P.NAME AS [DATA TYPE]
                                , C.MAX_LENGTH AS[SIZE]
                                , CAST(C.PRECISION AS VARCHAR) +'/'+ CAST(C.SCALE AS VARCHAR) AS [PRECISION/SCALE]
                            FROM SYS.OBJECTS AS T
                                JOIN SYS.COLUMNS AS C ON T.OBJECT_ID=C.OBJECT_ID
                                JOIN SYS.TYPES AS P ON C.USER_TYPE_ID=P.USER_TYPE_ID
                            WHERE T.TYPE_DESC='USER_TABLE' AND T.NAME = '{0}';", TableName == null ? null : TableName.Replace("'", "''"));
            return RunQuery(SQLQuery);
        }

        //Lista las llaves foraneas
        public DataSet ListForeignKeys()
        {
            // Each foreign key constraint is matched through REFERENTIAL_CONSTRAINTS to the unique
            // or primary key it references. Each side's columns come from KEY_COLUMN_USAGE, joined
            // by constraint name.
            String SQLQuery = @"SELECT RC.CONSTRAINT_NAME FK_Name
                                    , KF.TABLE_SCHEMA FK_Schema
                                    , KF.TABLE_NAME FK_Table
                                    , KF.COLUMN_NAME FK_Column
                                    , RC.UNIQUE_CONSTRAINT_NAME PK_Name
                                    , KP.TABLE_SCHEMA PK_Schema
                                    , KP.TABLE_NAME PK_Table
                                    , KP.COLUMN_NAME PK_Column
                                    , RC.MATCH_OPTION MatchOption
                                    , RC.UPDATE_RULE UpdateRule
                                    , RC.DELETE_RULE DeleteRule
                                FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS RC
                                JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE KF ON RC.CONSTRAINT_NAME = KF.CONSTRAINT_NAME
                                JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE KP ON RC.UNIQUE_CONSTRAINT_NAME = KP.CONSTRAINT_NAME";
            return RunQuery(SQLQuery);
        }

        //Lista las llaves primarias
        public DataSet ListPrimaryKeys()
        {
            // Constraint columns are joined to their constraint by both name and table, and only
            // PRIMARY KEY constraints are kept. The unqualified Constraint_Type resolves to
            // TABLE_CONSTRAINTS.
            String SQLQuery = @"SELECT Col.TABLE_NAME, Col.Column_Name from 
                                    INFORMATION_SCHEMA.TABLE_CONSTRAINTS Tab, 
                                    INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE Col 
                                WHERE 
                                    Col.Constraint_Name = Tab.Constraint_Name
                                    AND Col.Table_Name = Tab.Table_Name
                                    AND Constraint_Type = 'PRIMARY KEY'";
            return RunQuery(SQLQuery);
        }

        //Lista los Store Procedures
        public DataSet ListStoreProcedures()
        {
            // In sysobjects, type 'P' selects the stored procedures of the current database.
            string SQLQuery = "SELECT [name] FROM dbo.sysobjects WHERE ([type] = 'P')";
            return RunQuery(SQLQuery);
        }

        //Lista las Bases de datos
        public DataSet ListDataBases()
        {
            // Reads the list through master, so every database on the server is returned whichever
            // database is current.
            string SQLQuery = "SELECT [name] FROM master.dbo.sysdatabases";
            return RunQuery(SQLQuery);
        }

        //Lista los Triggers
        public DataSet ListTriggers()
        {
            // The inner join to sys.tables keeps only triggers attached to tables. Database-level
            // triggers and triggers on views are not listed.
            String SQLQuery = @"SELECT  
                                       TAB.name as Table_Name 
                                     , TRIG.name as Trigger_Name
                                     , TRIG.is_disabled
                                FROM [sys].[triggers] as TRIG 
	                                INNER JOIN sys.tables as TAB on TRIG.parent_id = TAB.object_id ";
            return RunQuery(SQLQuery);
        }

        //Lista las viwes de la base de datos
        public DataSet ListViews()
        {
            String SQLQuery = "SELECT * FROM sys.views";
            return RunQuery(SQLQuery);
        }

        //Lista los perfiles
        public DataSet ListUserLogin()
        {
            // Combines server-level permissions and server role memberships for principals of type
            // S and U (SQL logins and Windows logins) into one list ordered by principal name. The
            // collate clause gives both UNION ALL branches the same collation for security_entity.
            // The leading semicolon ends any earlier statement before WITH.
            String SQLQuery = @";with ServerPermsAndRoles as
                                (
                                    SELECT
                                        spr.name as principal_name,
                                        spr.type_desc as principal_type,
                                        spm.permission_name collate SQL_Latin1_General_CP1_CI_AS as security_entity,
                                        'permission' as security_type,
                                        spm.state_desc
                                    FROM sys.server_principals spr
			                                inner join sys.server_permissions spm ON spr.principal_id = spm.grantee_principal_id
                                    WHERE spr.type in ('s', 'u')

	                                UNION ALL

                                    SELECT
                                        sp.name as principal_name,
                                        sp.type_desc as principal_type,
                                        spr.name as security_entity,
                                        'role membership' as security_type,
                                        null as state_desc
                                    FROM sys.server_principals sp
			                                inner join sys.server_role_members srm ON sp.principal_id = srm.member_principal_id
			                                inner join sys.server_principals spr ON srm.role_principal_id = spr.principal_id
                                    WHERE sp.type in ('s', 'u')
                                )
                                SELECT * FROM ServerPermsAndRoles ORDER BY principal_name";
            return RunQuery(SQLQuery);
        }

        //Lista las funciones de la base de datos
        public DataSet ListFunctions()
        {
            // Matches every object in sys.objects whose type_desc contains FUNCTION. That covers
            // scalar, inline and table-valued functions, both SQL and CLR.
            String SQLQuery = @"SELECT 
	                              name AS function_name
	                            , SCHEMA_NAME(schema_id) AS schema_name
	                            , type_desc
                            FROM sys.objects
                            WHERE (type_desc LIKE '%FUNCTION%' OR RIGHT(type_desc, 8) = 'FUNCTION')";
            return RunQuery(SQLQuery);
        }

        //Para verficar si una tabla existe o no
        public bool IsTable(String TableName)
        {
            // Unlike the other command methods, this one has no catch. Failures propagate
            // unwrapped, and Error and the message fields are left as they were.
            bool bRet = false;
            if (this.conn == null || this.conn.State == ConnectionState.Closed)
            {
                Connect();
            }
            // LOWER on both sides makes the match ignore case whatever the collation. Only
            // TABLE_NAME is compared, so a table of that name in any schema, or a view with that
            // name, counts as a match.
            String SQLScript = @"IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE LOWER(TABLE_NAME) = LOWER(@TableName))
                                    BEGIN
                                        SELECT 1 AS isThere
                                    END
                                ELSE
                                    BEGIN
                                        SELECT 0 AS isThere
                                    END";

            cm = conn.CreateCommand();
            cm.Transaction = this.sqlTransaccion;
            cm.CommandText = SQLScript;
            cm.CommandType = CommandType.Text;
            // A null name is sent as DBNull, which matches nothing, so the script returns 0.
            cm.Parameters.AddWithValue("@TableName", (object)TableName ?? DBNull.Value);
            var ExecScalar = cm.ExecuteScalar();
            // The script always selects exactly one row, so ExecScalar holds 1 or 0. The value 1
            // maps to true; anything else, including DBNull, maps to false.
            bRet = ((ExecScalar == System.DBNull.Value ? 0 : ExecScalar.Equals(1) ? 1 : 0) == 0) ? false : true;
            return bRet;

        }

        //Para verificar la existencia de una columna en una tabla
        public bool IsColumnInTable(String TableName, String ColumnName)
        {
            // This method also has no catch. Object_ID resolves TableName the way the server does,
            // so a schema-qualified name such as dbo.Orders works. An unknown table gives NULL,
            // which matches no column.
            bool bRet = false;
            if (this.conn == null || this.conn.State == ConnectionState.Closed)
            {
                Connect();
            }
            String SQLScript = @"IF EXISTS (SELECT * FROM sys.columns  WHERE LOWER(Name) = LOWER(@ColumnName) AND Object_ID = Object_ID(@TableName))
                                    BEGIN
                                        SELECT 1 AS isThere
                                    END
                                ELSE
                                    BEGIN
                                        SELECT 0 AS isThere
                                    END";

            cm = conn.CreateCommand();
            cm.Transaction = this.sqlTransaccion;
            cm.CommandText = SQLScript;
            cm.CommandType = CommandType.Text;
            cm.Parameters.AddWithValue("@ColumnName", (object)ColumnName ?? DBNull.Value);
            cm.Parameters.AddWithValue("@TableName", (object)TableName ?? DBNull.Value);
            var ExecScalar = cm.ExecuteScalar();
            bRet = ((ExecScalar == System.DBNull.Value ? 0 : ExecScalar.Equals(1) ? 1 : 0) == 0) ? false : true;
            return bRet;
        }

        //Para ejecutar sentencias SQL tipo INSERT, DELETE, UPDATE ADD con Paramtros de entrada
        public bool RunQueryWithParameters(String SQLScript, SqlParameter[] sqlParameters)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                cm.CommandText = SQLScript;
                cm.CommandType = CommandType.Text;
                // The SqlParameter objects are attached to this command and stay attached to it. A
                // SqlParameter can belong to only one command at a time, so each call needs new
                // instances. A null array fails here and goes to the catch.
                foreach (SqlParameter sqldat in sqlParameters)
                {
                    cm.Parameters.Add(sqldat);
                }
                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }

        //Para ejecutar procedimientos almacenados
        public bool RunStoreProcedure(String StoreProcedureName)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                // Runs a procedure by name with no parameters, on conn and inside any active
                // transaction. For parameters and result sets, RunSpParametersManager does the
                // same work.
                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                cm.CommandText = StoreProcedureName;
                cm.CommandType = CommandType.StoredProcedure;
                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }

        //Creacion de una base de datos
        public bool CreateDataBase(String DatabaseName)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                // QUOTENAME puts the name in brackets and doubles any ], so Sales]Db becomes
                // [Sales]]Db]. For null or for names longer than 128 characters it returns NULL,
                // which makes all of @sql NULL. RAISERROR at severity 16 then arrives as a
                // SqlException in the catch. SQL Server refuses CREATE DATABASE inside a user
                // transaction, so this cannot run while sqlTransaccion is active.
                string SQLScript = @"DECLARE @sql nvarchar(max) = N'CREATE DATABASE ' + QUOTENAME(@DatabaseName) + N';';
                                    IF @sql IS NULL
                                        RAISERROR(N'Invalid database name.', 16, 1);
                                    ELSE
                                        EXEC sp_executesql @sql;";
                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                cm.CommandText = SQLScript;
                cm.CommandType = CommandType.Text;
                cm.Parameters.AddWithValue("@DatabaseName", (object)DatabaseName ?? DBNull.Value);
                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }

        //Eliminar una base de datos
        public bool DeleteDataBase(String DatabaseName)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                // Uses the same NULL guard as CreateDataBase. DROP DATABASE is also refused inside
                // a user transaction, and it fails while any connection is using that database,
                // this one included.
                string SQLScript = @"DECLARE @sql nvarchar(max) = N'DROP DATABASE ' + QUOTENAME(@DatabaseName) + N';';
                                    IF @sql IS NULL
                                        RAISERROR(N'Invalid database name.', 16, 1);
                                    ELSE
                                        EXEC sp_executesql @sql;";
                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                cm.CommandText = SQLScript;
                cm.CommandType = CommandType.Text;
                cm.Parameters.AddWithValue("@DatabaseName", (object)DatabaseName ?? DBNull.Value);
                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }

        //Eliminar una table
        public bool DeleteTable(String TableName)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                // PARSENAME splits a name into up to four dot-separated parts, numbered from the
                // right. dbo.Orders gives [dbo].[Orders], and MyDb..Orders keeps the empty schema
                // and gives [MyDb]..[Orders]. A four-part name is rejected with RAISERROR. So is a
                // name PARSENAME cannot parse, because that makes @sql NULL.
                string SQLScript = @"DECLARE @sql nvarchar(max) = N'DROP TABLE '
                                        + CASE WHEN PARSENAME(@TableName, 3) IS NOT NULL THEN QUOTENAME(PARSENAME(@TableName, 3)) + N'.' ELSE N'' END
                                        + CASE WHEN PARSENAME(@TableName, 2) IS NOT NULL THEN QUOTENAME(PARSENAME(@TableName, 2)) + N'.'
                                               WHEN PARSENAME(@TableName, 3) IS NOT NULL THEN N'.' ELSE N'' END
                                        + QUOTENAME(PARSENAME(@TableName, 1)) + N';';
                                    IF @sql IS NULL OR PARSENAME(@TableName, 4) IS NOT NULL
                                        RAISERROR(N'Invalid table name.', 16, 1);
                                    ELSE
                                        EXEC sp_executesql @sql;";
                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                cm.CommandText = SQLScript;
                cm.CommandType = CommandType.Text;
                cm.Parameters.AddWithValue("@TableName", (object)TableName ?? DBNull.Value);
                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }

        //Crear una tabla
        public bool CreateTable(String CreateTableSQLQuery)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                // The complete CREATE TABLE statement comes from the caller and runs as text. For
                // this DDL, AffectedRows ends up as -1.
                cm.CommandText = CreateTableSQLQuery;
                cm.CommandType = CommandType.Text;
                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }

        //Inserta Registro en la primera [X] Cantidad de Columnas [Y] Cantidad de Datos[C]
        // X = C
        public int InsertInTable(int userId, int appId, String TableName, String[] ColumnNames, Object[] ColumnValues)
        {
            int newId = 0;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                // The procedure name is SP_Insert_ followed by TableName, so each table needs its
                // own insert procedure. That procedure must declare @userId, @appId, one parameter
                // per column name, and an output @LastInsertedID.
                cm.CommandText = "SP_Insert_" + TableName;
                cm.CommandType = CommandType.StoredProcedure;

                //Inserta el usuario que exeuta este SP
                SqlParameter parametro_userId = new SqlParameter("@userId", userId);
                cm.Parameters.Add(parametro_userId);

                //Indica que aplicacion esta ejecutando el SP
                SqlParameter parametro_appId = new SqlParameter("@appId", appId);
                cm.Parameters.Add(parametro_appId);


                // Names and values are paired by index. ColumnValues must have at least as many
                // items as ColumnNames, and any extra values are ignored. Each name gets an @
                // prefix, so Price becomes @Price.
                for (int i = 0; i < ColumnNames.Length; i++)
                {
                    SqlParameter parametro = new SqlParameter("@" + ColumnNames[i], ColumnValues[i]);
                    cm.Parameters.Add(parametro);
                }

                //Valor de salida
                SqlParameter lastInsertedID = new SqlParameter("@LastInsertedID", SqlDbType.BigInt);
                lastInsertedID.Direction = ParameterDirection.Output;
                cm.Parameters.Add(lastInsertedID);

                this.AffectedRows = cm.ExecuteNonQuery();

                //Asigna Valor de Salida
                try
                {
                    // A NULL output or a value beyond the Int32 range makes the conversion throw,
                    // and that case is turned into 0. So 0 means there is no usable id; it does
                    // not mean the insert itself failed.
                    newId = Convert.ToInt32(lastInsertedID.Value);
                }
                catch (Exception)
                {
                    newId = 0;
                }              
            }
            catch (Exception ex)
            {
                newId = 0;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return newId;
        }

        //Actualiza Registro en la primera [X] Cantidad de Columnas [Y] Cantidad de Datos[C]
        // X = C
        public bool UpdateInTable(int RowId, int EnableSystem, int userId, int appId, String TableName, String[] ColumnNames, Object[] ColumnValues)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                // Calls SP_Update_ followed by TableName, with the same @userId, @appId and column
                // parameters as InsertInTable, then @EnableSystem and @RowId to identify the row.
                // Stored procedure parameters are bound by name, so the order of additions does
                // not matter to the server.
                cm.CommandText = "SP_Update_" + TableName;
                cm.CommandType = CommandType.StoredProcedure;

                //Inserta el usuario que exeuta este SP
                SqlParameter parametro_userId = new SqlParameter("@userId", userId);
                cm.Parameters.Add(parametro_userId);

                //Indica que aplicacion esta ejecutando el SP
                SqlParameter parametro_appId = new SqlParameter("@appId", appId);
                cm.Parameters.Add(parametro_appId);

                // Uses the same index pairing as InsertInTable, so ColumnValues needs at least
                // ColumnNames.Length items.
                for (int i = 0; i < ColumnNames.Length; i++)
                {
                    SqlParameter parametro = new SqlParameter("@" + ColumnNames[i], ColumnValues[i]);
                    cm.Parameters.Add(parametro);
                }

                SqlParameter parametro_enableSystem = new SqlParameter("@EnableSystem", EnableSystem);
                cm.Parameters.Add(parametro_enableSystem);

                SqlParameter parametro_rowId = new SqlParameter("@RowId", RowId);
                cm.Parameters.Add(parametro_rowId);

                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }

        //Elimina Registro apartir de identificador unico
        public bool DeleteInTable(String TableName, int RowId)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                // One shared SP_Delete procedure receives the table name and the row id as
                // parameters, so no per-table delete procedure is needed.
                cm.CommandText = "SP_Delete";
                cm.CommandType = CommandType.StoredProcedure;

                SqlParameter parametro = new SqlParameter("@tableName", TableName);
                cm.Parameters.Add(parametro);

                SqlParameter parametro_rowId = new SqlParameter("@rowId", RowId);
                cm.Parameters.Add(parametro_rowId);

                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }
        //Agrega columnas a una tabla
        public bool AddColumnsInTable(String AlterTableSQLQuery)
        {
            bool flag = false;
            try
            {
                if (this.conn == null || this.conn.State == ConnectionState.Closed)
                {
                    Connect();
                }

                cm = conn.CreateCommand();
                cm.Transaction = this.sqlTransaccion;
                // The ALTER TABLE text comes whole from the caller. Apart from its name, this
                // method runs exactly like CreateTable and RunScript.
                cm.CommandText = AlterTableSQLQuery;
                cm.CommandType = CommandType.Text;
                this.AffectedRows = cm.ExecuteNonQuery();
                flag = true;
            }
            catch (Exception ex)
            {
                flag = false;
                this.Error = true;
                this.MessageError = ex.Message;
                this.MessageStackTrace = ex.StackTrace;
                if (this.ShowErrors)
                {
                    throw new Exception(this.SQLScriptError + ex.Message);
                }
                throw;
            }
            return flag;
        }

    }
}
