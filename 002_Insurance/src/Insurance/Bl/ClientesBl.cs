/*
 * Turns client rows from ClientesDal into plain values and models, and forwards client creates and
 * updates to the same data layer. The read methods give back the insurer ids linked to a client,
 * the clients under an associate, and one client by id. The write methods reduce the data layer's
 * returned count to a boolean. Each method creates its own ClientesDal, so no state is kept
 * between calls and they can be called in any order. Columns are read by name, so a column missing
 * from the returned DataTable throws ArgumentException at the row indexer.
 */
using Insurance.Dal;
using Insurance.Models.Clientes;
using System;
using System.Collections.Generic;

namespace Insurance.Bl
{
    public class ClientesBl
    {
        /// <summary>
        /// Returns one int per row, in row order, parsed from INSURER_ID. A client with no rows
        /// gets an empty array, never null. A database null turns into an empty string through
        /// ToString, which makes int.Parse throw, and that exception reaches the caller.
        /// </summary>
        public int[] GetClientInsurance (int idClient)
        {
            var lstAseguradoraId = new int[0];
            var dtAseguradora = new ClientesDal().GetClientInsurance(idClient);
            // The array is sized to the row count so each row fills its own slot; for example,
            // three rows with INSURER_ID 4, 7 and 9 give [4, 7, 9].
            lstAseguradoraId = new int[dtAseguradora.Rows.Count];
            for (var i = 0; i < dtAseguradora.Rows.Count; i++)
            {
                lstAseguradoraId[i] = int.Parse(dtAseguradora.Rows[i]["INSURER_ID"].ToString());
            }
            return lstAseguradoraId;
        }
        /// <summary>
        /// Builds one ClientModel per row for the associate, keeping the data layer's row order; no
        /// rows gives an empty list. Only RowId is parsed to a number, so a missing or non-numeric
        /// RowId aborts the whole list with an exception. Every other column is copied as its
        /// string form, with database nulls becoming empty strings.
        /// </summary>
        public List<ClientModel> GetAssociateClientList(int idAssociate)
        {
            var lstClient = new List<ClientModel>();
            var dt = new ClientesDal().GetClientByAsociado(idAssociate);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Some properties read columns with other names: secodLastName takes OTHERS_NAMES
                // and rto takes ROT. GetClientesListById repeats this exact mapping, so a change
                // here needs the same change there to keep both reads alike.
                lstClient.Add(new ClientModel
                {
                    motherLastName = dt.Rows[i]["SECOND_LAST_NAME"].ToString(),
                    id = Int32.Parse(dt.Rows[i]["RowId"].ToString()),
                    rfc = dt.Rows[i]["RFC"].ToString(),
                    address = dt.Rows[i]["ADDRESS"].ToString(),
                    idAssociate = dt.Rows[i]["ASSOCIATE_ID"].ToString(),
                    firstName = dt.Rows[i]["NAME"].ToString(),
                    secodLastName = dt.Rows[i]["OTHERS_NAMES"].ToString(),
                    lastName = dt.Rows[i]["FIRST_LAST_NAME"].ToString(),
                    postalCode = dt.Rows[i]["POSTAL_CODE"].ToString(),
                    country = dt.Rows[i]["COUNTRY"].ToString(),
                    state = dt.Rows[i]["STATE"].ToString(),
                    street = dt.Rows[i]["STREET"].ToString(),
                    colony = dt.Rows[i]["COLONY"].ToString(),
                    outNumber = dt.Rows[i]["NUMBER_OUTDOOR"].ToString(),
                    inNumbre = dt.Rows[i]["NUMBER_INTERIOR"].ToString(),
                    email = dt.Rows[i]["EMAIL"].ToString(),
                    otherMail = dt.Rows[i]["SECOND_EMAIL"].ToString(),
                    phone = dt.Rows[i]["PHONE_OFFICE"].ToString(),
                    ext = dt.Rows[i]["EXTENT"].ToString(),
                    webSite = dt.Rows[i]["WEB_SITE"].ToString(),
                    rto = dt.Rows[i]["ROT"].ToString(),
                    rtoRobo = dt.Rows[i]["ROT_ROBO"].ToString(),
                    allrisk = dt.Rows[i]["TODO_RIEZGO"].ToString(),
                    percentage = dt.Rows[i]["PORCENTAJE"].ToString()
                });
            }
            return lstClient;
        }
        /// <summary>
        /// Passes the model, the acting user id and the insurer ids to ClientesDal.PostClientes. It
        /// returns true only when the returned count is above zero; zero or a negative count gives
        /// false. The catch rethrows unchanged, so data-layer errors reach the caller as
        /// exceptions, not as false.
        /// </summary>
        public Boolean PostClientes(ClientModel model, int idUser, int[] insurerId)
        {
            int result = 0;
            try
            {
                var dal = new ClientesDal();
                result = dal.PostClientes(model, idUser, insurerId);
            }
            catch (Exception)
            {
                throw;
            }

            return result > 0 ? true : false;
        }

