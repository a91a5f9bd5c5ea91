/*
 * Exercises InsuranceBE's insurer calls and CoreBE's error reporting directly against the
 * ConnectionAsociados database. One test inserts an insurer with a 20000-byte logo, updates it and
 * reads each changed field back; the other queries a missing table and checks what reaches the
 * caller.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using CoreBE;
using InsuranceBE;
using Xunit;

namespace Insurance.Tests
{
    // InsuranceBE and CoreBE through SqlClient and the SQL Server stand-in (started by test.sh).
    public class DatabaseTests
    {
        private static readonly string Connection = ConfigurationManager.ConnectionStrings["ConnectionAsociados"].ConnectionString;

        [Fact]
        public void InsurerIsInsertedUpdatedAndReadBackWithALogoOver8000Bytes()
        {
            var insurers = new Insurers();
            // A fixed seed gives the same 20000 bytes every run, and the exact bytes must come
            // back from LOGO.
            var logo = new byte[20000];
            new Random(7).NextBytes(logo);
            var id = insurers.InsertInsurer(2, 1, Connection, "DB1", "Seguro Base", "5550001", "base@seguro.example", logo, new byte[] { 1, 2, 3 });

            Assert.True(id > 0);
            // UpdateInsurer returns true on success; the logo goes unchanged while name, phone and
            // the CSV bytes change.
            Assert.True(insurers.UpdateInsurer(id, 1, 2, 1, Connection, "DB1", "Seguro Cambiado", "5550002", "base@seguro.example", logo, new byte[] { 4 }));

            var row = insurers.QueryInsurer(Connection).Rows.Cast<DataRow>().Single(r => (int)r["RowId"] == id);
            Assert.Equal("Seguro Cambiado", row["NAME"]);
            Assert.Equal("5550002", row["PHONE"]);
            Assert.Equal(logo, (byte[])row["LOGO"]);
            Assert.Equal(new byte[] { 4 }, (byte[])row["CSV"]);
        }

        [Fact]
        public void StatementThatTheDatabaseRejectsReachesTheCallerWithItsMessage()
        {
            var control = new SQLServerControl { ConnectionString = Connection };

            // RunQuery throws a plain Exception whose message holds (1-005) and the table name in
            // lower case, and it sets the Error flag.
            var error = Assert.Throws<Exception>(() => control.RunQuery("SELECT * FROM NO_SUCH_TABLE"));
            Assert.Contains("(1-005)", error.Message);
            Assert.Contains("no_such_table", error.Message);
            Assert.True(control.Error);
        }
    }
}
