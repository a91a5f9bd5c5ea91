/*
 * Holds the associate's client screens: a list page for one associate, a detail partial for
 * viewing or creating a client, and two JSON endpoints that save a new client or an edit. Each
 * path that reads or writes a client first checks with CertificadosBl.IsAssociateOfSession that
 * the associate involved belongs to the session. A client's associate is found by loading the
 * client through ClientesBl. The save endpoints read the user id that LoginController puts in
 * Session["idUser"] at sign-in.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Insurance.Bl;
using Insurance.Bl.Aseguradora;
using Insurance.Bl.Certificados;
using Insurance.Models.Clientes;
using Insurance.Utils;
using Resources;

namespace Insurance.Controllers.Clientes
{
    [AuthorizeSession(RolType.Associate)]
    public class ClientesController : Controller
    {
        public ActionResult Clientes(int? idAssociate)
        {
            // Asociados que puede ver el usuario: todos para el administrador, el propio para un asociado
            ViewBag.associates = new CertificadosBl().GetCertificatePrincipal().Associate;
            // A null idAssociate reaches the check as the empty string, since a null int? gives ""
            // from ToString. Any id the session may not see is cleared, so the page shows an empty
            // list instead of that associate's clients.
            if (!new CertificadosBl().IsAssociateOfSession(idAssociate.ToString())) idAssociate = null;
            ViewBag.idAssociate = idAssociate;
            return View(idAssociate.HasValue ? new ClientesBl().GetAssociateClientList(idAssociate.Value) : new List<ClientModel>());
        }

        public ActionResult GetClientesDetail(int idClient)
        {
            var bl = new ClientesBl();
            // An unknown client and a client of another associate both give 404, so the two cases
            // look the same to the caller.
            if (!IsClientOfSession(idClient)) return HttpNotFound();
            return Detail(bl.GetClientesListById(idClient), bl.GetClientInsurance(idClient));
        }

        public ActionResult PostClientesDetail(string idAssociate)
        {
            // A new client starts with only its associate set, so id stays 0 and no insurer is
            // marked as selected.
            return Detail(new ClientModel { idAssociate = idAssociate }, new int[0]);
        }

        // Un cliente de un asociado que el usuario puede ver
        private static bool IsClientOfSession(int idClient)
        {
            var client = new ClientesBl().GetClientesListById(idClient);
            // An id that loads no client gives false, so it is treated like a client the session
            // may not see.
            return client != null && new CertificadosBl().IsAssociateOfSession(client.idAssociate);
        }

        private ActionResult Detail(ClientModel model, int[] insurers)
        {
            ViewBag.insurers = new AseguradoraBl().GetAseguradoraList();
            ViewBag.selected = insurers;
            return PartialView("_ClientesDetail", model);
        }

        [HttpPost]
        public JsonResult SaveClientes(ClientModel model, int[] insurers)
        {
            var idUser = int.Parse(Session["idUser"].ToString());
            try
            {
                // && stops early: PostClientes runs only when the posted associate belongs to the
                // session, and a missing insurers array is sent as an empty one.
                var isSuccess = new CertificadosBl().IsAssociateOfSession(model.idAssociate) && new ClientesBl().PostClientes(model, idUser, insurers ?? new int[0]);
                return Json(new { finalizado = isSuccess, mensaje = isSuccess ? ResourceMsgs.MsgSaveSuccess : ResourceMsgs.MsgSaveFail });
            }
            catch (Exception ex)
            {
                return Json(new { finalizado = false, mensaje = ex.Message });
            }
        }

        [HttpPost]
        public JsonResult SaveEditClientes(ClientModel model, int[] insurers)
        {
            var idUser = int.Parse(Session["idUser"].ToString());
            try
            {
                // Both the stored client's associate and the posted one are checked, so an edit
                // can neither touch another associate's client nor move a client to an associate
                // outside the session.
                var isSuccess = IsClientOfSession(model.id) && new CertificadosBl().IsAssociateOfSession(model.idAssociate) && new ClientesBl().PutClientes(model, idUser, insurers ?? new int[0]);
                return Json(new { finalizado = isSuccess, mensaje = isSuccess ? ResourceMsgs.MsgUpdateSucces : ResourceMsgs.MsgUpdateFail });
            }
            catch (Exception ex)
            {
                return Json(new { finalizado = false, mensaje = ex.Message });
            }
        }
    }
}
