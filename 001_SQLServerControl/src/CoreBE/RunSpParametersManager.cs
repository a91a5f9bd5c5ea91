/*
 * Collects stored-procedure parameter descriptions, then runs a procedure on a new connection and
 * returns its result sets as a DataSet. AgregarParametro turns the project's own type and
 * direction enums into ADO.NET values and appends a ParametroSQL to _Parametros. Each Run method
 * turns that list into SqlParameter objects and fills the DataSet. It then writes output values
 * back into the same list entries as strings. The list is never cleared, so every parameter added
 * earlier is sent again on each later run of the same instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace CoreBE
{
    public class RunSpParametersManager
    {
        /// <summary>
        /// AgregarParametro and both Run methods share this list. After a run, the Output and
        /// InputOutput entries hold the returned values, which code in the same assembly can read.
        /// </summary>
        internal List<ParametroSQL> _Parametros = new List<ParametroSQL>();

        public void AgregarParametro(string Nombrep, object Valorp, int Tamaniop
            , TipoDatos TipoDatop, eDireccion TipoParametrop)
        {
            // These defaults apply when an enum value has no case below. For example,
            // TipoDatos.numeric has no case, so it keeps BigInt and is sent as BigInt.
            SqlDbType TipoDato = SqlDbType.BigInt;
            ParameterDirection TipoParametro = ParameterDirection.Input;

            switch (TipoDatop)
            {
                case TipoDatos.Caracter:
                    TipoDato = SqlDbType.VarChar;
                    break;
                case TipoDatos.Entero:
                    TipoDato = SqlDbType.Int;
                    break;
                case TipoDatos.Fecha:
                    TipoDato = SqlDbType.DateTime;
                    break;
                case TipoDatos.Flotante:
                    TipoDato = SqlDbType.Float;
                    break;
                case TipoDatos.Varbinary:
                    TipoDato = SqlDbType.VarBinary;
                    break;
                case TipoDatos.boleano:
                    TipoDato = SqlDbType.Bit;
                    break;
                case TipoDatos.Datatable:
                    TipoDato = SqlDbType.Structured;
                    break;
                case TipoDatos.Decimal:
                    TipoDato = SqlDbType.Decimal;
                    break;
            }

            switch (TipoParametrop)
            {
                case eDireccion.Entrada:
                    TipoParametro = ParameterDirection.Input;
                    break;
                case eDireccion.EntradaSalida:
                    TipoParametro = ParameterDirection.InputOutput;
                    break;
                case eDireccion.Salida:
                    TipoParametro = ParameterDirection.Output;
                    break;
            }
            // Entries keep the order they were added in. Names are not checked for duplicates
            // here, and the copy-back lookup by name later finds the first entry with that name.
            _Parametros.Add(new ParametroSQL()
            {
                Nombre = Nombrep,
                Valor = Valorp,
                Tamanio = Tamaniop,
                TipoDato = TipoDato,
                TipoParametro = TipoParametro
            });
        }
        public DataSet RunStoreProcedureDs(string StoreProcedureName, String ConStr)
        {
            // Each call opens and closes its own connection through a new SQLServerControl. That
            // object's ShowErrors is true, so a missing connection string or a failed open throws
            // here, before any command is built.
            SQLServerControl CCSQL = new SQLServerControl();
            CCSQL.ConnectionString = ConStr;
            DataSet odtDataSet = new DataSet();
            try
            {
                CCSQL.Connect();

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = new SqlCommand();
                da.SelectCommand.Connection = CCSQL.conn;
                da.SelectCommand.CommandText = StoreProcedureName;
                da.SelectCommand.CommandType = CommandType.StoredProcedure;
                SqlParameter oParam;
                for (int i = 0; i < _Parametros.Count; i++)
                {
                    oParam = new SqlParameter(_Parametros[i].Nombre, _Parametros[i].TipoDato);
                    oParam.Direction = _Parametros[i].TipoParametro;
                    oParam.Size = _Parametros[i].Tamanio;
                    // Output-only parameters get no value, because the server fills them. For
                    // Input and InputOutput, Valor is sent as it stands.
                    if (_Parametros[i].TipoParametro == ParameterDirection.Input || _Parametros[i].TipoParametro == ParameterDirection.InputOutput)
                    {
                        oParam.Value = _Parametros[i].Valor;
                    }
                    da.SelectCommand.Parameters.Add(oParam);
                }
                // The first result set becomes the table named Result; the adapter names any
                // further ones Result1, Result2 and so on. Output values are only available once
                // Fill has read every result, which is why the copy-back loop has to come after
                // it.
                da.Fill(odtDataSet, "Result");
                for (int i = 0; i < _Parametros.Count; i++)
                {
                    if (_Parametros[i].TipoParametro == ParameterDirection.Output || _Parametros[i].TipoParametro == ParameterDirection.InputOutput)
                    {
                        // Output values are stored back as strings. A numeric output of 42 comes
                        // back as "42", and a database NULL becomes an empty string, because
                        // Convert.ToString returns empty for DBNull.
                        _Parametros[i].Valor = Convert.ToString(da.SelectCommand.Parameters[_Parametros[i].Nombre].Value);
                    }
                }
                return odtDataSet;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // This runs on both success and failure, so the connection opened above is closed
                // even when Fill throws.
                CCSQL.Disconnect();
            }
        }

        public DataSet RunStoreProcedureInsert(string StoreProcedureName, String ConStr, int userId, int appId)
        {
            SQLServerControl CCSQL = new SQLServerControl();
            CCSQL.ConnectionString = ConStr;
            DataSet odtDataSet = new DataSet();
            try
            {
                // Same flow as RunStoreProcedureDs, except @userId and @appId are added before the
                // listed parameters. The procedure must declare both, and _Parametros should not
                // contain those names again.
                CCSQL.Connect();

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = new SqlCommand();
                da.SelectCommand.Connection = CCSQL.conn;
                da.SelectCommand.CommandText = StoreProcedureName;
                da.SelectCommand.CommandType = CommandType.StoredProcedure;
                //Inserta el usuario que ejecuta este SP
                da.SelectCommand.Parameters.Add(new SqlParameter("@userId", userId));
                //Indica que aplicacion esta ejecutando el SP
                da.SelectCommand.Parameters.Add(new SqlParameter("@appId", appId));
                SqlParameter oParam;
                for (int i = 0; i < _Parametros.Count; i++)
                {
                    oParam = new SqlParameter(_Parametros[i].Nombre, _Parametros[i].TipoDato);
                    oParam.Direction = _Parametros[i].TipoParametro;
                    oParam.Size = _Parametros[i].Tamanio;
                    if (_Parametros[i].TipoParametro == ParameterDirection.Input || _Parametros[i].TipoParametro == ParameterDirection.InputOutput)
                    {
                        oParam.Value = _Parametros[i].Valor;
                    }
                    da.SelectCommand.Parameters.Add(oParam);
                }
                da.Fill(odtDataSet, "Result");
                for (int i = 0; i < _Parametros.Count; i++)
                {
                    if (_Parametros[i].TipoParametro == ParameterDirection.Output || _Parametros[i].TipoParametro == ParameterDirection.InputOutput)
                    {
                        _Parametros[i].Valor = Convert.ToString(da.SelectCommand.Parameters[_Parametros[i].Nombre].Value);
                    }
                }
                return odtDataSet;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                CCSQL.Disconnect();
            }
        }
    }
}
