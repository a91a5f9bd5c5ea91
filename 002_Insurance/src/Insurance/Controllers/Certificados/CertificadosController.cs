/*
 * An MVC controller for insurance certificates. It serves the main certificate page, the partial
 * views for listing, creating and editing certificates, JSON endpoints that fill dropdowns and
 * change status, the save endpoints for new and edited certificates, and HTML views that
 * Rotativa's ActionAsPdf turns into PDF downloads. The class keeps no instance state: each action
 * creates its own CertificadosBl, SessionBl, AseguradoraBl or Calculations objects. Save data
 * flows from Request.Form into a CertificateModel and then to CertificadosBl. When a PDF is
 * requested, the save is followed by InsertPdf and, if that returns an id above zero, by
 * UpdateCertificate(id, 2).
 */
using Insurance.Bl;
using Insurance.Bl.Aseguradora;
using Insurance.Bl.Certificados;
using Insurance.Models;
using Insurance.Models.Aseguradora;
using Insurance.Models.Certificados;
using Rotativa;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using InsuranceBE;
using Insurance.Utils;
using Resources;

namespace Insurance.Controllers.Certificados
{
    /// <summary>
    /// Has no fields, so nothing is shared between requests. Session data is read from
    /// HttpContext.Current.Session["idUser"] on the save paths, and from SessionBl for the admin
    /// flag.
    /// </summary>
    public class CertificadosController : Controller
    {
        /// <summary>
        /// GetCertificados
        /// Gets the CertificateModal entity and keeps the associate and client identifiers.
        /// </summary>
        /// <param name="iA">The identifier asociate.</param>
        /// <param name="iC">The identifier client.</param>
        [AuthorizeSession(RolType.Associate)]
        public ActionResult GetCertificados(string iA, string iC)
        {            
            // The empty CertificateModal is only a starting value. It is replaced by the
            // business-layer result, and if that call throws, the exception is rethrown, so the
            // empty model is never rendered.
            var modeldata = new CertificateModal();
            // The catch uses a bare throw, which rethrows the original exception with its stack
            // trace to the MVC pipeline. The same try/rethrow shape is repeated in the other
            // view-returning actions.
            try
            {
                CertificadosBl certificadosBl;
                certificadosBl = new CertificadosBl();
                /// <summary>
                /// Gets the entity certificates principal.
                /// </summary>
                modeldata = certificadosBl.GetCertificatePrincipal();
                // iA and iC reach the view as raw strings through ViewBag, with no parsing or
                // validation here. The view gets whatever the query string held, including null
                // when a parameter is absent.
                ViewBag.idAsociate = iA;
                ViewBag.idClient = iC;
                // Discards any response content already buffered before the view is rendered.
                Response.ClearContent();
            }
            catch (Exception)
            {
                throw;
            }

            return View(modeldata);
        }
       
        /// <summary>
        /// GetCertificadosPartial
        /// Gets certificates by client indetifier.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        public ActionResult GetCertificadosPartial(int clientId)
        {          
            // clientId is a non-nullable int, so MVC model binding throws before this line runs if
            // the request has no value that converts to an integer.
            var modeldata = new List<CertificadosModel>();
            try
            {
                CertificadosBl certificadosBl;                
                certificadosBl = new CertificadosBl();
                /// <summary>
                /// Gets the list certificates by identifier
                /// </summary>
                modeldata = certificadosBl.GetCertificateList(clientId);                               
            }
            catch (Exception)
            {
                throw;
            }
            // Renders the "_GetCertificadosPartial" partial with the client's certificate list, so
            // only that fragment is returned to the caller, not a full page.
            return PartialView("_GetCertificadosPartial", modeldata);
        }

        /// <summary>
        /// PostCertificado
        /// Insert certificate entity.
        /// </summary>
        public ActionResult PostCertificado()
        {
            // Starts the new-certificate form with the same principal modal data that
            // GetCertificados uses for the full page.
            var modeldata = new CertificateModal();
            try
            {

                /// <summary>
                /// Gets the entity certificates principal.
                /// </summary>
                modeldata = new CertificadosBl().GetCertificatePrincipal();
                /// <summary>
                /// Validation of user Admin.
                /// </summary>
                ViewBag.admin = new SessionBl().IsadminRol();
                /// <summary>
                /// Query to get percent of ivas to list.
                /// </summary>
                var dtIva = new Calculations().QueryPorcientoIVA();
                // Takes the IVA column of the first row only, as a string. If the query returns no
                // rows, Rows[0] throws, and the catch rethrows the exception instead of rendering
                // the form.
                ViewBag.iva = dtIva.Rows[0]["IVA"].ToString();
            }
            catch (Exception)
            {
                throw;
            }
            // The "_PostCertificado" partial receives the modal data and reads the admin flag and
            // IVA value from ViewBag.
            return PartialView("_PostCertificado", modeldata);
        }
        
