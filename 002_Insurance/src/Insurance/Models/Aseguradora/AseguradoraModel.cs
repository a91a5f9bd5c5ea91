/*
 * Plain data holders for insurer and associate details. AsociadosDetailModel combines the address,
 * company and contact groups defined here with the general associate data.
 */
using System.Data;

namespace Insurance.Models.Aseguradora
{
    public partial class AseguradoraModel
    {

        public string logoFile { get; set; }

    }
    public class AsociadosAddress
    {
        public string street { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string colony { get; set; }
        public string number { get; set; }
        /// <summary>
        /// Typed as int, so a postal code with a leading zero such as 01000 is held as 1000. The
        /// PostalCode on AsociadosModel is a string instead.
        /// </summary>
        public int postalCode { get; set; }
        public string municipalityOrDelegation { get; set; }
    }
    public class AsociadosCompany
    {
        public string nameCompany { get; set; }
        public string employment { get; set; }
        public string phoneCompany { get; set; }
        public string ext { get; set; }
        public string lada { get; set; }
        public string vebsite { get; set; }
        public string giro { get; set; }
    }
    public class AsociadosContact
    {
        public string email { get; set; }
        public string secondEmail { get; set; }
        public string celPhone { get; set; }
        public string celNextel { get; set; }
        public string phone { get; set; }
    }
}
