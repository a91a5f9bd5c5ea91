/*
 * Serves the administrator screens for insurers: a list page, partial forms for adding and
 * editing, and two JSON endpoints that save a new or edited insurer. The save actions gather form
 * fields and uploaded files into an AseguradoraModel and hand it to AseguradoraBl. They answer
 * with finalizado and mensaje, turning any exception inside the try into false plus the generic
 * error message. Both save actions read the acting user from Session["idUser"] before their try
 * block, so a missing entry fails the request instead of giving the JSON reply. Uploaded CSV files
 * stay in ~/Files only long enough to be read into bytes.
 */
using Insurance.Bl.Aseguradora;
using Insurance.Bl.Asociados;
using Insurance.Models.Aseguradora;
using Insurance.Models.Asociados;
using Insurance.Utils;
using Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace Insurance.Controllers.Aseguradora
{
    /// <summary>
    /// Every action here is declared under AuthorizeSession for RolType.Administrator.
    /// </summary>
    [AuthorizeSession(RolType.Administrator)]
    public class AseguradoraController : Controller
    {
        /// <summary>
        /// Exceptions from AseguradoraBl are rethrown, so a failed list load ends the request
        /// instead of showing an empty view.
        /// </summary>
        public ActionResult Aseguradora()
        {

            var lstAseguradora = new List<AseguradoraModel>();
            try
            {
                // Obtenemos lista de aseguradora
                var bl = new AseguradoraBl();
                lstAseguradora = bl.GetAseguradoraList();
            }
            catch (Exception)
            {
                throw;
            }

            return View(lstAseguradora);
        }

        [HttpPost]
        public ActionResult PostAseguradora()
        {
            var lstAsociado = new List<AsociadosModel>();
            try
            {
                //Obtenemos lista de asociados
                var bl = new AsociadosBl();
                lstAsociado = bl.GetAsociadosList();
            }
            catch (Exception)
            {

                throw;
            }

            return PartialView("_PostAseguradora", lstAsociado);
        }

        [HttpPost]
        public ActionResult PutAseguradora(int id)
        {
            var lstAseguradora = new List<AseguradoraModel>();
            var model = new AseguradoraModel();

            // Obtenemos todas las aseguradoras
            var bl = new AseguradoraBl();
            lstAseguradora = bl.GetAseguradoraList();
            //Obtenermos la aseguradora que se quiere editar
            model = lstAseguradora.Find(x => x.idInsurer.Equals(id));

            return PartialView("_PutAseguradora", model);
        }

        [HttpPost]
        public JsonResult SaveAseguradora(FormCollection formCollection, string IptNameAddAseguradora, string IptCodeAddAseguradora, string IptMailAddAseguradora, string IptPhoneAddAseguradora)
        {
            bool isSuccessAseguradora = true;
            var messageResult = string.Empty;
            var model = new AseguradoraModel();
            var idUser = Int32.Parse(System.Web.HttpContext.Current.Session["idUser"].ToString());
            try
            {
                // A new insurer is always saved as active.
                model.active = true;
                model.code = IptCodeAddAseguradora;
                model.email = IptMailAddAseguradora;
                model.name = IptNameAddAseguradora;
                model.phone = IptPhoneAddAseguradora;

                // If Request is null nothing is saved, and the reply is finalizado true with an
                // empty message, because isSuccessAseguradora starts as true.
                if (Request != null)
                {

                    // Imagen PDF
                    var logoFile = Request.Files["file1"];

                    // The CSV is optional here. It is read only when the request holds an
                    // IptFilecsv part, and csvUpload, which may be null, is still passed to
                    // PostAseguradora along with logoFile.
                    var csvUpload = HttpContext.Request.Files["IptFilecsv"];

                    if (csvUpload != null)
                    {
                        // Only the file-name part of the upload is kept, so the copy always lands
                        // directly in ~/Files. It is read back into filecsvByte and then deleted.
                        var filePath = Path.Combine(Server.MapPath("~/Files"), Path.GetFileName(csvUpload.FileName));
                        csvUpload.SaveAs(filePath);
                        model.filecsvByte = System.IO.File.ReadAllBytes(filePath);
                        System.IO.File.Delete(filePath);
                    }

                    // Guardar Aseguradora
                    var bl = new AseguradoraBl();
                    isSuccessAseguradora = bl.PostAseguradora(model, logoFile, csvUpload, idUser);
                    // Both texts come from ResourceMsgs, while the edit action below takes them
                    // from ResourceLabel.
                    if (isSuccessAseguradora) messageResult = ResourceMsgs.MsgSaveSuccess; else messageResult = ResourceMsgs.MsgSaveFail;
                }

            }
            catch (Exception)
            {
                isSuccessAseguradora = false;
                messageResult = ResourceMsgs.MsgError;
            }
            return Json(new
            {
                finalizado = isSuccessAseguradora,
                mensaje = messageResult
            }, JsonRequestBehavior.AllowGet);

        }

        [HttpPost]
        public ActionResult SaveEditAseguradora(FormCollection formCollection, string IptNameEditAseguradora, string IptCodeEditAseguradora, string IptMailEditAseguradora, string IptPhoneEditAseguradora, string ItpActive, string IptIdInsurer)
        {
            var model = new AseguradoraModel();
            var isSuccessAseguradora = true;
            var messageResult = string.Empty;
            var idUser = Int32.Parse(System.Web.HttpContext.Current.Session["idUser"].ToString());
            try
            {
                // Obtenemos la imagen
                model.logoFile = Request.Form["IptImageInsurance"];
                model.code = IptCodeEditAseguradora;
                model.email = IptMailEditAseguradora;
                model.name = IptNameEditAseguradora;
                model.phone = IptPhoneEditAseguradora;
                // A checkbox posts "on" only when ticked, so any other value or a missing field
                // gives false.
                model.active = ItpActive == "on" ? true : false;
                // A missing or non-numeric IptIdInsurer throws here, and the catch reports
                // MsgError.
                model.idInsurer = Int32.Parse(IptIdInsurer);

                var valIsNullfile = Request.Form["IptPutFileLastCsv"];

                if (Request != null)
                {
                    // Imagen PDF
                    var logoFile = Request.Files["file1Put"];

                    var csvUpload = HttpContext.Request.Files["IptFilecsv"];

                    // Verificamos si se guardara/actualizara archivo
                    if (logoFile != null && logoFile.ContentLength > 0 && !string.IsNullOrEmpty(logoFile.FileName))
                    {
                        byte[] fileBytes = new byte[logoFile.ContentLength];
                        logoFile.InputStream.Read(fileBytes, 0, logoFile.ContentLength);
                        model.file1 = fileBytes;
                    }
                    else
                    {
                        var lstAseguradora = new List<AseguradoraModel>();
                        var modelUpload = new AseguradoraModel();

                        // Obtenemos todas las aseguradoras
                        var previousBl = new AseguradoraBl();
                        lstAseguradora = previousBl.GetAseguradoraList();
                        //Obtenermos el archivo anterior
                        modelUpload = lstAseguradora.Find(x => x.idInsurer.Equals(model.idInsurer));

                        model.file1 = modelUpload.file1;
                    }

                    // csvUpload is used directly, so a request with no IptFilecsv part throws
                    // NullReferenceException here and is reported as MsgError. A zero-length part
                    // keeps the stored CSV.
                    if (csvUpload.ContentLength > 0)
                    {
                        var filePath = Path.Combine(Server.MapPath("~/Files"), Path.GetFileName(csvUpload.FileName));
                        csvUpload.SaveAs(filePath);
                        model.filecsvByte = System.IO.File.ReadAllBytes(filePath);
                        System.IO.File.Delete(filePath);
                    }
                    else
                    {
                        var lstAseguradora = new List<AseguradoraModel>();
                        var modelUpload = new AseguradoraModel();

                        // Obtenemos todas las aseguradoras
                        var previousBl = new AseguradoraBl();
                        lstAseguradora = previousBl.GetAseguradoraList();
                        //Obtenermos el CSV anterior
                        modelUpload = lstAseguradora.Find(x => x.idInsurer.Equals(model.idInsurer));

                        model.filecsvByte = modelUpload.filecsvByte;

                    }

                    // Guardamos Aseguradora
                    var bl = new AseguradoraBl();
                    // Only csvUpload is passed beside the model; the logo bytes travel inside
                    // model.file1.
                    isSuccessAseguradora = bl.PutAseguradora(model, csvUpload, idUser);
                    if (isSuccessAseguradora) messageResult = ResourceLabel.SaveSuccess; else messageResult = ResourceLabel.MsgSaveFail;
                }

            }
            catch (Exception)
            {
                isSuccessAseguradora = false;
                messageResult = ResourceMsgs.MsgError;
            }

            return Json(new
            {
                finalizado = isSuccessAseguradora,
                mensaje = messageResult
            }, JsonRequestBehavior.AllowGet);
        }
    }
}
