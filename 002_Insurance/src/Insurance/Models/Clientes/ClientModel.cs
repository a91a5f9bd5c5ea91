/*
 * Carries one client's data between the client form, ClientesController and ClientesBl, with no
 * logic of its own.
 */
namespace Insurance.Models.Clientes
{
    public class ClientModel
    {
        /// <summary>
        /// id is 0 for a new client. An edit uses it to load the stored client and check that
        /// client's associate.
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// idAssociate is text and is passed as it stands to IsAssociateOfSession.
        /// </summary>
        public string idAssociate { get; set; }
        public string firstName { get; set; }
        public string secodLastName { get; set; }
        public string lastName { get; set; }
        public string motherLastName { get; set; }
        public string rfc { get; set; }
        public string address { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string street { get; set; }
        public string colony { get; set; }
        public string outNumber { get; set; }
        public string inNumbre { get; set; }
        public string email { get; set; }
        public string otherMail { get; set; }
        public string phone { get; set; }
        public string ext { get; set; }
        public string webSite { get; set; }
        public string rto { get; set; }
        public string rtoRobo { get; set; }
        public string allrisk { get; set; }
        public string percentage { get; set; }
    }
}
