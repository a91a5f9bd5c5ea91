/*
 * Maps certificate, client, insurer and associate data from the DAL layer into models for
 * certificate forms, lists and PDF previews. Most methods run one DAL query and copy each
 * DataTable row into a model field by field. Single-record methods overwrite the same object on
 * every pass, so the last row wins. Bit columns become bools by checking whether their text
 * contains "True", and NULL numeric text becomes 0 or an empty string. SessionBl decides which
 * associates a user may see: administrators get every associate, and anyone else gets at most
 * their own. PreViewpdf also calls GetCertificateById to read the trip-continuation flag.
 */
using Insurance.Dal;
using Insurance.Models.Certificados;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Insurance.Bl.Certificados
{
    public class CertificadosBl
    {
        public CertificateModelPdf PreViewpdf (int idCertificate)
        {
            // With no rows the model keeps its defaults and action stays false, so action shows
            // whether a certificate was found.
            var result = new CertificateModelPdf();
            var data = new CertificadosDal().PreViewpdf(idCertificate);
            for (int i = 0; i < data.Rows.Count; i++)
            {
                result.Poliza = data.Rows[i]["NUMERO_POLIZA"].ToString();
                result.Asegurado = data.Rows[i]["ASEGURADO"].ToString();
                result.action = true;
                result.Beneficiario = data.Rows[i]["BENEFICIARIO"].ToString();
                result.Calle = data.Rows[i]["CALLE"].ToString();
                result.City = data.Rows[i]["MUNICIPIO"].ToString();
                result.CoberturaApartir = data.Rows[i]["FECHA_CERTIFICADO"].ToString();
                result.CoberturaHra = data.Rows[i]["COBERTURA_HORA"].ToString();
                result.Colony = data.Rows[i]["COLONIA"].ToString();
                result.color = data.Rows[i]["COLOR"].ToString();
                result.Contenedor1 = data.Rows[i]["CONTENEDOR1_DESCRIPCION"].ToString();
                result.Contenedor2 = data.Rows[i]["CONTENEDOR2_DESCRIPCION"].ToString();
                // Each pass calls GetCertificateById, which queries the same certificate again. A
                // true flag becomes "SI" and a false one becomes "NO".
                result.ContinuacionViaje = GetCertificateById(idCertificate).ContinuadeViaje ? "SI" : "NO";
                result.Country = data.Rows[i]["PAIS"].ToString();
                result.CP = data.Rows[i]["CP"].ToString();
                result.DateLastUpdate = data.Rows[i]["LastUpdateDate"].ToString();
                result.DescripcionMercancia = data.Rows[i]["DESCRIPCION_MERCANCIA"].ToString();
                result.DestinoEstado = data.Rows[i]["ESTADO_DESTINO_COBERTURA"].ToString();
                result.DestinoPais = data.Rows[i]["PAIS_DESTINO_COBERTURA"].ToString();
                result.DestinoPoblacion = data.Rows[i]["MUNICIPIO_DESTINO_COBERTURA"].ToString();
                result.Embarque = data.Rows[i]["EMBARQUE"].ToString();
                result.ExtNumber = data.Rows[i]["NO_EXTERIOR"].ToString();
                result.Folio = data.Rows[i]["NUMERO_FOLIO"].ToString();
                result.GuiaEmbarque = data.Rows[i]["GUIA_BL_PEDIM"].ToString();
                result.Marca = data.Rows[i]["MARCA"].ToString();
                result.MedioTransporte = data.Rows[i]["MEDIO_TRANSPORTE"].ToString();
                result.Modelo = data.Rows[i]["MODELO"].ToString();
                result.Moneda = data.Rows[i]["MONEDA"].ToString();
                result.Motor = data.Rows[i]["NO_MOTOR"].ToString();
                result.NomberLineaTransportista = data.Rows[i]["NOMBRE_LINEA_TRANSPORTISTA"].ToString();
                result.NombreChofer = data.Rows[i]["NOMBRE_CHOFER"].ToString();
                result.NumRemolques = data.Rows[i]["NO_REMOLQUES"].ToString();
                result.Observaciones = data.Rows[i]["OBSERVACIONES"].ToString();
                result.OrigenEstado = data.Rows[i]["ESTADO_COBERTURA"].ToString();
                result.OrigenPais = data.Rows[i]["PAIS_COBERTURA"].ToString();
                result.OrigenPoblacion = data.Rows[i]["MUNICIPIO_COBERTURA"].ToString();
                result.OutNumber = data.Rows[i]["NO_INTERIOR"].ToString();
                result.Placas = data.Rows[i]["PLACAS"].ToString();
                result.Rfc = data.Rows[i]["RFC"].ToString();
                result.serie = data.Rows[i]["NO_SERIE"].ToString();
                result.State = data.Rows[i]["ESTADO"].ToString();
                result.TipoEmbarque = data.Rows[i]["TIPO_EMBARQUE"].ToString();
                result.TipoEmpaque = data.Rows[i]["TIPO_EMPAQUE"].ToString();
                result.TipoLineaTransportista = data.Rows[i]["TIPO_LINEA_TRANS"].ToString();
                result.ValorTotalEmbarque = data.Rows[i]["VALOR_EMBARQUE"].ToString();
                result.YO = data.Rows[i]["Y_O"].ToString();
            }
            return result;
        }

        public int InsertPdf(int idUser, int idCertificate)
        {
            // Passes through to the DAL and returns its integer result as is.
            return new CertificadosDal().InsertPdf(idUser, idCertificate);
        }

        public CertificateModal GetCertificatePrincipal()
        {
            CertificateModal result = new CertificateModal();
            List<Associate> list = new List<Associate>();
            CertificadosDal broker = new CertificadosDal();
            SessionBl session = new SessionBl();

            // The role check picks the query: administrators list every associate and other users
            // list only their own.
            if (session.IsadminRol())
            {
                var dtAs = broker.GetAssociateByAdmin();


                for (int i = 0; i < dtAs.Rows.Count; i++)
                {
                    list.Add(new Associate
                    {
                        idAssociate = int.Parse(dtAs.Rows[i]["RowId"].ToString()),

                        NameAssociate = dtAs.Rows[i]["FULL_NAME"].ToString(),
                    });
                }
            }
            else
            {
                // El asociado del usuario en sesion (USERS.USER_NAME = ASSOCIATE.MAIL), si lo tiene
                var dsAs = broker.GetAssociate(session.GetIdUserSession());
                // The DataSet must contain a table named "ASSOCIATE". A missing table makes the
                // indexer return null, and Rows then throws. If no row comes back, the list stays
                // empty.
                if (dsAs.Tables["ASSOCIATE"].Rows.Count > 0)
                list.Add(new Associate {
                    idAssociate = int.Parse(dsAs.Tables["ASSOCIATE"].Rows[0]["RowId"].ToString()),
                    NameAssociate = session.GetNameUserInSession(),
                })
                ;
            }

            result.Associate = list;

            return result;
        }

        // El administrador ve a todos los asociados; un asociado solo a si mismo
        public bool IsAssociateOfSession(string idAssociate)
        {
            // Administrators short-circuit before any query runs. Otherwise the ids are compared
            // as text, so "7" matches associate 7 but "07" does not.
            return new SessionBl().IsadminRol() || GetCertificatePrincipal().Associate.Exists(a => a.idAssociate.ToString() == idAssociate);
        }

        public bool UpdateCertificate(int idCertificate, int status)
        {
            // The status is passed through unchanged and the DAL's bool is returned.
            return new CertificadosDal().UpdateCertificate(idCertificate, status);
        }

        public int PostCertificados(CertificateModel model, int idUser)
        {
            // Returns the DAL's integer result for the new certificate unchanged.
            return new CertificadosDal().PostCertificate(model, idUser);
        }

        public bool PutCertificados(CertificateModel model, int idUser)
        {
            return new CertificadosDal().PutCertificate(model, idUser);
        }

        public List<Client> GetClientToPrincipal(int idAssociate)
        {
            List<Client> list = new List<Client>();
            CertificadosDal broker = new CertificadosDal();
            // Empty result gives an empty list; each row needs a numeric RowId.
            var dtClients = broker.GetClientsByAssociate(idAssociate);
            for (int i = 0; i < dtClients.Rows.Count; i++)
            {
                list.Add(new Client
                {
                    idClient = int.Parse(dtClients.Rows[i]["RowId"].ToString()),
                    NameClient = dtClients.Rows[i]["FULL_NAME"].ToString()
                });
            }
            return list;
        }

        public CertificateModel GetCertificateById(int idCertificate)
        {
            // With no matching row, a default CertificateModel comes back with zero ids.
            var result = new CertificateModel();

            var data = new CertificadosDal().GetCertificadosById(idCertificate);

            for (int i = 0; i < data.Rows.Count; i++)
            {
                result.GeneralYO = data.Rows[i]["Y_O"].ToString();
                result.GeneralRFC =data.Rows[i]["RFC"].ToString();
                result.GeneralCalle = data.Rows[i]["CALLE"].ToString();
                result.GeneralNInterior = data.Rows[i]["NO_INTERIOR"].ToString();
                result.GeneralNExterior = data.Rows[i]["NO_EXTERIOR"].ToString();
                result.GeneralColonia = data.Rows[i]["COLONIA"].ToString();
                result.GeneralPais = data.Rows[i]["PAIS"].ToString();
                result.GeneralEstado =data.Rows[i]["ESTADO"].ToString();
                result.GeneralPoblacion = data.Rows[i]["POBLA_MUN_DEL"].ToString();
                result.GeneralCP = data.Rows[i]["CP"].ToString();
                result.TransBl = data.Rows[i]["NO_GUIA_EMBARQUE"].ToString();
                // A bit column prints as "True" or "False", so Contains("True") gives the bool,
                // and a NULL (empty text) becomes false.
                result.doubleembarque = (data.Rows[i]["DOBLE_REMOLQUE"].ToString().Contains("True")? true: false);
                result.amparaDobleContenedor = (data.Rows[i]["AMPARA_CONTENEDOR"].ToString().Contains("True") ? true : false);
                result.tipoEmbarque = data.Rows[i]["TIPO_EMBARQUE"].ToString();
                result.medioTransporte = data.Rows[i]["MEDIO_TRANSPORTE"].ToString();

                //embarques
                result.Conten1Contenedor = data.Rows[i]["CONTEN1_NO"].ToString();
                result.Conten1TipoContent = data.Rows[i]["CONTEN1_TIPO"].ToString();
                result.Conten1Mercancia = data.Rows[i]["CONTEN1_MERCA"].ToString();
                result.Conten1Grupo = data.Rows[i]["CONTEN1_GRUPO"].ToString();
                result.Conten1Descripcion = data.Rows[i]["CONTEN1_DESCRIP"].ToString();

                result.Conten2Contenedor = data.Rows[i]["CONTEN2_NO"].ToString();
                result.Conten2TipoContent = data.Rows[i]["CONTEN2_TIPO"].ToString();
                result.Conten2Mercancia = data.Rows[i]["CONTEN2_MERCA"].ToString();
                result.Conten2Grupo = data.Rows[i]["CONTEN2_GRUPO"].ToString(); 
                result.Conten2Descripcion = data.Rows[i]["CONTEN2_DESCRIP"].ToString();
                result.bienesUsuariosDesperdicioReconstruidos = (data.Rows[i]["BIENES_USADOS"].ToString().Contains("True") ? true : false);
                result.ContinuadeViaje = (data.Rows[i]["CONTINUACION_VIAJE"].ToString().Contains("True") ? true : false);
                //embarques

                var dia = DateTime.Parse(data.Rows[i]["FECHA_INICIO_COBERTURA"].ToString()).ToString("yyyy'-'MM'-'dd");
                // A start date of 1900-01-01 is shown as an empty field; any other date keeps its
                // yyyy-MM-dd form.
                result.TransCoberApartir = (dia != "1900-01-01" ? dia : "");
                var hora = data.Rows[i]["HORA_INCIO_COBERTURA"].ToString();
                // A stored hour of exactly "00:59:59" is shown as empty; any other text passes
                // through unchanged.
                result.TransHora = (hora != "00:59:59"? hora:"");
                result.TransTypeLinea = data.Rows[i]["TIPO_LINEA_TRANS"].ToString();
                result.TransTipoVehiculo = data.Rows[i]["TIPO_VEHICULO"].ToString();
                result.TransTipoNombreLineaTrans = data.Rows[i]["NOMBRE_TRANSPORTISTA"].ToString();
                result.TransMarca = data.Rows[i]["MARCA"].ToString();
                result.TransModelo = data.Rows[i]["MODELO"].ToString();
                result.TransPlaca = data.Rows[i]["PLACAS"].ToString();
                result.TransMotor = data.Rows[i]["MOTOR"].ToString();
                result.TransSerie = data.Rows[i]["NO_SERIE"].ToString();
                result.Trancolor = data.Rows[i]["COLOR"].ToString();
                result.TransChofer = data.Rows[i]["NOMBRE_CHOFER"].ToString();
                result.CoberOrigenPais = data.Rows[i]["ORIGEN_PAIS"].ToString();
                result.CoberOrigenEstado = data.Rows[i]["ORIGEN_ESTADO"].ToString();
                result.CoberOrigenMunicipio = data.Rows[i]["ORIGEN_POB_MUN_DEL"].ToString();
                result.CoberDestPais = data.Rows[i]["DESTINO_PAIS"].ToString();
                result.CoberDestEstado = data.Rows[i]["DESTINO_ESTADO"].ToString();
                result.CoberDestMunicipio = data.Rows[i]["DESTINO_POB_MUN_DEL"].ToString();
                // CoberOtros is filled from TIPO_EMPAQUE and CoberOtros2 from
                // RECORRIDO_TRANSPORTE.
                result.CoberOtros = data.Rows[i]["TIPO_EMPAQUE"].ToString();
                result.CoberOtros2 = data.Rows[i]["RECORRIDO_TRANSPORTE"].ToString();
                result.CoberSistemaSatelital = (data.Rows[i]["SISTEMA_SATELITAL"].ToString().Contains("True") ? true : false);
                result.CoberSistemaSatelitalDescription = data.Rows[i]["DESCRIP_SISTEMA"].ToString();

                result.ValorEMoneda = data.Rows[i]["MONEDA"].ToString();
                result.ValorMercanciaCont2 = data.Rows[i]["VALOR_MERCANCIA2"].ToString();
                result.ValorMercanciaCont1 = data.Rows[i]["VALOR_MERCANCIA1"].ToString();
                result.Iva = data.Rows[i]["IVA"].ToString();
                result.PrimaNetaCobrada = data.Rows[i]["PRIMA_NETA_1"].ToString();
                result.PrimaNetaCobrada2 = data.Rows[i]["PRIMA_NETA_2"].ToString();

                // These four ids use int.Parse, so a NULL in any of them throws a FormatException.
                result.idCliente = int.Parse(data.Rows[i]["CLIENT_ID"].ToString());
                result.idAsociado = int.Parse(data.Rows[i]["ASSOCIATE_ID"].ToString());
                result.idAseguradora = int.Parse(data.Rows[i]["INSURER_ID"].ToString());
                result.idCertificate = int.Parse(data.Rows[i]["RowId"].ToString());
                result.ValorEPrima = data.Rows[i]["PRIMA_PAGAR"].ToString();
            }

            return result;
        }

        public List<Insurer> GetInsurerToPrincipal(int idClient)
        {
            List<Insurer> list = new List<Insurer>();
            ClientesDal broker = new ClientesDal();
            // Insurers come from ClientesDal rather than CertificadosDal, so this reads the
            // insurers linked to the client.
            var dtInsurers = broker.GetClientInsurance(idClient);
            for (int i = 0; i < dtInsurers.Rows.Count; i++)
            {
                list.Add(new Insurer
                {
                    idInsurer =int.Parse(dtInsurers.Rows[i]["INSURER_ID"] .ToString()),
                    NameInsurer = dtInsurers.Rows[i]["NAME"].ToString()
                });
            }
            return list;
        }

        public List<Client> GetSToPrincipal(int idAssociate)
        {
            List<Client> list = new List<Client>();
            CertificadosDal broker = new CertificadosDal();
            SessionBl session = new SessionBl();
            // Runs the same query and mapping as GetClientToPrincipal.
            var dtAs = broker.GetClientsByAssociate(idAssociate);
            for (int i = 0; i < dtAs.Rows.Count; i++)
            {
                list.Add(new Client
                {
                    idClient = int.Parse(dtAs.Rows[i]["RowId"].ToString()),
                    NameClient = dtAs.Rows[i]["FULL_NAME"].ToString()
                });
            }
            return list;
        }

        public List<CertificadosModel> GetCertificateList(int clientId)
        {
            var result = new List<CertificadosModel>();
            var data = new CertificadosDal().GetCertificados(clientId);
            for (int i = 0; i < data.Rows.Count; i++)
            {
                result.Add(new CertificadosModel
                {
                    id = int.Parse(data.Rows[i]["RowId"].ToString()),
                    folio= data.Rows[i]["NO_GUIA_EMBARQUE"].ToString(),
                    status= int.Parse(data.Rows[i]["STATUS"].ToString()),
                    date= (DateTime)data.Rows[i]["LastUpdateDate"],
                    beneficiary= data.Rows[i]["NAME_CLIENT"].ToString(),
                    associate = data.Rows[i]["NAME_ASSOCIATE"].ToString(),
                    insurance =data.Rows[i]["NAME_INSURANCE"].ToString(),
                    medium = data.Rows[i]["MEDIO_TRANSPORTE"].ToString(),
                    origin = data.Rows[i]["ORIGEN_POB_MUN_DEL"].ToString() + " " + data.Rows[i]["ORIGEN_ESTADO"].ToString() + ", " + data.Rows[i]["ORIGEN_PAIS"].ToString(),
                    destiny = data.Rows[i]["DESTINO_POB_MUN_DEL"].ToString() + " " + data.Rows[i]["DESTINO_ESTADO"].ToString() + ", " + data.Rows[i]["DESTINO_PAIS"].ToString(),  
                    shipment =(data.Rows[i]["PRIMA_NETA_2"].ToString() != ""? float.Parse( data.Rows[i]["PRIMA_NETA_2"].ToString()):0),
                    primaTotal = (data.Rows[i]["PRIMA_PAGAR"].ToString()!="" ? float.Parse(data.Rows[i]["PRIMA_PAGAR"].ToString()) : 0 )
          
                });
            }
            return result;
        }


        /// <summary>
        /// Returns a MailDataModel filled with fixed values, whatever mailuser is.
        /// </summary>
        public MailDataModel GetMailUser(string mailuser)
        {

            var result = new MailDataModel();

            result.firstName = "sample";
            result.email = "sample.user@mail.example";
            result.adminEmail = "sample.user@mail.example";
            result.id = 1;
            result.lastName = "User";
            result.liga = "www";
            result.PasswordAccount = "";
            // Port 587 and the Gmail SMTP host are set directly here, while
            // AsociadosBl.GetMailUser reads its server and port from resources.
            result.port = 587;
            result.server = "smtp.gmail.com";
            
            return result;
        }

    }

    
}
