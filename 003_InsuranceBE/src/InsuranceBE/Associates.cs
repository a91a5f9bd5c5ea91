/*
 * Reads and writes associate records and their links to insurers through SQLServerControl. Each
 * method creates its own SQLServerControl and sets ConnectionString before running anything. Query
 * methods return either one DataTable or a DataSet that holds an "ASSOCIATE_INSURER" table with
 * the insurers linked to one associate and an "ASSOCIATE" table with that associate. The "View"
 * write methods chain two steps: they write the associate row first, then use its row id to write
 * one ASSOCIATE_INSURER row per insurer id. On update, the links are replaced by deleting every
 * link for the associate and inserting the given ids again.
 */
using System;
using System.Data;
using CoreBE;

namespace InsuranceBE
{
    /// <summary>
    /// Has no fields, so every call stands alone and shares no state with other calls or instances.
    /// </summary>
    public class Associates
    {
        /// <summary>
        /// Este método nos regresa todos los asociados disponibles en la base de datos
        /// </summary>
        /// <param name="ConnectionString">ConnectionString</param>
        /// <returns>Regresa un DataTable con los datos de los asociados</returns>
        public DataTable QueryAssociate(string ConnectionString)
        {
            // A new connection object is built per call, and ConnectionString must be set before
            // RunQuery is used.
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;
            // Rows whose EnableSystem is not 1 are left out, so disabled associates never appear
            // in this list.
            DataSet data = DataBase.RunQuery("SELECT * FROM ASSOCIATE WHERE EnableSystem=1");
            // Reads Tables[0], so this assumes RunQuery returned at least one result table.
            DataTable table = data.Tables[0];

            return table;
        }

        /// <summary>
        /// Returns only the INSURER_ID column. Unlike QueryAssociateInsurer, it applies no
        /// EnableSystem filter, so disabled links are included too.
        /// </summary>
        public DataTable QueryViewAssociateInsuranceId(string ConnectionString, int idAsociado){
         
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            DataSet data = DataBase.RunQuery("SELECT INSURER_ID FROM ASSOCIATE_INSURER WHERE ASSOCIATE_ID=" + idAsociado);
            DataTable table = data.Tables[0];
            // The table is named so callers can find it by name, the same name the combined
            // DataSets use.
            table.TableName = "ASSOCIATE_INSURER";

            return table;

        }

        public DataTable QueryAssociateInsurer(string ConnectionString, int associateId)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            // Returns only the insurer columns (I.*) for links with EnableSystem=1. The insurer's
            // own EnableSystem is not checked, and an insurer linked twice appears twice.
            DataSet data = DataBase.RunQuery("SELECT I.* FROM INSURER I JOIN ASSOCIATE_INSURER A ON A.INSURER_ID = I.RowId "
                                            + "WHERE A.EnableSystem=1 and A.ASSOCIATE_ID=" + associateId);
            DataTable table = data.Tables[0];

            return table;
        }

        /// <summary>
        /// Builds a DataSet in a fixed order: index 0 is ASSOCIATE_INSURER and index 1 is
        /// ASSOCIATE. QueryViewAssociateInsurerByuserAssociateId keeps the same order.
        /// </summary>
        public DataSet QueryViewAssociateInsurer(string ConnectionString, int associateId)
        {
            DataSet _dataset = new DataSet();
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            DataTable aso_in_table = QueryAssociateInsurer(ConnectionString, associateId);
            //Agregamos una tabla al dataset llamada AsociateInsurewr el cual contara con todas las Insurers a las que pertenece el Associate seleccionado
            aso_in_table.TableName = "ASSOCIATE_INSURER";

            // Filters by RowId and EnableSystem=1. A disabled associate gives an empty ASSOCIATE
            // table, while the insurer table may still have rows.
            DataSet associatedata = DataBase.RunQuery("SELECT * FROM ASSOCIATE WHERE EnableSystem=1 AND RowId=" + associateId);
            DataTable associatetable = associatedata.Tables[0];
            associatetable.TableName = "ASSOCIATE";

            // Copy() is needed because both tables already belong to the DataSets that RunQuery
            // returned, and a DataTable cannot be added to a second DataSet.
            _dataset.Tables.Add(aso_in_table.Copy());
            _dataset.Tables.Add(associatetable.Copy());

            return _dataset;
        }

