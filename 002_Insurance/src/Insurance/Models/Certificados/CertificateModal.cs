/*
 * Plain data carriers for certificates: id and name pairs for associates, clients and insurers, a
 * list row for one certificate, and the flat set of text fields for a certificate's PDF. They hold
 * no logic, so callers depend only on the property names and types.
 */
using System;
using System.Collections.Generic;

namespace Insurance.Models.Certificados
{
    public class CertificateModal
    {
        public List<Associate> Associate { get; set; }
    }

    public class Associate
    {
        /// <summary>
        /// This id is an int here, while ClientModel.idAssociate is a string, so code moving
        /// between the two has to convert it.
        /// </summary>
        public int idAssociate { get; set; }
        public string NameAssociate { get; set; }
    }

    public class Client
    {
        public int idClient { get; set; }
        public string NameClient { get; set; }
    }

    public class Insurer
    {
        public int idInsurer { get; set; }
        public string NameInsurer { get; set; }
    }

    public class CertificadosModel
    {
        public int id { get; set; }
        public string folio { get; set; }
        public int status { get; set; }
        /// <summary>
        /// A row whose date is never set keeps DateTime.MinValue, because DateTime cannot be null.
        /// </summary>
        public DateTime date { get; set; }
        public string beneficiary { get; set; }
        public string associate { get; set; }
        public string insurance { get; set; }
        public string medium { get; set; }
        public string origin { get; set; }
        public string destiny { get; set; }
        /// <summary>
        /// float keeps about seven significant digits, so an amount of 1234567.89 is stored as
        /// 1234567.875.
        /// </summary>
        public float shipment { get; set; }
        public float primaTotal { get; set; }
    }

    /// <summary>
    /// Every field except action is text, including amounts, dates and hours. Whoever fills it does
    /// all formatting, and nothing here checks what a field holds.
    /// </summary>
    public class CertificateModelPdf
    {
        public bool action { get; set; }
        public string Poliza { get; set; }
        public string Folio { get; set; }
        public string Asegurado { get; set; }
        public string Beneficiario { get; set; }
        public string YO { get; set; }
        public string Rfc { get; set; }
        public string Calle { get; set; }
        public string OutNumber { get; set; }
        public string ExtNumber { get; set; }
        public string Colony { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string CP { get; set; }
        public string GuiaEmbarque { get; set; }
        public string CoberturaApartir { get; set; }
        public string CoberturaHra { get; set; }
        public string MedioTransporte { get; set; }
        public string TipoLineaTransportista { get; set; }
        public string Embarque { get; set; }
        public string TipoEmbarque { get; set; }
        public string NomberLineaTransportista { get; set; }
        public string Marca { get; set; }
        public string Modelo { get; set; }
        public string Placas { get; set; }
        public string Motor { get; set; }
        public string serie { get; set; }
        public string color { get; set; }
        public string NombreChofer { get; set; }
        public string ContinuacionViaje { get; set; }
        public string OrigenPais { get; set; }
        public string OrigenEstado { get; set; }
        public string OrigenPoblacion { get; set; }
        public string DestinoPais { get; set; }
        public string DestinoEstado { get; set; }
        public string DestinoPoblacion { get; set; }
        public string DescripcionMercancia { get; set; }
        public string TipoEmpaque { get; set; }
        public string ValorTotalEmbarque { get; set; }
        public string Moneda { get; set; }
        public string NumRemolques { get; set; }
        public string Contenedor1 { get; set; }
        public string Contenedor2 { get; set; }
        public string Observaciones { get; set; }
        public string DateLastUpdate { get; set; }
    }
}
