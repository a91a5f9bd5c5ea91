/*
 * Works the client screens over HTTP as the seeded associate 1 and reads the results back through
 * InsuranceBE. The first test saves a client with two new insurers, checks them in both the id
 * list and the client-insurer view, then edits it so its only insurer is a third. The second test
 * inserts another associate and its client directly, then checks associate 1 can't list, open,
 * fetch, edit or create clients under it, while the administrator can open that client.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using InsuranceBE;
using Xunit;

namespace Insurance.Tests
{
    // The clients' screens as a signed-in associate uses them: its own clients, and no other associate's.
    public class ClientScreensTests
    {
        private static readonly string Connection = ConfigurationManager.ConnectionStrings["ConnectionAsociados"].ConnectionString;

        /// <summary>
        /// Each call makes a fresh insurer with a Guid in its name, so tests never share one.
        /// </summary>
        private static int NewInsurer() =>
            new Insurers().InsertInsurer(2, 1, Connection, "CL", "Cliente " + Guid.NewGuid().ToString("N"), "555", "c@seguro.example", new byte[] { 1 }, new byte[0]);

        /// <summary>
        /// Searches only associate 1's clients and needs exactly one with the RFC, which the tests
        /// make unique.
        /// </summary>
        private static DataRow Client(string rfc) =>
            new Clients().QueryViewClientsByuserAssociateId(Connection, 1).Rows.Cast<DataRow>().Single(r => (string)r["RFC"] == rfc);

        private static int[] InsurersOf(int clientId) =>
            new Clients().QueryViewClientInsuranceId(Connection, clientId).Rows.Cast<DataRow>().Select(r => (int)r["INSURER_ID"]).OrderBy(x => x).ToArray();

        [Fact]
        public void ClientIsSavedWithItsInsurersAndEditedWithOthers()
        {
            var session = new WebSession();
            session.SignIn("asociado@insurance.localhost", "Asociado123");
            int first = NewInsurer(), second = NewInsurer(), third = NewInsurer();
            // "CLI" plus 10 hex characters: a 13-character RFC unique to this run.
            var rfc = "CLI" + Guid.NewGuid().ToString("N").Substring(0, 10);

            // insurers is repeated, so two values go under one name, as a multi-select posts them.
            var saved = session.Post("/Clientes/SaveClientes", "id", "0", "idAssociate", "1", "firstName", "Mario", "lastName", "Lopez", "rfc", rfc,
                "insurers", first.ToString(), "insurers", second.ToString());
            Assert.Contains("\"finalizado\":true", WebSession.Body(saved));
            var id = (int)Client(rfc)["RowId"];
            Assert.Contains(rfc, WebSession.Body(session.Get("/Clientes/Clientes?idAssociate=1")));
            Assert.Equal(new[] { first, second }, InsurersOf(id));
            var view = new Clients().QueryViewClientInsurer(Connection, id);
            // The view's ASSOCIATE_INSURER table holds the same two insurers, and its ASSOCIATE
            // table holds only the owner, associate 1.
            Assert.Equal(new[] { first, second }, view.Tables["ASSOCIATE_INSURER"].Rows.Cast<DataRow>().Select(r => (int)r["INSURER_ID"]).OrderBy(x => x).ToArray());
            Assert.Equal(1, (int)view.Tables["ASSOCIATE"].Rows.Cast<DataRow>().Single()["RowId"]);

            // The edit posts only the third insurer, and the client's list becomes just that one.
            var edited = session.Post("/Clientes/SaveEditClientes", "id", id.ToString(), "idAssociate", "1", "firstName", "Mario", "lastName", "Lopez Cambiado",
                "rfc", rfc, "insurers", third.ToString());
            Assert.Contains("\"finalizado\":true", WebSession.Body(edited));
            Assert.Equal("Lopez Cambiado", Client(rfc)["FIRST_LAST_NAME"]);
            Assert.Equal(new[] { third }, InsurersOf(id));
        }

        [Fact]
        public void AnAssociateIsShownNeitherTheClientsNorAClientOfAnotherAssociate()
        {
            // Inserted straight through InsuranceBE; its returned id is an associate the signed-in
            // user doesn't own.
            var other = new Associates().InsertAssociate(2, 1, Connection, "Otro Asociado", "Otro", "", "", "Asociado", "", "OTR800101AAA",
                "otro" + Guid.NewGuid().ToString("N") + "@insurance.localhost", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
                new byte[0]);
            var rfc = "AJE" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // A client of the other associate, linked to no insurer.
            var id = new Clients().InsertViewClient(1, 1, Connection, other, "Julia Ajena", "Julia", "", "Ajena", "", rfc, "", "", "", "", "", "", "",
                "", "", "", "", "", "", "", "", "", "", new int[0]);
            var session = new WebSession();
            session.SignIn("asociado@insurance.localhost", "Asociado123");

            // Naming the other associate or its client by id in the URL still shows nothing of it.
            Assert.DoesNotContain(rfc, WebSession.Body(session.Get("/Clientes/Clientes?idAssociate=" + other)));
            Assert.DoesNotContain(rfc, WebSession.Body(session.Get("/Clientes/GetClientesDetail?idClient=" + id)));
            // GetClient returns an empty Data list for an associate that is not the caller's.
            Assert.Contains("\"Data\":[]", WebSession.Body(session.Post("/Certificados/GetClient", "associateId", other.ToString())));
            // Both an edit of the other's client and a new client under the other associate are
            // refused.
            Assert.Contains("\"finalizado\":false", WebSession.Body(session.Post("/Clientes/SaveEditClientes", "id", id.ToString(), "idAssociate", "1",
                "firstName", "Julia", "lastName", "Cambiada", "rfc", rfc)));
            Assert.Contains("\"finalizado\":false", WebSession.Body(session.Post("/Clientes/SaveClientes", "id", "0", "idAssociate", other.ToString(),
                "firstName", "Otra", "lastName", "Ajena", "rfc", rfc)));
            // The other associate still has one client with its original last name, so neither
            // refused post changed or added a row.
            Assert.Equal("Ajena", new Clients().QueryViewClientsByuserAssociateId(Connection, other).Rows.Cast<DataRow>().Single()["FIRST_LAST_NAME"]);
            // The administrator sees every associate's clients
            var administrator = new WebSession();
            administrator.SignIn("admin@insurance.localhost", "Admin123");
            Assert.Contains(rfc, WebSession.Body(administrator.Get("/Clientes/GetClientesDetail?idClient=" + id)));
        }
    }
}
