using System;
using System.Data;
using CoreBE;

namespace InsuranceBE
{
    /// <summary>
    /// Every method creates its own SQLServerControl from the given connection string, and nothing
    /// is kept between calls. Read methods return only the first table of the query result.
    /// </summary>
    public class Certificates
    {
        /// <summary>
        /// Este método nos regresa todos los certificados disponibles en la base de datos
        /// </summary>
        /// <param name="ConnectionString">ConnectionString</param>
        /// <returns>Regresa un DataTable con los datos de los certificados</returns>
        public DataTable QueryCertificates(string ConnectionString)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;
            // Only rows with EnableSystem=1 are returned.
            DataSet data = DataBase.RunQuery("SELECT * FROM CERTIFICATE WHERE EnableSystem=1");
            DataTable table = data.Tables[0];

            return table;
        }

        public DataTable QueryCertificatesById(string ConnectionString, int idCertificate)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;
            // Returns an empty table when the id does not exist or the certificate is disabled.
            DataSet data = DataBase.RunQuery("SELECT * FROM CERTIFICATE WHERE EnableSystem=1 and RowId=" + idCertificate);
            DataTable table = data.Tables[0];

            return table;
        }

        /// <summary>
        /// Este método nos regresa todos los certificados del cliente indicado disponibles en la base de datos
        /// </summary>
        /// <param name="ConnectionString">ConnectionString</param>
        /// <param name="clientId">clientId del cual se desean obtener sus certificados</param>
        /// <returns>Regresa un DataTable con los datos de los certificados del cliente</returns>        
        public DataTable QueryCertificates(string ConnectionString, int clientId)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;
            // The inner joins drop any certificate whose client, associate or insurer row is
            // missing, and only the certificate's EnableSystem is checked. NAME_CLIENT comes from
            // CL.OTHERS_NAMES and NAME_ASSOCIATE from A.OTHER_NAMES.
            DataSet data = DataBase.RunQuery("SELECT C.*, CL.OTHERS_NAMES AS NAME_CLIENT, A.OTHER_NAMES AS NAME_ASSOCIATE, I.NAME AS NAME_INSURANCE " +
                                            "FROM CERTIFICATE C JOIN CLIENT CL ON CL.RowId=C.CLIENT_ID JOIN ASSOCIATE A ON A.RowId=C.ASSOCIATE_ID JOIN INSURER I ON I.RowId = C.INSURER_ID " +
                                            "WHERE C.EnableSystem=1 AND C.CLIENT_ID=" + clientId);
            DataTable table = data.Tables[0];

            return table;
        }

        /// <summary>
        /// Sets STATUS and LastUpdateDate, then returns the certificate row as stored afterwards.
        /// </summary>
        public DataTable QueryCertificateStatus(int idCertificate, string ConnectionString, int status)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            // The date is written as a string literal from ToShortDateString. Its format follows
            // the current culture and carries no time part, and the server reads it by its own
            // date settings. The UPDATE result is not checked, so a missing id changes nothing and
            // the SELECT below returns an empty table.
            DataBase.RunQuery("UPDATE CERTIFICATE SET STATUS=" + status + ", LastUpdateDate='"+ DateTime.Now.ToShortDateString() +"' WHERE RowId =" + idCertificate);

            // This re-read does not filter on EnableSystem, so a disabled certificate is still
            // returned with its new STATUS.
            DataSet data = DataBase.RunQuery("SELECT * FROM CERTIFICATE WHERE RowId =" + idCertificate);
            DataTable table = data.Tables[0];

            return table;
        }

        public DataTable QueryCertificate(int userId, int appId, string ConnectionString, int CERTIFICATE_ID)
        {

            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            // Because of the inner joins, the certificate comes back only if its associate and
            // insurer rows exist. LOGO_INSURER and LOGO_JALMETRA both carry I.LOGO, and
            // CERTIFICATE_ID repeats C.RowId under a fixed column name.
            DataSet data = DataBase.RunQuery("SELECT  C.*, A.LOGO AS LOGO_ASSOCIATE, I.LOGO AS LOGO_INSURER, I.LOGO AS LOGO_JALMETRA, C.RowId AS CERTIFICATE_ID FROM CERTIFICATE C " +
                                                                     "JOIN ASSOCIATE A ON A.RowId = C.ASSOCIATE_ID JOIN INSURER I ON I.RowId = C.INSURER_ID " +
                                                                     "WHERE C.EnableSystem=1 and C.RowId=" + CERTIFICATE_ID); //Debe traer toda la info para pintar el certificado

            DataTable table = data.Tables[0];

            return table;
        }


        /// <summary>
        /// Este método nos inserta un certificado en la base de datos
        /// </summary>
        /// <param name="ConnectionString">ConnectionString</param>
        /// <param name="userId">Id del usuario a su inserción</param>
        /// <param name="appId">Id de la App generadora de su inserción</param>  
        /// <param name="ASOCIATE_ID">Referencia del ID del Asocioado</param>
        /// <param name="COLONIA">Si el riesgo se encuentra en alguna colonia y si la dirección no cuenta con número de calle se puede ingresar.</param>
        /// <param name="Y_O">Y/u</param>
        /// <param name="ESTADO">Estado del país en el que está situada la ciudad.</param>
        /// <param name="RFC">RFC válido del contratante o asegurado.</param>
        /// <param name="POBLA_MUN_DEL">Población, municipio o delegación en donde se encuentra el riesgo.</param>
        /// <param name="CALLE">Calle en donde se encuentra el riesgo.</param>
        /// <param name="PAIS">País en donde se encuentra el riesgo, con la capacidad de ¿ seleccionar para conocer la clave que se requiere en cadena digital *.</param>
        /// <param name="NO_INTERIOR">No. interior del riesgo. No requerido para la emisión.</param>
        /// <param name="NO_EXTERIOR">No. exterior del riesgo.</param>
        /// <param name="CP">Código postal del riesgo.</param>
        /// <param name="NOMBRE_TRANSPORTISTA">Nombre de la empresa o persona física que realizará el movimiento del cargamento.</param>
        /// <param name="MODELO">Año del vehículo.</param>
        /// <param name="TIPO_LINEA_TRANS">Tipo de medio de transporte.</param>
        /// <param name="PLACAS">Placas del medio de transporte.</param>
        /// <param name="NOMBRE_CHOFER">Nombre completo del chofer. Requerido para emitir.</param> 
        /// <param name="MOTOR">Número de motor del medio de transporte. Requerido para la emisión.</param>
        /// <param name="TIPO_VEHICULO">Tipo de vehículo.</param>
        /// <param name="NO_SERIE">Número de serie del cargamento.</param>
        /// <param name="MARCA">Marca del vehículo.</param>
        /// <param name="COLOR">Color del vehículo.</param>
        /// <param name="NO_GUIA_EMBARQUE">Número de control aduanal. Requerido para la emisión.</param>
        /// <param name="FECHA_INICIO_COBERTURA">Inicio de la cobertura (dd/mm/yy). Requerido para la emisión.</param>
        /// <param name="HORA_INCIO_COBERTURA">Hora inicio de la cobertura (00:00).</param>
        /// <param name="DOBLE_REMOLQUE">¿Usa doble remolque?</param>
        /// <param name="AMPARA_CONTENEDOR">¿Si el medio de transporte es contenedor?</param>
        /// <param name="CONTEN1_NO">Número de contenedor.</param>
        /// <param name="CONTEN1_TIPO">Tipo de contenedor</param>
        /// <param name="CONTEN1_MERCA">Tipo de mercancía.</param>
        /// <param name="CONTEN1_GRUPO">Grupo de medio de transporte.</param>
        /// <param name="CONTEN1_DESCRIP">Descripción</param>
        /// <param name="CONTEN2_NO">Número de marchamo.</param>
        /// <param name="CONTEN2_TIPO">Relación remolque</param>
        /// <param name="CONTEN2_MERCA">Tipo de mercancía 2</param>
        /// <param name="CONTEN2_GRUPO">Grupo 2.</param>
        /// <param name="CONTEN2_DESCRIP">Descripción 2.</param>
        /// <param name="MEDIO_TRANSPORTE">Transporte de la mercancía.</param>
        /// <param name="TIPO_EMBARQUE">Medio de transporte.</param>
        /// <param name="BIENES_USADOS">¿Usa bienes usados en la operación?</param>
        /// <param name="CONTINUACION_VIAJE">¿Si es continuación del viaje inicial?</param>
        /// <param name="ORIGEN_PAIS">País de origen.</param>
        /// <param name="ORIGEN_ESTADO">Estado de origen.</param>
        /// <param name="ORIGEN_POB_MUN_DEL">Municipio, población o delegación de origen.</param>
        /// <param name="DESTINO_PAIS">País de destino.</param>
        /// <param name="DESTINO_ESTADO">Estado de destino.</param>
        /// <param name="DESTINO_POB_MUN_DEL">Municipio, población o delegación de destino.</param>
        /// <param name="TIPO_EMPAQUE">Tipo de empaque</param>
        /// <param name="RECORRIDO_TRANSPORTE">Recorrido del transporte.</param>
        /// <param name="SISTEMA_SATELITAL">Sistema satelital.</param>
        /// <param name="DESCRIP_SISTEMA">Descripción del sistema satelital.</param>
        /// <param name="MONEDA">Tipo de moneda.</param>
        /// <param name="VALOR_MERCANCIA1">Valor mercancía 1.</param>
        /// <param name="VALOR_MERCANCIA2">Valor mercancía 2.</param>
        /// <param name="IVA">Porcentaje de IVA.</param>
        /// <param name="PRIMA_PAGAR">Prima a pagar.</param>
        /// <param name="PRIMA_NETA_1">Prima neta 1.</param>
        /// <param name="PRIMA_NETA_2">Prima neta 2.</param>
        /// <param name="STATUS">Status.</param>       
        public int InsertCertificate(int userId, int appId, string ConnectionString, int AsociateId, int InsurerId, int ClientId, string Colonia, string Y_O, string Estado, string RFC, string PoblaMunDel, string Calle, string Pais, string NoInterior, string NoExterior,
                                     string CP, string NombreTransportista, string Modelo, string TipoMedioTrans, string Placas, string NombreChofer, string Motor, string TipoVehiculo, string NoSerie, string Marca, string Color, string NoGuiaEmbarque, DateTime FechaInicioCobertura,
                                     DateTime HoraInicioCobertura, Boolean DobleRemolque, Boolean AmparaContenedor, string Conten1No, string Conten1Tipo, string Conten1Merca, string Conten1Grupo, string Conten1Descrip, string Conten2No, string Conten2Tipo, string Conten2Merca, string Conten2Grupo, string Conten2Decrip,
                                     string MedioTransporte, string TipoEmbarque, Boolean BienesUsados, Boolean ContinuacionViaje, string OrigenPais, string OrigenEstado, string OrigenPobMunDel, string DestinoPais, string DestinoEstado, string DestinoPobMunDel, string TipoEmpaque, string RecorridoTransporte,
                                     Boolean SistemaSatelital, string DescripSistema, string Moneda, float ValorMerca1, float ValorMerca2, string Iva, float PrimaPagar, string PrimaNeta1, string PrimaNeta2, int Status)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            // Each column name sits next to its value in one row of this array, so names and
            // values cannot drift apart the way two parallel arrays can. Adding a column means
            // adding one {name, value} pair. The parameter TipoMedioTrans fills TIPO_LINEA_TRANS,
            // and names are sent exactly as written, e.g. HORA_INCIO_COBERTURA.
            Object[,] campos = new Object[,]{{"ASSOCIATE_ID", AsociateId}, {"INSURER_ID", InsurerId}, {"CLIENT_ID", ClientId}, {"COLONIA", Colonia}, {"Y_O", Y_O}, {"ESTADO", Estado}, {"RFC", RFC}, {"POBLA_MUN_DEL", PoblaMunDel},
                                             {"CALLE", Calle}, {"PAIS", Pais}, {"NO_INTERIOR", NoInterior}, {"NO_EXTERIOR", NoExterior}, {"CP", CP},
                                             {"NOMBRE_TRANSPORTISTA", NombreTransportista}, {"MODELO", Modelo}, {"TIPO_LINEA_TRANS", TipoMedioTrans}, {"PLACAS", Placas}, {"NOMBRE_CHOFER", NombreChofer},
                                             {"MOTOR", Motor}, {"TIPO_VEHICULO", TipoVehiculo}, {"NO_SERIE", NoSerie}, {"MARCA", Marca}, {"COLOR", Color}, {"NO_GUIA_EMBARQUE", NoGuiaEmbarque}, {"FECHA_INICIO_COBERTURA", FechaInicioCobertura},
                                             {"HORA_INCIO_COBERTURA", HoraInicioCobertura}, {"DOBLE_REMOLQUE", DobleRemolque}, {"AMPARA_CONTENEDOR", AmparaContenedor}, {"CONTEN1_NO", Conten1No}, {"CONTEN1_TIPO", Conten1Tipo}, {"CONTEN1_MERCA", Conten1Merca},
                                             {"CONTEN1_GRUPO", Conten1Grupo}, {"CONTEN1_DESCRIP", Conten1Descrip}, {"CONTEN2_NO", Conten2No}, {"CONTEN2_TIPO", Conten2Tipo}, {"CONTEN2_MERCA", Conten2Merca}, {"CONTEN2_GRUPO", Conten2Grupo},
                                             {"CONTEN2_DESCRIP", Conten2Decrip}, {"MEDIO_TRANSPORTE", MedioTransporte}, {"TIPO_EMBARQUE", TipoEmbarque},{"BIENES_USADOS", BienesUsados}, {"CONTINUACION_VIAJE", ContinuacionViaje},
                                             {"ORIGEN_PAIS", OrigenPais}, {"ORIGEN_ESTADO", OrigenEstado}, {"ORIGEN_POB_MUN_DEL", OrigenPobMunDel}, {"DESTINO_PAIS", DestinoPais}, {"DESTINO_ESTADO", DestinoEstado}, {"DESTINO_POB_MUN_DEL", DestinoPobMunDel}, {"TIPO_EMPAQUE", TipoEmpaque},
                                             {"RECORRIDO_TRANSPORTE", RecorridoTransporte}, {"SISTEMA_SATELITAL", SistemaSatelital}, {"DESCRIP_SISTEMA", DescripSistema}, {"MONEDA", Moneda}, {"VALOR_MERCANCIA1", ValorMerca1}, {"VALOR_MERCANCIA2", ValorMerca2},
                                             {"IVA", Iva}, {"PRIMA_PAGAR", PrimaPagar}, {"PRIMA_NETA_1", PrimaNeta1}, {"PRIMA_NETA_2", PrimaNeta2}, {"STATUS", Status} };

            // GetUpperBound(0) is the last row index, so adding 1 gives the pair count. The 60
            // pairs give an upper bound of 59 and arrays of length 60.
            string[] columns = new string[campos.GetUpperBound(0) + 1]; //Ontenemos la cnatidad de columnas que hay en el arreglo
            Object[] values = new Object[campos.GetUpperBound(0) + 1]; //Ontenemos la cnatidad de columnas que hay en el arreglo

            // Splits the pairs into the two parallel arrays that InsertInTable takes. Index i of
            // columns and index i of values always come from the same pair.
            for (int i = 0; i <= campos.GetUpperBound(0); i++)
            {
                // The cast holds only while column 0 contains strings. A non-string name placed
                // there throws InvalidCastException.
                columns[i] = (string)campos[i, 0]; 
                // Values keep the types of their parameters: int ids, strings, DateTime for the
                // coverage date and hour, bool flags and float amounts. A float holds about seven
                // significant digits, so 12345678.9 is stored as 12345679.
                values[i] = campos[i, 1];
            }
            
            // Returns InsertInTable's int unchanged.
            return DataBase.InsertInTable(userId, appId, "CERTIFICATE", columns, values);
        }


        /// <summary>
        /// Este método nos actualiza un certificado en la base de datos
        /// </summary>
        /// <param name="ConnectionString">ConnectionString</param>
        /// <param name="rowId">RowId del certificado</param>
        /// <param name="enableSystem">Columna interna (infraestructura)</param>
        /// <param name="userId">Id del usuario a su inserción</param>
        /// <param name="appId">Id de la App generadora de su inserción</param>  
        /// <param name="ASOCIATE_ID">Referencia del ID del Asocioado</param>
        /// <param name="COLONIA">Si el riesgo se encuentra en alguna colonia y si la dirección no cuenta con número de calle se puede ingresar.</param>
        /// <param name="Y_O">Y/u</param>
        /// <param name="ESTADO">Estado del país en el que está situada la ciudad.</param>
        /// <param name="RFC">RFC válido del contratante o asegurado.</param>
        /// <param name="POBLA_MUN_DEL">Población, municipio o delegación en donde se encuentra el riesgo.</param>
        /// <param name="CALLE">Calle en donde se encuentra el riesgo.</param>
        /// <param name="PAIS">País en donde se encuentra el riesgo, con la capacidad de ¿ seleccionar para conocer la clave que se requiere en cadena digital *.</param>
        /// <param name="NO_INTERIOR">No. interior del riesgo. No requerido para la emisión.</param>
        /// <param name="NO_EXTERIOR">No. exterior del riesgo.</param>
        /// <param name="CP">Código postal del riesgo.</param>
        /// <param name="NOMBRE_TRANSPORTISTA">Nombre de la empresa o persona física que realizará el movimiento del cargamento.</param>
        /// <param name="MODELO">Año del vehículo.</param>
        /// <param name="TIPO_LINEA_TRANS">Tipo de medio de transporte.</param>
        /// <param name="PLACAS">Placas del medio de transporte.</param>
        /// <param name="NOMBRE_CHOFER">Nombre completo del chofer. Requerido para emitir.</param> 
        /// <param name="MOTOR">Número de motor del medio de transporte. Requerido para la emisión.</param>
        /// <param name="TIPO_VEHICULO">Tipo de vehículo.</param>
        /// <param name="NO_SERIE">Número de serie del cargamento.</param>
        /// <param name="MARCA">Marca del vehículo.</param>
        /// <param name="COLOR">Color del vehículo.</param>
        /// <param name="NO_GUIA_EMBARQUE">Número de control aduanal. Requerido para la emisión.</param>
        /// <param name="FECHA_INICIO_COBERTURA">Inicio de la cobertura (dd/mm/yy). Requerido para la emisión.</param>
        /// <param name="HORA_INCIO_COBERTURA">Hora inicio de la cobertura (00:00).</param>
        /// <param name="DOBLE_REMOLQUE">¿Usa doble remolque?</param>
        /// <param name="AMPARA_CONTENEDOR">¿Si el medio de transporte es contenedor?</param>
        /// <param name="CONTEN1_NO">Número de contenedor.</param>
        /// <param name="CONTEN1_TIPO">Tipo de contenedor</param>
        /// <param name="CONTEN1_MERCA">Tipo de mercancía.</param>
        /// <param name="CONTEN1_GRUPO">Grupo de medio de transporte.</param>
        /// <param name="CONTEN1_DESCRIP">Descripción</param>
        /// <param name="CONTEN2_NO">Número de marchamo.</param>
        /// <param name="CONTEN2_TIPO">Relación remolque</param>
        /// <param name="CONTEN2_MERCA">Tipo de mercancía 2</param>
        /// <param name="CONTEN2_GRUPO">Grupo 2.</param>
        /// <param name="CONTEN2_DESCRIP">Descripción 2.</param>
        /// <param name="MEDIO_TRANSPORTE">Transporte de la mercancía.</param>
        /// <param name="TIPO_EMBARQUE">Medio de transporte.</param>
        /// <param name="BIENES_USADOS">¿Usa bienes usados en la operación?</param>
        /// <param name="CONTINUACION_VIAJE">¿Si es continuación del viaje inicial?</param>
        /// <param name="ORIGEN_PAIS">País de origen.</param>
        /// <param name="ORIGEN_ESTADO">Estado de origen.</param>
        /// <param name="ORIGEN_POB_MUN_DEL">Municipio, población o delegación de origen.</param>
        /// <param name="DESTINO_PAIS">País de destino.</param>
        /// <param name="DESTINO_ESTADO">Estado de destino.</param>
        /// <param name="DESTINO_POB_MUN_DEL">Municipio, población o delegación de destino.</param>
        /// <param name="TIPO_EMPAQUE">Tipo de empaque</param>
        /// <param name="RECORRIDO_TRANSPORTE">Recorrido del transporte.</param>
        /// <param name="SISTEMA_SATELITAL">Sistema satelital.</param>
        /// <param name="DESCRIP_SISTEMA">Descripción del sistema satelital.</param>
        /// <param name="MONEDA">Tipo de moneda.</param>
        /// <param name="VALOR_MERCANCIA1">Valor mercancía 1.</param>
        /// <param name="VALOR_MERCANCIA2">Valor mercancía 2.</param>
        /// <param name="IVA">Porcentaje de IVA.</param>
        /// <param name="PRIMA_PAGAR">Prima a pagar.</param>
        /// <param name="PRIMA_NETA_1">Prima neta 1.</param>
        /// <param name="PRIMA_NETA_2">Prima neta 2.</param>
        /// <param name="STATUS">Status.</param>      
        public bool UpdateCertificate(int rowId, int enableSystem, int userId, int appId, string ConnectionString, int AsociateId, int InsurerId, int ClientId, string Colonia, string Y_O, string Estado, string RFC, string PoblaMunDel, string Calle, string Pais, string NoInterior, string NoExterior,
                                     string CP, string NombreTransportista, string Modelo, string TipoMedioTrans, string Placas, string NombreChofer, string Motor, string TipoVehiculo, string NoSerie, string Marca, string Color, string NoGuiaEmbarque, DateTime FechaInicioCobertura,
                                     DateTime HoraInicioCobertura, Boolean DobleRemolque, Boolean AmparaContenedor, string Conten1No, string Conten1Tipo, string Conten1Merca, string Conten1Grupo, string Conten1Descrip, string Conten2No, string Conten2Tipo, string Conten2Merca, string Conten2Grupo, string Conten2Decrip,
                                     string MedioTransporte, string TipoEmbarque, Boolean BienesUsados, Boolean ContinuacionViaje, string OrigenPais, string OrigenEstado, string OrigenPobMunDel, string DestinoPais, string DestinoEstado, string DestinoPobMunDel, string TipoEmpaque, string RecorridoTransporte,
                                     Boolean SistemaSatelital, string DescripSistema, string Moneda, float ValorMerca1, float ValorMerca2, string Iva, float PrimaPagar, string PrimaNeta1, string PrimaNeta2, int Status)
        {
            SQLServerControl DataBase = new SQLServerControl();
            DataBase.ConnectionString = ConnectionString;

            // This list mirrors the one in InsertCertificate pair for pair. A column added to only
            // one list is either written on insert but never changed on update, or the reverse.
            Object[,] campos = new Object[,]{{"ASSOCIATE_ID", AsociateId}, {"INSURER_ID", InsurerId}, {"CLIENT_ID", ClientId}, {"COLONIA", Colonia}, {"Y_O", Y_O}, {"ESTADO", Estado}, {"RFC", RFC}, {"POBLA_MUN_DEL", PoblaMunDel},
                                             {"CALLE", Calle}, {"PAIS", Pais}, {"NO_INTERIOR", NoInterior}, {"NO_EXTERIOR", NoExterior}, {"CP", CP},
                                             {"NOMBRE_TRANSPORTISTA", NombreTransportista}, {"MODELO", Modelo}, {"TIPO_LINEA_TRANS", TipoMedioTrans}, {"PLACAS", Placas}, {"NOMBRE_CHOFER", NombreChofer},
                                             {"MOTOR", Motor}, {"TIPO_VEHICULO", TipoVehiculo}, {"NO_SERIE", NoSerie}, {"MARCA", Marca}, {"COLOR", Color}, {"NO_GUIA_EMBARQUE", NoGuiaEmbarque}, {"FECHA_INICIO_COBERTURA", FechaInicioCobertura},
                                             {"HORA_INCIO_COBERTURA", HoraInicioCobertura}, {"DOBLE_REMOLQUE", DobleRemolque}, {"AMPARA_CONTENEDOR", AmparaContenedor}, {"CONTEN1_NO", Conten1No}, {"CONTEN1_TIPO", Conten1Tipo}, {"CONTEN1_MERCA", Conten1Merca},
                                             {"CONTEN1_GRUPO", Conten1Grupo}, {"CONTEN1_DESCRIP", Conten1Descrip}, {"CONTEN2_NO", Conten2No}, {"CONTEN2_TIPO", Conten2Tipo}, {"CONTEN2_MERCA", Conten2Merca}, {"CONTEN2_GRUPO", Conten2Grupo},
                                             {"CONTEN2_DESCRIP", Conten2Decrip}, {"MEDIO_TRANSPORTE", MedioTransporte}, {"TIPO_EMBARQUE", TipoEmbarque},{"BIENES_USADOS", BienesUsados}, {"CONTINUACION_VIAJE", ContinuacionViaje},
                                             {"ORIGEN_PAIS", OrigenPais}, {"ORIGEN_ESTADO", OrigenEstado}, {"ORIGEN_POB_MUN_DEL", OrigenPobMunDel}, {"DESTINO_PAIS", DestinoPais}, {"DESTINO_ESTADO", DestinoEstado}, {"DESTINO_POB_MUN_DEL", DestinoPobMunDel}, {"TIPO_EMPAQUE", TipoEmpaque},
                                             {"RECORRIDO_TRANSPORTE", RecorridoTransporte}, {"SISTEMA_SATELITAL", SistemaSatelital}, {"DESCRIP_SISTEMA", DescripSistema}, {"MONEDA", Moneda}, {"VALOR_MERCANCIA1", ValorMerca1}, {"VALOR_MERCANCIA2", ValorMerca2},
                                             {"IVA", Iva}, {"PRIMA_PAGAR", PrimaPagar}, {"PRIMA_NETA_1", PrimaNeta1}, {"PRIMA_NETA_2", PrimaNeta2}, {"STATUS", Status} };

            // Same sizing as in InsertCertificate: 60 pairs, an upper bound of 59, arrays of
            // length 60.
            string[] columns = new string[campos.GetUpperBound(0) + 1]; //Ontenemos la cnatidad de columnas que hay en el arreglo
            Object[] values = new Object[campos.GetUpperBound(0) + 1]; //Ontenemos la cnatidad de columnas que hay en el arreglo

            for (int i = 0; i <= campos.GetUpperBound(0); i++)
            {
                columns[i] = (string)campos[i, 0];
                values[i] = campos[i, 1];
            }

            // rowId selects the certificate and enableSystem is passed through as given. The bool
            // returned is whatever UpdateInTable reports.
            return DataBase.UpdateInTable(rowId, enableSystem, userId, appId, "CERTIFICATE", columns, values);
        }
    }
}
