/*
 * Carries certificate form data to CertificadosDal, which forwards nearly every field positionally
 * to the certificate insert and update calls. MailDataModel groups the values for a mail message.
 * Most values stay strings; only the start date, the hour and three amounts are converted, in the
 * data layer, so those fields must hold text that DateTime.Parse and float.Parse accept.
 */
namespace Insurance.Models.Certificados
{
    public class CertificateModel
    {
       /// <summary>
       /// Selects the record in PutCertificate; the insert does not read it.
       /// </summary>
       public int idCertificate { get; set; }
       //// GeneralState
        public string GeneralYO { get; set; }
        public string GeneralRFC { get; set; }
        public string GeneralCalle { get; set; }
        public string GeneralNInterior { get; set; }
        public string GeneralNExterior { get; set; }
        public string GeneralColonia { get; set; }
        public string GeneralPais { get; set; }
        public string GeneralEstado { get; set; }
        public string GeneralPoblacion { get; set; }
        public string GeneralCP { get; set; }
        /// Transport
        public string TransBl { get; set; }
        /// <summary>
        /// Parsed with DateTime.Parse on both insert and update, as TransHora is. Null or
        /// unreadable text throws before the database call.
        /// </summary>
        public string TransCoberApartir { get; set; }
        public string TransHora { get; set; }
        public string TransTypeLinea { get; set; }
        public string TransTipoVehiculo { get; set; }
        public string TransTipoNombreLineaTrans { get; set; }
        public string TransMarca { get; set; }
        public string TransModelo { get; set; }
        public string TransPlaca { get; set; }
        public string TransMotor { get; set; }
        public string TransSerie { get; set; }
        public string Trancolor { get; set; }
        public string TransChofer { get; set; }
        //// Coberturas
        public string CoberOrigenPais { get; set; }
        public string CoberOrigenEstado { get; set; }
        public string CoberOrigenMunicipio { get; set; }
        public string CoberDestPais { get; set; }
        public string CoberDestEstado { get; set; }
        public string CoberDestMunicipio { get; set; }
        public string CoberOtros { get; set; }
        public string CoberOtros2 { get; set; }
        /// <summary>
        /// Passed as a bool, with the free-text description sent as the next argument.
        /// </summary>
        public bool CoberSistemaSatelital { get; set; }
        public string CoberSistemaSatelitalDescription { get; set; }
        /// Valores
        public string ValorEMoneda { get; set; }
        public string ValorETotal { get; set; }
        /// <summary>
        /// Parsed with float.Parse on insert and update, so a value such as "2500.75" must be
        /// numeric in the current culture; null throws.
        /// </summary>
        public string ValorEPrima { get; set; }
        //static values 
        public int idAsociado { get; set; }
        public int idCliente { get; set; }
        public int idAseguradora { get; set; }
        public bool doubleembarque { get; set; }
        public bool amparaDobleContenedor { get; set; }
        public string medioTransporte { get; set; }
        public string tipoEmbarque { get; set; }
        public string Conten1Contenedor { get; set; }
        public string Conten1TipoContent { get; set; }
        public string Conten1Mercancia { get; set; }
        public string Conten1Grupo { get; set; }
        public string Conten1Descripcion { get; set; }
        public string Conten2Contenedor { get; set; }
        public string Conten2TipoContent { get; set; }
        public string Conten2Mercancia { get; set; }
        public string Conten2Grupo { get; set; }
        public string Conten2Descripcion { get; set; }
        public bool bienesUsuariosDesperdicioReconstruidos { get; set; }
        public bool ContinuadeViaje { get; set; }
        /// <summary>
        /// Both container amounts are parsed with float.Parse, so each must be filled even when
        /// amparaDobleContenedor is false; an empty string throws FormatException.
        /// </summary>
        public string ValorMercanciaCont2 { get; set; }
        public string ValorMercanciaCont1 { get; set; }
        public string CuotaComercial { get; set; }
        public string PrimanetaMercancia { get; set; }
        public string PrimanetaContenedor { get; set; }
        public string PrimanetaAgente { get; set; }
        public string DerechoCertificado { get; set; }
        /// <summary>
        /// Iva and both PrimaNetaCobrada fields are forwarded as text without conversion.
        /// </summary>
        public string Iva { get; set; }
        public string PrimaNetaCobrada { get; set; }
        public string  PrimaNetaCobrada2 { get; set; }
        public CertificateModal modelCertificateModal { get; set; }
      

    }

    /// <summary>
    /// Groups user, administrator and server details for a mail message; port is the only numeric
    /// field.
    /// </summary>
    public class MailDataModel
    {
        public int id { get; set; }
        public string nickName { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string adminEmail { get; set; }
        public string adminPhone { get; set; }
        public string idcifrado { get; set; }
        public string liga { get; set; }
        public string PasswordAccount { get; set; }
        public string server { get; set; }
        public int port { get; set;  }
    }
}
