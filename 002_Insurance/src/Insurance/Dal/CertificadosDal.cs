/*
 * Serves the certificate screens. It reads associates, clients and their insurers, reads and
 * changes certificates, and records or fetches a certificate's PDF data, each through a new
 * InsuranceBE object given the connection string loaded in the constructor. Several read methods
 * also store their result in the shared _DataResult field, so the last table stays on the instance
 * until the next such call replaces it. Insert and update convert the model's date and amount
 * strings with DateTime.Parse and float.Parse before calling the business layer, so a model that
 * fails to parse never reaches the database call.
 */
using System;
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
    public class CertificadosDal
    {
        private string _Conection = string.Empty;
        /// <summary>
        /// Instance state written by UpdateCertificate, GetAssociateByAdmin, GetClientsByAssociate,
        /// GetClientInsurer and GetCertificados. Each of these calls replaces the previous table.
        /// </summary>
        private System.Data.DataTable _DataResult = new System.Data.DataTable();

        /// <summary>
        /// Starts _DataResult as an empty table and then loads the connection string. _Conection is
        /// always empty at this point, so the lookup always runs.
        /// </summary>
        public CertificadosDal()
        {
            _DataResult = new System.Data.DataTable();
            if (string.IsNullOrEmpty(_Conection))
            {
                _Conection = GetConnectionString("ConnectionAsociados");
            }
        }

        /// <summary>
        /// Records PDF data for idCertificate on behalf of idUser, with the literal 1 in the second
        /// slot. It returns the integer result of InsertViewPdfCertificate unchanged.
        /// </summary>
        public int InsertPdf(int idUser, int idCertificate)
        {
            PdfCertificates pdfCertificates = new InsuranceBE.PdfCertificates();
            return pdfCertificates.InsertViewPdfCertificate(idUser, 1, _Conection, idCertificate);
        }

        /// <summary>
        /// Passes the new status to QueryCertificateStatus and reports true whenever a table comes
        /// back, even an empty one; only a null result gives false. The catch block rethrows with
        /// throw;, so any exception reaches the caller with its original stack trace.
        /// </summary>
        public bool UpdateCertificate(int idCertificate, int status)
        {
            _DataResult = new System.Data.DataTable();
            InsuranceBE.Certificates certificates = new InsuranceBE.Certificates();
            try
            {
                _DataResult = certificates.QueryCertificateStatus(idCertificate, _Conection, status);
            }
            catch (Exception)
            {
                throw;
            }


            return _DataResult == null ? false : true;
        }

        /// <summary>
        /// Runs the same query as GetAssociateByAdminRol, but also keeps the table in _DataResult.
        /// </summary>
        public DataTable GetAssociateByAdmin()
        {
            InsuranceBE.Associates associates = new InsuranceBE.Associates();
            _DataResult = associates.QueryAssociate(_Conection);
            return _DataResult;
        }

        public DataTable GetAssociateByAdminRol()
        {
            InsuranceBE.Associates associates = new InsuranceBE.Associates();
            return associates.QueryAssociate(_Conection);
        }

        public DataTable GetClientsByAssociate(int associateId)
        {
            InsuranceBE.Clients clients = new InsuranceBE.Clients();
            _DataResult = clients.QueryClient(_Conection, associateId);
            return _DataResult;
        }
        public DataTable GetClientInsurer(int clientId)
        {
            InsuranceBE.Clients clients = new InsuranceBE.Clients();
            _DataResult = clients.QueryClientInsurer(_Conection, clientId);
            return _DataResult;
        }

        /// <summary>
        /// Resets _DataResult first, then replaces it with the certificates for clientId. If the
        /// query throws, the exception is rethrown and _DataResult is left as the new empty table.
        /// </summary>
        public DataTable GetCertificados(int clientId)
        {
            _DataResult = new System.Data.DataTable();
            InsuranceBE.Certificates certificates = new InsuranceBE.Certificates();
            try
            {
                _DataResult = certificates.QueryCertificates(_Conection, clientId);
            }
            catch (Exception)
            {
                throw;
            }
            return _DataResult;
        }

        public DataTable GetCertificadosById(int idCertificate)
        {
            InsuranceBE.Certificates certificates = new InsuranceBE.Certificates();
            return certificates.QueryCertificatesById(_Conection, idCertificate);
        }

        /// <summary>
        /// Returns the whole DataSet from QueryViewAssociateInsurerByuserAssociateId, unlike
        /// AsociadosDal.GetAsociadosById, which picks out one table.
        /// </summary>
        public DataSet GetAssociate(int idUser)
        {
            InsuranceBE.Associates associates = new InsuranceBE.Associates();
            return associates.QueryViewAssociateInsurerByuserAssociateId(_Conection, idUser);
        }

        /// <summary>
        /// Uses the same QueryViewClientsByuserAssociateId call as ClientesDal.GetClientByAsociado.
        /// </summary>
        public DataTable Getclient(int associateId)
        {
            InsuranceBE.Clients clients = new InsuranceBE.Clients();
            return clients.QueryViewClientsByuserAssociateId(_Conection, associateId);
        }




        /// <summary>
        /// Looks up the named entry in the root web configuration and gives string.Empty when that
        /// entry is absent.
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

        /// <summary>
        /// Arguments are evaluated left to right before InsertCertificate runs. DateTime.Parse on
        /// TransCoberApartir or TransHora, and float.Parse on ValorMercanciaCont1,
        /// ValorMercanciaCont2 or ValorEPrima, throw FormatException for text they cannot read and
        /// ArgumentNullException for null, and then nothing is inserted. Both parsers use the
        /// current culture, so "1500.50" yields 1500.5 where the decimal separator is a period.
        /// </summary>
        public int PostCertificate(CertificateModel model, int idUser)
        {
            InsuranceBE.Certificates certificates = new InsuranceBE.Certificates();
            

            // The positional order must match the InsertCertificate signature exactly. Iva,
            // PrimaNetaCobrada and PrimaNetaCobrada2 pass through as strings; only the three
            // amount fields are converted. The final literal 1 fills the last slot.
            return certificates.InsertCertificate(
                idUser,
                1,
                _Conection,
                model.idAsociado,
                model.idAseguradora,
                 model.idCliente,
                model.GeneralColonia,
                model.GeneralYO,
                model.GeneralEstado,
                model.GeneralRFC,
                model.GeneralPoblacion,
                model.GeneralCalle,
                model.GeneralPais,
                model.GeneralNInterior,
               model.GeneralNExterior,
                model.GeneralCP,
                model.TransTipoNombreLineaTrans,
                model.TransModelo,
                model.TransTypeLinea,
                model.TransPlaca,
                model.TransChofer,
                model.TransMotor,
                model.TransTipoVehiculo,
                model.TransSerie,
                model.TransMarca,
                model.Trancolor,
                model.TransBl,
                 DateTime.Parse(model.TransCoberApartir),
                DateTime.Parse(model.TransHora),
                model.doubleembarque,
                model.amparaDobleContenedor,
                model.Conten1Contenedor,
                model.Conten1TipoContent,
                model.Conten1Mercancia,
                model.Conten1Grupo,
                model.Conten1Descripcion,
                model.Conten2Contenedor,
                model.Conten2TipoContent,
                model.Conten2Mercancia,
                model.Conten2Grupo,
                model.Conten2Descripcion,
                model.medioTransporte,
                model.tipoEmbarque,
                model.bienesUsuariosDesperdicioReconstruidos,
                model.ContinuadeViaje,
                model.CoberOrigenPais,
                model.CoberOrigenEstado,
                model.CoberOrigenMunicipio,
                model.CoberDestPais,
                model.CoberDestEstado,
                model.CoberDestMunicipio,
                model.CoberOtros,
                model.CoberOtros2,
                model.CoberSistemaSatelital,
                model.CoberSistemaSatelitalDescription,
                model.ValorEMoneda,
               float.Parse( model.ValorMercanciaCont1),
                 float.Parse(model.ValorMercanciaCont2),
                model.Iva,
                float.Parse(model.ValorEPrima),
                model.PrimaNetaCobrada,
                model.PrimaNetaCobrada2,
                1
              
                );

        }

        /// <summary>
        /// Sends the same field list as PostCertificate, with the same parsing and the same
        /// exceptions. model.idCertificate leads as the record to change, with literal 1 values
        /// around idUser. The bool result comes straight from UpdateCertificate.
        /// </summary>
        public bool PutCertificate(CertificateModel model, int idUser)
        {
            InsuranceBE.Certificates certificates = new InsuranceBE.Certificates();
            return certificates.UpdateCertificate(
                model.idCertificate,
                1,
                idUser,
                1,
                _Conection,
                model.idAsociado,
                model.idAseguradora,
                model.idCliente,
                model.GeneralColonia,
                model.GeneralYO,
                model.GeneralEstado,
                model.GeneralRFC,
                model.GeneralPoblacion,
                model.GeneralCalle,
                model.GeneralPais,
                model.GeneralNInterior,
                model.GeneralNExterior,
                model.GeneralCP,
                model.TransTipoNombreLineaTrans,
                model.TransModelo,
                model.TransTypeLinea,
                model.TransPlaca,
                model.TransChofer,
                model.TransMotor,
                model.TransTipoVehiculo,
                model.TransSerie,
                model.TransMarca,
                model.Trancolor,
                model.TransBl,
                DateTime.Parse(model.TransCoberApartir),
                DateTime.Parse(model.TransHora),
                model.doubleembarque,
                model.amparaDobleContenedor,
                model.Conten1Contenedor,
                model.Conten1TipoContent,
                model.Conten1Mercancia,
                model.Conten1Grupo,
                model.Conten1Descripcion,
                model.Conten2Contenedor,
                model.Conten2TipoContent,
                model.Conten2Mercancia,
                model.Conten2Grupo,
                model.Conten2Descripcion,
                model.medioTransporte,
                model.tipoEmbarque,
                model.bienesUsuariosDesperdicioReconstruidos,
                model.ContinuadeViaje,
                model.CoberOrigenPais,
                model.CoberOrigenEstado,
                model.CoberOrigenMunicipio,
                model.CoberDestPais,
                model.CoberDestEstado,
                model.CoberDestMunicipio,
                model.CoberOtros,
                model.CoberOtros2,
                model.CoberSistemaSatelital,
                model.CoberSistemaSatelitalDescription,
                model.ValorEMoneda,
               float.Parse(model.ValorMercanciaCont1),
                 float.Parse(model.ValorMercanciaCont2),
                model.Iva,
                float.Parse(model.ValorEPrima),
                model.PrimaNetaCobrada,
                model.PrimaNetaCobrada2,
                1
                );
        }

        /// <summary>
        /// Fetches the stored PDF data for a certificate through QueryPdfCertificate.
        /// </summary>
        public DataTable PreViewpdf(int idCertificate)
        {
            InsuranceBE.PdfCertificates pdfCertificates = new InsuranceBE.PdfCertificates();
            return pdfCertificates.QueryPdfCertificate(_Conection, idCertificate);
        }
    }
}
