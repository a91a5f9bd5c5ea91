/*
 * Reads and writes client records and the links between clients and insurers through
 * SQLServerControl, opening a new control with the given connection string for each call. The
 * query methods return the first result table, sometimes renamed or gathered with a second table
 * into a new DataSet for a view. The View write methods chain two steps: the client row is written
 * first, and the id it yields or is given is then used to write CLIENT_INSURER rows, one per
 * insurer id. Updates replace a client's links by deleting them all and inserting the new list.
 */
using CoreBE;
using System.Data;

namespace InsuranceBE
{
    public class Clients
    {

        /// <summary>
        /// Returns every client with EnableSystem=1, with no further filter.
        /// </summary>
        public DataTable QueryClient(string ConnectionString)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataSet ds = control.RunQuery("SELECT * FROM Client WHERE EnableSystem=1");

            DataTable dt = ds.Tables[0];
            return dt;
        }

        /// <summary>
        /// Same filter as the overload above, narrowed to the clients whose ASSOCIATE_ID matches.
        /// </summary>
        public DataTable QueryClient(string ConnectionString, int associateId)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataSet ds = control.RunQuery("SELECT * FROM Client WHERE EnableSystem=1 AND ASSOCIATE_ID=" + associateId);

            DataTable dt = ds.Tables[0];
            return dt;
        }

        /// <summary>
        /// Takes the enabled CLIENT_INSURER rows of one client and inner joins them to INSURER on
        /// RowId, so each link row gains the insurer's NAME; a link whose insurer row is absent
        /// drops out of the result.
        /// </summary>
        public DataTable QueryClientInsurer(string ConnectionString, int clientId)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataSet ds = control.RunQuery("SELECT CI.*,I.NAME FROM (SELECT * FROM CLIENT_INSURER WHERE EnableSystem=1 AND CLIENT_ID=" + clientId + ") AS CI " +
                                            "INNER JOIN (SELECT * FROM INSURER) as I on  CI.INSURER_ID=I.RowId");
            DataTable dt = ds.Tables[0];
            return dt;
        }

        /// <summary>
        /// Builds a fresh DataSet with two named tables: the client's insurer links from
        /// QueryClientInsurer and the enabled associate that owns the client.
        /// </summary>
        public DataSet QueryViewClientInsurer(string ConnectionString, int clientId)
        {
            DataSet ds = new DataSet();
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataTable dt = QueryClientInsurer(ConnectionString, clientId);
            // The link rows are exposed under the table name ASSOCIATE_INSURER, so callers must
            // look them up by that name.
            dt.TableName = "ASSOCIATE_INSURER";
            // The subquery finds the client's ASSOCIATE_ID; if the client row does not exist it
            // yields NULL, nothing matches, and the ASSOCIATE table comes back empty.
            DataSet ds1 = control.RunQuery("SELECT * FROM ASSOCIATE WHERE EnableSystem=1 AND RowId=(SELECT ASSOCIATE_ID FROM CLIENT WHERE RowId=" + clientId + ")");
            DataTable dt1 = ds1.Tables[0];
            dt1.TableName = "ASSOCIATE";
            // Copy is needed because each table still belongs to the DataSet its query returned,
            // and a DataTable already held by one DataSet cannot be added to another.
            ds.Tables.Add(dt.Copy());
            ds.Tables.Add(dt1.Copy());
            return ds;
        }

        /// <summary>
        /// Same rows as QueryClient with an associate id, but the table is named CLIENT for callers
        /// that look it up by name.
        /// </summary>
        public DataTable QueryViewClientsByuserAssociateId(string ConnectionString, int associateId)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataSet ds = control.RunQuery("SELECT * FROM CLIENT WHERE EnableSystem=1 AND ASSOCIATE_ID=" + associateId);
            DataTable dt = ds.Tables[0];
            dt.TableName = "CLIENT";
            return dt;
        }

        /// <summary>
        /// Lists insurer id and name for every CLIENT_INSURER row of the client; unlike
        /// QueryClientInsurer it has no EnableSystem filter on the links.
        /// </summary>
        public DataTable QueryViewClientInsuranceId(string ConnectionString, int idClient)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataSet ds = control.RunQuery("SELECT C.INSURER_ID, I.NAME FROM CLIENT_INSURER C JOIN INSURER I ON I.RowId =  C.INSURER_ID  WHERE C.CLIENT_ID=" + idClient);
            DataTable dt = ds.Tables[0];
            dt.TableName = "CLIENT";
            return dt;
        }

        /// <summary>
        /// Filters on RowId and EnableSystem=1, so a disabled or unknown client gives an empty
        /// CLIENT table.
        /// </summary>
        public DataTable QueryClientId(string ConnectionString, int clientId)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataSet ds = control.RunQuery("SELECT * FROM CLIENT WHERE EnableSystem=1 AND RowId=" + clientId);
            DataTable dt = ds.Tables[0];
            dt.TableName = "CLIENT";
            return dt;
        }

        /// <summary>
        /// Inserts the client, then passes the int that InsertClient returns as CLIENT_ID for one
        /// link row per entry in insurerId; that same int is the result.
        /// </summary>
        public int InsertViewClient(int userId, int appId, string ConnectionString, int ASSOCIATE_ID, string FULL_NAME, string NAME, string OTHERS_NAMES, string FIRST_LAST_NAME, string SECOND_LAST_NAME, string RFC, string ADDRESS, string POSTAL_CODE, string COUNTRY, string STATE, string COLONY, string NUMBER_OUTDOOR, string NUMBER_INTERIOR, string EMAIL, string SECOND_EMAIL, string PHONE_OFFICE, string EXTENT, string WEB_SITE, string ROT, string ROT_ROBO, string TODO_RIEZGO, string PORCENTAJE, string STREET, int[] insurerId)
        {
            int rowId = InsertClient(userId, appId, ConnectionString, ASSOCIATE_ID, FULL_NAME, NAME, OTHERS_NAMES, FIRST_LAST_NAME, SECOND_LAST_NAME, RFC, ADDRESS, POSTAL_CODE, COUNTRY, STATE, COLONY, NUMBER_OUTDOOR, NUMBER_INTERIOR, EMAIL, SECOND_EMAIL, PHONE_OFFICE, EXTENT, WEB_SITE, ROT, ROT_ROBO, TODO_RIEZGO, PORCENTAJE, STREET);
            InsertClientAssociate(userId, appId, ConnectionString, rowId, insurerId);

            return rowId;
        }

        /// <summary>
        /// Replaces the client's insurer links only when UpdateClient reports true; for example,
        /// with rowId 15 a failed update returns 0 and leaves the links as they were, while success
        /// returns 15.
        /// </summary>
        public int UpdateViewClient(int rowId, int enableSystem, int userId, int appId, string ConnectionString, int ASSOCIATE_ID, string FULL_NAME, string NAME, string OTHERS_NAMES, string FIRST_LAST_NAME, string SECOND_LAST_NAME, string RFC, string ADDRESS, string POSTAL_CODE, string COUNTRY, string STATE, string COLONY, string NUMBER_OUTDOOR, string NUMBER_INTERIOR, string EMAIL, string SECOND_EMAIL, string PHONE_OFFICE, string EXTENT, string WEB_SITE, string ROT, string ROT_ROBO, string TODO_RIEZGO, string PORCENTAJE, string STREET, int[] insurerId)
        {
            bool flag = UpdateClient(rowId, enableSystem, userId, appId, ConnectionString, ASSOCIATE_ID, FULL_NAME, NAME, OTHERS_NAMES, FIRST_LAST_NAME, SECOND_LAST_NAME, RFC, ADDRESS, POSTAL_CODE, COUNTRY, STATE, COLONY, NUMBER_OUTDOOR, NUMBER_INTERIOR, EMAIL, SECOND_EMAIL, PHONE_OFFICE, EXTENT, WEB_SITE, ROT, ROT_ROBO, TODO_RIEZGO, PORCENTAJE, STREET);
            if (flag) UpdateClientAssociate(userId, appId, ConnectionString, rowId, insurerId);

            return flag ? rowId : 0;
        }



        /// <summary>
        /// Deletes every CLIENT_INSURER row of the client, whatever its EnableSystem value, before
        /// inserting the new list; an empty insurerId therefore leaves the client with no links and
        /// returns an empty array.
        /// </summary>
        public int[] UpdateClientAssociate(int userId, int appId, string ConnectionString, int rowId, int[] insurerId)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            control.RunQuery("DELETE CLIENT_INSURER WHERE CLIENT_ID=" + rowId);
            return InsertClientAssociate(userId, appId, ConnectionString, rowId, insurerId);
        }

        /// <summary>
        /// Inserts one row per insurer id, and ids[i] holds the result of the insert for
        /// insurerId[i]; for client 15 and insurerId {3, 7} the rows (15, 3) and (15, 7) are
        /// written. Repeated ids are inserted as many times as they appear.
        /// </summary>
        public int[] InsertClientAssociate(int userId, int appId, string ConnectionString, int rowId, int[] insurerId)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            string[] columns = new string[] { "CLIENT_ID", "INSURER_ID" };
            int[] ids = new int[insurerId.Length];
            for (int i = 0; i < insurerId.Length; i++)
            {
                object[] data = new object[] { rowId, insurerId[i] };
                ids[i] = control.InsertInTable(userId, appId, "CLIENT_INSURER", columns, data);
            }
            return ids;
        }

        public int InsertClient(int userId, int appId, string ConnectionString, int ASSOCIATE_ID, string FULL_NAME, string NAME, string OTHERS_NAMES, string FIRST_LAST_NAME, string SECOND_LAST_NAME, string RFC, string ADDRESS, string POSTAL_CODE, string COUNTRY, string STATE, string COLONY, string NUMBER_OUTDOOR, string NUMBER_INTERIOR, string EMAIL, string SECOND_EMAIL, string PHONE_OFFICE, string EXTENT, string WEB_SITE, string ROT, string ROT_ROBO, string TODO_RIEZGO, string PORCENTAJE, string STREET)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;


            string[] columns = new string[] { "ASSOCIATE_ID", "FULL_NAME", "NAME", "OTHERS_NAMES", "FIRST_LAST_NAME", "SECOND_LAST_NAME", "RFC", "ADDRESS", "POSTAL_CODE", "COUNTRY", "STATE", "COLONY", "NUMBER_OUTDOOR", "NUMBER_INTERIOR", "EMAIL", "SECOND_EMAIL", "PHONE_OFFICE", "EXTENT", "WEB_SITE", "PORCENTAJE", "STREET", "ROT", "ROT_ROBO", "TODO_RIEZGO" };
            object[] data = new object[] { ASSOCIATE_ID, FULL_NAME, NAME, OTHERS_NAMES, FIRST_LAST_NAME, SECOND_LAST_NAME, RFC, ADDRESS, POSTAL_CODE, COUNTRY, STATE, COLONY, NUMBER_OUTDOOR, NUMBER_INTERIOR, EMAIL, SECOND_EMAIL, PHONE_OFFICE, EXTENT, WEB_SITE, PORCENTAJE, STREET, ROT, ROT_ROBO, TODO_RIEZGO };

            // The int returned here is what InsertViewClient uses as the client's id when linking
            // insurers.
            int newId = control.InsertInTable(userId, appId, "Client", columns, data);

            return newId;

        }

        public bool UpdateClient(int rowId, int enableSystem, int userId, int appId, string ConnectionString, int ASSOCIATE_ID, string FULL_NAME, string NAME, string OTHERS_NAMES, string FIRST_LAST_NAME, string SECOND_LAST_NAME, string RFC, string ADDRESS, string POSTAL_CODE, string COUNTRY, string STATE, string COLONY, string NUMBER_OUTDOOR, string NUMBER_INTERIOR, string EMAIL, string SECOND_EMAIL, string PHONE_OFFICE, string EXTENT, string WEB_SITE, string ROT, string ROT_ROBO, string TODO_RIEZGO, string PORCENTAJE, string STREET)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;

            // Uses the same column order and positional pairing as InsertClient.
            string[] columns = new string[] { "ASSOCIATE_ID", "FULL_NAME", "NAME", "OTHERS_NAMES", "FIRST_LAST_NAME", "SECOND_LAST_NAME", "RFC", "ADDRESS", "POSTAL_CODE", "COUNTRY", "STATE", "COLONY", "NUMBER_OUTDOOR", "NUMBER_INTERIOR", "EMAIL", "SECOND_EMAIL", "PHONE_OFFICE", "EXTENT", "WEB_SITE", "PORCENTAJE", "STREET", "ROT", "ROT_ROBO", "TODO_RIEZGO" };
            object[] data = new object[] { ASSOCIATE_ID, FULL_NAME, NAME, OTHERS_NAMES, FIRST_LAST_NAME, SECOND_LAST_NAME, RFC, ADDRESS, POSTAL_CODE, COUNTRY, STATE, COLONY, NUMBER_OUTDOOR, NUMBER_INTERIOR, EMAIL, SECOND_EMAIL, PHONE_OFFICE, EXTENT, WEB_SITE, PORCENTAJE, STREET, ROT, ROT_ROBO, TODO_RIEZGO };

            // rowId picks the client row to change and enableSystem is passed along with the
            // values; the bool result decides whether UpdateViewClient replaces the links.
            return control.UpdateInTable(rowId, enableSystem, userId, appId, "Client", columns, data);

        }
    }
}
