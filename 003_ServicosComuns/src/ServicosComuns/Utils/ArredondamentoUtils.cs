/*
 * Extension that rounds a decimal with Math.Round's default to-even midpoint rule, so 2.345 at two
 * digits gives 2.34.
 */
using System;

namespace ServicosComuns
{
    public static class ArredondamentoUtils
    {
        public static decimal Arredondar(this decimal valor, int digitos)
        {
            return Math.Round(valor, digitos);
        }
    }
}
