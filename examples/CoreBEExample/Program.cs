/*
 * Takes the connection string from the first argument, or else uses a built-in local one, and
 * prints each step's result. The insert sits inside a transaction that is rolled back before a
 * SELECT looks for the row again, so a count of 0 shows that the rollback took effect.
 */
using System;
using System.Data;
using CoreBE;
using InsuranceBE;

namespace CoreBEExample
{
    // Uses CoreBE and InsuranceBE as a caller would: connect, a transaction, the catalog, a procedure with
    // an output parameter, and a sign-in check. The connection string is the program's (Web.config).
    public class Program
    {
        public static void Main(string[] args)
        {
            var connection = args.Length > 0 ? args[0]
                : "Data Source=127.0.0.1,14330;Initial Catalog=insurance;User ID=insurance;Password=insurance;Encrypt=false";
            var control = new SQLServerControl { ConnectionString = connection };
            Console.WriteLine("Connect: " + control.Connect());

            control.StartTransaction();
            var appId = control.InsertInTable(2, 1, "APP", new[] { "APP_NAME", "DESCRIPTION" }, new object[] { "Ejemplo", "insertada y deshecha" });
            control.RollBackTransaction();
            Console.WriteLine("Inserted APP " + appId + " in a transaction and rolled it back: rows now " +
                              control.RunQuery("SELECT * FROM APP WHERE RowId=" + appId).Tables[0].Rows.Count);

            foreach (DataRow row in control.ListTables().Tables[0].Rows) Console.WriteLine("Table: " + row["TABLE_NAME"]);
            Console.WriteLine("INSURER has a column MAIL: " + control.IsColumnInTable("INSURER", "MAIL"));

            // The User is given 1, an email, the connection string and a plain key, and its
            // Validate, RolName and AppName are read right after construction, so the check must
            // run in the constructor or in those getters.
            var user = new User(1, "admin@insurance.localhost", connection, "Admin123");
            Console.WriteLine("admin@insurance.localhost signs in: " + user.Validate + " as " + user.RolName + " of " + user.AppName);
            Console.WriteLine("Disconnect: " + control.Disconnect());
        }
    }
}
