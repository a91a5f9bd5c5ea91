/*
 * Manages insurers and the rows loaded from each insurer's CSV into CSV_INSURER, through
 * SQLServerControl. The query methods return enabled rows, and QueryViewInsurer gathers an insurer
 * with its CSV rows into one DataSet. InsertCsvInsurer does the row-by-row CSV insert and can run
 * on a control supplied by the caller, so InsertViewInsurer and UpdateCsvInsurer can pass the
 * control on which they started a transaction and have the CSV rows commit or roll back together
 * with their own statement.
 */
using CoreBE;
using System;
using System.Data;

namespace InsuranceBE
{
    public class Insurers
    {

        public DataTable QueryInsurer(string ConnectionString)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataSet ds = control.RunQuery("SELECT * FROM INSURER WHERE EnableSystem=1");

            DataTable dt = ds.Tables[0];
            return dt;
        }

        /// <summary>
        /// Returns the enabled CSV rows stored for one insurer.
        /// </summary>
        public DataTable QueryCsvInsurer(string ConnectionString, int insurerId)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataSet ds = control.RunQuery("SELECT * FROM CSV_INSURER WHERE EnableSystem=1 and INSURER_ID=" + insurerId);

            DataTable dt = ds.Tables[0];
            return dt;
        }

        /// <summary>
        /// Runs both queries on one control and returns a new DataSet with a CSV_INSURER table and
        /// an INSURER table that has zero or one rows.
        /// </summary>
        public DataSet QueryViewInsurer(string ConnectionString, int insurerId)
        {
            DataSet ds = new DataSet();
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            DataSet ds1 = control.RunQuery("SELECT * FROM CSV_INSURER WHERE EnableSystem=1 and INSURER_ID=" + insurerId);
            DataTable dt = ds1.Tables[0];
            dt.TableName = "CSV_INSURER";
            ds1 = control.RunQuery("SELECT * FROM INSURER WHERE EnableSystem=1 and RowId=" + insurerId);
            DataTable dt1 = ds1.Tables[0];
            dt1.TableName = "INSURER";
            // The tables are copied because each still belongs to a DataSet returned by RunQuery
            // and cannot be added to a second one.
            ds.Tables.Add(dt.Copy());
            ds.Tables.Add(dt1.Copy());
            return ds;
        }

        /// <summary>
        /// Stores the logo and the raw CSV bytes as columns of the INSURER row, without inserting
        /// any CSV_INSURER rows.
        /// </summary>
        public int InsertInsurer(int userId, int appId, string ConnectionString, string code, string name, string phone, string mail, byte[] logo, byte[] csv)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;

            string[] columns = new string[] { "CODE", "NAME", "PHONE", "MAIL", "LOGO", "CSV" };
            object[] data = new object[] { code, name, phone, mail, logo, csv };

            int rowId = control.InsertInTable(userId, appId, "INSURER", columns, data);

            return rowId;
        }

        /// <summary>
        /// Maps the first eight columns of each dtcsv row, by position, to DESCRIPCION through
        /// MENSAJE, with insurerId prepended as INSURER_ID. An empty table inserts nothing and
        /// returns true; a row with fewer than eight columns throws.
        /// </summary>
        public bool InsertCsvInsurer(int userId, int appId, string ConnectionString, int insurerId, DataTable dtcsv, SQLServerControl transaction = null)
        {
            bool flag = true;
            // When a control is supplied, the inserts run on it and so share its open transaction;
            // its ConnectionString is still set from the argument.
            SQLServerControl control = transaction ?? new SQLServerControl();
            control.ConnectionString = ConnectionString;
            string[] columns = new string[] { "INSURER_ID", "DESCRIPCION", "LME", "MAX_MOUNT", "COND", "SA_MAXIMA", "GPO_GIRO", "GIRO", "MENSAJE" };
            try
            {
                // One array is refilled for each row before it is handed to InsertInTable.
                object[] data = new object[9];
                for (int i = 0; i < dtcsv.Rows.Count; i++)
                {
                    data[0] = insurerId; data[1] = dtcsv.Rows[i][0]; data[2] = dtcsv.Rows[i][1]; data[3] = dtcsv.Rows[i][2]; data[4] = dtcsv.Rows[i][3];
                    data[5] = dtcsv.Rows[i][4]; data[6] = dtcsv.Rows[i][5]; data[7] = dtcsv.Rows[i][6]; data[8] = dtcsv.Rows[i][7];
                    control.InsertInTable(userId, appId, "CSV_INSURER", columns, data);
                }
            }
            catch (Exception)
            {
                // The exception is rethrown right after, so the method either returns true or
                // throws.
                flag = false;
                throw;
            }

            return flag;
        }

        public int InsertViewInsurer(int userId, int appId, string ConnectionString, string code, string name, string phone, string mail, byte[] logo, byte[] csvByte, DataTable dtcsv)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;

            string[] columns = new string[] { "CODE", "NAME", "PHONE", "MAIL", "LOGO", "CSV" };
            object[] data = new object[] { code, name, phone, mail, logo, csvByte };

            // La aseguradora y los renglones de su CSV se guardan juntos o ninguno
            control.StartTransaction();
            // The insurer id returned here becomes INSURER_ID for the CSV rows inserted on the
            // same control.
            int rowId = control.InsertInTable(userId, appId, "INSURER", columns, data);

            try
            {
                // With a null dtcsv only the insurer row is committed.
                if (dtcsv != null)
                {
                    InsertCsvInsurer(userId, appId, ConnectionString, rowId, dtcsv, control);
                }
                control.CommitTransaction();
            }
            catch (Exception)
            {
                // Rollback and rethrow leave the caller to handle the original exception.
                control.RollBackTransaction();
                throw;
            }

            return rowId;
        }

        public bool UpdateInsurer(int insurerId, int enableSystem, int userId, int appId, string ConnectionString, string code, string name, string phone, string mail, byte[] logo, byte[] csv)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;

            string[] columns = new string[] { "CODE", "NAME", "PHONE", "MAIL", "LOGO", "CSV" };
            object[] data = new object[] { code, name, phone, mail, logo, csv };

            return control.UpdateInTable(insurerId, enableSystem, userId, appId, "INSURER", columns, data);

        }

        /// <summary>
        /// With an empty dtcsv the delete still runs, so the insurer is left with no CSV rows after
        /// commit.
        /// </summary>
        public bool UpdateCsvInsurer(int userId, int appId, string ConnectionString, int insurerId, byte[] csv, DataTable dtcsv)
        {
            SQLServerControl control = new SQLServerControl();
            control.ConnectionString = ConnectionString;
            // Si la nueva carga falla se conservan los renglones anteriores
            control.StartTransaction();
            try
            {
                // The delete runs on the transaction control, so the old rows come back if any
                // insert that follows fails.
                control.RunQuery("DELETE CSV_INSURER WHERE INSURER_ID=" + insurerId);
                bool flag = InsertCsvInsurer(userId, appId, ConnectionString, insurerId, dtcsv, control);
                control.CommitTransaction();
                return flag;
            }
            catch (Exception)
            {
                control.RollBackTransaction();
                throw;
            }
        }

        /// <summary>
        /// The insurer update runs on its own control, outside the transaction UpdateCsvInsurer
        /// opens, so a later CSV failure does not undo it.
        /// </summary>
        public bool UpdateViewInsurer(int insurerId, int enableSystem, int userId, int appId, string ConnectionString, string code, string name, string phone, string mail, byte[] logo, byte[] csv, DataTable dtcsv)
        {
            bool flag = UpdateInsurer(insurerId, enableSystem, userId, appId, ConnectionString, code, name, phone, mail, logo, csv);
            if (dtcsv != null)
                flag &= UpdateCsvInsurer(userId, appId, ConnectionString, insurerId, csv, dtcsv);
            return flag;

        }


    }
}
