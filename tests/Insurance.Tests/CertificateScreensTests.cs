/*
 * Signs in as the seeded associate in the constructor, which xUnit runs once per test, so every
 * test gets its own session, a new insurer and a new client of associate 1 linked to that insurer.
 * Form scrapes a rendered form into the field list a browser would post and overlays the test's
 * values, so SaveNew and the edit test submit every field the page holds. SaveNew saves a
 * certificate under a unique guide number and finds it again by that guide among the client's
 * certificates. The PDF test runs the external pdftotext tool on the downloaded file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using InsuranceBE;
using Xunit;

namespace Insurance.Tests
{
    // The certificates' screens as the seeded associate (RowId 1) uses them, with a client and an insurer of its own.
    public class CertificateScreensTests
    {
        private static readonly string Connection = ConfigurationManager.ConnectionStrings["ConnectionAsociados"].ConnectionString;
        private readonly WebSession session = new WebSession();
        /// <summary>
        /// Set once per test by the constructor and used by SaveNew and Certificate.
        /// </summary>
        private readonly int client, insurer;

        public CertificateScreensTests()
        {
            session.SignIn("asociado@insurance.localhost", "Asociado123");
            insurer = new Insurers().InsertInsurer(2, 1, Connection, "CE", "Cert " + Guid.NewGuid().ToString("N"), "555", "c@seguro.example", new byte[] { 1 }, new byte[0]);
            // The fourth argument is the owning associate, 1 here, and the client is linked only
            // to the new insurer.
            client = new Clients().InsertViewClient(1, 1, Connection, 1, "Frutas del Norte", "Frutas", "", "del Norte", "", "FNO010101AAA", "", "", "", "", "", "",
                "", "", "", "", "", "", "", "", "", "", "", new[] { insurer });
        }

        // The fields of a form page as a browser sends them (checkboxes left unchecked), with some filled in
        private static string[] Form(string page, params string[] values)
        {
            var fields = new Dictionary<string, string>();
            // One pattern finds inputs, attributes in group 1, and selects, attributes in group 2
            // and options in group 3; Singleline lets a select's options span lines.
            foreach (Match m in Regex.Matches(page, "<input([^>]*)>|<select([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                var tag = m.Groups[1].Value + m.Groups[2].Value;
                var name = Regex.Match(tag, "name=\"([^\"]+)\"").Groups[1].Value;
                // Unnamed inputs are dropped, and so are checkboxes, since a browser sends no
                // unchecked box.
                if (name.Length == 0 || tag.Contains("type=\"checkbox\"")) continue;
                // A select posts its selected option, or else its first: options a and b with b
                // selected give b, with none selected give a.
                var option = Regex.Match(m.Groups[3].Value, "<option value=\"([^\"]*)\"[^>]*selected");
                if (!option.Success) option = Regex.Match(m.Groups[3].Value, "<option value=\"([^\"]*)\"");
                // Group 2 succeeds only for a select; an input posts its value attribute, or empty
                // text if it has none.
                fields[name] = m.Groups[2].Success ? option.Groups[1].Value : Regex.Match(tag, "value=\"([^\"]*)\"").Groups[1].Value;
            }
            // values come as name/value pairs that override or add to the scraped fields; an odd
            // count throws on the missing value.
            for (var i = 0; i < values.Length; i += 2) fields[values[i]] = values[i + 1];
            // Flattened back to alternating names and values, the shape Post takes.
            return fields.SelectMany(f => new[] { f.Key, f.Value }).ToArray();
        }

        private int SaveNew(string guide, string pdf)
        {
            var page = WebSession.Body(session.Get("/Certificados/PostCertificado"));
            // The new-certificate page must arrive with 16 in the IVA field, which Form then posts
            // unchanged.
            Assert.Contains("name=\"IptPostCertificateIva\" value=\"16\"", page);
            // pdf goes into IptPutCertificateId: callers pass "1" when the save should also make
            // the PDF record and "" when not.
            var saved = WebSession.Body(session.Post("/Certificados/SaveCertificados", Form(page,
                "SltPostCerfificateAsociado", "1", "SltPostCerfificateClientOrAseg", client.ToString(), "SelectPostIdAseguradora", insurer.ToString(),
                "IptPostCertificateNumberGuideEmbarque", guide, "IptPostCertificateRFC", "FNO010101AAA", "IptPostCertificateStreet", "Av. Juarez",
                "IptPostCertificateCoverturaApartir", "2026-12-01", "IptPostCertificateHour", "10:30", "IptPostCertificatePrimaTotalPay", "1500.5",
                "IptPutCertificateId", pdf)));
            Assert.Contains("\"Flag\":true", saved);
            // Found again by guide among the client's certificates, since the save response
            // carries only a Flag.
            return (int)Certificate(guide)["RowId"];
        }

        private DataRow Certificate(string guide) =>
            new Certificates().QueryCertificates(Connection, client).Rows.Cast<DataRow>().Single(r => (string)r["NO_GUIA_EMBARQUE"] == guide);

        /// <summary>
        /// G plus 12 hex characters, a guide no other test reuses.
        /// </summary>
        private static string Guide() => "G" + Guid.NewGuid().ToString("N").Substring(0, 12);

        [Fact]
        public void SavedCertificateIsListedForItsClientAndEdited()
        {
            var guide = Guide();
            var id = SaveNew(guide, "");
            Assert.Contains(guide, WebSession.Body(session.Get("/Certificados/GetCertificadosPartial?clientId=" + client)));

            // PutCertificado returns the edit form filled from the saved row, which Form posts
            // back with the street changed.
            var page = WebSession.Body(session.Post("/Certificados/PutCertificado", "idCertificate", id.ToString(), "nameClient", "Frutas",
                "nameAsociate", "Demo", "nameInsurance", "Cert", "status", "1"));
            Assert.Contains("value=\"Av. Juarez\"", page);
            var edited = WebSession.Body(session.Post("/Certificados/SaveEditCertificados", Form(page,
                "SltPutCerfificateClientOrAseg", client.ToString(), "IptPutCertificateStreet", "Av. Hidalgo", "IptPutCertificateGenerate", "")));

            Assert.Contains("\"Flag\":true", edited);
            Assert.Equal("Av. Hidalgo", Certificate(guide)["CALLE"]);
            // The 10:30 hour posted at save survives the edit as a TimeSpan in
            // HORA_INCIO_COBERTURA.
            Assert.Equal(new TimeSpan(10, 30, 0), Certificate(guide)["HORA_INCIO_COBERTURA"]);
        }

        [Fact]
        public void SavingWithPdfMakesThePdfRecordAndStatusTwoThenCancelling()
        {
            var guide = Guide();
            var id = SaveNew(guide, "1");

            // Saving with pdf "1" leaves status 2, and posting status 3 to UpdateCertificate moves
            // it to 3.
            Assert.Equal(2, Certificate(guide)["STATUS"]);
            // The PDF record carries the street copied from the certificate.
            Assert.Equal("Av. Juarez", new PdfCertificates().QueryPdfCertificate(Connection, id).Rows[0]["CALLE"]);
            var cancelled = WebSession.Body(session.Post("/Certificados/UpdateCertificate", "idCertificate", id.ToString(), "status", "3"));
            Assert.Contains("\"Flag\":true", cancelled);
            Assert.Equal(3, Certificate(guide)["STATUS"]);
        }

        [Fact]
        public void DownloadedPdfHoldsTheCertificatesData()
        {
            var id = SaveNew(Guide(), "1");

            var response = session.Get("/Certificados/Downloadpdf/" + id);
            var pdf = WebSession.Bytes(response);
            Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
            // It downloads under a plain file name, with no folder of the server in it
            Assert.Equal("a.pdf", response.Content.Headers.ContentDisposition.FileName);
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, pdf);
            // pdftotext with "-" as output writes the text to standard output, read here to the
            // end; the tool must be installed where the tests run.
            var text = Process.Start(new ProcessStartInfo("pdftotext", file + " -") { UseShellExecute = false, RedirectStandardOutput = true }).StandardOutput.ReadToEnd();
            Assert.Contains("FNO010101AAA", text);
            Assert.Contains("Av. Juarez", text);
            // Saved without the continuation-of-journey box ticked, it says so
            Assert.Contains("viaje?</th><td>NO</td>", WebSession.Body(session.Get("/Certificados/PreViewpdf?id=" + id)));
        }

        [Fact]
        public void AnAssociateSeesOnlyItselfOnTheMainPage()
        {
            var page = WebSession.Body(session.Get("/Certificados/GetCertificados"));

            // The page holds just two options, in order: an empty value, then associate 1.
            Assert.Equal(new[] { "", "1" }, Regex.Matches(page, "<option value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
        }
    }
}
