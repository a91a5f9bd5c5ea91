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

        public List<AseguradoraModel> GetAseguradoraList()
        {
            var asegudoraList = new List<AseguradoraModel>();
            var Dal = new AseguradoraDal();
            var users = Dal.GetAseguradoras();
            for (var i = 0; i < users.Rows.Count; i++)
            {
                asegudoraList.Add(new AseguradoraModel
                {
                    name = users.Rows[i]["NAME"].ToString(),
                    code = users.Rows[i]["CODE"].ToString(),
                    email = users.Rows[i]["MAIL"].ToString(),
                    phone = users.Rows[i]["PHONE"].ToString(),
                    idInsurer = int.Parse(users.Rows[i]["RowId"].ToString()),
                    active = users.Rows[i]["EnableSystem"].ToString().Equals("1"),
                    file1 = users.Rows[i]["LOGO"].GetType().GetProperties().Count() > 0 ? (byte[])users.Rows[i]["LOGO"] : new byte[0],
                    filecsvByte = users.Rows[i]["CSV"].GetType().GetProperties().Count() > 0 ? (byte[])users.Rows[i]["CSV"] : new byte[0],
                });
            }
            return asegudoraList;
        }

        public List<AseguradoraModel> GetAseguradoraByAssociateList(int idAssociate)
        {
            var asegudoraList = new List<AseguradoraModel>();
            var Dal = new AseguradoraDal();
            var users = Dal.GetAseguradorasByAssociate(idAssociate);
            for (var i = 0; i < users.Rows.Count; i++)
            {
                asegudoraList.Add(new AseguradoraModel
                {
                    name = users.Rows[i]["NAME"].ToString(),
                    code = users.Rows[i]["CODE"].ToString(),
                    email = users.Rows[i]["MAIL"].ToString(),
                    phone = users.Rows[i]["PHONE"].ToString(),
                    idInsurer = int.Parse(users.Rows[i]["RowId"].ToString()),
                    active = users.Rows[i]["EnableSystem"].ToString().Equals("1"),
                    file1 = users.Rows[i]["LOGO"].GetType().GetProperties().Count() > 0 ? (byte[])users.Rows[i]["LOGO"] : new byte[0],
                });
            }
            return asegudoraList;
        }
        public static DataTable ObjectToData(object o)
        {
            DataTable dt = new DataTable();
            DataRow dr = dt.NewRow();
            dt.Rows.Add(dr);

            o.GetType().GetProperties().ToList().ForEach(f =>
            {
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
            if (file != null && file.ContentLength > 0 && !string.IsNullOrEmpty(file.FileName))
            {
                var fileName = file.FileName;
                var contentType = file.ContentType;
                byte[] fileBytes = new byte[file.ContentLength];
                file.InputStream.Read(fileBytes, 0, Convert.ToInt32(file.ContentLength));
                file.InputStream.Close();
                model.file1 = fileBytes;
            }
            if (filecsv != null && filecsv.ContentLength > 0 && !string.IsNullOrEmpty(filecsv.FileName) )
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
            }

            var Dal = new AseguradoraDal();
            return Dal.PostAseguradoras(idUser, (int)(RolType.Administrator), model);
        }

        public bool PutAseguradora(AseguradoraModel model,  HttpPostedFileBase filecsv, int idUser)
        {
            var asegudoraList = new List<AseguradoraModel>();
            AseguradoraModel aseguradora = new AseguradoraModel();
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
            return Dal.PutAseguradoras(idUser, (int)(RolType.Administrator), model);
        }
    }
}