        /// <summary>
        /// PutCertificado
        /// Gets certificate entity by certificate identifier.
        /// </summary>
        /// <param name="idCertificate">The certificate identifier.</param>
        /// <param name="nameClient">The name client.</param>
        /// <param name="nameAsociate">The name associate.</param>
        /// <param name="nameInsurance">The name insurance.</param>
        /// <param name="status">The status.</param>
        [HttpPost]
        public ActionResult PutCertificado(int idCertificate, string nameClient, string nameAsociate, string nameInsurance, int status)
        {
            // ViewBag.status and ViewBag.admin are set before the try. The admin flag is computed
            // again inside the try, and the view sees whichever assignment ran last.
            var modeldata = new CertificateModel();
            /// <summary>
            /// Gets certificate status.
            /// </summary>
            ViewBag.status = status;
            /// <summary>
            /// Validation of user Admin.
            /// </summary>
            ViewBag.admin = new SessionBl().IsadminRol();
            try
            {
                // Two separate CertificadosBl instances are used. The stored certificate is loaded
                // first, and the principal modal data is then attached to it, so the single model
                // passed to "_PutCertificado" carries both the record and the lookup data.
                modeldata = new CertificadosBl().GetCertificateById(idCertificate);
                modeldata.modelCertificateModal = new CertificadosBl().GetCertificatePrincipal();
                /// <summary>
                /// Validation of user Admin.
                /// </summary>
                ViewBag.admin = new SessionBl().IsadminRol();
                /// <summary>
                /// Gets name client.
                /// </summary>
                ViewBag.nameCliente = nameClient;
                /// <summary>
                /// Gets name asociate.
                /// </summary>
                ViewBag.lstAsociado = nameAsociate;
                /// <summary>
                /// Gets name insurance.
                /// </summary>
                ViewBag.nameInsurance = nameInsurance;
                /// <summary>
                /// Gets the entities insurances. 
                /// </summary>
                ViewBag.lstAseguradora = new AseguradoraBl().GetAseguradoraList();
            }
            catch (Exception)
            {
                throw;
            }
            // The names of the client, associate and insurer arrive as request parameters and are
            // shown as sent. They are not loaded from the certificate.
            return PartialView("_PutCertificado", modeldata);
        }
        
        
        /// <summary>
        /// GetClient
        /// Gets the client service by associate identifier.
        /// </summary>
        /// <param name="associateId">The associate identifier.</param>
        /// <param name="idClient">The identifier client.</param>
        [HttpPost]
        public JsonResult GetClient(int associateId, string idClient)
        {
            // Defaults for the JSON reply: success, no message, empty list. These are what the
            // caller receives when the associate check fails, because no exception is raised in
            // that case.
            var flag = true;
            var msg = string.Empty;
            var lista = new List<Client>();
            try
            {
                // Clients are loaded only when IsAssociateOfSession accepts the associate id,
                // which is converted to a string for the check. When it does not, the reply is
                // Flag true with an empty Data list, which looks the same as an associate with no
                // clients.
                var certBl = new CertificadosBl();
                /// <summary>
                /// Gets entities client by associate identifier.
                /// </summary>
                if (certBl.IsAssociateOfSession(associateId.ToString())) lista = certBl.GetClientToPrincipal(associateId);

            }
            catch (Exception ex)
            {
                // Any exception becomes Flag false with the exception message returned to the
                // browser. Data stays as the empty list.
                flag = false;
                msg = ex.Message;
            }
            // idClient is echoed back unchanged under its own property name, alongside Flag, Msg
            // and Data, so the page can match the reply to the client it asked about.
            return Json(new { Flag = flag, Msg = msg, Data = lista, idClient });
        }

