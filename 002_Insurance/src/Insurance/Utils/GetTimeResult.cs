using System;

namespace Insurance.Utils
{
    public static class GetTimeResult
    {
        // Verdadero mientras la hora dada tenga a lo mas cinco minutos
        public static bool GetDiferenceFiveMinutes(DateTime dateSend)
        {
            return DateTime.Now - dateSend <= TimeSpan.FromMinutes(5);
        }
    }
}
