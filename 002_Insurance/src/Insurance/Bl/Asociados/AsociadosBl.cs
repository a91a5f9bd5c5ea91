/*
 * Loads associates from the database and saves them, turning DataTable rows into AsociadosModel
 * objects and uploaded logo files into byte arrays. The read methods resolve the
 * "ConnectionAsociados" connection string through GetConnectionString and pass it to AsociadosDal,
 * while the write methods call AsociadosDal without it. Logos move between two forms: raw bytes in
 * model.file, used for saving, and a Base64 string in model.image, used for display. PutAsociados
 * depends on that pairing, because it rebuilds the bytes from image when no new file is uploaded.
 * GetMailUser fills a MailDataModel with the mail settings from the ResourceMail resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Insurance.Dal;
using Insurance.Models.Asociados;
using System.Data;
using System.Web;
using System.Configuration;
using System.Web.Configuration;
using System.Reflection;
using Insurance.Models.Certificados;

namespace Insurance.Bl.Asociados
{
    public class AsociadosBl
    {
        public List<AsociadosModel> GetAsociadosList()
        {
            // Returns one model per row, and an empty list when the query returns no rows;
            // int.Parse on RowId throws if the column is not a whole number.
            List<AsociadosModel> list = new List<AsociadosModel>();
            AsociadosDal broker = new AsociadosDal();
            DataTable dt;
            string cadenaConexion = GetConnectionString("ConnectionAsociados");
            dt = broker.GetAsociados(cadenaConexion);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                list.Add(new AsociadosModel
                {
                    firstName = dt.Rows[i]["FIRST_NAME"].ToString(),
                    middleName = dt.Rows[i]["MIDDLE_NAME"].ToString(),
                    lastName = dt.Rows[i]["LAST_NAME"].ToString(),
                    motherLastName = dt.Rows[i]["MOTHER_LAST_NAME"].ToString(),
                    rfc = dt.Rows[i]["RFC"].ToString(),
                    id = int.Parse(dt.Rows[i]["RowId"].ToString()),
                    image = dt.Rows[i]["LOGO"] != DBNull.Value ? Convert.ToBase64String((byte[])dt.Rows[i]["LOGO"]) : ""
                });
            }
            return list;
        }

        public int[] GetAsociateInsurance(int idAsociado)
        {
            int[] list;
            AsociadosDal broker = new AsociadosDal();
            DataTable dt;
            string cadenaConexion = GetConnectionString("ConnectionAsociados");
            dt = broker.GetAsociateInsurance(cadenaConexion,idAsociado);
            // The array is sized to the row count, so an associate with no insurers gets an empty
            // array rather than null.
            list = new int[dt.Rows.Count];

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                list[i]= int.Parse(dt.Rows[i]["INSURER_ID"].ToString());
            }
            return list;
        }

        /// <summary>
        /// Builds a one-row table with one column per public property of o, named and typed after
        /// that property.
        /// </summary>
        public static DataTable ObjectToData(Object o)
        {
            DataTable dt = new DataTable();
            DataRow dr = dt.NewRow();
            dt.Rows.Add(dr);

            o.GetType().GetProperties().ToList().
                        ForEach(f =>
                        {
                            // A property whose getter or column creation throws is left out; if
                            // only the value assignment throws, the column stays but its cell
                            // holds no value.
                            try
                            {
                                // Reading the value before adding the column means a property
                                // whose getter throws never gets a column.
                                f.GetValue(o, null);
                                dt.Columns.Add(f.Name, f.PropertyType);
                                dt.Rows[0][f.Name] = f.GetValue(o, null);
                            }
                            catch { }
                        }

                        );
            return dt;

        }

        public bool  PostAsociados(AsociadosModel model, HttpPostedFileBase file, int[] insurerId, int idUser)
        {
            int result = 0;
            try
            {
                // Upload bytes are used only when a file with content and a name is present.
                if (file != null && file.ContentLength > 0 && !string.IsNullOrEmpty(file.FileName))
                {
                    // The buffer size comes from ContentLength, and the whole file is read into
                    // memory with one Read call.
                    byte[] tempFileBytes = new byte[file.ContentLength];
                    file.InputStream.Read(tempFileBytes, 0, file.ContentLength);
                    model.file = tempFileBytes;
                }
                else
                    model.file = new byte[0];
                result = new AsociadosDal().PostAsociados(model, insurerId, idUser);
            }
            catch (Exception)
            {
                throw;
            }
            // The DAL result is turned into a bool: any positive count means success, and zero or
            // a negative value means failure.
            return (result>0?true: false);
        }

        public int PostUserAsociado(string mail, int idUser)
        {
            // El usuario del asociado es su correo; nadie conoce el password hasta que la liga de activacion lo asigna
            return new UserDal().AddUser(mail, Guid.NewGuid().ToString("N"), Insurance.Utils.RolType.Associate.ToString(), idUser);
        }

        public bool PutAsociados(AsociadosModel model, HttpPostedFileBase file,string fileOriginal, int idUser)
        {
            bool result = false;
            try
            {
                if (file != null && file.ContentLength > 0 && !string.IsNullOrEmpty(file.FileName))
                {
                    byte[] tempFileBytes = new byte[file.ContentLength];
                    file.InputStream.Read(tempFileBytes, 0, file.ContentLength);
                    model.file = tempFileBytes;
                }
                else
                {
                    // With no new upload, the current logo is kept by decoding model.image back to
                    // bytes. An empty string gives an empty array, and a value that is not Base64
                    // throws a FormatException.
                    model.file = Convert.FromBase64String(model.image);
                }

                result = new AsociadosDal().PutAsociados(model, idUser);
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        public AsociadosModel GetAsociadosListById(int idAsociado)
        {
            // Stays null when no row matches, so callers must check for null; if several rows come
            // back, the last one wins.
            AsociadosModel model = null;
            AsociadosDal broker = new AsociadosDal();
            DataTable dt;
            string cadenaConexion = GetConnectionString("ConnectionAsociados");
            dt = broker.GetAsociadosById(cadenaConexion, idAsociado);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                model = new AsociadosModel
                {
                    firstName = dt.Rows[i]["FIRST_NAME"].ToString(),
                    middleName = dt.Rows[i]["MIDDLE_NAME"].ToString(),
                    lastName = dt.Rows[i]["LAST_NAME"].ToString(),
                    Allrisk = dt.Rows[i]["TODO_RIEZGO"].ToString(),
                    celNextel = dt.Rows[i]["NEXTEL"].ToString(),
                    address = dt.Rows[i]["ADDRESS"].ToString(),
                    celPhone = dt.Rows[i]["CEL"].ToString(),
                    colony = dt.Rows[i]["COLONY"].ToString(),
                    Comission = dt.Rows[i]["COMMISSION"].ToString(),
                    company = dt.Rows[i]["COMPANY"].ToString(),
                    country = dt.Rows[i]["COUNTRY"].ToString(),
                    email = dt.Rows[i]["MAIL"].ToString(),
                    employment = dt.Rows[i]["RESPONSABLE"].ToString(),
                    enableSystem = dt.Rows[i]["EnableSystem"].ToString(),
                    lada = dt.Rows[i]["LADA_COMPANY"].ToString(),
                    city = dt.Rows[i]["CITY"].ToString(),
                    outNumber = dt.Rows[i]["OUT_NUMBER"].ToString(),
                    inNumbre = dt.Rows[i]["IN_NUMBER"].ToString(),
                    Percentage = dt.Rows[i]["PORCENTAJE"].ToString(),
                    phone = dt.Rows[i]["TEL"].ToString(),
                    phoneCompany = dt.Rows[i]["TEL_COMPANY"].ToString(),
                    PostalCode = dt.Rows[i]["CP"].ToString(),

                    Rto = dt.Rows[i]["ROT"].ToString(),
                    rtoRobo = dt.Rows[i]["ROT_ROBO"].ToString(),
                    otherMail = dt.Rows[i]["OTHER_MAIL"].ToString(),
                    state = dt.Rows[i]["STATE"].ToString(),
                    street = dt.Rows[i]["STREET"].ToString(),
                    vebsite = dt.Rows[i]["WEB_PAGE"].ToString(),
                    motherLastName= dt.Rows[i]["MOTHER_LAST_NAME"].ToString(),
                    rfc= dt.Rows[i]["RFC"].ToString(),
                    extCompany= dt.Rows[i]["EXTENSION_COMPANY"].ToString(),
                    turn= dt.Rows[i]["TURN"].ToString(),
                    id = int.Parse(dt.Rows[i]["RowId"].ToString()),
                    image = dt.Rows[i]["LOGO"] != DBNull.Value ? Convert.ToBase64String((byte[])dt.Rows[i]["LOGO"]) : "",
                    file = dt.Rows[i]["LOGO"] as byte[]
            };
            }
            return model;
        }

        /// <summary>
        /// Returns an empty string when the config has no connection strings or has none under the
        /// given name, so callers get "" rather than an exception.
        /// </summary>
        public string GetConnectionString(string pNombreConexión)
        {
            string valor = string.Empty;

            // Opens the root web.config again on each call.
            var rootWebConfig = WebConfigurationManager.OpenWebConfiguration("~");

            if (rootWebConfig.ConnectionStrings.ConnectionStrings.Count > 0)
            {
                ConnectionStringSettings connString2 = rootWebConfig.ConnectionStrings.ConnectionStrings[pNombreConexión];
                if (connString2 != null)
                    valor = connString2.ConnectionString;
            }
            return valor;
        }

        public MailDataModel GetMailUser(MailDataModel model)
        {
            model.adminEmail = Resources.ResourceMail.adminEmail;
            model.liga = "http://"+Resources.ResourceMail.baseUrl ?? "";
            model.PasswordAccount = Resources.ResourceMail.PasswordAccount;
            // int.Parse throws if the port resource is not a whole number.
            model.port = int.Parse( Resources.ResourceMail.port);
            model.server = Resources.ResourceMail.server;
            // The id is sent through Insurance.Utils.security.Encrip, so the caller must set
            // model.id before this call.
            model.idcifrado = Insurance.Utils.security.Encrip(model.id.ToString());
            return model;
        }
    }
}
