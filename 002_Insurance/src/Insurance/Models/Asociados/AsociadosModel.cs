/*
 * Defines the associate data passed between the associate screens and AsociadosDal. It holds a
 * flat AsociadosModel whose fields are forwarded positionally to the business layer, and a grouped
 * AsociadosDetailModel built from the address, company, contact and quota classes. It also holds a
 * wrapper for an uploaded file.
 */
using System.Collections.Generic;
using System.Web;

namespace Insurance.Models.Asociados
{
    /// <summary>
    /// Quota values held as floats. The flat AsociadosModel keeps Comission, Rto, Allrisk and
    /// Percentage as strings, which AsociadosDal forwards without conversion.
    /// </summary>
    public class AsociadosCuotas
    {
        public float comission { get; set; }
        public float stole { get; set; }
        public float rto { get; set; }
        public float allrisk { get; set; }
        public float percentage { get; set; }
    }
    public class AsociadosModel
    {

        /// <summary>
        /// Identifies the record for PutAsociados; PostAsociados does not read it.
        /// </summary>
        public int id { get; set; }

        public string firstName { get; set; }
        public string middleName { get; set; }
        public string lastName { get; set; }
        public string motherLastName { get; set; }
        public string rfc { get; set; }
        public string image { get; set; }
        public string enableSystem { get; set; }
        public string email { get; set; }
        public string otherMail { get; set; }
        public string celPhone { get; set; }
        public string celNextel { get; set; }
        public string phone { get; set; }
        public string employment { get; set; }
        public string phoneCompany { get; set; }
        public string extCompany { get; set; }
        public string lada { get; set; }
        public string vebsite { get; set; }
        public string turn { get; set; }
        public string Comission { get; set; }
        public float stole { get; set; }
        public string Rto { get; set; }
        public string Allrisk { get; set; }
        public string Percentage { get; set; }
        public string street { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string colony { get; set; }
        public string number { get; set; }
        public string PostalCode { get; set; }
        public string city { get; set; }
        public string outNumber { get; set; }
        public string inNumbre { get; set; }
        public string company { get; set; }
        public string rtoRobo { get; set; }
        public string address { get; set; }
        /// <summary>
        /// Raw bytes passed as the last data field on both insert and update.
        /// </summary>
        public byte[] file { get; set; }
        /// <summary>
        /// Insurer ids that PutAsociados sends with the update; PostAsociados takes its ids as a
        /// separate array instead.
        /// </summary>
        public int[] lstInsurance { get; set; }
        public List<Aseguradora.AseguradoraModel> lstInsurer { get; set; }
    }

    public class AsociadosDetailModel
    {
        public AsociadosModel general { get; set; }
        public Aseguradora.AsociadosAddress address { get; set; }
        public Aseguradora.AsociadosCompany company { get; set; }
        public Aseguradora.AsociadosContact contact { get; set; }
        public AsociadosCuotas cuotas { get; set; }
        public List<Aseguradora.AseguradoraModel> lstInsurer { get; set; }
    }

    public class ViewModel
    {
        /// <summary>
        /// Holds a file posted with the request, as System.Web's HttpPostedFileBase.
        /// </summary>
        public HttpPostedFileBase File { get; set; }
    }
}
