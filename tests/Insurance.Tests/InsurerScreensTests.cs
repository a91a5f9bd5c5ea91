/*
 * Posts the insurer add and edit forms as the administrator, with a logo file and a CSV file, and
 * reads the insurer and its CSV rows back through InsuranceBE. Csv is a header row and two data
 * rows, one with a quoted comma inside a field. SaveNew finds the new insurer by its unique name
 * and returns its RowId; SaveEdit posts the edit form with the image and last-CSV fields empty.
 * The tests check that an edit without files keeps the stored logo and CSV, a new CSV replaces the
 * rows, and a CSV with too few columns is refused on add and edit.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using InsuranceBE;
using Xunit;

namespace Insurance.Tests
{
    // The insurers' screens as an administrator uses them: saves go through the program to the database.
    public class InsurerScreensTests
    {
        private static readonly string Connection = ConfigurationManager.ConnectionStrings["ConnectionAsociados"].ConnectionString;
        /// <summary>
        /// Eight header columns; the quoted "Ropa, calzado" must stay one field, which CsvRows
        /// confirms by getting it back whole.
        /// </summary>
        private static readonly byte[] Csv = Encoding.UTF8.GetBytes(
            "Descripcion,LME,Monto Maximo,Cond.,S.A. Maxima,Gpo de Giro,Giro,Mensaje\n" +
            "Abarrotes,1000,50000,A,100000,G1,Comercio,Sin mensaje\n" +
            "\"Ropa, calzado\",2000,60000,B,200000,G2,Textil,Revisar\n");

        private static WebSession Administrator()
        {
            var session = new WebSession();
            session.SignIn("admin@insurance.localhost", "Admin123");
            return session;
        }

        private static int SaveNew(WebSession session, string name, byte[] logo)
        {
            // The logo goes as file1 and the CSV as IptFilecsv, both as multipart files.
            var response = session.PostMultipart("/Aseguradora/SaveAseguradora",
                new[] { "IptNameAddAseguradora", name, "IptCodeAddAseguradora", "C-" + name, "IptMailAddAseguradora", "a@seguro.example", "IptPhoneAddAseguradora", "555" },
                "file1", logo, "IptFilecsv", Csv);
            Assert.Contains("\"finalizado\":true", WebSession.Body(response));
            // Single throws unless exactly one insurer has the name; the pattern match yields 0 if
            // RowId is not an int.
            return new Insurers().QueryInsurer(Connection).Rows.Cast<DataRow>().Single(r => (string)r["NAME"] == name)["RowId"] is int id ? id : 0;
        }

        private static void SaveEdit(WebSession session, int id, string name, byte[] csv)
        {
            // No logo file is sent, and callers pass a null csv when the edit should carry no new
            // CSV; ItpActive "on" is how a ticked checkbox posts.
            var response = session.PostMultipart("/Aseguradora/SaveEditAseguradora",
                new[] { "IptIdInsurer", id.ToString(), "IptNameEditAseguradora", name, "IptCodeEditAseguradora", "E", "IptMailEditAseguradora", "e@seguro.example",
                        "IptPhoneEditAseguradora", "556", "ItpActive", "on", "IptImageInsurance", "", "IptPutFileLastCsv", "" },
                "file1Put", null, "IptFilecsv", csv);
            Assert.Contains("\"finalizado\":true", WebSession.Body(response));
        }

        private static DataRow Insurer(int id) =>
            new Insurers().QueryInsurer(Connection).Rows.Cast<DataRow>().Single(r => (int)r["RowId"] == id);

        /// <summary>
        /// Each CSV row as description|giro|message, sorted so storage order doesn't matter.
        /// </summary>
        private static string[] CsvRows(int id) =>
            new Insurers().QueryCsvInsurer(Connection, id).Rows.Cast<DataRow>().Select(r => r["DESCRIPCION"] + "|" + r["GIRO"] + "|" + r["MENSAJE"]).OrderBy(x => x).ToArray();

        [Fact]
        public void NewInsurerKeepsItsLogoCsvAndCsvRows()
        {
            // A fixed seed gives the same 9000 bytes every run, to be matched exactly.
            var logo = new byte[9000];
            new Random(3).NextBytes(logo);
            var id = SaveNew(Administrator(), "Nueva " + Guid.NewGuid().ToString("N"), logo);

            Assert.Equal(logo, (byte[])Insurer(id)["LOGO"]);
            Assert.Equal(Csv, (byte[])Insurer(id)["CSV"]);
            // Only the two data rows become rows, not the header line.
            Assert.Equal(new[] { "Abarrotes|Comercio|Sin mensaje", "Ropa, calzado|Textil|Revisar" }, CsvRows(id));
        }

        [Fact]
        public void EditWithoutFilesKeepsTheOldLogoAndCsv()
        {
            var session = Administrator();
            var logo = new byte[] { 9, 8, 7 };
            var id = SaveNew(session, "Editada " + Guid.NewGuid().ToString("N"), logo);

            SaveEdit(session, id, "Editada sin archivos " + id, null);

            Assert.Equal("Editada sin archivos " + id, Insurer(id)["NAME"]);
            Assert.Equal(logo, (byte[])Insurer(id)["LOGO"]);
            Assert.Equal(Csv, (byte[])Insurer(id)["CSV"]);
            // The two rows from the first save are still there.
            Assert.Equal(2, CsvRows(id).Length);
        }

        [Fact]
        public void EditWithANewCsvReplacesItsRows()
        {
            var session = Administrator();
            var id = SaveNew(session, "Cambio " + Guid.NewGuid().ToString("N"), new byte[] { 1 });
            var csv = Encoding.UTF8.GetBytes("Descripcion,LME,Monto Maximo,Cond.,S.A. Maxima,Gpo de Giro,Giro,Mensaje\nMaquinaria,3000,90000,C,300000,G3,Industria,Nuevo\n");

            SaveEdit(session, id, "Cambio " + id, csv);

            Assert.Equal(csv, (byte[])Insurer(id)["CSV"]);
            // The old two rows are gone and only the new one is left.
            Assert.Equal(new[] { "Maquinaria|Industria|Nuevo" }, CsvRows(id));
        }

        [Fact]
        public void ACsvWithTooFewColumnsIsRefusedAndNoRowIsLost()
        {
            var session = Administrator();
            // Two columns against the eight in Csv's header row.
            var shortCsv = Encoding.UTF8.GetBytes("Descripcion,LME\nAbarrotes,1000\n");
            var name = "Corta " + Guid.NewGuid().ToString("N");
            // Only the name goes with it, and the refusal must leave no insurer of that name.
            var refused = session.PostMultipart("/Aseguradora/SaveAseguradora", new[] { "IptNameAddAseguradora", name }, "file1", null, "IptFilecsv", shortCsv);

            Assert.Contains("\"finalizado\":false", WebSession.Body(refused));
            Assert.DoesNotContain(new Insurers().QueryInsurer(Connection).Rows.Cast<DataRow>(), r => (string)r["NAME"] == name);

            // An edit with it keeps the insurer's rows
            var id = SaveNew(session, name, new byte[] { 1 });
            var edited = session.PostMultipart("/Aseguradora/SaveEditAseguradora",
                new[] { "IptIdInsurer", id.ToString(), "IptNameEditAseguradora", name, "ItpActive", "on", "IptImageInsurance", "", "IptPutFileLastCsv", "" },
                "file1Put", null, "IptFilecsv", shortCsv);
            Assert.Contains("\"finalizado\":false", WebSession.Body(edited));
            // The rows from the full Csv are unchanged after the refused edit.
            Assert.Equal(new[] { "Abarrotes|Comercio|Sin mensaje", "Ropa, calzado|Textil|Revisar" }, CsvRows(id));
        }
    }
}
