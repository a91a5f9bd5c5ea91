/*
 * Drives the associate screens over HTTP through WebSession signed in as the administrator, then
 * reads rows back through InsuranceBE to see what reached the database. SaveNew posts the add form
 * under a fresh mail, which Associate then uses as the key to find the saved row. InsurersOf lists
 * the insurer ids linked to an associate, sorted so comparisons don't depend on database order.
 * Each test makes its own insurers with Guid-based names, so tests share no rows. The first test
 * also follows the welcome link, sets a password and works as the new associate.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using InsuranceBE;
using Xunit;

namespace Insurance.Tests
{
    // The associates' screens as an administrator uses them.
    public class AssociateScreensTests
    {
        /// <summary>
        /// Every helper reads and writes through the ConnectionAsociados string of the test
        /// configuration, so the reads see what the screens wrote only if both use the same
        /// database.
        /// </summary>
        private static readonly string Connection = ConfigurationManager.ConnectionStrings["ConnectionAsociados"].ConnectionString;

        private static WebSession Administrator()
        {
            var session = new WebSession();
            session.SignIn("admin@insurance.localhost", "Admin123");
            return session;
        }

        /// <summary>
        /// Inserts an insurer straight through InsuranceBE and returns its new id; callers append a
        /// Guid so the name is unique.
        /// </summary>
        private static int NewInsurer(string name) =>
            new Insurers().InsertInsurer(2, 1, Connection, "A", name, "555", "i@seguro.example", new byte[] { 1 }, new byte[0]);

        /// <summary>
        /// Single throws if no row or more than one row has the mail, so each associate saved by
        /// SaveNew needs a mail no other row has.
        /// </summary>
        private static DataRow Associate(string mail) =>
            new Associates().QueryAssociate(Connection).Rows.Cast<DataRow>().Single(r => (string)r["MAIL"] == mail);

        /// <summary>
        /// Sorted ascending, so callers compare against ids written in increasing order.
        /// </summary>
        private static int[] InsurersOf(int associateId) =>
            new Associates().QueryViewAssociateInsuranceId(Connection, associateId).Rows.Cast<DataRow>().Select(r => (int)r["INSURER_ID"]).OrderBy(x => x).ToArray();

        /// <summary>
        /// Posts the add form as multipart, with logo as the choosefilePost file and the insurer
        /// ids joined into one field, e.g. ids 7 and 9 become "7,9".
        /// </summary>
        private static string SaveNew(WebSession session, byte[] logo, params int[] insurers)
        {
            // A Guid without hyphens makes the mail unique per call, which Associate relies on.
            var mail = "asociado" + Guid.NewGuid().ToString("N") + "@insurance.localhost";
            var response = session.PostMultipart("/Asociados/SaveAsociados",
                new[] { "IptAsociadosAddGeneralFistName", "Laura", "IptAsociadosAddGeneraFirstLastName", "Garza", "IptAsociadosAddGeneralRfc", "GALA800101AAA",
                        "IptAsociadosAddContactMail", mail, "IptAsociadosAddCompanyName", "Transportes Garza", "IptAsociadosAddCuotasComision", "10",
                        "IptPostAssociadosListInsurance", string.Join(",", insurers) },
                "choosefilePost", logo);
            // The action answers JSON; a true finalizado is the success signal checked before the
            // database is read.
            Assert.Contains("\"finalizado\":true", WebSession.Body(response));
            return mail;
        }

        [Fact]
        public void NewAssociateKeepsItsLogoAndInsurersAndGetsTheWelcomeMail()
        {
            var first = NewInsurer("Primera " + Guid.NewGuid().ToString("N"));
            var second = NewInsurer("Segunda " + Guid.NewGuid().ToString("N"));
            // A fixed seed gives the same 12000 bytes every run, and the exact bytes must come
            // back from the LOGO column.
            var logo = new byte[12000];
            new Random(5).NextBytes(logo);

            var mail = SaveNew(Administrator(), logo, first, second);

            var row = Associate(mail);
            Assert.Equal("Laura", row["FIRST_NAME"]);
            Assert.Equal(logo, (byte[])row["LOGO"]);
            Assert.Equal(new[] { first, second }, InsurersOf((int)row["RowId"]));
            // The welcome mail may be written after the response returns, so the test waits half a
            // second before reading the mail log.
            Thread.Sleep(500);
            Assert.Contains("Hola Laura Garza", WebSession.MailLog());

            // The welcome link is the new associate's own: setting a password there signs it in as that associate
            var newcomer = new WebSession();
            // LastActivationLink gives the link sent to this mail; opening it in a fresh,
            // signed-out session shows the password form carrying the user's id in its idUser
            // input.
            var active = WebSession.Body(newcomer.Get(WebSession.LastActivationLink(mail)));
            var userId = Regex.Match(active, "name=\"idUser\" value=\"(\\d+)\"").Groups[1].Value;
            // The id in the form must be the user created for this mail, not any other user.
            Assert.Equal(new Users().ValidateUserExist(Connection, mail).ToString(), userId);
            var changed = newcomer.Post("/Login/ChangePassword", "idUser", userId, "accessKey", "Bienvenida1", "accessKeyConfirm", "Bienvenida1");
            // A redirect to the certificates page shows the password change also signed the
            // session in.
            Assert.Equal("/Certificados/GetCertificados", changed.Headers.Location.OriginalString);
            // Signed in, it is offered its ASSOCIATE RowId, and the clients it saves are stored and listed under it
            var associateId = row["RowId"].ToString();
            // The associate list on the page offers this associate selected, labelled with its
            // mail.
            Assert.Contains("<option value=\"" + associateId + "\" selected>" + mail + "</option>", WebSession.Body(newcomer.Get("/Certificados/GetCertificados")));
            Assert.Contains("<option value=\"" + associateId + "\"", WebSession.Body(newcomer.Get("/Clientes/Clientes")));
            // The RFC is "NUE" plus 10 hex characters, 13 in all, unique per run so Single below
            // finds one client.
            var rfc = "NUE" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Assert.Contains("\"finalizado\":true", WebSession.Body(newcomer.Post("/Clientes/SaveClientes", "id", "0", "idAssociate", associateId,
                "firstName", "Ana", "lastName", "Rios", "rfc", rfc, "insurers", first.ToString())));
            var client = new Clients().QueryViewClientsByuserAssociateId(Connection, (int)row["RowId"]).Rows.Cast<DataRow>().Single(r => (string)r["RFC"] == rfc);
            // Posting with an empty idClient still lists the new client, found by its RowId in the
            // JSON.
            Assert.Contains("{\"idClient\":" + client["RowId"] + ",", WebSession.Body(newcomer.Post("/Certificados/GetClient", "associateId", associateId, "idClient", "")));
            // Fresh sessions show the new password signs in and lands on certificates, while the
            // administrator still lands on the insurers page.
            Assert.Equal("/Certificados/GetCertificados", new WebSession().SignIn(mail, "Bienvenida1").Headers.Location.OriginalString);
            Assert.Equal("/Aseguradora/Aseguradora", new WebSession().SignIn("admin@insurance.localhost", "Admin123").Headers.Location.OriginalString);
        }

        [Fact]
        public void EditWithoutANewLogoKeepsTheOldOneAndChangesTheInsurers()
        {
            var session = Administrator();
            var first = NewInsurer("Primera " + Guid.NewGuid().ToString("N"));
            var second = NewInsurer("Segunda " + Guid.NewGuid().ToString("N"));
            // The edit sends these bytes back as Base64 in IptImageAsociados with an empty
            // IptLogoByte and no file, and the stored logo must stay the same.
            var logo = new byte[] { 4, 5, 6 };
            var mail = SaveNew(session, logo, first, second);
            var id = (int)Associate(mail)["RowId"];

            var response = session.PostMultipart("/Asociados/SaveEditAsociados",
                new[] { "IptAsociadosId", id.ToString(), "IptAsociadosGeneralFistName", "Laura", "IptAsociadosGeneraFirstLastName", "Garza Cambiada",
                        "IptAsociadosContactMail", mail, "IptImageAsociados", Convert.ToBase64String(logo), "IptLogoByte", "",
                        "IptPutAssociadosListInsurance", second.ToString() },
                "choose-filePost", null);

            Assert.Contains("\"finalizado\":true", WebSession.Body(response));
            Assert.Equal("Garza Cambiada", Associate(mail)["LAST_NAME"]);
            Assert.Equal(logo, (byte[])Associate(mail)["LOGO"]);
            // The insurer list is replaced, not merged: only the second insurer remains.
            Assert.Equal(new[] { second }, InsurersOf(id));
        }

        [Fact]
        public void DetailOfAnAssociateWithNoStoredLogoShowsItsData()
        {
            var session = Administrator();
            var mail = SaveNew(session, null, NewInsurer("Primera " + Guid.NewGuid().ToString("N")));
            var id = (int)Associate(mail)["RowId"];
            // After a save with no logo, LOGO is set to NULL directly, so the detail page meets a
            // database null whatever the save stored.
            new CoreBE.SQLServerControl { ConnectionString = Connection }.RunQuery("UPDATE ASSOCIATE SET LOGO = NULL WHERE RowId = " + id);

            Assert.Contains("value=\"" + mail + "\"", WebSession.Body(session.Get("/Asociados/GetAsociadosDetail?idAsociado=" + id)));
        }

        [Fact]
        public void TheAssociateManualDownloadsAsAPdf()
        {
            var response = Administrator().Get("/Asociados/DownloadPdf");

            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType.ToLowerInvariant());
            // Body reads the response as text, and a PDF file begins with %PDF.
            Assert.StartsWith("%PDF", WebSession.Body(response));
        }
    }
}