        /// <summary>
        /// UpdateCertificate
        /// Cancel certificate by certificate identifier.
        /// </summary>
        /// <param name="idCertificate">The certificate identifier.</param>
        /// <param name="status">The status.</param>
        [HttpPost]
        public JsonResult UpdateCertificate(int idCertificate, int status)
        {
            // flag starts true but is replaced by the business-layer result before the message is
            // chosen.
            var flag = true;
            var msg = string.Empty;
            try
            {
                var certBl = new CertificadosBl();
                /// <summary>
                /// Update certificate with status unique field.
                /// </summary>
                flag = certBl.UpdateCertificate(idCertificate, status);
                // The message is always one of the cancel-certificate texts, whatever status value
                // was sent. For example, UpdateCertificate(15, 2) returning true yields
                // MsgCancelCertificateSuccess.
                msg = flag ? ResourceMsgs.MsgCancelCertificateSuccess : ResourceMsgs.MsgCancelCertificateFail;
            }
            catch (Exception ex)
            {
                // An exception from the update reports Flag false with the raw exception message,
                // not a resource text.
                flag = false;
                msg = ex.Message;
            }
            return Json(new { Flag = flag, Msg = msg });
        }

        /// <summary>
        /// GetAseguradora
        /// Gets the list of insurance units per identifier client.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        [HttpPost]
        public JsonResult GetAseguradora(int clientId)
        {
            // The default reply is success with an empty insurer list. It is replaced only when
            // GetInsurerToPrincipal returns without throwing.
            var flag = true;
            var msg = string.Empty;
            var insurance = new List<Insurer>();
            try
            {
                var certBl = new CertificadosBl();
                /// <summary>
                /// Gets the entities insurances by client identifier.
                /// </summary>
                insurance = certBl.GetInsurerToPrincipal(clientId);
            }
            catch (Exception ex)
            {
                flag = false;
                msg = ex.Message;
            }
            // No JsonRequestBehavior is given, so MVC refuses to serve this JSON to GET requests.
            // The action is also restricted to POST by its attribute.
            return Json(new { Flag = flag, Msg = msg, Data = insurance });
        }
        
