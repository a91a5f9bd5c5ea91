/*
 * Turns insurer rows from AseguradoraDal into AseguradoraModel objects for listing. Before an
 * insert or update, it loads an uploaded logo into bytes and parses an uploaded CSV into a
 * DataTable, then passes the model to the data layer. The methods share no state, and each one
 * creates its own AseguradoraDal. On update, if no CSV is uploaded, the stored CSV table is sent
 * back so the existing data stays the same.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Web;
using Insurance.Models.Aseguradora;
using Insurance.Utils;
using LumenWorks.Framework.IO.Csv;
using Resources;
using Insurance.Dal;
namespace Insurance.Bl.Aseguradora
{
    public class AseguradoraBl
    {

        /// <summary>
        /// Maps every row of the full insurer table. RowId must parse as an int or int.Parse
        /// throws. EnableSystem counts as active only when its text is exactly "1". A NULL LOGO or
        /// CSV becomes an empty array, not null.
        /// </summary>
        public List<AseguradoraModel> GetAseguradoraList()
        {
            var aseguradoraList = new List<AseguradoraModel>();
            var Dal = new AseguradoraDal();
            var insurers = Dal.GetAseguradoras();
            for (var i = 0; i < insurers.Rows.Count; i++)
            {
                aseguradoraList.Add(new AseguradoraModel
                {
                    name = insurers.Rows[i]["NAME"].ToString(),
                    code = insurers.Rows[i]["CODE"].ToString(),
                    email = insurers.Rows[i]["MAIL"].ToString(),
                    phone = insurers.Rows[i]["PHONE"].ToString(),
                    idInsurer = int.Parse(insurers.Rows[i]["RowId"].ToString()),
                    active = insurers.Rows[i]["EnableSystem"].ToString().Equals("1"),
                    file1 = insurers.Rows[i]["LOGO"] != DBNull.Value ? (byte[])insurers.Rows[i]["LOGO"] : new byte[0],
                    filecsvByte = insurers.Rows[i]["CSV"] != DBNull.Value ? (byte[])insurers.Rows[i]["CSV"] : new byte[0],
                });
            }
            return aseguradoraList;
        }

        /// <summary>
        /// Uses the same mapping as GetAseguradoraList, but filtered by associate id and without
        /// the CSV column, so filecsvByte stays null on these models.
        /// </summary>
        public List<AseguradoraModel> GetAseguradoraByAssociateList(int idAssociate)
        {
            var aseguradoraList = new List<AseguradoraModel>();
            var Dal = new AseguradoraDal();
            var insurers = Dal.GetAseguradorasByAssociate(idAssociate);
            for (var i = 0; i < insurers.Rows.Count; i++)
            {
                aseguradoraList.Add(new AseguradoraModel
                {
                    name = insurers.Rows[i]["NAME"].ToString(),
                    code = insurers.Rows[i]["CODE"].ToString(),
                    email = insurers.Rows[i]["MAIL"].ToString(),
                    phone = insurers.Rows[i]["PHONE"].ToString(),
                    idInsurer = int.Parse(insurers.Rows[i]["RowId"].ToString()),
                    active = insurers.Rows[i]["EnableSystem"].ToString().Equals("1"),
                    file1 = insurers.Rows[i]["LOGO"] != DBNull.Value ? (byte[])insurers.Rows[i]["LOGO"] : new byte[0],
                });
            }
            return aseguradoraList;
        }
        /// <summary>
        /// Builds a DataTable with a single row and one column per public property, typed by the
        /// property type and holding its value.
        /// </summary>
        public static DataTable ObjectToData(object o)
        {
            DataTable dt = new DataTable();
            DataRow dr = dt.NewRow();
            dt.Rows.Add(dr);

            o.GetType().GetProperties().ToList().ForEach(f =>
            {
                // Any property whose read or column add throws is skipped without notice, so the
                // table can end up with fewer columns than the object has properties.
                try
                {
                    f.GetValue(o, null);
                    dt.Columns.Add(f.Name, f.PropertyType);
                    dt.Rows[0][f.Name] = f.GetValue(o, null);
                }
                catch { }
            });

            return dt;
        }

        public bool PostAseguradora(AseguradoraModel model, HttpPostedFileBase file, HttpPostedFileBase filecsv, int idUser)
        {
            DataTable csvToDataTable = new DataTable();
            // The logo is copied only when a named, non-empty file arrives; otherwise model.file1
            // keeps whatever the caller set.
            if (file != null && file.ContentLength > 0 && !string.IsNullOrEmpty(file.FileName))
            {
                byte[] fileBytes = new byte[file.ContentLength];
                file.InputStream.Read(fileBytes, 0, file.ContentLength);
                file.InputStream.Close();
                model.file1 = fileBytes;
            }
            if (filecsv != null && filecsv.ContentLength > 0 && !string.IsNullOrEmpty(filecsv.FileName) )
            {
                if (filecsv != null && filecsv.ContentLength > 0)
                {
                    var reader = filecsv.InputStream;
                    // Rewinds the upload stream so parsing starts at its first byte even if it was
                    // read earlier.
                    reader.Position = 0;

                    

                    // The true argument makes CsvReader treat the first line as headers, which
                    // become the DataTable column names.
                    using (CsvReader csv = new CsvReader(new StreamReader(reader), true))
                    {
                        csvToDataTable.Load(csv);
                        model.filecsv = csvToDataTable;
                    }

                }
            }

            var Dal = new AseguradoraDal();
            // The role argument passed here is always Administrator.
            return Dal.PostAseguradoras(idUser, (int)RolType.Administrator, model);
        }

        public bool PutAseguradora(AseguradoraModel model,  HttpPostedFileBase filecsv, int idUser)
        {
            DataTable csvToDataTable = new DataTable();
            AseguradoraDal _aseguradoraDal = new AseguradoraDal();

            if (filecsv != null && filecsv.ContentLength > 0 && !string.IsNullOrEmpty(filecsv.FileName))
            {
                if (filecsv != null && filecsv.ContentLength > 0)
                {
                    var reader = filecsv.InputStream;
                    reader.Position = 0;


                    using (CsvReader csv = new CsvReader(new StreamReader(reader), true))
                    {
                        csvToDataTable.Load(csv);
                        model.filecsv = csvToDataTable;
                    }

                }
            } else { model.filecsv = _aseguradoraDal.GetCSVDatatableByIdInsurance(model.idInsurer); }

            var Dal = new AseguradoraDal();
            return Dal.PutAseguradoras(idUser, (int)RolType.Administrator, model);
        }
    }
}