        /// <summary>
        /// Same flow as PostClientes but through ClientesDal.PutClientes: a count of 1 gives true,
        /// 0 gives false, and errors propagate.
        /// </summary>
        public Boolean PutClientes(ClientModel model, int idUser, int[] insurerId)
        {
            int result = 0;
            try
            {
                var dal = new ClientesDal();
                result = dal.PutClientes(model, idUser, insurerId);
            }
            catch (Exception)
            {
                throw;
            }
            return result > 0 ? true : false;
        }

        /// <summary>
        /// Returns null when GetClientById yields no rows. When several rows come back, each pass
        /// overwrites model, so the last row wins.
        /// </summary>
        public ClientModel GetClientesListById(int idClient)
        {
            ClientModel model = null;
            var dt = new ClientesDal().GetClientById(idClient);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                model = new ClientModel
                {
                    motherLastName = dt.Rows[i]["SECOND_LAST_NAME"].ToString(),
                    id = Int32.Parse(dt.Rows[i]["RowId"].ToString()),
                    rfc = dt.Rows[i]["RFC"].ToString(),
                    address = dt.Rows[i]["ADDRESS"].ToString(),
                    idAssociate = dt.Rows[i]["ASSOCIATE_ID"].ToString(),
                    firstName = dt.Rows[i]["NAME"].ToString(),
                    secodLastName = dt.Rows[i]["OTHERS_NAMES"].ToString(),
                    lastName = dt.Rows[i]["FIRST_LAST_NAME"].ToString(),
                    postalCode = dt.Rows[i]["POSTAL_CODE"].ToString(),
                    country = dt.Rows[i]["COUNTRY"].ToString(),
                    state = dt.Rows[i]["STATE"].ToString(),
                    street = dt.Rows[i]["STREET"].ToString(),
                    colony = dt.Rows[i]["COLONY"].ToString(),
                    outNumber = dt.Rows[i]["NUMBER_OUTDOOR"].ToString(),
                    inNumbre = dt.Rows[i]["NUMBER_INTERIOR"].ToString(),
                    email = dt.Rows[i]["EMAIL"].ToString(),
                    otherMail = dt.Rows[i]["SECOND_EMAIL"].ToString(),
                    phone = dt.Rows[i]["PHONE_OFFICE"].ToString(),
                    ext = dt.Rows[i]["EXTENT"].ToString(),
                    webSite = dt.Rows[i]["WEB_SITE"].ToString(),
                    rto = dt.Rows[i]["ROT"].ToString(),
                    rtoRobo = dt.Rows[i]["ROT_ROBO"].ToString(),
                    allrisk = dt.Rows[i]["TODO_RIEZGO"].ToString(),
                    percentage = dt.Rows[i]["PORCENTAJE"].ToString()
                };
            }
            return model;
        }
    }
}