        public DataSet QueryAssociateByMail(string ConnectionString, string userAssociateMail)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            // Single quotes are doubled so the mail stays inside the SQL literal, for example
            // o'neil@x becomes o''neil@x. A null mail becomes '' and matches only rows whose MAIL
            // is empty.
            return DataBase.RunQuery("SELECT * FROM ASSOCIATE WHERE EnableSystem=1 AND MAIL='" + (userAssociateMail ?? "").Replace("'", "''") + "'"); ;
        }

        /// <summary>
        /// Uses the USER_NAME column of the user row as the associate's mail. If no user row comes
        /// back, Rows[0] throws.
        /// </summary>
        public string QueryAssociateMailByuserAssociateId(string ConnectionString, int userAssociateId){
         
            Users users = new Users();

            DataTable user = users.QueryUserById(ConnectionString, userAssociateId);

            string correo = user.Rows[0]["USER_NAME"].ToString();

            return correo;
        
        }

        /// <summary>
        /// Resolves in a chain: user id to mail (through USER_NAME), mail to associate, associate
        /// RowId to linked insurers.
        /// </summary>
        public DataSet QueryViewAssociateInsurerByuserAssociateId(string ConnectionString, int userAssociateId){
         
            DataSet _dataset = new DataSet();
            DataSet data = QueryAssociateByMail(ConnectionString, QueryAssociateMailByuserAssociateId(ConnectionString, userAssociateId));
            
            DataTable insur_asociate_table = new DataTable();
            DataTable asociate_table = new DataTable();

            // Stays 0 when the mail matches no associate, and the insurer query then runs with
            // ASSOCIATE_ID=0.
            int associateId = 0;

            if(data.Tables.Count>0){
                //Obteniendo Associate
                asociate_table = data.Tables[0];
                asociate_table.TableName = "ASSOCIATE";
                // Takes only the first matching associate when several share the mail. The cast
                // requires RowId to come back as an int.
                if (asociate_table.Rows.Count > 0) associateId = (int)asociate_table.Rows[0]["RowId"];

                //Obteniendo Insurers asociadas
                insur_asociate_table = QueryAssociateInsurer(ConnectionString, associateId);
                //Agregamos una tabla al dataset llamada AsociateInsurewr el cual contara con todas las Insurers a las que pertenece el Associate seleccionado
                insur_asociate_table.TableName = "ASSOCIATE_INSURER";            
            }

            

            // When RunQuery returned no tables, both added tables are new, empty and unnamed. The
            // order still matches QueryViewAssociateInsurer: insurers first, then the associate.
            _dataset.Tables.Add(insur_asociate_table.Copy());
            _dataset.Tables.Add(asociate_table.Copy());

            return _dataset;
        }

        /// <summary>
        /// The returned int is what InsertViewAssociate uses as the new associate's id for the link
        /// rows.
        /// </summary>
        public int InsertAssociate(int userId, int appId,string ConnectionString, string FULL_NAME, string FIRST_NAME, 
                                                string MIDDLE_NAME, string OTHER_NAMES, string LAST_NAME, string MOTHER_LAST_NAME, 
                                                string RFC, string MAIL, string CEL, string TEL, string OTHER_MAIL, string NEXTEL,
                                                string ADDRESS, string COUNTRY, string CP, string STATE, string CITY, string COLONY,
                                                string STREET, string OUT_NUMBER, string IN_NUMBER, string COMPANY, string RESPONSABLE,
                                                string TEL_COMPANY, string LADA_COMPANY,string EXTENSION_COMPANY, string WEB_PAGE,
                                                string TURN, string COMMISSION, string ROT, string ROT_ROBO, string TODO_RIEZGO,
                                                string PORCENTAJE, byte[] LOGO)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            // Column names pair with valores by position. EXTENSION_COMPANY sits last here and in
            // valores, not where it appears in the parameter list, so both arrays must change
            // together.
            string[] campos = { "FULL_NAME", "FIRST_NAME", "MIDDLE_NAME", "OTHER_NAMES", "LAST_NAME", "MOTHER_LAST_NAME", "RFC",
                                  "MAIL", "CEL", "TEL", "OTHER_MAIL", "NEXTEL", "ADDRESS", "COUNTRY", "CP", "STATE", "CITY", "COLONY",
                                  "STREET", "OUT_NUMBER", "IN_NUMBER", "COMPANY", "RESPONSABLE", "TEL_COMPANY", "LADA_COMPANY", "WEB_PAGE",
                                  "TURN", "COMMISSION", "ROT", "ROT_ROBO", "TODO_RIEZGO", "PORCENTAJE", "LOGO", "EXTENSION_COMPANY"};

            // Must list values in exactly the order of campos. Each array has 34 entries, and a
            // shift would write values into the wrong columns.
            Object[] valores = { FULL_NAME, FIRST_NAME, MIDDLE_NAME, OTHER_NAMES, LAST_NAME, MOTHER_LAST_NAME, RFC,
                               MAIL, CEL, TEL, OTHER_MAIL, NEXTEL, ADDRESS, COUNTRY, CP, STATE, CITY, COLONY,
                                  STREET, OUT_NUMBER, IN_NUMBER, COMPANY, RESPONSABLE, TEL_COMPANY, LADA_COMPANY, WEB_PAGE,
                                  TURN, COMMISSION, ROT, ROT_ROBO, TODO_RIEZGO, PORCENTAJE, LOGO, EXTENSION_COMPANY};

            return DataBase.InsertInTable(userId, appId, "ASSOCIATE", campos, valores);
        }

        /// <summary>
        /// Runs one insert per insurer id, and rowId[i] holds the result for insurerId[i]. An empty
        /// array inserts nothing and returns an empty array, and a null array throws at Length.
        /// </summary>
        public int[] InsertAssociateInsurer(int userId, int appId, string ConnectionString, int associateId, int[] insurerId)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            string[] campos = { "ASSOCIATE_ID", "INSURER_ID" };
            int[] rowId = new int[insurerId.Length];
            // The same two-element array is refilled on every pass instead of being allocated
            // again.
            Object[] valores = new Object[2];
            for (int i = 0; i < insurerId.Length; i++)
            {
                valores[0] = associateId;
                valores[1] = insurerId[i];
                rowId[i] = DataBase.InsertInTable(userId, appId, "ASSOCIATE_INSURER", campos, valores);
            }

            return rowId;
        }

        public int InsertViewAssociate(int userId, int appId, string ConnectionString, string FULL_NAME, string FIRST_NAME, 
                                                string MIDDLE_NAME, string OTHER_NAMES, string LAST_NAME, string MOTHER_LAST_NAME, 
                                                string RFC, string MAIL, string CEL, string TEL, string OTHER_MAIL, string NEXTEL,
                                                string ADDRESS, string COUNTRY, string CP, string STATE, string CITY, string COLONY,
                                                string STREET, string OUT_NUMBER, string IN_NUMBER, string COMPANY, string RESPONSABLE,
                                               string TEL_COMPANY, string LADA_COMPANY, string EXTENSION_COMPANY, string WEB_PAGE,
                                                string TURN, string COMMISSION, string ROT, string ROT_ROBO, string TODO_RIEZGO,
                                                string PORCENTAJE, byte[] LOGO, int[] insurerId)
        {
            // The associate must be inserted first, because its returned id becomes ASSOCIATE_ID
            // for every link row.
            int associateId = InsertAssociate(userId, appId, ConnectionString, FULL_NAME, FIRST_NAME, MIDDLE_NAME, OTHER_NAMES, LAST_NAME, MOTHER_LAST_NAME,
                                               RFC, MAIL, CEL, TEL, OTHER_MAIL, NEXTEL, ADDRESS, COUNTRY, CP, STATE, CITY, COLONY, STREET, OUT_NUMBER,
                                               IN_NUMBER, COMPANY, RESPONSABLE, TEL_COMPANY, LADA_COMPANY, EXTENSION_COMPANY, WEB_PAGE, TURN, COMMISSION, ROT, ROT_ROBO,TODO_RIEZGO, PORCENTAJE, LOGO );
            // The per-link results are discarded, and only the associate id is returned.
            InsertAssociateInsurer(userId, appId, ConnectionString, associateId, insurerId);

            return associateId;
        }

        /// <summary>
        /// Uses the same column and value pairing as InsertAssociate, plus rowId and enableSystem,
        /// which are passed straight to UpdateInTable.
        /// </summary>
        public bool UpdateAssociate(int rowId, int enableSystem, int userId, int appId, string ConnectionString, string FULL_NAME, string FIRST_NAME,
                                               string MIDDLE_NAME, string OTHER_NAMES, string LAST_NAME, string MOTHER_LAST_NAME,
                                               string RFC, string MAIL, string CEL, string TEL, string OTHER_MAIL, string NEXTEL,
                                               string ADDRESS, string COUNTRY, string CP, string STATE, string CITY, string COLONY,
                                               string STREET, string OUT_NUMBER, string IN_NUMBER, string COMPANY, string RESPONSABLE,
                                               string TEL_COMPANY, string LADA_COMPANY, string EXTENSION_COMPANY, string WEB_PAGE,
                                               string TURN, string COMMISSION, string ROT, string ROT_ROBO, string TODO_RIEZGO,
                                               string PORCENTAJE, byte[] LOGO)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            string[] campos = { "FULL_NAME", "FIRST_NAME", "MIDDLE_NAME", "OTHER_NAMES", "LAST_NAME", "MOTHER_LAST_NAME", "RFC",
                                  "MAIL", "CEL", "TEL", "OTHER_MAIL", "NEXTEL", "ADDRESS", "COUNTRY", "CP", "STATE", "CITY", "COLONY",
                                  "STREET", "OUT_NUMBER", "IN_NUMBER", "COMPANY", "RESPONSABLE", "TEL_COMPANY", "LADA_COMPANY", "WEB_PAGE",
                                  "TURN", "COMMISSION", "ROT", "ROT_ROBO", "TODO_RIEZGO", "PORCENTAJE", "LOGO", "EXTENSION_COMPANY"};

            Object[] valores = { FULL_NAME, FIRST_NAME, MIDDLE_NAME, OTHER_NAMES, LAST_NAME, MOTHER_LAST_NAME, RFC,
                               MAIL, CEL, TEL, OTHER_MAIL, NEXTEL, ADDRESS, COUNTRY, CP, STATE, CITY, COLONY,
                                  STREET, OUT_NUMBER, IN_NUMBER, COMPANY, RESPONSABLE, TEL_COMPANY, LADA_COMPANY, WEB_PAGE,
                                  TURN, COMMISSION, ROT, ROT_ROBO, TODO_RIEZGO, PORCENTAJE, LOGO, EXTENSION_COMPANY};

            // The bool result decides whether UpdateViewAssociate goes on to replace the insurer
            // links.
            return DataBase.UpdateInTable(rowId, enableSystem, userId, appId, "ASSOCIATE", campos, valores);
        }

        /// <summary>
        /// Replaces the insurer list rather than merging it, so an empty insurerId leaves the
        /// associate with no links.
        /// </summary>
        public int[] UpdateAssociateInsurer(int userId, int appId, string ConnectionString, int associateId, int[] insurerId)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            // Deletes every link for the associate, whatever its EnableSystem value, before the
            // new ids are inserted. The result of RunQuery is ignored here.
            DataBase.RunQuery("DELETE ASSOCIATE_INSURER WHERE ASSOCIATE_ID=" + associateId);

            return InsertAssociateInsurer(userId, appId, ConnectionString, associateId, insurerId);
        }

        public bool UpdateViewAssociate(int rowId, int enableSystem, int userId, int appId, string ConnectionString, string FULL_NAME, string FIRST_NAME, 
                                                string MIDDLE_NAME, string OTHER_NAMES, string LAST_NAME, string MOTHER_LAST_NAME, 
                                                string RFC, string MAIL, string CEL, string TEL, string OTHER_MAIL, string NEXTEL,
                                                string ADDRESS, string COUNTRY, string CP, string STATE, string CITY, string COLONY,
                                                string STREET, string OUT_NUMBER, string IN_NUMBER, string COMPANY, string RESPONSABLE,
                                                string TEL_COMPANY, string LADA_COMPANY,  string EXTENSION_COMPANY, string WEB_PAGE,
                                                string TURN, string COMMISSION, string ROT, string ROT_ROBO, string TODO_RIEZGO,
                                                string PORCENTAJE, byte[] LOGO, int[] insurerId)
        {
            bool ok = UpdateAssociate(rowId, enableSystem, userId, appId, ConnectionString, FULL_NAME, FIRST_NAME, MIDDLE_NAME, OTHER_NAMES, LAST_NAME, MOTHER_LAST_NAME,
                                                RFC, MAIL, CEL, TEL, OTHER_MAIL, NEXTEL, ADDRESS, COUNTRY, CP, STATE, CITY, COLONY, STREET, OUT_NUMBER, IN_NUMBER, 
                                                COMPANY, RESPONSABLE, TEL_COMPANY, LADA_COMPANY, EXTENSION_COMPANY, WEB_PAGE, TURN, COMMISSION, ROT, ROT_ROBO, 
                                                TODO_RIEZGO, PORCENTAJE, LOGO);
            // Links are rewritten only when the associate update succeeds, with rowId used as the
            // associate id. The result of the link update does not affect the returned value.
            if (ok) UpdateAssociateInsurer(userId, appId, ConnectionString, rowId, insurerId);

            return ok;
        }
    }
}
