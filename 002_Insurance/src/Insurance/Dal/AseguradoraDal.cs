/*
 * Wraps the InsuranceBE insurer and associate calls for insurer records. Each method creates a new
 * business-entity object and passes it the connection string that the constructor reads once from
 * the ConnectionAsociados entry of the web configuration. Results come back unchanged, except for
 * the insert, which turns a row count into a bool.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Web.Configuration;
using InsuranceBE;
using Insurance.Models.Aseguradora;
using Insurance.Models.Certificados;
using Insurance.Models.Clientes;

namespace Insurance.Dal
{
    public class AseguradoraDal
    {
        /// <summary>
        /// Starts empty, so the constructor's IsNullOrEmpty check always passes and the lookup runs
        /// for every new instance. It stays empty if the configuration has no matching entry.
        /// </summary>
        private string _Conection = string.Empty;

        public AseguradoraDal()
        {
            if (string.IsNullOrEmpty(_Conection))
            {
                _Conection = GetConnectionString("ConnectionAsociados");
            }
        }

        public DataTable GetAseguradoras()
        {
            InsuranceBE.Insurers insurers = new InsuranceBE.Insurers();
            return insurers.QueryInsurer(_Conection);
        }

        public DataTable GetCSVDatatableByIdInsurance(int idInsurer)
        {
            InsuranceBE.Insurers insurers = new InsuranceBE.Insurers();
            return insurers.QueryCsvInsurer(_Conection, idInsurer);

        }

        public DataTable GetAseguradorasByAssociate(int idAssociate)
        {
            Associates associates = new InsuranceBE.Associates();
            return associates.QueryAssociateInsurer(_Conection, idAssociate);
        }

        /// <summary>
        /// Reports success when InsertViewInsurer returns a positive count: 1 gives true, and 0 or
        /// less gives false. The second argument is always the literal 1.
        /// </summary>
        public bool PostAseguradoras(int idUser, int appId, AseguradoraModel model)
        {
            InsuranceBE.Insurers insurers = new InsuranceBE.Insurers();
            int inserted = insurers.InsertViewInsurer(idUser, 1, _Conection, model.code, model.name, model.phone,model.email, model.file1, model.filecsvByte, model.filecsv);
            return inserted > 0 ? true : false;
        }

        public bool PutAseguradoras(int idUser, int appId, AseguradoraModel model)
        {
            InsuranceBE.Insurers insurers = new InsuranceBE.Insurers();
            return insurers.UpdateViewInsurer(model.idInsurer, 1,idUser, appId, _Conection, model.code, model.name, model.phone, model.email, model.file1, model.filecsvByte, model.filecsv);
        }

        /// <summary>
        /// Opens the configuration at the application root. It returns string.Empty when the
        /// configuration holds no connection strings or none named pNombreConexión, so callers get
        /// an empty string rather than an exception.
        /// </summary>
        public string GetConnectionString(string pNombreConexión)
        {
            string cadenaConexion = string.Empty;
            System.Configuration.Configuration oConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");
            if (oConfig.ConnectionStrings.ConnectionStrings.Count > 0)
            {
                var connectionString = oConfig.ConnectionStrings.ConnectionStrings[pNombreConexión];
                if (connectionString != null) cadenaConexion = connectionString.ConnectionString;
            }
            return cadenaConexion;
        }
    }
}
