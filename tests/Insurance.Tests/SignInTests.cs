/*
 * Drives the running web program over HTTP through WebSession and checks the redirects and page
 * bodies it returns for sign-in, role-based access, the activation link and the forgotten-password
 * flow. Some tests first write rows straight to the database with Insurers or Users, using the
 * ConnectionAsociados connection string. Names and mails made unique per run can then be looked
 * for in the pages. The forgotten-password test reads the mail sink's log to get the link the
 * program sent, and follows it with the same session.
 */
using System;
using System.Configuration;
using System.Net;
using System.Threading;
using Insurance.Utils;
using InsuranceBE;
using Xunit;

namespace Insurance.Tests
{
    // Sign-in, the role guard, the activation link, setting a password and the forgotten-password mail,
    // each through the started program.
    public class SignInTests
    {
        /// <summary>
        /// The same connection string is used to seed rows directly, without going through the web
        /// program.
        /// </summary>
        private static readonly string Connection = ConfigurationManager.ConnectionStrings["ConnectionAsociados"].ConnectionString;

        /// <summary>
        /// Each row is a seeded account, its password and the Location the sign-in POST must
        /// redirect to. The session does not follow redirects, so the 302 itself is what gets
        /// asserted.
        /// </summary>
        [Theory]
        [InlineData("admin@insurance.localhost", "Admin123", "/Aseguradora/Aseguradora")]
        [InlineData("asociado@insurance.localhost", "Asociado123", "/Certificados/GetCertificados")]
        public void SeededUserSignsInAndLandsOnTheRolePage(string user, string password, string page)
        {
            var response = new WebSession().SignIn(user, password);

            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal(page, response.Headers.Location.OriginalString);
        }

        [Fact]
        public void UnderAVirtualPathTheProgramFindsItsConnectionString()
        {
            var session = new WebSession();
            // The sign-in form is posted under the /Insurance/ prefix, and the later assertions
            // expect every redirect and page to keep that prefix.
            var signIn = session.Post("/Insurance/", "nickNameOrEmail", "admin@insurance.localhost", "accessKey", "Admin123");
            // A fresh Guid makes the insurer name unique, so finding it in the page shows this
            // run's row was read back rather than an older one.
            var name = "Virtual " + Guid.NewGuid().ToString("N");
            // The value returned here is later posted as the insurer chosen for the new associate.
            var insurer = new Insurers().InsertInsurer(2, 1, Connection, "V", name, "555", "v@seguro.example", new byte[] { 1 }, new byte[0]);

            Assert.Equal("/Insurance/Aseguradora/Aseguradora", signIn.Headers.Location.OriginalString);
            Assert.Contains(name, WebSession.Body(session.Get("/Insurance/Aseguradora/Aseguradora")));
            Assert.Contains("<option value=\"1\"", WebSession.Body(session.Get("/Insurance/Certificados/GetCertificados")));
            // Saving an associate checks a write under the virtual path, and the JSON reply must
            // report finalizado as true.
            Assert.Contains("\"finalizado\":true", WebSession.Body(session.Post("/Insurance/Asociados/SaveAsociados", "IptAsociadosAddGeneralFistName", "Vera",
                "IptAsociadosAddContactMail", "virtual" + Guid.NewGuid().ToString("N") + "@insurance.localhost", "IptPostAssociadosListInsurance", insurer.ToString())));
        }

        [Fact]
        public void WrongPasswordStaysOnTheFormWithTheError()
        {
            var response = new WebSession().SignIn("admin@insurance.localhost", "not-the-password");

            // A failed sign-in answers 200 with the form again instead of a redirect.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("class=\"error\"", WebSession.Body(response));
        }

        [Fact]
        public void AssociateIsRefusedAnAdministratorPageAndAVisitorIsSentToSignIn()
        {
            var associate = new WebSession();
            associate.SignIn("asociado@insurance.localhost", "Asociado123");
            // An associate asking for an administrator page is redirected to the root.
            var refused = associate.Get("/Aseguradora/Aseguradora");
            // A new session carries no sign-in cookie.
            var visitor = new WebSession().Get("/Asociados/Asociados");

            Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
            Assert.Equal("/", refused.Headers.Location.OriginalString);
            Assert.Equal(HttpStatusCode.Found, visitor.StatusCode);
            Assert.Equal("/", visitor.Headers.Location.OriginalString);
        }

        [Fact]
        public void ActivationPageOpensWithinFiveMinutesOnly()
        {
            var session = new WebSession();
            var user = security.Encrip("1");
            // Both links carry the same user value. Their dates are four and six minutes back, one
            // on each side of the five-minute limit.
            var fresh = session.Get("/Asociados/Active?m=" + user + "&d=" + security.Encrip(DateTime.Now.AddMinutes(-4).ToString("o")));
            var stale = session.Get("/Asociados/Active?m=" + user + "&d=" + security.Encrip(DateTime.Now.AddMinutes(-6).ToString("o")));

            Assert.Contains("name=\"idUser\" value=\"1\"", WebSession.Body(fresh));
            // The stale link's page must contain no form at all.
            Assert.DoesNotContain("<form", WebSession.Body(stale));
        }

        [Fact]
        public void ForgottenPasswordMailBringsALinkThatSetsAPasswordToSignInWith()
        {
            var mail = "olvido" + Guid.NewGuid().ToString("N") + "@insurance.localhost";
            // The mail is new on each run, so the last message in the mail log for that address
            // belongs to this test.
            var userId = new Users().AddNewUser(2, 1, Connection, mail, "Inicial123", "Associate", "Insurance");
            var session = new WebSession();

            session.Post("/Login/ForgotPassword", "mail", mail);
            // The link is read from the mail sink's log, so this pause gives the mail time to land
            // there before it is parsed.
            Thread.Sleep(500);
            var active = session.Get(WebSession.LastActivationLink(mail));
            Assert.Contains("name=\"idUser\" value=\"" + userId + "\"", WebSession.Body(active));
            // After the password is set, the program redirects straight to the associate page.
            var changed = session.Post("/Login/ChangePassword", "idUser", userId.ToString(), "accessKey", "Nueva456", "accessKeyConfirm", "Nueva456");
            Assert.Equal("/Certificados/GetCertificados", changed.Headers.Location.OriginalString);

            // A fresh session without cookies shows that the new password works on its own.
            var signedIn = new WebSession();
            var signIn = signedIn.SignIn(mail, "Nueva456");
            Assert.Equal("/Certificados/GetCertificados", signIn.Headers.Location.OriginalString);
            // A user with no associate of its mail is offered none
            var page = signedIn.Get("/Certificados/GetCertificados");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.DoesNotContain("selected>", WebSession.Body(page));
        }
    }
}
