/*
 * Holds one stored-procedure parameter; AgregarParametro fills it and the Run methods read it.
 */
using System.Data;

namespace CoreBE
{
    public class ParametroSQL
    {
        public string Nombre;

        public object Valor;

        public int Tamanio;

        public SqlDbType TipoDato;

        public ParameterDirection TipoParametro;
    }
}
