using System;
using System.Data;
using CoreBE;

namespace InsuranceBE
{
    /// <summary>
    /// Reads and writes rows of the PDF_CERTIFICATE table. Every method builds its own
    /// SQLServerControl from the connection string it is given, so no connection state is shared
    /// between calls.
    /// </summary>
    public class PdfCertificates
    {
        public DataTable QueryPdfCertificate(string ConnectionString)
        {
            SQLServerControl SQLSC = new SQLServerControl();
            SQLSC.ConnectionString = ConnectionString;
            // Only rows with EnableSystem=1 are returned, so a row updated with enableSystem 0 no
            // longer appears here. When nothing matches, the result is an empty table, not null.
            DataSet certificate = SQLSC.RunQuery("SELECT * FROM PDF_CERTIFICATE WHERE EnableSystem=1");
            // The query is a single SELECT, so its rows are in the first table of the returned
            // DataSet.
            DataTable dt = certificate.Tables[0];
            return dt;
        }

        /// <summary>
        /// Same filter as the overload above, narrowed to one CERTIFICATE_ID. The table can still
        /// hold zero or several rows, because the column is only filtered here and nothing requires
        /// it to be unique.
        /// </summary>
        public DataTable QueryPdfCertificate(string ConnectionString, int certificateId)
        {
            SQLServerControl SQLSC = new SQLServerControl();
            SQLSC.ConnectionString = ConnectionString;
            // certificateId is an int, so the concatenation always produces a numeric literal such
            // as "CERTIFICATE_ID=42".
            DataSet certificate = SQLSC.RunQuery("SELECT * FROM PDF_CERTIFICATE WHERE EnableSystem=1 AND CERTIFICATE_ID=" + certificateId);
            DataTable dt = certificate.Tables[0];
            return dt;
        }
        
        /// <summary>
        /// Insert PDF certificate.
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="appId">Application Id</param>
        /// <param name="ConnectionString">Connection String</param>
        /// <param name="CERTIFICATE_ID">Certificate Id</param>
        /// <returns>Last Inserted Id</returns>
        public int InsertViewPdfCertificate(int userId, int appId, string ConnectionString, int CERTIFICATE_ID)
        {
            Certificates certificates = new Certificates();
            // The certificate row supplies the vehicle, address, transport and currency fields
            // copied below. Only the first row is read. If the query returns no rows, Rows[0]
            // throws before anything is inserted.
            DataTable cert = certificates.QueryCertificate(userId, appId, ConnectionString, CERTIFICATE_ID);
            // Arguments bind to InsertPdfCertificate by position, and almost all of them are
            // strings, so dropping or adding one still compiles but shifts every later value into
            // the wrong column. The values that are not read from the row are fixed text. For
            // example, "10" lands in NO_INTERIOR and "1" in NO_REMOLQUES. Row values go through
            // ToString(), so a DBNull column becomes an empty string rather than null. The three
            // logos are passed as non-null, zero-length arrays.
            int lastInsertId = this.InsertPdfCertificate(userId, appId, ConnectionString, CERTIFICATE_ID,
"CSA967210000", "AXA15KMVP010107", "08/07/2017", "07:00", "JALMETRA RISK SERVICES, SC", "FRUTAS DEL NORTE SA DE CV",
cert.Rows[0]["Y_O"].ToString(), cert.Rows[0]["RFC"].ToString(), cert.Rows[0]["CALLE"].ToString(), "10",
cert.Rows[0]["NO_EXTERIOR"].ToString(), cert.Rows[0]["COLONIA"].ToString(), cert.Rows[0]["PAIS"].ToString(),
cert.Rows[0]["ESTADO"].ToString(), " ", cert.Rows[0]["CP"].ToString(), " ", " ",
" ", " ", cert.Rows[0]["MEDIO_TRANSPORTE"].ToString(), cert.Rows[0]["TIPO_LINEA_TRANS"].ToString(), " ",
cert.Rows[0]["TIPO_EMBARQUE"].ToString(), "", cert.Rows[0]["MARCA"].ToString(),
cert.Rows[0]["MODELO"].ToString(), cert.Rows[0]["PLACAS"].ToString(), "", cert.Rows[0]["NO_SERIE"].ToString(),
cert.Rows[0]["COLOR"].ToString(), cert.Rows[0]["NOMBRE_CHOFER"].ToString(), "¨EL TRAYECTO ES CONTINUACION DE VIAJE? SI",
"RIESGOS ORDINARIOS DE TRÁNSITO Y ROBO TOTAL", "CONTENEDORES 02", " ", " ", "",
"", " ", " ", " ", " ",
"01 EL ADECUADO SEGUN LA NATURALEZA PROPIA DE LA MERCANCIA", "$1,610,625.00", "", 
cert.Rows[0]["MONEDA"].ToString(), "1", "ESTE CERTIFICADO AMPARA ADICIONAL AL VALOR TOTAL DEL EMBARQUE ARRIBA SEÑALADO, YA INCLUIDO EL COSTO DE LA PRIMA TOTAL A PAGAR",
"", "", "SIN OBSERVACIONES",
"ESTE CERTIFICADO SE ENCUENTRA SUJETO A LAS CONDICIONES GENERALES Y SEGURO DEL TRANSPORTE DE CARGA CSA967210000 DE AXA SEGUROS S.A. DE C.V.", 
"TEL.01(000)0000 000 ; 01(00) 0000-0000; WWW.ASISTENCIA-CARGA.EXAMPLE", "00*000000+*0/00*00/0000", "(00 00 000 000; 01800 0000 000; WWW.EVVOLIX.EXAMPLE", "LADA SIN COSTO 01800 000 0000", "EMAIL:WWW.AXA.MX",
new byte[0], new byte[0], new byte[0]);
                                                    
            // This is the id reported by InsertInTable for the new PDF_CERTIFICATE row, not the
            // CERTIFICATE_ID of the source certificate.
            return lastInsertId;
        }

