/*
 * Enumerates a server kind, the data types a value can take, and parameter directions, each with
 * an explicit integer value.
 */
using System;

namespace SQLtoJson.Utils
{
    public enum Servidores
    {
        Simple = 0,
    }

    public enum TipoDatos
    {
        Entero = 0,
        Caracter = 1,
        Flotante = 2,
        Fecha = 3,
        Varbinary = 4,
        boleano = 5,
        numeric = 6,
        Datatable = 7,
        Decimal = 8,
    }

    public enum eDireccion
    {
        Entrada = 0,
        EntradaSalida = 1,
        Salida = 2,
    }
}
