/*
 * Returns a new single-row table whose string column IVA holds the fixed percentage "16".
 */
using System.Data;
using CoreBE;

namespace InsuranceBE
{
    public class Calculations
    {
        public DataTable QueryPorcientoIVA()
        {
            DataTable _iva = new DataTable();

            DataColumn IVA = new DataColumn("IVA", typeof(string));

            _iva.Columns.Add(IVA);

            // Stored as text, so callers must parse it before doing arithmetic.
            _iva.Rows.Add("16");

            return _iva;
        }
    }
}