        /// <summary>
        /// Insert PDF Certificate.
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="appId">Application Id</param>
        /// <param name="ConnectionString">Connection String</param>
        /// <param name="CERTIFICATE_ID">Certificate Id</param>
        /// <param name="NUMERO_POLIZA">Policy</param> 
        /// <param name="NUMERO_FOLIO">Folio</param> 
        /// <param name="FECHA_CERTIFICADO">Certificate Date</param>
        /// <param name="HORA_CERTIFICADO">Certificate Time</param>
        /// <param name="ASEGURADO">Insured</param>
        /// <param name="BENEFICIARIO">Beneficiary</param>
        /// <param name="Y_O">Y_O</param>
        /// <param name="RFC">Tax Id</param>
        /// <param name="CALLE">Street</param>
        /// <param name="NO_INTERIOR">Internal Number</param>
        /// <param name="NO_EXTERIOR">External Number</param>
        /// <param name="COLONIA">Colonia</param>
        /// <param name="PAIS">Country</param>
        /// <param name="ESTADO">State</param>
        /// <param name="MUNICIPIO">Municipality</param>
        /// <param name="CP">Postal Code</param>
        /// <param name="GUIA_BL_PEDIM">Guia-BL-Pedim</param>
        /// <param name="ID_CONTAINER">Id Container</param>
        /// <param name="INI_COBERTURA">Ini Coverage</param>
        /// <param name="COBERTURA_HORA">Coverage Hour</param>
        /// <param name="MEDIO_TRANSPORTE">Transport Medium</param>
        /// <param name="TIPO_LINEA_TRANS">Trans Line Type</param>
        /// <param name="EMBARQUE">Embarque</param>
        /// <param name="TIPO_EMBARQUE">Shipment Type</param>
        /// <param name="NOMBRE_LINEA_TRANSPORTISTA">Transporter Name</param>
        /// <param name="MARCA">Brand</param>
        /// <param name="MODELO">Model</param>
        /// <param name="PLACAS">License Plate</param>
        /// <param name="NO_MOTOR">Engine Num</param>
        /// <param name="NO_SERIE">Serial Num</param>
        /// <param name="COLOR">Color</param>
        /// <param name="NOMBRE_CHOFER">Driver Name</param>
        /// <param name="COBERTURA_TRAYECTO">Coverage Route</param>
        /// <param name="COBERTURA_RIESGOS">Coverage Risk</param>
        /// <param name="COBERTURA_CONTENEDORES">Ccoverage Containers</param>
        /// <param name="ORIGEN_EMBARQUE">Shipping Origin</param>
        /// <param name="PAIS_COBERTURA">Coverage Country</param>
        /// <param name="ESTADO_COBERTURA">Coverage State</param>
        /// <param name="MUNICIPIO_COBERTURA">Coverage Municipality</param>
        /// <param name="PAIS_DESTINO_COBERTURA">Coverage Destination Country</param>
        /// <param name="ESTADO_DESTINO_COBERTURA">Coverage Destination State</param>
        /// <param name="MUNICIPIO_DESTINO_COBERTURA">Coverage Destination Municipality</param>
        /// <param name="DESCRIPCION_MERCANCIA">Goods Description</param>
        /// <param name="TIPO_EMPAQUE">Packing Type</param>
        /// <param name="VALOR_EMBARQUE">Shipping Value</param>
        /// <param name="PRIMA_TOTAL">Total Prima</param>
        /// <param name="MONEDA">Coin</param>
        /// <param name="NO_REMOLQUES">No. Trailers</param>
        /// <param name="CERTIFICADO_NOTA_AMPARO">Guarantee Note Certificate</param>
        /// <param name="CONTENEDOR1_DESCRIPCION">Container 1 Description</param>
        /// <param name="CONTENEDOR2_DESCRIPCION">Container 2 Description</param>
        /// <param name="OBSERVACIONES">Observations</param>
        /// <param name="CONDICIONES_GENERALES">General Conditions</param>
        /// <param name="TEL_ASISTENCIA_ASEGURADORA">Insurer Assistance Phone</param>
        /// <param name="OTRO_ASISTENCIA_ASEGURADORA">Other Insurer Assistance</param> 
        /// <param name="TEL_ASISTENCIA_EVVOLIX">Evvolix Assistance</param>
        /// <param name="REPORTE_SIENIESTRO_TEL">Siniester Report</param>
        /// <param name="REPORTE_SIENIESTRO_EMAIL">Siniester Report</param>
        /// <param name="LOGO_INSURER">Insurer Logo</param>
        /// <param name="LOGO_ASSOCIATE">Associate Logo</param>
        /// <param name="LOGO_JALMETRA">JALMETRA Logo</param>
        /// <returns>Last Inserted Id</returns>  
        public int InsertPdfCertificate(int userId, int appId, string ConnectionString, int CERTIFICATE_ID,
string NUMERO_POLIZA, string NUMERO_FOLIO, string FECHA_CERTIFICADO, string HORA_CERTIFICADO, string ASEGURADO, string BENEFICIARIO,
string Y_O, string RFC, string CALLE, string NO_INTERIOR, string NO_EXTERIOR, string COLONIA, string PAIS, string ESTADO, string MUNICIPIO, string CP,
string GUIA_BL_PEDIM, string ID_CONTAINER, string INI_COBERTURA, string COBERTURA_HORA, string MEDIO_TRANSPORTE,
string TIPO_LINEA_TRANS, string EMBARQUE, string TIPO_EMBARQUE, string NOMBRE_LINEA_TRANSPORTISTA, string MARCA,
string MODELO, string PLACAS, string NO_MOTOR, string NO_SERIE, string COLOR, string NOMBRE_CHOFER,
string COBERTURA_TRAYECTO, string COBERTURA_RIESGOS, string COBERTURA_CONTENEDORES, string ORIGEN_EMBARQUE,
string PAIS_COBERTURA, string ESTADO_COBERTURA, string MUNICIPIO_COBERTURA, string PAIS_DESTINO_COBERTURA,
string ESTADO_DESTINO_COBERTURA, string MUNICIPIO_DESTINO_COBERTURA, string DESCRIPCION_MERCANCIA,
string TIPO_EMPAQUE, string VALOR_EMBARQUE, string PRIMA_TOTAL, string MONEDA, string NO_REMOLQUES,
string CERTIFICADO_NOTA_AMPARO, string CONTENEDOR1_DESCRIPCION, string CONTENEDOR2_DESCRIPCION, string OBSERVACIONES,
string CONDICIONES_GENERALES, string TEL_ASISTENCIA_ASEGURADORA, string OTRO_ASISTENCIA_ASEGURADORA,
string TEL_ASISTENCIA_EVVOLIX, string REPORTE_SIENIESTRO_TEL, string REPORTE_SIENIESTRO_EMAIL, byte[] LOGO_INSURER,
byte[] LOGO_ASSOCIATE, byte[] LOGO_JALMETRA
)
        {
            // A new control is created for each insert, so this method does not depend on any
            // earlier call having set a connection string.
            SQLServerControl SQLSC = new SQLServerControl();
            SQLSC.ConnectionString = ConnectionString;

            // columns and values are parallel arrays, and columns[i] names the column that
            // receives values[i]. Both arrays hold 62 entries. CERTIFICATE_ID is last here even
            // though it is the fourth method parameter, so it pairs with the last entry of values.
            // Adding a field means adding it at the same index in both arrays.
            string[] columns = {"NUMERO_POLIZA", "NUMERO_FOLIO", "FECHA_CERTIFICADO", "HORA_CERTIFICADO", "ASEGURADO", "BENEFICIARIO",
"Y_O", "RFC", "CALLE", "NO_INTERIOR", "NO_EXTERIOR", "COLONIA", "PAIS", "ESTADO", "MUNICIPIO", "CP",
"GUIA_BL_PEDIM", "ID_CONTAINER", "INI_COBERTURA", "COBERTURA_HORA", "MEDIO_TRANSPORTE",
"TIPO_LINEA_TRANS", "EMBARQUE", "TIPO_EMBARQUE", "NOMBRE_LINEA_TRANSPORTISTA", "MARCA",
"MODELO", "PLACAS", "NO_MOTOR", "NO_SERIE", "COLOR", "NOMBRE_CHOFER",
"COBERTURA_TRAYECTO", "COBERTURA_RIESGOS", "COBERTURA_CONTENEDORES", "ORIGEN_EMBARQUE",
"PAIS_COBERTURA", "ESTADO_COBERTURA", "MUNICIPIO_COBERTURA", "PAIS_DESTINO_COBERTURA",
"ESTADO_DESTINO_COBERTURA", "MUNICIPIO_DESTINO_COBERTURA", "DESCRIPCION_MERCANCIA",
"TIPO_EMPAQUE", "VALOR_EMBARQUE", "PRIMA_TOTAL", "MONEDA", "NO_REMOLQUES",
"CERTIFICADO_NOTA_AMPARO", "CONTENEDOR1_DESCRIPCION", "CONTENEDOR2_DESCRIPCION", "OBSERVACIONES",
"CONDICIONES_GENERALES", "TEL_ASISTENCIA_ASEGURADORA", "OTRO_ASISTENCIA_ASEGURADORA",
"TEL_ASISTENCIA_EVVOLIX", "REPORTE_SIENIESTRO_TEL", "REPORTE_SIENIESTRO_EMAIL", "LOGO_INSURER",
"LOGO_ASSOCIATE", "LOGO_JALMETRA", "CERTIFICATE_ID"};

            // This is an object[] so the int id and the byte[] logos can sit beside the strings.
            // The order must match columns entry for entry, because a swapped pair is written to
            // the wrong column without any error.
            object[] values = {NUMERO_POLIZA, NUMERO_FOLIO, FECHA_CERTIFICADO, HORA_CERTIFICADO, ASEGURADO, BENEFICIARIO,
Y_O, RFC, CALLE, NO_INTERIOR, NO_EXTERIOR, COLONIA, PAIS, ESTADO, MUNICIPIO, CP,
GUIA_BL_PEDIM, ID_CONTAINER, INI_COBERTURA, COBERTURA_HORA, MEDIO_TRANSPORTE,
TIPO_LINEA_TRANS, EMBARQUE, TIPO_EMBARQUE, NOMBRE_LINEA_TRANSPORTISTA, MARCA,
MODELO, PLACAS, NO_MOTOR, NO_SERIE, COLOR, NOMBRE_CHOFER,
COBERTURA_TRAYECTO, COBERTURA_RIESGOS, COBERTURA_CONTENEDORES, ORIGEN_EMBARQUE,
PAIS_COBERTURA, ESTADO_COBERTURA, MUNICIPIO_COBERTURA, PAIS_DESTINO_COBERTURA,
ESTADO_DESTINO_COBERTURA, MUNICIPIO_DESTINO_COBERTURA, DESCRIPCION_MERCANCIA,
TIPO_EMPAQUE, VALOR_EMBARQUE, PRIMA_TOTAL, MONEDA, NO_REMOLQUES,
CERTIFICADO_NOTA_AMPARO, CONTENEDOR1_DESCRIPCION, CONTENEDOR2_DESCRIPCION, OBSERVACIONES,
CONDICIONES_GENERALES, TEL_ASISTENCIA_ASEGURADORA, OTRO_ASISTENCIA_ASEGURADORA,
TEL_ASISTENCIA_EVVOLIX, REPORTE_SIENIESTRO_TEL, REPORTE_SIENIESTRO_EMAIL, LOGO_INSURER,
LOGO_ASSOCIATE, LOGO_JALMETRA, CERTIFICATE_ID};

            // userId and appId are passed to InsertInTable along with the table name. The returned
            // int is handed straight back to the caller as the new row's id.
            int lastInsertId = SQLSC.InsertInTable(userId, appId, "PDF_CERTIFICATE", columns, values);
            return lastInsertId;
        }

