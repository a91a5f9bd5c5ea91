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
        private string _Conection = string.Empty;
        private System.Data.DataTable _DataResult = new System.Data.DataTable();

        public AseguradoraDal()
        {
            _DataResult = new System.Data.DataTable();

            if (string.IsNullOrEmpty(_Conection))
            {
                _Conection = ConsultasSQL("ConnectionAsociados");
            }
        }

        public DataTable GetAseguradoras()
        {
            InsuranceBE.Insurers metodos = new InsuranceBE.Insurers();
            return metodos.QueryInsurer(_Conection);
        }

        public DataTable GetCSVDatatableByIdInsurance(int idInsurer)
        {
            InsuranceBE.Insurers metodos = new InsuranceBE.Insurers();
            return metodos.QueryCsvInsurer(_Conection, idInsurer);

        }

        public DataTable GetAseguradorasByAssociate(int idAssociate)
        {
            Associates protocol = new InsuranceBE.Associates();
            return protocol.QueryAssociateInsurer(_Conection, idAssociate);
        }

        public bool PostAseguradoras(int idUser, int appId, AseguradoraModel model)
        {
            InsuranceBE.Insurers protocol = new InsuranceBE.Insurers();
            int inserted = protocol.InsertViewInsurer(idUser, 1, _Conection, model.code, model.name, model.phone,model.email, model.file1, model.filecsvByte, model.filecsv);
            return inserted > 0 ? true : false;
        }

        public bool PutAseguradoras(int idUser, int appId, AseguradoraModel model)
        {
            InsuranceBE.Insurers protocol = new InsuranceBE.Insurers();
            return protocol.UpdateViewInsurer(model.idInsurer, 1,idUser, appId, _Conection, model.code, model.name, model.phone, model.email, model.file1, model.filecsvByte, model.filecsv);
        }

        public string ConsultasSQL(string pNombreConexión)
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