        /// <summary>
        /// SaveCertificados
        /// Save certificates by client indentifier.
        /// </summary>
        /// <param name="formCollection">The form collection.</param>
        [HttpPost]
        public JsonResult SaveCertificados(FormCollection formCollection)
        {
            /// <summary>
            /// Certificate pdf state flag pdf
            /// </summary>
            bool flag = true,flagPdf = false;
            /// <summary>
            /// Certificate message.
            /// </summary>
            var msg = string.Empty;
            // Both branches insert a new certificate. The non-blank state of the
            // "IptPutCertificateId" form field decides whether a PDF record is also created.
            try
            {
                // When Request is null, nothing runs. The reply is then Flag true, an empty Msg
                // and Flagpdf false.
                if (Request != null)
                {
                    /// <summary>
                    /// Validation to generate pdf.
                    /// </summary>
                    flagPdf = Request.Form["IptPutCertificateId"].Trim() == string.Empty ? false : true;
                    // flagPdf is true when "IptPutCertificateId" has any non-whitespace value. If
                    // the field is missing from the form, Trim is called on null and throws, and
                    // the catch turns this into MsgError.
                    if (flagPdf)
                    {
                        // A missing "idUser" session entry makes ToString throw, and a non-numeric
                        // one makes int.Parse throw. Both end in MsgError. InsertCertificate reads
                        // the same entry again on its own.
                        var idUser = int.Parse(System.Web.HttpContext.Current.Session["idUser"].ToString());
                        /// <summary>
                        /// Gets insert certificate identifier.
                        /// </summary>
                        var IdCertificado = InsertCertificate(formCollection, Request);
                        /// <summary>
                        /// Insert file pdf by user indentifier and certificate identifier.
                        /// </summary>
                        var pdf = new CertificadosBl().InsertPdf(idUser, IdCertificado);                        
                        // Only a positive id from InsertPdf moves the new certificate to status 2.
                        // With zero or less, the certificate keeps the status PostCertificados
                        // gave it, and no failure is reported.
                        if (pdf > 0)
                            /// <summary>
                            /// Update certificate with status unique field.
                            /// </summary>
                            new CertificadosBl().UpdateCertificate(IdCertificado,2);

                        // In the PDF branch, Msg carries the new certificate id, for example "42",
                        // instead of a text. Flagpdf true tells the caller to read Msg as that id.
                        msg = IdCertificado.ToString();
                    }
                    else
                    {
                        /// <summary>
                        /// Gets insert certificate identifier.
                        /// </summary>
                        InsertCertificate(formCollection, Request);
                        msg = ResourceMsgs.MsgSaveSuccess;
                    }             
                }                
            }
            catch (Exception)
            {                
                // Every failure, whether from parsing, insertion or PDF creation, is reduced to
                // Flag false and the generic MsgError text. The exception detail is not returned.
                flag = false;
                msg = ResourceMsgs.MsgError;
            }
            // AllowGet lets this JSON be returned to GET requests as well, although the attribute
            // restricts the action to POST.
            return Json(new { Flag = flag, Msg = msg, Flagpdf = flagPdf }, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// InsertCertificate
        /// Insert a certificate.
        /// </summary>
        /// <param name="formCollection">The form collection.</param>
        /// <param name="Request">The request.</param>
        private int InsertCertificate(FormCollection formCollection,HttpRequestBase Request)
        {
            // Builds a CertificateModel from the "IptPost…" and "SltPost…" form fields and inserts
            // it. It returns the id given by PostCertificados, which SaveCertificados uses for the
            // PDF step.
            var _CertificadosBl = new CertificadosBl();
            var modeldata = new CertificateModel();
            var idUser = int.Parse(System.Web.HttpContext.Current.Session["idUser"].ToString());

            // Each checkbox flag depends only on whether its field was submitted. Browsers leave
            // unchecked checkboxes out of the form, so absent gives false, and any submitted
            // value, even "false" or "", gives true.
            bool doubleembarque = Request.Form["IptPostCertificateDoubleRemolque"] == null ? false : true;
            bool doubleembarqueSiNo = Request.Form["IptPostCertificateAmparaDobleContent"] == null ? false : true;
            bool bienesUsuariosDesperdicioReconstruidosSiNo = Request.Form["IptPostCertificateBienesUsuariosDesper"] == null ? false : true;
            bool continuadeViaje = Request.Form["IptPostCertificateContinuadeViaje"] == null ? false : true;
            bool sistemaSatelitalSINO = Request.Form["IptPostCertificateSistemaSatelital"] == null ? false : true;

            // Fallbacks differ by check. Fields tested with != null get "default" only when
            // absent. Fields tested with != "" get their fallback only when empty: for example, ""
            // becomes "01/01/1900" or "00:59:59", while an absent field stays null. Client and
            // associate ids use int.Parse, so a missing or non-numeric value throws. The insurer
            // id is 0 only when its field is absent.
            modeldata = new CertificateModel()
            {
                /// <summary>
                /// Page 1
                /// Sección: Titular Certificado
                /// </summary>
                GeneralYO = Request.Form["IptPostCertificateyo"],
                GeneralRFC = Request.Form["IptPostCertificateRFC"],
                GeneralCalle = Request.Form["IptPostCertificateStreet"],
                GeneralNInterior = Request.Form["IptPostCertificateNumInt"],
                GeneralNExterior = Request.Form["IptPostCertificateNumExt"],
                GeneralColonia = Request.Form["IptPostCertificateColonia"],
                GeneralPais = Request.Form["IptPostCertificateContry"],
                GeneralEstado = Request.Form["IptPostCertificateEstado"],
                GeneralPoblacion = Request.Form["IptPostCertificatePopultionMunicipalDelegation"],
                GeneralCP = Request.Form["IptPostCertificateCodePostal"],

                /// <summary>
                /// Page 2
                /// Section: Información del Embarque
                /// </summary>
                TransBl = Request.Form["IptPostCertificateNumberGuideEmbarque"],
                doubleembarque = doubleembarque,
                amparaDobleContenedor = doubleembarqueSiNo,
                tipoEmbarque = Request.Form["IptPostTipoEmbarque"] != null ? Request.Form["IptPostTipoEmbarque"] : "default",
                medioTransporte = Request.Form["IptPostMedioTransport"] != null ? Request.Form["IptPostMedioTransport"] : "default",
                Conten1Contenedor = Request.Form["IptPostConten1Contenedor"],
                Conten1TipoContent = Request.Form["IptPostConten1TipoContent"],
                Conten1Mercancia = Request.Form["IptPostConten1Mercancia"],
                Conten1Grupo = Request.Form["IptPostConten1Grupo"],
                Conten1Descripcion = Request.Form["IptPostConten1Descripcion"],
                Conten2Contenedor = Request.Form["IptPostConten2Contenedor"],
                Conten2TipoContent = Request.Form["IptPostConten2TipoContent"],
                Conten2Mercancia = Request.Form["IptPostConten2Mercancia"],
                Conten2Grupo = Request.Form["IptPostConten2Grupo"],
                Conten2Descripcion = Request.Form["IptPostConten2Descripcion"],

                /// <summary>
                ///Page 3
                ///Section: Condiciones Particulares
                /// </summary>
                bienesUsuariosDesperdicioReconstruidos = bienesUsuariosDesperdicioReconstruidosSiNo,
                ContinuadeViaje = continuadeViaje,
                TransCoberApartir = Request.Form["IptPostCertificateCoverturaApartir"] != "" ? Request.Form["IptPostCertificateCoverturaApartir"] : "01/01/1900",
                TransHora = Request.Form["IptPostCertificateHour"] != "" ? Request.Form["IptPostCertificateHour"] : "00:59:59",
                TransTypeLinea = Request.Form["IptPostCertificateTipoLineaTransport"],
                TransTipoVehiculo = Request.Form["IptPostCertificateTransportTypeVehiculoEmbarque"],
                TransTipoNombreLineaTrans = Request.Form["IptPostCertificateTransportNameLineTransport"],
                TransMarca = Request.Form["IptPostCertificateTransMarca"],
                TransModelo = Request.Form["IptPostCertificateTransModel"],
                TransPlaca = Request.Form["IptPostCertificateTransPlacas"],
                TransMotor = Request.Form["IptPostCertificateTransMotor"],
                TransSerie = Request.Form["IptPostCertificateTransSerie"],
                Trancolor = Request.Form["IptPostCertificateTransColor"],
                TransChofer = Request.Form["IptPostCertificateNameTransChofer"],

                /// <summary>
                ///Page 4
                ///Section: Coberturas y Clausulas Adicionales
                /// </summary>
                CoberOrigenPais = Request.Form["IptPostCertificateCiteOrigenCountry"],
                CoberOrigenEstado = Request.Form["IptPostCertificateCiteOrigenstate"],


                CoberOtros = Request.Form["IptPostCertificateOtros"],
                CoberOtros2 = Request.Form["IptPostCertificateOtros2"],
                CoberSistemaSatelital = sistemaSatelitalSINO,
                CoberSistemaSatelitalDescription = Request.Form["IptPostCertificateSistemaSatelitalDescripcion"],
                CoberOrigenMunicipio = Request.Form["IptPostCertificateCiteOrigenPopultionMunicipalDelegation"],

                CoberDestPais = Request.Form["IptPostCertificateCiteDestContry"],
                CoberDestEstado = Request.Form["IptPostCertificateCiteDeststate"],
                CoberDestMunicipio = Request.Form["IptPostCertificateCiteDestPopultionMunicipalDelegation"],
                
                /// <summary>
                ///Page 5
                /// </summary>
                ValorEMoneda = Request.Form["IptPostCertificateMoneda"] != null ? Request.Form["IptPostCertificateMoneda"] : "default",
                ValorETotal = Request.Form["IptPostCertificateTotalEmbarque"],
                ValorEPrima = Request.Form["IptPostCertificatePrimaTotalPay"] != "" ? Request.Form["IptPostCertificatePrimaTotalPay"] : "0",

                idCliente = int.Parse(Request.Form["SltPostCerfificateClientOrAseg"]),
                idAsociado = int.Parse(Request.Form["SltPostCerfificateAsociado"]),
                idAseguradora = Request.Form["SelectPostIdAseguradora"] != null ? int.Parse(Request.Form["SelectPostIdAseguradora"]) : 0,

               
                ValorMercanciaCont2 = Request.Form["IptPostCertificateValorMercanciaCont2"] != "" ? Request.Form["IptPostCertificateValorMercanciaCont2"] : "0",
                ValorMercanciaCont1 = Request.Form["IptPostCertificateValorMercanciaCont1"] != "" ? Request.Form["IptPostCertificateValorMercanciaCont1"] : "0",
                CuotaComercial = Request.Form["IptPostCertificateCuotaComercial"] != "" ? Request.Form["IptPostCertificateCuotaComercial"] : "0",
                PrimanetaMercancia = Request.Form["IptPostCertificatePrimaNetaMercancia"],
                PrimanetaContenedor = Request.Form["IptPostCertificatePrimaNetaContenedor"],
                PrimanetaAgente = Request.Form["IptPostCertificatePrimaNetaAgente"],
                DerechoCertificado = Request.Form["IptPostCertificateDerechoCertificado"],
                Iva = Request.Form["IptPostCertificateIva"],
                PrimaNetaCobrada = Request.Form["IptPostCertificatePrimaNetaCobrada"],
                PrimaNetaCobrada2 = Request.Form["IptPostCertificatePrimaNetaCobrada2"]
            };
            
            // The model goes to PostCertificados together with the session user id. Its returned
            // integer is passed back to the caller unchanged.
            return _CertificadosBl.PostCertificados(modeldata, idUser);
        }

        /// <summary>
        /// SaveEditCertificados
        /// Update the certificate by identifier.
        /// </summary>
        /// <param name="formCollection">The form collection.</param>
        [HttpPost]
        public JsonResult SaveEditCertificados(FormCollection formCollection)
        {
            /// <summary>
            /// Certificate state flag.
            /// </summary>
            bool flag = true, flagPdf = false;
            /// <summary>
            /// Certificate message.
            /// </summary>
            var msg = string.Empty;
            // Pdfid stays 0 if Request is null. The PDF step further down would then run with
            // certificate id 0.
            var Pdfid = 0;
            try
            {
                // The session user id is read before the Request check, so a missing or
                // non-numeric "idUser" fails the whole save with MsgError before anything is
                // updated.
                var userId = int.Parse(System.Web.HttpContext.Current.Session["idUser"].ToString());
                if (Request != null)
                {
                    // Same presence rule as in InsertCertificate, applied to the "IptPut…"
                    // checkbox names: a submitted field means true, an absent one means false.
                    bool doubleembarque = Request.Form["IptPutCertificateDoubleRemolque"] == null ? false : true;
                    bool doubleembarqueSiNo = Request.Form["IptPutCertificateAmparaDobleContent"] == null ? false : true;
                    bool bienesUsuariosDesperdicioReconstruidosSiNo = Request.Form["IptPutCertificateBienesUsuariosDesper"] == null ? false : true;
                    bool continuadeViaje = Request.Form["IptPutCertificateContinuadeViaje"] == null ? false : true;
                    bool sistemaSatelitalSINO = Request.Form["IptPutCertificateSistemaSatelital"] == null ? false : true;

                    // This mirrors InsertCertificate with the "IptPut…" and "SltPut…" names, with
                    // three differences. An empty total gives "0" here. The insurer id is parsed
                    // with no fallback, so a missing value throws. idCertificate comes from
                    // "IptPutCertificateId".
                    var modeldata = new CertificateModel()
                    {
                        /// <summary>
                        /// Page 1
                        /// Sección: Titular Certificado
                        /// </summary>
                        GeneralYO = Request.Form["IptPutCertificateyo"],
                        GeneralRFC = Request.Form["IptPutCertificateRFC"],
                        GeneralCalle = Request.Form["IptPutCertificateStreet"],
                        GeneralNInterior = Request.Form["IptPutCertificateNumInt"],
                        GeneralNExterior = Request.Form["IptPutCertificateNumExt"],
                        GeneralColonia = Request.Form["IptPutCertificateColonia"],
                        GeneralPais = Request.Form["IptPutCertificateContry"],
                        GeneralEstado = Request.Form["IptPutCertificateEstado"],
                        GeneralPoblacion = Request.Form["IptPutCertificatePopultionMunicipalDelegation"],
                        GeneralCP = Request.Form["IptPutCertificateCodePostal"],

                        /// <summary>
                        /// Page 2
                        /// Section: Información del Embarque
                        /// </summary>
                        TransBl = Request.Form["IptPutCertificateNumberGuideEmbarque"],
                        doubleembarque = doubleembarque,
                        amparaDobleContenedor = doubleembarqueSiNo,
                        tipoEmbarque = Request.Form["IptPutTipoEmbarque"] != null ? Request.Form["IptPutTipoEmbarque"] : "default",
                        medioTransporte = Request.Form["IptPutMedioTransport"] != null ? Request.Form["IptPutMedioTransport"] : "default",
                        Conten1Contenedor = Request.Form["IptPutConten1Contenedor"],
                        Conten1TipoContent = Request.Form["IptPutConten1TipoContent"],
                        Conten1Mercancia = Request.Form["IptPutConten1Mercancia"],
                        Conten1Grupo = Request.Form["IptPutConten1Grupo"],
                        Conten1Descripcion = Request.Form["IptPutConten1Descripcion"],
                        Conten2Contenedor = Request.Form["IptPutConten2Contenedor"],
                        Conten2TipoContent = Request.Form["IptPutConten2TipoContent"],
                        Conten2Mercancia = Request.Form["IptPutConten2Mercancia"],
                        Conten2Grupo = Request.Form["IptPutConten2Grupo"],
                        Conten2Descripcion = Request.Form["IptPutConten2Descripcion"],


                        /// <summary>
                        /// Page 3
                        /// Section: Condiciones Particulares
                        /// </summary>
                        bienesUsuariosDesperdicioReconstruidos = bienesUsuariosDesperdicioReconstruidosSiNo,
                        ContinuadeViaje = continuadeViaje,
                        TransCoberApartir = Request.Form["IptPutCertificateCoverturaApartir"] != "" ? Request.Form["IptPutCertificateCoverturaApartir"] : "01/01/1900",
                        TransHora = Request.Form["IptPutCertificateHour"] != "" ? Request.Form["IptPutCertificateHour"] : "00:59:59",
                        TransTypeLinea = Request.Form["IptPutCertificateTipoLineaTransport"],
                        TransTipoVehiculo = Request.Form["IptPutCertificateTransportTypeVehiculoEmbarque"],
                        TransTipoNombreLineaTrans = Request.Form["IptPutCertificateTransportNameLineTransport"],
                        TransMarca = Request.Form["IptPutCertificateTransMarca"],
                        TransModelo = Request.Form["IptPutCertificateTransModel"],
                        TransPlaca = Request.Form["IptPutCertificateTransPlacas"],
                        TransMotor = Request.Form["IptPutCertificateTransMotor"],
                        TransSerie = Request.Form["IptPutCertificateTransSerie"],
                        Trancolor = Request.Form["IptPutCertificateTransColor"],
                        TransChofer = Request.Form["IptPutCertificateNameTransChofer"],

                        /// <summary>
                        ///Page 4
                        ///Section: Coberturas y Clausulas Adicionales
                        /// </summary>
                        CoberOrigenPais = Request.Form["IptPutCertificateCiteOrigenCountry"],
                        CoberOrigenEstado = Request.Form["IptPutCertificateCiteOrigenstate"],

                        CoberOtros = Request.Form["IptPutCertificateOtros"],
                        CoberOtros2 = Request.Form["IptPutCertificateOtros2"],
                        CoberSistemaSatelital = sistemaSatelitalSINO,
                        CoberSistemaSatelitalDescription = Request.Form["IptPutCertificateSistemaSatelitalDescripcion"],
                        CoberOrigenMunicipio = Request.Form["IptPutCertificateCiteOrigenPopultionMunicipalDelegation"],

                        CoberDestPais = Request.Form["IptPutCertificateCiteDestContry"],
                        CoberDestEstado = Request.Form["IptPutCertificateCiteDeststate"],
                        CoberDestMunicipio = Request.Form["IptPutCertificateCiteDestPopultionMunicipalDelegation"],

                        /// <summary>
                        ///Page 5
                        /// </summary>
                        ValorEMoneda = Request.Form["IptPutCertificateMoneda"] != null ? Request.Form["IptPutCertificateMoneda"] : "default",
                        ValorETotal = Request.Form["IptPutCertificateTotalEmbarque"] != "" ? Request.Form["IptPutCertificateTotalEmbarque"] : "0",
                        ValorEPrima = Request.Form["IptPutCertificatePrimaTotalPay"] != "" ? Request.Form["IptPutCertificatePrimaTotalPay"] : "0",

                        idCliente = int.Parse(Request.Form["SltPutCerfificateClientOrAseg"]),
                        idAsociado = int.Parse(Request.Form["SltPutCerfificateAsociado"]),
                        idAseguradora = int.Parse(Request.Form["SelectPutIdAseguradora"]),

                        
                        ValorMercanciaCont2 = Request.Form["IptPutCertificateValorMercanciaCont2"] != "" ? Request.Form["IptPutCertificateValorMercanciaCont2"] : "0",
                        ValorMercanciaCont1 = Request.Form["IptPutCertificateValorMercanciaCont1"] != "" ? Request.Form["IptPutCertificateValorMercanciaCont1"] : "0",
                        CuotaComercial = Request.Form["IptPutCertificateCuotaComercial"] != "" ? Request.Form["IptPutCertificateCuotaComercial"] : "0",
                        PrimanetaMercancia = Request.Form["IptPutCertificatePrimaNetaMercancia"],
                        PrimanetaContenedor = Request.Form["IptPutCertificatePrimaNetaContenedor"],
                        PrimanetaAgente = Request.Form["IptPutCertificatePrimaNetaAgente"],
                        DerechoCertificado = Request.Form["IptPutCertificateDerechoCertificado"],
                        Iva = Request.Form["IptPutCertificateIva"],
                        PrimaNetaCobrada = Request.Form["IptPutCertificatePrimaNetaCobrada"],
                        PrimaNetaCobrada2 = Request.Form["IptPutCertificatePrimaNetaCobrada2"],

                        idCertificate = int.Parse(Request.Form["IptPutCertificateId"]),
                    };
                    // The same field is parsed a second time so that the PDF step below can use
                    // the id.
                    Pdfid = int.Parse(Request.Form["IptPutCertificateId"]);
                    var certBl = new CertificadosBl();
                    // flag is whatever PutCertificados returns. The success or fail update message
                    // follows from it.
                    flag = certBl.PutCertificados(modeldata, userId);
                    msg = flag ? ResourceMsgs.MsgUpdateSucces : ResourceMsgs.MsgUpdateFail;
                }
                // This check sits outside the Request null test and reads
                // "IptPutCertificateGenerate", a different field from the one SaveCertificados
                // uses. A missing field throws on Trim and is reported as MsgError.
                flagPdf = Request.Form["IptPutCertificateGenerate"].Trim() == string.Empty ? false : true;                
                if (flagPdf)
                {
                    var certBl = new CertificadosBl();
                    // The PDF is stored under the certificate just updated. It runs only after the
                    // update, and it runs even when PutCertificados returned false.
                    var pdf = certBl.InsertPdf(userId, Pdfid);
                    // A positive PDF id moves the certificate to status 2. Otherwise Msg is
                    // replaced with MsgPdfFail while Flag keeps the update result, so the reply
                    // can read Flag true together with a PDF failure message.
                    if (pdf > 0)
                        /// <summary>
                        /// Update certificate with status unique field.
                        /// </summary>
                        certBl.UpdateCertificate(Pdfid, 2);
                    else
                        msg = ResourceMsgs.MsgPdfFail;
                }
               
            }
            catch (Exception)
            {
                // Any exception, from session parsing through PDF creation, gives Flag false and
                // MsgError. Flagpdf keeps whatever value it had reached before the exception.
                flag = false;
                msg = ResourceMsgs.MsgError;
            }
            return Json(new { Flag = flag, Msg = msg, Flagpdf = flagPdf }, JsonRequestBehavior.AllowGet);
        }

        
        /// <summary>
        /// Renders the certificate as HTML for preview and is also the source that Downloadpdf
        /// converts to PDF. int.Parse on id throws if id is missing or not numeric.
        /// </summary>
        public ActionResult PreViewpdf(string id, string HidelinkCertificate)
        {
            var model = new CertificateModelPdf();
            /// <summary>
            /// Gets the file PDF to certificate.
            /// </summary>
            model = new CertificadosBl().PreViewpdf(int.Parse(id));
            // The link flag depends only on whether the parameter was sent. Absent gives true, and
            // any value, even an empty string, gives false.
            if (HidelinkCertificate == null)
            {
                ViewBag.HidelinkCertificate = true;
            }
            else
            {
                ViewBag.HidelinkCertificate = false;
            }
            return View(model);
        }

        /// <summary>
        /// ActionAsPdf renders the "PreViewpdf" action and passes only id. HidelinkCertificate is
        /// therefore null in that call, and ViewBag.HidelinkCertificate is true in the PDF.
        /// </summary>
        public ActionResult Downloadpdf(string id)
        {
            var pdf = new ActionAsPdf("PreViewpdf", new { id });
            // Every download from this action gets the same fixed file name, whatever the
            // certificate id.
            pdf.FileName = "a.pdf";
            return pdf;
        }

        
        /// <summary>
        /// Loads the same PreViewpdf data and applies the same link-flag rule as PreViewpdf. It
        /// renders the CancelPdf view, which is the source for DownloaCancelpdf.
        /// </summary>
        public ActionResult CancelPdf(string id, string HidelinkCertificate)
        {
            var model = new CertificateModelPdf();
            /// <summary>
            /// Gets the file PDF to certificate.
            /// </summary>
            model = new CertificadosBl().PreViewpdf(int.Parse(id));
            // As in PreViewpdf, a call from DownloaCancelpdf sends no HidelinkCertificate, so the
            // flag is true in the generated PDF.
            if (HidelinkCertificate == null)
            {
                ViewBag.HidelinkCertificate = true;
            }
            else
            {
                ViewBag.HidelinkCertificate = false;
            }
            return View(model);
        }
        
        /// <summary>
        /// Renders "CancelPdf" through ActionAsPdf, passing only id, so the cancel view is produced
        /// with the link flag set to true.
        /// </summary>
        public ActionResult DownloaCancelpdf(string id)
        {
            var pdf = new ActionAsPdf("CancelPdf", new { id });
            // FileName is set to the physical server path that Server.MapPath gives for
            // "~/Content/cancelado.pdf", not to a bare name as in Downloadpdf.
            pdf.FileName = Server.MapPath("~/Content/cancelado.pdf");
            return pdf;
        }
    }
}
