/*
 * Maps client form data onto the InsuranceBE Clients insert and update calls, and exposes the
 * client lookups. All of them use the connection string that the constructor reads from the
 * ConnectionAsociados configuration entry. Insert and update share one positional argument layout
 * that must match the Clients signatures: a parsed associate id, a joined full name, the separate
 * name, address and contact fields, and finally the insurer id array.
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
    public class ClientesDal
    {
        private string _Conection = string.Empty;

        public ClientesDal()
        {
            if (string.IsNullOrEmpty(_Conection))
            {
                _Conection = GetConnectionString("ConnectionAsociados");
            }
        }

        /// <summary>
        /// int.Parse(model.idAssociate) runs before the insert. It throws FormatException for text
        /// such as "" or "abc" and ArgumentNullException for null, so no client is written. The
        /// full name puts secodLastName second: Ana, Sofía, López and Ruiz become "Ana Sofía López
        /// Ruiz", and a null part leaves two spaces side by side.
        /// </summary>
        public int PostClientes(ClientModel model, int idUser,int [] insurerId)
        {
            InsuranceBE.Clients clients = new InsuranceBE.Clients();
            return clients.InsertViewClient(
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

        /// <summary>
        /// Uses the same argument layout as PostClientes, with model.id first as the record to
        /// update and literal 1 values around idUser. The integer result of UpdateViewClient is
        /// returned unchanged.
        /// </summary>
        public int PutClientes(ClientModel model, int idUser, int[] insurerId)
        {
            InsuranceBE.Clients clients = new InsuranceBE.Clients();
            return clients.UpdateViewClient(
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

        /// <summary>
        /// The idAsociado argument is passed to QueryClientId as the id to look up.
        /// </summary>
        public DataTable GetClientById(int idAsociado)
        {
            InsuranceBE.Clients clients = new InsuranceBE.Clients();
            return clients.QueryClientId(_Conection, idAsociado);
        }

        public DataTable GetClientByAsociado(int idAssociate)
        {
            InsuranceBE.Clients clients = new InsuranceBE.Clients();
            return clients.QueryViewClientsByuserAssociateId(_Conection, idAssociate);
           
        }

        /// <summary>
        /// Returns the insurer rows for idClient from QueryViewClientInsuranceId.
        /// </summary>
        public DataTable GetClientInsurance(int idClient)
        {
            InsuranceBE.Clients clients = new InsuranceBE.Clients();
            return clients.QueryViewClientInsuranceId(_Conection, idClient);
        }

        /// <summary>
        /// Returns string.Empty when the application-root web configuration holds no connection
        /// strings or no entry with this name.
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
