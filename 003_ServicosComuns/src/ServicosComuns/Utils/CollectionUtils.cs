/*
 * Joins projected strings with ";", for example "a;b". It returns null for a null or empty
 * collection, and a single element comes back without a separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServicosComuns
{
    internal static class CollectionUtils
    {
        public static string CriaStringAuditoria<T>(this ICollection<T> colecao, Func<T, string> expressao)
        {
            return (colecao == null || colecao.Count == 0)
                ? null
                : colecao.Select(expressao).Aggregate((x, y) => x + ";" + y);
        }
    }
}
