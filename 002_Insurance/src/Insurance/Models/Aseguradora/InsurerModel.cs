/*
 * Carries one insurer between the business layer and views: identity and contact fields, an active
 * flag, logo bytes with length-limited name, extension and type strings, and the CSV data in two
 * forms.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Web;
using Resources;

namespace Insurance.Models.Aseguradora
{
    public partial class AseguradoraModel
    {
        public int idInsurer { get; set; }
        public string name { get; set; }
        public string code { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string contractType { get; set; }
        public Boolean active { get; set; }
        public int numberOfVehicles { get; set; }


        [StringLength(30)]
        public string file1name { get; set; }
        [StringLength(4)]
        public string file1Extension { get; set; }
        [StringLength(100)]
        public string file1Type { get; set; }

        public byte[] file1 { get; set; }

        /// <summary>
        /// Set when an uploaded CSV is parsed or the stored table is reloaded for an update.
        /// </summary>
        public DataTable filecsv { get; set; }

        /// <summary>
        /// Raw CSV bytes, filled only by the full insurer list.
        /// </summary>
        public byte[] filecsvByte { get; set; }
    }
}
