/*
 * Pairs a reflected property with a value held alongside it.
 */
using System.Reflection;

namespace ServicosComuns
{
    public class InfoPropriedade
    {
        public PropertyInfo Propriedade { get; set; }
        public object ValorPropriedade { get; set; }
    }
}
