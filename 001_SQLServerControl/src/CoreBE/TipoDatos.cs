/*
 * Data types that AgregarParametro maps to SqlDbType; numeric has no mapping and is sent as
 * BigInt.
 */
namespace CoreBE
{
    public enum TipoDatos
    {
        Entero,
        Caracter,
        Flotante,
        Fecha,
        Varbinary,
        boleano,
        numeric,
        Datatable,
        Decimal
    }
}
