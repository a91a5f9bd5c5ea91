/*
 * Parameter directions that AgregarParametro maps to ADO.NET's Input, InputOutput and Output.
 */
namespace CoreBE
{
    public enum eDireccion
    {
        Entrada,
        EntradaSalida,
        Salida
    }
}
