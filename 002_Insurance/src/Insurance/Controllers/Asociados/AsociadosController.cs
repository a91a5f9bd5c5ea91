/*
 * Drives the associate screens: the list and detail views, the add and edit forms, and JSON save
 * endpoints. It also serves the associate manual download, a welcome mail, and the activation page
 * opened from that mail. SaveAsociados reads every form field into an AsociadosModel, saves it
 * through AsociadosBl, creates a user for the new associate on success, and then calls
 * sendMailAsociado. That call is made whatever the save result, and mail errors are swallowed.
 * Only the Asociados list carries its own AuthorizeSession attribute, while Active is marked
 * AllowAnonymous.
 */
using Insurance.Bl;
using Insurance.Bl.Aseguradora;
using Insurance.Bl.Asociados;
using Insurance.Models;
using Insurance.Models.Aseguradora;
using Insurance.Models.Asociados;
using Insurance.Models.Certificados;
using Insurance.Utils;
using Resources;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;


namespace Insurance.Controllers.Asociados
{
    public class AsociadosController : Controller
    {
        [Utils.AuthorizeSession(Utils.RolType.Administrator)]
        public ActionResult Asociados()
        {
            var lstAssociate = new List<AsociadosModel>();
            try
            {
                // Obtenemos lista de asociados
                var bl = new AsociadosBl();
                lstAssociate = bl.GetAsociadosList();
            }
            catch (Exception)
            {
                throw;
            }

            return View(lstAssociate);
        }
        /// <summary>
        /// Fills one model from three reads: the associate itself, the full insurer list in
        /// lstInsurer for the form's choices, and the insurers already linked to this associate in
        /// lstInsurance.
        /// </summary>
        public ActionResult GetAsociadosDetail(int idAsociado)
        {
            var model = new AsociadosModel();
            try
            {

                // Obtenemos el asociado
                var bl = new AsociadosBl();
                model = bl.GetAsociadosListById(idAsociado);
                var lstAseguradora = new AseguradoraBl();
                model.lstInsurer = lstAseguradora.GetAseguradoraList();
                // Obtenemos las aseguradoras que tiene el comercializador
                model.lstInsurance = bl.GetAsociateInsurance(idAsociado);
            }
            catch (Exception)
            {
                throw;
            }

            return PartialView("_GetAsociadosDetail", model);
        }

