/*
 * Calls the CoreBE database helpers and the InsuranceBE classes directly over the
 * ConnectionAsociados database, with no web screen. NewTable creates a throwaway table with a
 * Guid-based name and a foreign key to INSURER, used by the transaction and catalog tests. The
 * tests cover transactions and a savepoint on one SQLServerControl, output parameters and
 * connection reuse in RunSpParametersManager, the catalog listings, creating and dropping a
 * database, deleting through DeleteInTable, and user validation.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using CoreBE;
using InsuranceBE;
using Xunit;

namespace Insurance.Tests
{
    // CoreBE and InsuranceBE calls that no screen reaches, through SqlClient and the SQL Server stand-in.
    public class CoreBETests
    {
        private static readonly string Connection = ConfigurationManager.ConnectionStrings["ConnectionAsociados"].ConnectionString;
        /// <summary>
        /// One control per test instance; its open transaction and AffectedRows carry over from one
        /// call to the next within a test.
        /// </summary>
        private readonly SQLServerControl control = new SQLServerControl { ConnectionString = Connection };

        /// <summary>
        /// Eight hex characters, upper-cased, so names match the upper-cased values Column returns.
        /// </summary>
        private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();

        /// <summary>
        /// Reads one column of the first table as upper-cased text, so checks don't depend on how
        /// the server cases names.
        /// </summary>
        private static IEnumerable<string> Column(DataSet ds, string column) =>
            ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[column].ToString().ToUpperInvariant());

        private string NewTable()
        {
            var table = Unique("PRUEBA_");
            // The INSURER_ID foreign key gives ListForeignKeys a row to find for this table.
            control.CreateTable("CREATE TABLE " + table + " (RowId INT IDENTITY(1,1) PRIMARY KEY, NOMBRE NVARCHAR(50) NULL, INSURER_ID INT NULL REFERENCES INSURER(RowId))");
            return table;
        }

        [Fact]
        public void RolledBackInsertIsGoneAndCommittedOneStays()
        {
            var table = NewTable();
            control.StartTransaction();
            control.RunScript("INSERT INTO " + table + " (NOMBRE) VALUES ('deshecho')");
            // Inside the open transaction the same control already reads back its own insert.
            Assert.Equal(new[] { "DESHECHO" }, Column(control.RunQuery("SELECT NOMBRE FROM " + table), "NOMBRE"));
            // A savepoint named punto is set, but RollBackTransaction then undoes the whole
            // transaction, both inserts included, as the final read shows.
            control.SaveTransaction("punto");
            control.RunScript("INSERT INTO " + table + " (NOMBRE) VALUES ('deshecho tambien')");
            control.RollBackTransaction();
            control.StartTransaction();
            // Two statements in one script: AffectedRows reports their total, 2.
            control.RunScript("INSERT INTO " + table + " (NOMBRE) VALUES ('guardado'); INSERT INTO " + table + " (NOMBRE) VALUES ('guardado tambien')");
            Assert.Equal(2, control.AffectedRows);
            control.CommitTransaction();
            // An update that matches no row sets AffectedRows back to 0.
            control.RunScript("UPDATE " + table + " SET NOMBRE = 'nadie' WHERE NOMBRE = 'nadie'");
            Assert.Equal(0, control.AffectedRows);

            Assert.Equal(new[] { "GUARDADO", "GUARDADO TAMBIEN" }, Column(control.RunQuery("SELECT NOMBRE FROM " + table + " ORDER BY RowId"), "NOMBRE"));
        }

        [Fact]
        public void TypedOutputParametersComeBackFromAProcedure()
        {
            // @userId and @appId default to 0, so the procedure runs whether or not a call
            // supplies them.
            control.RunScript("CREATE PROCEDURE " + Unique("SP_DOBLE_") + " @numero INT, @texto VARCHAR(50) OUTPUT, @doble INT OUTPUT, @userId INT = 0, @appId INT = 0 AS BEGIN " +
                              "SET @texto = 'n=' + CAST(@numero AS VARCHAR(10)); SET @doble = @numero * 2; SELECT @numero AS numero, @userId AS userId, @appId AS appId; END");
            // Column upper-cases the catalog names, so the procedure is called under its
            // upper-cased name.
            var name = Column(control.ListStoreProcedures(), "name").Last(n => n.StartsWith("SP_DOBLE_"));
            var manager = new RunSpParametersManager();
            // Arguments here are name, value, size, type and direction; outputs start as null, the
            // text one sized 50.
            manager.AgregarParametro("@numero", 21, 0, TipoDatos.Entero, eDireccion.Entrada);
            manager.AgregarParametro("@texto", null, 50, TipoDatos.Caracter, eDireccion.Salida);
            manager.AgregarParametro("@doble", null, 0, TipoDatos.Entero, eDireccion.Salida);

            var result = manager.RunStoreProcedureDs(name, Connection);

            // The parameter list is private, so reflection reads _Parametros to see the output
            // values written back.
            var parameters = (List<ParametroSQL>)typeof(RunSpParametersManager).GetField("_Parametros", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            Assert.Equal(21, result.Tables[0].Rows[0]["numero"]);
            Assert.Equal("n=21", parameters[1].Valor);
            // The integer output comes back as the text "42", 21 doubled.
            Assert.Equal("42", parameters[2].Valor);
            // Each call gives its connection back: with a pool of two connections, six calls in a row each get one
            var pooled = Connection + ";Max Pool Size=2;Connect Timeout=5";
            for (var i = 0; i < 3; i++)
            {
                Assert.Equal(21, manager.RunStoreProcedureDs(name, pooled).Tables[0].Rows[0]["numero"]);
                var inserted = manager.RunStoreProcedureInsert(name, pooled, 2, 1).Tables[0].Rows[0];
                // The insert also tells the procedure which user and application run it
                Assert.Equal(new object[] { 21, 2, 1 }, new[] { inserted["numero"], inserted["userId"], inserted["appId"] });
            }
        }

        [Fact]
        public void CatalogListsATableThatWasCreatedWithItsFieldsAndKeys()
        {
            var table = NewTable();
            // One ALTER adds three columns of different types, giving ListFields an int, a
            // datetime and a decimal to report.
            control.AddColumnsInTable("ALTER TABLE " + table + " ADD EDAD INT NULL, ALTA DATETIME NULL, PRIMA DECIMAL(10,2) NULL");

            Assert.Contains(table, Column(control.ListTables(), "TABLE_NAME"));
            var fields = control.ListFields(table);
            // Six columns in all, compared sorted so listing order doesn't matter.
            Assert.Equal(new[] { "ALTA", "EDAD", "INSURER_ID", "NOMBRE", "PRIMA", "ROWID" }, Column(fields, "COLUMN NAME").OrderBy(x => x));
            // Each column once, with its own size (NVARCHAR(50): 100 bytes), precision and scale
            Assert.Equal(100, Convert.ToInt32(fields.Tables[0].Rows.Cast<DataRow>().Single(r => r["COLUMN NAME"].ToString() == "nombre")["SIZE"]));
            Assert.Equal("10/2", fields.Tables[0].Rows.Cast<DataRow>().Single(r => r["COLUMN NAME"].ToString() == "prima")["PRECISION/SCALE"]);
            Assert.Contains(table, control.ListPrimaryKeys().Tables[0].Rows.Cast<DataRow>().Where(r => r["Column_Name"].ToString() == "rowid").Select(r => r["TABLE_NAME"].ToString().ToUpperInvariant()));
            Assert.Contains(table + "|INSURER", control.ListForeignKeys().Tables[0].Rows.Cast<DataRow>().Select(r => (r["FK_Table"] + "|" + r["PK_Table"]).ToUpperInvariant()));
            Assert.True(control.IsTable(table));
            // IsColumnInTable finds "edad" for the column added as EDAD.
            Assert.True(control.IsColumnInTable(table, "edad"));
            Assert.False(control.IsColumnInTable(table, "NO_EXISTE"));
        }

        [Fact]
        public void DatabaseIsCreatedAndDropped()
        {
            // Lower-cased for creation, then upper-cased again to compare with Column's output.
            var database = Unique("base_").ToLowerInvariant();

            control.CreateDataBase(database);
            Assert.Contains(database.ToUpperInvariant(), Column(control.ListDataBases(), "name"));
            control.DeleteDataBase(database);
            Assert.DoesNotContain(database.ToUpperInvariant(), Column(control.ListDataBases(), "name"));
        }

        [Fact]
        public void RowIsDeletedThroughTheProcedure()
        {
            var id = new Users().InsertApp(2, 1, Connection, Unique("APP_"), "para borrar");

            // DeleteInTable returns true, and the row is gone when read back by RowId.
            Assert.True(control.DeleteInTable("APP", id));
            Assert.Empty(control.RunQuery("SELECT * FROM APP WHERE RowId=" + id).Tables[0].Rows);
        }

        [Fact]
        public void UserAddedWithRoleAndAppIsValidatedAndAWrongPasswordRefused()
        {
            var name = Unique("usuario") + "@insurance.localhost";
            // AddNewUser takes the role and application by name; the returned id must equal the
            // validated user's UserId.
            var id = new Users().AddNewUser(2, 1, Connection, name, "Clave123", "Administrator", "Insurance");

            // Building a User with the right password sets Validate and fills its id, role and
            // application names.
            var user = new User(1, name, Connection, "Clave123");
            Assert.True(user.Validate);
            Assert.Equal(id, user.UserId);
            Assert.Equal("Administrator", user.RolName);
            Assert.Equal("Insurance", user.AppName);
            Assert.False(new User(1, name, Connection, "otra").Validate);
            // The list of users does not hand out the password in clear
            Assert.NotEqual("Clave123", new Users().QueryUser(Connection).Rows.Cast<DataRow>().Single(r => (string)r["USER_NAME"] == name)["PASSWORD"].ToString());
        }
    }
}