        /// <summary>
        /// Update PDF Certificate.
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="appId">Application Id</param>
        /// <param name="ConnectionString">Connection String</param>
        /// <param name="CERTIFICATE_ID">Certificate Id</param>
        /// <param name="NUMERO_POLIZA">Policy</param> 
        /// <param name="NUMERO_FOLIO">Folio</param> 
        /// <param name="FECHA_CERTIFICADO">Certificate Date</param>
        /// <param name="HORA_CERTIFICADO">Certificate Time</param>
        /// <param name="ASEGURADO">Insured</param>
        /// <param name="BENEFICIARIO">Beneficiary</param>
        /// <param name="Y_O">Y_O</param>
        /// <param name="RFC">Tax Id</param>
        /// <param name="CALLE">Street</param>
        /// <param name="NO_INTERIOR">Internal Number</param>
        /// <param name="NO_EXTERIOR">External Number</param>
        /// <param name="COLONIA">Colonia</param>
        /// <param name="PAIS">Country</param>
        /// <param name="ESTADO">State</param>
        /// <param name="MUNICIPIO">Municipality</param>
        /// <param name="CP">Postal Code</param>
        /// <param name="GUIA_BL_PEDIM">Guia-BL-Pedim</param>
        /// <param name="ID_CONTAINER">Id Container</param>
        /// <param name="INI_COBERTURA">Ini Coverage</param>
        /// <param name="COBERTURA_HORA">Coverage Hour</param>
        /// <param name="MEDIO_TRANSPORTE">Transport Medium</param>
        /// <param name="TIPO_LINEA_TRANS">Trans Line Type</param>
        /// <param name="EMBARQUE">Embarque</param>
        /// <param name="TIPO_EMBARQUE">Shipment Type</param>
        /// <param name="NOMBRE_LINEA_TRANSPORTISTA">Transporter Name</param>
        /// <param name="MARCA">Brand</param>
        /// <param name="MODELO">Model</param>
        /// <param name="PLACAS">License Plate</param>
        /// <param name="NO_MOTOR">Engine Num</param>
        /// <param name="NO_SERIE">Serial Num</param>
        /// <param name="COLOR">Color</param>
        /// <param name="NOMBRE_CHOFER">Driver Name</param>
        /// <param name="COBERTURA_TRAYECTO">Coverage Route</param>
        /// <param name="COBERTURA_RIESGOS">Coverage Risk</param>
        /// <param name="COBERTURA_CONTENEDORES">Ccoverage Containers</param>
        /// <param name="ORIGEN_EMBARQUE">Shipping Origin</param>
        /// <param name="PAIS_COBERTURA">Coverage Country</param>
        /// <param name="ESTADO_COBERTURA">Coverage State</param>
        /// <param name="MUNICIPIO_COBERTURA">Coverage Municipality</param>
        /// <param name="PAIS_DESTINO_COBERTURA">Coverage Destination Country</param>
        /// <param name="ESTADO_DESTINO_COBERTURA">Coverage Destination State</param>
        /// <param name="MUNICIPIO_DESTINO_COBERTURA">Coverage Destination Municipality</param>
        /// <param name="DESCRIPCION_MERCANCIA">Goods Description</param>
        /// <param name="TIPO_EMPAQUE">Packing Type</param>
        /// <param name="VALOR_EMBARQUE">Shipping Value</param>
        /// <param name="PRIMA_TOTAL">Total Prima</param>
        /// <param name="MONEDA">Coin</param>
        /// <param name="NO_REMOLQUES">No. Trailers</param>
        /// <param name="CERTIFICADO_NOTA_AMPARO">Guarantee Note Certificate</param>
        /// <param name="CONTENEDOR1_DESCRIPCION">Container 1 Description</param>
        /// <param name="CONTENEDOR2_DESCRIPCION">Container 2 Description</param>
        /// <param name="OBSERVACIONES">Observations</param>
        /// <param name="CONDICIONES_GENERALES">General Conditions</param>
        /// <param name="TEL_ASISTENCIA_ASEGURADORA">Insurer Assistance Phone</param>
        /// <param name="OTRO_ASISTENCIA_ASEGURADORA">Other Insurer Assistance</param> 
        /// <param name="TEL_ASISTENCIA_EVVOLIX">Evvolix Assistance</param>
        /// <param name="REPORTE_SIENIESTRO_TEL">Siniester Report</param>
        /// <param name="REPORTE_SIENIESTRO_EMAIL">Siniester Report</param>
        /// <param name="LOGO_INSURER">Insurer Logo</param>
        /// <param name="LOGO_ASSOCIATE">Associate Logo</param>
        /// <param name="LOGO_JALMETRA">JALMETRA Logo</param>      
        /// <returns></returns>       
        public bool UpdatePDFCertificate(int rowId, int enableSystem, int userId, int appId, string ConnectionString, int CERTIFICATE_ID,
string NUMERO_POLIZA, string NUMERO_FOLIO, string FECHA_CERTIFICADO, string HORA_CERTIFICADO, string ASEGURADO, string BENEFICIARIO,
string Y_O, string RFC, string CALLE, string NO_INTERIOR, string NO_EXTERIOR, string COLONIA, string PAIS, string ESTADO, string MUNICIPIO, string CP,
string GUIA_BL_PEDIM, string ID_CONTAINER, string INI_COBERTURA, string COBERTURA_HORA, string MEDIO_TRANSPORTE,
string TIPO_LINEA_TRANS, string EMBARQUE, string TIPO_EMBARQUE, string NOMBRE_LINEA_TRANSPORTISTA, string MARCA,
string MODELO, string PLACAS, string NO_MOTOR, string NO_SERIE, string COLOR, string NOMBRE_CHOFER,
string COBERTURA_TRAYECTO, string COBERTURA_RIESGOS, string COBERTURA_CONTENEDORES, string ORIGEN_EMBARQUE,
string PAIS_COBERTURA, string ESTADO_COBERTURA, string MUNICIPIO_COBERTURA, string PAIS_DESTINO_COBERTURA,
string ESTADO_DESTINO_COBERTURA, string MUNICIPIO_DESTINO_COBERTURA, string DESCRIPCION_MERCANCIA,
string TIPO_EMPAQUE, string VALOR_EMBARQUE, string PRIMA_TOTAL, string MONEDA, string NO_REMOLQUES,
string CERTIFICADO_NOTA_AMPARO, string CONTENEDOR1_DESCRIPCION, string CONTENEDOR2_DESCRIPCION, string OBSERVACIONES,
string CONDICIONES_GENERALES, string TEL_ASISTENCIA_ASEGURADORA, string OTRO_ASISTENCIA_ASEGURADORA,
string TEL_ASISTENCIA_EVVOLIX, string REPORTE_SIENIESTRO_TEL, string REPORTE_SIENIESTRO_EMAIL, byte[] LOGO_INSURER,
byte[] LOGO_ASSOCIATE, byte[] LOGO_JALMETRA
)
        {
            // As in the insert, a fresh control carries only the connection string given to this
            // call.
            SQLServerControl SQLSC = new SQLServerControl();
            SQLSC.ConnectionString = ConnectionString;

            // This list is identical to the one in InsertPdfCertificate. A column added to one
            // method and not the other leaves inserts and updates writing different sets of
            // fields.
            string[] columns = {"NUMERO_POLIZA", "NUMERO_FOLIO", "FECHA_CERTIFICADO", "HORA_CERTIFICADO", "ASEGURADO", "BENEFICIARIO",
"Y_O", "RFC", "CALLE", "NO_INTERIOR", "NO_EXTERIOR", "COLONIA", "PAIS", "ESTADO", "MUNICIPIO", "CP",
"GUIA_BL_PEDIM", "ID_CONTAINER", "INI_COBERTURA", "COBERTURA_HORA", "MEDIO_TRANSPORTE",
"TIPO_LINEA_TRANS", "EMBARQUE", "TIPO_EMBARQUE", "NOMBRE_LINEA_TRANSPORTISTA", "MARCA",
"MODELO", "PLACAS", "NO_MOTOR", "NO_SERIE", "COLOR", "NOMBRE_CHOFER",
"COBERTURA_TRAYECTO", "COBERTURA_RIESGOS", "COBERTURA_CONTENEDORES", "ORIGEN_EMBARQUE",
"PAIS_COBERTURA", "ESTADO_COBERTURA", "MUNICIPIO_COBERTURA", "PAIS_DESTINO_COBERTURA",
"ESTADO_DESTINO_COBERTURA", "MUNICIPIO_DESTINO_COBERTURA", "DESCRIPCION_MERCANCIA",
"TIPO_EMPAQUE", "VALOR_EMBARQUE", "PRIMA_TOTAL", "MONEDA", "NO_REMOLQUES",
"CERTIFICADO_NOTA_AMPARO", "CONTENEDOR1_DESCRIPCION", "CONTENEDOR2_DESCRIPCION", "OBSERVACIONES",
"CONDICIONES_GENERALES", "TEL_ASISTENCIA_ASEGURADORA", "OTRO_ASISTENCIA_ASEGURADORA",
"TEL_ASISTENCIA_EVVOLIX", "REPORTE_SIENIESTRO_TEL", "REPORTE_SIENIESTRO_EMAIL", "LOGO_INSURER",
"LOGO_ASSOCIATE", "LOGO_JALMETRA", "CERTIFICATE_ID"};

            // This uses the same positional pairing with columns as the insert, 62 values with
            // CERTIFICATE_ID last.
            object[] values = {NUMERO_POLIZA, NUMERO_FOLIO, FECHA_CERTIFICADO, HORA_CERTIFICADO, ASEGURADO, BENEFICIARIO,
Y_O, RFC, CALLE, NO_INTERIOR, NO_EXTERIOR, COLONIA, PAIS, ESTADO, MUNICIPIO, CP,
GUIA_BL_PEDIM, ID_CONTAINER, INI_COBERTURA, COBERTURA_HORA, MEDIO_TRANSPORTE,
TIPO_LINEA_TRANS, EMBARQUE, TIPO_EMBARQUE, NOMBRE_LINEA_TRANSPORTISTA, MARCA,
MODELO, PLACAS, NO_MOTOR, NO_SERIE, COLOR, NOMBRE_CHOFER,
COBERTURA_TRAYECTO, COBERTURA_RIESGOS, COBERTURA_CONTENEDORES, ORIGEN_EMBARQUE,
PAIS_COBERTURA, ESTADO_COBERTURA, MUNICIPIO_COBERTURA, PAIS_DESTINO_COBERTURA,
ESTADO_DESTINO_COBERTURA, MUNICIPIO_DESTINO_COBERTURA, DESCRIPCION_MERCANCIA,
TIPO_EMPAQUE, VALOR_EMBARQUE, PRIMA_TOTAL, MONEDA, NO_REMOLQUES,
CERTIFICADO_NOTA_AMPARO, CONTENEDOR1_DESCRIPCION, CONTENEDOR2_DESCRIPCION, OBSERVACIONES,
CONDICIONES_GENERALES, TEL_ASISTENCIA_ASEGURADORA, OTRO_ASISTENCIA_ASEGURADORA,
TEL_ASISTENCIA_EVVOLIX, REPORTE_SIENIESTRO_TEL, REPORTE_SIENIESTRO_EMAIL, LOGO_INSURER,
LOGO_ASSOCIATE, LOGO_JALMETRA, CERTIFICATE_ID};

            // rowId picks the PDF_CERTIFICATE row to change. enableSystem is passed through with
            // the data, and because both query overloads keep only EnableSystem=1, any other value
            // takes the row out of their results. The bool returned by UpdateInTable is passed on
            // unchanged.
            bool result = SQLSC.UpdateInTable(rowId, enableSystem, userId, appId, "PDF_CERTIFICATE", columns, values);
            return result;
        }
    }
}
