/*
 * Maps associate form data onto the InsuranceBE Associates insert and update calls, and exposes
 * the associate queries. The read methods use the connString their caller passes in, while insert
 * and update use the _Conection value that the constructor loads from the ConnectionAsociados
 * configuration entry. Insert and update both rebuild two display names from the name parts. They
 * forward every other model field in a fixed positional order that must match the Associates
 * method signatures.
 */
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
        /// <summary>
        /// Empty until the constructor fills it. The field initializer runs before the constructor
        /// body, so the configuration lookup always happens.
        /// </summary>
        private string _Conection = string.Empty;

        public AsociadosDal()
        {
            if (string.IsNullOrEmpty(_Conection))
            {
                _Conection = GetConnectionString("ConnectionAsociados");
            }
        }

        public DataTable GetAsociateInsurance(string connString, int idAsociado)
        {
            Associates associates = new InsuranceBE.Associates();
            return associates.QueryViewAssociateInsuranceId(connString, idAsociado);
        }

        public DataTable GetAsociados(string connString)
        {
            Associates associates = new InsuranceBE.Associates();
            return associates.QueryAssociate(connString);
        }
        /// <summary>
        /// QueryViewAssociateInsurer returns a DataSet, and only its table named ASSOCIATE is
        /// passed back. The DataSet string indexer gives null when no table has that name.
        /// </summary>
        public DataTable GetAsociadosById(string connString, int idAsociado)
        {
            Associates associates = new InsuranceBE.Associates();
            var dataSet = associates.QueryViewAssociateInsurer(connString, idAsociado);
            return dataSet.Tables["ASSOCIATE"];
        }
        /// <summary>
        /// The first name argument joins all four name parts with spaces: Ana, María, López and
        /// Ruiz give "Ana María López Ruiz", and a null part becomes empty, leaving a double space.
        /// The third name argument joins only first and last name, giving "Ana López". insurerId is
        /// forwarded as the insurer list for the new associate, and the Associates result is
        /// returned as is.
        /// </summary>
        public int PostAsociados(AsociadosModel model, int[] insurerId, int idUser)
        {
            Associates associates = new InsuranceBE.Associates();
            return associates.InsertViewAssociate(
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

        /// <summary>
        /// Builds the same two name strings as PostAsociados. It takes the insurer ids from
        /// model.lstInsurance rather than a separate argument. The record is chosen by model.id,
        /// and literal 1 values fill the slots on either side of idUser.
        /// </summary>
        public bool PutAsociados(AsociadosModel model, int idUser)
        {
            Associates associates = new InsuranceBE.Associates();
            return associates.UpdateViewAssociate(model.id, 1,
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

        /// <summary>
        /// Returns string.Empty when the root web configuration has no connection strings or none
        /// with this name.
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
