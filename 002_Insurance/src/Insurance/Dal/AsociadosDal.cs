using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Insurance.Models.Asociados;
using System.Web.Configuration;
using InsuranceBE;

namespace Insurance.Dal
{
    public class AsociadosDal
    {
        private string _Conection = string.Empty;
        private System.Data.DataTable _DataResult = new System.Data.DataTable();

        public AsociadosDal()
        {
            _DataResult = new System.Data.DataTable();

            if (string.IsNullOrEmpty(_Conection))
            {
                _Conection = ConsultasSQL("ConnectionAsociados");
            }
        }

        public DataTable GetAsociateInsurance(string connString, int idAsociado)
        {
            Associates protocol = new InsuranceBE.Associates();
            return protocol.QueryViewAssociateInsuranceId(connString, idAsociado);
        }

        public DataTable GetAsociados(string connString)
        {
            Associates protocol = new InsuranceBE.Associates();
            return protocol.QueryAssociate(connString);
        }
        public DataTable GetAsociadosById(string connString, int idAsociado)
        {
            Associates protocol = new InsuranceBE.Associates();
            var dataSet = protocol.QueryViewAssociateInsurer(connString, idAsociado);
            return dataSet.Tables["ASSOCIATE"];
        }
        public int PostAsociados(AsociadosModel model, int[] insurerId, int idUser)
        {
            Associates protocol = new InsuranceBE.Associates();
            return protocol.InsertViewAssociate(
                idUser,
                1,
                _Conection,
                model.firstName + ' ' + model.middleName + ' ' + model.lastName + ' ' + model.motherLastName,
                model.firstName,
                model.middleName,
                model.firstName + ' ' + model.lastName,
                model.lastName,
                model.motherLastName,
                model.rfc,
                model.email,
                model.celPhone,
                model.phone,
                model.otherMail,
                model.celNextel,
                model.address,
                model.country,
                model.PostalCode,
                model.state,
                model.city,
                model.colony,
                model.street,
                model.outNumber,
                model.inNumbre,
                model.company,
                model.employment,
                model.phoneCompany,
                model.lada,
                model.extCompany,
                model.vebsite,
                model.turn,
                model.Comission,
                model.Rto,
                model.rtoRobo,
                model.Allrisk,
                model.Percentage,
                model.file,
                insurerId);
        }

        public bool PutAsociados(AsociadosModel model, int idUser)
        {
            Associates protocol = new InsuranceBE.Associates();
            return protocol.UpdateViewAssociate(model.id, 1,
                idUser,
                1,
                _Conection,
                model.firstName + ' ' + model.middleName + ' ' + model.lastName + ' ' + model.motherLastName,
                model.firstName,
                model.middleName,
                model.firstName + ' ' + model.lastName,
                model.lastName,
                model.motherLastName,
                model.rfc,
                model.email,
                model.celPhone,
                model.phone,
                model.otherMail,
                model.celNextel,
                model.address,
                model.country,
                model.PostalCode,
                model.state,
                model.city,
                model.colony,
                model.street,
                model.outNumber,
                model.inNumbre,
                model.company,
                model.employment,
                model.phoneCompany,
                model.lada,
                model.extCompany,
                model.vebsite,
                model.turn,
                model.Comission,
                model.Rto,
                model.rtoRobo,
                model.Allrisk,
                model.Percentage,
                model.file,
                model.lstInsurance);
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