        /// <summary>
        /// The add form only needs the registered insurers, to offer them as choices.
        /// </summary>
        public ActionResult PostAsociadosDetail()
        {
            var lstAseguradora = new List<AseguradoraModel>();
            try
            {
                //Obtenemos las aseguradoras registradas en BD
                var bl = new AseguradoraBl();
                lstAseguradora = bl.GetAseguradoraList();
            }
            catch (Exception)
            {
                throw;
            }

            return PartialView("_PostAsociadosDetail", lstAseguradora);
        }
        [HttpPost]
        public JsonResult SaveAsociados()
        {
            bool isSuccessAsociado = true;
            var messageResult = string.Empty;
            var model = new AsociadosModel();
            try
            {
                var sesionBl = new SessionBl();
                // The user id comes from the session's LoginViewModel through SessionBl inside the
                // try, so a missing session is reported as MsgError rather than thrown.
                var idUser = sesionBl.GetIdUserSession();
                // Se Obtiene datos Generales
                if (Request != null)
                {
                    model.firstName = Request.Form["IptAsociadosAddGeneralFistName"];
                    model.lastName = Request.Form["IptAsociadosAddGeneraFirstLastName"];
                    model.rfc = Request.Form["IptAsociadosAddGeneralRfc"];
                    model.middleName = Request.Form["IptAsociadosAddGeneraSecondName"];
                    model.motherLastName = Request.Form["IptAsociadosAddGeneralSecondLastName"];
                    // Se Obtiene datos de contacto
                    model.email = Request.Form["IptAsociadosAddContactMail"];
                    model.celPhone = Request.Form["IptAsociadosAddContactCelphone"];
                    model.phone = Request.Form["IptAsociadosAddContactPhone"];
                    model.otherMail = Request.Form["IptAsociadosAddContactMail2"];
                    model.street = Request.Form["IptAsociadosAddStreet"];
                    model.celNextel = Request.Form["IptAsociadosAddContactNextel"];
                    //Se Obtiene datos de direccion
                    model.country = Request.Form["IptAsociadosAddAddressCountry"];
                    model.state = Request.Form["IptAsociadosAddAddressState"];
                    model.colony = Request.Form["IptAsociadosAddAddressColony"];
                    model.inNumbre = Request.Form["IptAsociadosAddAddressIntNumber"];
                    model.address = Request.Form["IptAsociadosAddAddressAddress"];
                    // Se obtiene datos de empresa
                    model.company = Request.Form["IptAsociadosAddCompanyName"];
                    model.PostalCode = Request.Form["IptAsociadosAddAddressPostalCode"];
                    model.city = Request.Form["IptAsociadosAddAddressMunicipalityordelegation"];
                    // Here outNumber takes the StreetAndNumber field and street takes
                    // IptAsociadosAddStreet. The edit action below fills both outNumber and street
                    // from StreetAndNumber.
                    model.outNumber = Request.Form["IptAsociadosAddAddressStreetAndNumber"];
                    model.phoneCompany = Request.Form["IptAsociadosAddCompanyPhone"];
                    model.lada = Request.Form["IptAsociadosAddCompanyLada"];
                    model.turn = Request.Form["IptAsociadosAddCompanyGiro"];
                    model.employment = Request.Form["IptAsociadosAddCompanyResponsible"];
                    model.extCompany = Request.Form["IptAsociadosAddCompanyExt"];
                    model.vebsite = Request.Form["IptAsociadosAddCompanyWebPage"];
                    // Se obtienen datos de cutoas
                    model.Comission = Request.Form["IptAsociadosAddCuotasComision"];
                    model.Rto = Request.Form["IptAsociadosAddCuotasRot"];
                    model.Allrisk = Request.Form["IptAsociadosAddCuotasTodoriesgo"];
                    model.Percentage = Request.Form["IptAsociadosAddCuotasPorcent"];
                    model.rtoRobo = Request.Form["IptAsociadosAddCuotasRotRobo"];
                    // Imagen PDF
                    var file = Request.Files["choosefilePost"];

                    // Se obtienen aseguradoras
                    var lstInsurance = Array.ConvertAll(Request.Form["IptPostAssociadosListInsurance"].Split(','), int.Parse);

                    // Se guarda nuevo usuario asociado
                    var bl = new AsociadosBl();
                    // file is null when no PDF was posted under choosefilePost, and it is passed
                    // to PostAsociados as is.
                    isSuccessAsociado = bl.PostAsociados(model, file, lstInsurance, idUser);
                    if (isSuccessAsociado) messageResult = ResourceMsgs.MsgSaveSuccess; else messageResult = ResourceMsgs.MsgSaveFail;

                    MailDataModel modelmail = new MailDataModel();
                    modelmail.firstName = model.firstName;
                    modelmail.lastName = model.lastName;
                    modelmail.email = model.email;
                    // La liga de activacion es para el usuario del nuevo asociado
                    if (isSuccessAsociado) modelmail.id = bl.PostUserAsociado(model.email, idUser);
                    sendMailAsociado(modelmail);
                }

            }
            catch (Exception)
            {
                isSuccessAsociado = false;
                messageResult = ResourceMsgs.MsgError;
            }


            return Json(new
            {
                finalizado = isSuccessAsociado,
                mensaje = messageResult
            }, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public JsonResult SaveEditAsociados(FormCollection formCollection)
        {
            bool isSuccessAsociado = true;
            var messageResult = string.Empty;
            var model = new AsociadosModel();
            // Read straight from Session["idUser"] before the try, not through SessionBl, so a
            // missing value throws instead of producing the JSON error reply.
            var idUser = int.Parse(System.Web.HttpContext.Current.Session["idUser"].ToString());
            try
            {
                // Se Obtiene datos Generales
                if (Request != null)
                {
                    model.firstName = Request.Form["IptAsociadosGeneralFistName"];
                    model.lastName = Request.Form["IptAsociadosGeneraFirstLastName"];
                    model.rfc = Request.Form["IptAsociadosGeneralRfc"];
                    model.inNumbre = Request.Form["IptAsociadosAddressIntNumber"];
                    model.middleName = Request.Form["IptAsociadosGeneraSecondName"];
                    model.motherLastName = Request.Form["IptAsociadosGeneralSecondLastName"];
                    // Se Obtiene datos de contacto
                    model.email = Request.Form["IptAsociadosContactMail"];
                    model.celPhone = Request.Form["IptAsociadosContactCelphone"];
                    model.phone = Request.Form["IptAsociadosContactPhone"];
                    model.otherMail = Request.Form["IptAsociadosContactMail2"];
                    model.celNextel = Request.Form["IptAsociadosContactNextel"];
                    //Se Obtiene datos de direccion
                    model.country = Request.Form["IptAsociadosAddressCountry"];
                    model.state = Request.Form["IptAsociadosAddressState"];
                    model.colony = Request.Form["IptAsociadosAddressColony"];
                    model.outNumber = Request.Form["IptAsociadosAddressStreetAndNumber"];
                    model.address = Request.Form["IptAsociadosAddressAddress"];
                    // Se obtiene datos de empresa
                    model.company = Request.Form["IptAsociadosCompanyName"];
                    model.PostalCode = Request.Form["IptAsociadosAddressPostalCode"];
                    model.city = Request.Form["IptAsociadosAddressMunicipalityordelegation"];
                    model.street = Request.Form["IptAsociadosAddressStreetAndNumber"];
                    model.phoneCompany = Request.Form["IptAsociadosCompanyPhone"];
                    model.lada = Request.Form["IptAsociadosCompanyLada"];
                    model.turn = Request.Form["IptAsociadosCompanyGiro"];
                    model.employment = Request.Form["IptAsociadosCompanyResponsible"];
                    model.extCompany = Request.Form["IptAsociadosCompanyExt"];
                    model.vebsite = Request.Form["IptAsociadosCompanyWebPage"];
                    // Se obtienen datos de cutoas
                    model.Comission = Request.Form["IptAsociadosCuotasComision"];
                    model.Rto = Request.Form["IptAsociadosCuotasRot"];
                    model.Allrisk = Request.Form["IptAsociadosCuotasTodoriesgo"];
                    model.Percentage = Request.Form["IptAsociadosCuotasPorcent"];
                    model.rtoRobo = Request.Form["IptAsociadosCuotasRotRobo"];
                    // Id asociado
                    model.id = Int32.Parse(Request.Form["IptAsociadosId"]);
                    // Se obtiene imagen
                    model.image = Request.Form["IptImageAsociados"];
                    // Byte Logo
                    var logoByte = Request.Form["IptLogoByte"];
                    // Se obtiene lista de aseguradoras
                    model.lstInsurance = Array.ConvertAll(Request.Form["IptPutAssociadosListInsurance"].Split(','), int.Parse);
                    // Imagen PDF
                    var file = Request.Files["choose-filePost"];
                    // Se actualiza asociado 
                    var bl = new AsociadosBl();
                    isSuccessAsociado = bl.PutAsociados(model, file, logoByte, idUser);
                    // Update results use the MsgUpdateSucces and MsgUpdateFail texts, not the save
                    // texts used when adding.
                    if (isSuccessAsociado) messageResult = ResourceMsgs.MsgUpdateSucces; else messageResult = ResourceMsgs.MsgUpdateFail;
                }

            }
            catch (Exception)
            {
                isSuccessAsociado = false;
                messageResult = ResourceMsgs.MsgError;
            }


            return Json(new
            {
                finalizado = isSuccessAsociado,
                mensaje = messageResult
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Streams the manual from ~/Content/Pdf as an attachment named MANUAL_DE_ASOCIADO.pdf.
        /// Response.End finishes the response right after TransmitFile, so nothing else is written.
        /// </summary>
        public void DownloadPdf()
        {
            Response.ContentType = "Application/pdf";
            Response.AppendHeader("Content-Disposition", "attachment; filename=MANUAL_DE_ASOCIADO.pdf");
            string Name = "~/Content/Pdf/MANUAL_DE_ASOCIADO.pdf";
            Response.TransmitFile(Server.MapPath(Name));
            Response.End();
        }
        /// <summary>
        /// Reloads the recipient through AsociadosBl.GetMailUser, renders the MailBody partial as
        /// the body and the Firm partial as the signature, then sends. A null result or a null
        /// email skips sending. Every exception is caught and dropped, so a mail failure never
        /// changes the result the caller has already computed.
        /// </summary>
        public void sendMailAsociado(Models.Certificados.MailDataModel modelmail)
        {
            string body = string.Empty;

            try
            {
                var asociadosBl = new AsociadosBl();
                modelmail = asociadosBl.GetMailUser(modelmail);

                if (modelmail != null && modelmail.email != null)
                {
                    body = ViewExtensions.RenderToString(PartialView("MailBody", modelmail));
                    var _firm = ViewExtensions.RenderToString(this.PartialView("Firm"));
                    SendEmail.SendMail(modelmail, body, "Bienvenido a Insurance", _firm);
                }

            }
            catch (Exception)
            {

            }
        }


        [AllowAnonymous]
        [ValidateInput(false)]
        public ActionResult Active(string m, string d)
        {
            var dateSend = new DateTime();
            var _dateSe = Utils.security.DesEncrip(d);
            var _idUser = Utils.security.DesEncrip(m);

            // DateTime.Parse throws on a decrypted value that is not a date, and nothing in this
            // action catches it.
            dateSend = DateTime.Parse(_dateSe);

            // The decrypted id goes to the view through ViewBag.idUser, and it is set before the
            // time check runs.
            ViewBag.idUser = _idUser;


            if (m.Length > 0 && Utils.GetTimeResult.GetDiferenceFiveMinutes(dateSend))
            {

                return View();
            }
            else
            {
                return null;

            }
        }
    }
}
