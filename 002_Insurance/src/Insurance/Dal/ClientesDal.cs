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
    public class ClientesDal
    {
        private string _Conection = string.Empty;
        private System.Data.DataTable _DataResult = new System.Data.DataTable();

        public ClientesDal()
        {
            _DataResult = new System.Data.DataTable();

            if (string.IsNullOrEmpty(_Conection))
            {
                _Conection = ConsultasSQL("ConnectionAsociados");
            }
        }

        public int PostClientes(ClientModel model, int idUser,int [] insurerId)
        {
            InsuranceBE.Clients protocol = new InsuranceBE.Clients();
            return protocol.InsertViewClient(
                idUser,
                1,
                _Conection,
                int.Parse(model.idAssociate),
                model.firstName + ' ' + model.secodLastName + ' ' + model.lastName + ' ' + model.motherLastName,
                model.firstName,
                model.secodLastName,
                model.lastName,
                model.motherLastName,
                model.rfc,
                model.address,
                model.postalCode,
                model.country,
                model.state,
                model.colony,
                model.outNumber,
                model.inNumbre,
                model.email,
                model.otherMail,
                model.phone,
                model.ext,
                model.webSite,
                model.rto,
                model.rtoRobo,
                model.allrisk,
                model.percentage,
                model.street,
                insurerId);
        }

        public int PutClientes(ClientModel model, int idUser, int[] insurerId)
        {
            InsuranceBE.Clients protocol = new InsuranceBE.Clients();
            return protocol.UpdateViewClient(
                model.id,
                1,
                idUser,
                1,
                 _Conection,
                int.Parse(model.idAssociate),
                model.firstName + ' ' + model.secodLastName + ' ' + model.lastName + ' ' + model.motherLastName,
                model.firstName,
                model.secodLastName,
                model.lastName,
                model.motherLastName,
                model.rfc,
                model.address,
                model.postalCode,
                model.country,
                model.state,
                model.colony,
                model.outNumber,
                model.inNumbre,
                model.email,
                model.otherMail,
                model.phone,
                model.ext,
                model.webSite,
                model.rto,
                model.rtoRobo,
                model.allrisk,
                model.percentage,
                model.street,
                insurerId);
        }

        public DataTable GetClientById(int idAsociado)
        {
            InsuranceBE.Clients protocol = new InsuranceBE.Clients();
            return protocol.QueryClientId(_Conection, idAsociado);
        }

        public DataTable GetClientByAsociado(int idAssociate)
        {
            InsuranceBE.Clients protocol = new InsuranceBE.Clients();
            return protocol.QueryViewClientsByuserAssociateId(_Conection, idAssociate);
           
        }

        public DataTable GetClientInsurance(int idClient)
        {
            InsuranceBE.Clients protocol = new InsuranceBE.Clients();
            return protocol.QueryViewClientInsuranceId(_Conection, idClient);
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
