/*
 * Reflection helpers for objects and types: one pair of methods follows a dotted, optionally
 * indexed property path through an object graph, two read StringLength and DisplayFormat metadata
 * from a named property, one checks a string against fixed date patterns, and the rest deep-copy
 * through DataContractSerializer or do a checked cast. In the path lookup, the public entry point
 * splits the path and feeds each step's resolved value into the private single-step resolver. The
 * result of the final segment is returned.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ServicosComuns
{
    public static class ObjectUtils
    {
        /// <summary>
        /// Example: "Itens[2].Nome" reads Itens, takes element 2, then reads Nome from it. Once a
        /// step yields a null value, every later step returns an empty InfoPropriedade whose
        /// Propriedade is null.
        /// </summary>
        public static InfoPropriedade BuscaInfoPropriedade(this object obj, string nomePropriedade)
        {
            InfoPropriedade infoPropriedade = null;
            var propriedades = nomePropriedade.Split('.');
            foreach (var propriedade in propriedades)
            {
                var propriedadeAtual = propriedade;
                var indice = -1;

                if (propriedade.Contains("["))
                {
                    // For "Itens[2]" this gives index 2 and name "Itens". A non-numeric index
                    // makes int.Parse throw.
                    indice = int.Parse(propriedade.Split('[')[1].Split(']')[0]);
                    propriedadeAtual = propriedade.Split('[')[0];
                }

                // This is null only before the first segment, because GetInfoPropriedade always
                // returns a new instance.
                if (infoPropriedade != null)
                {
                    infoPropriedade = GetInfoPropriedade(infoPropriedade.ValorPropriedade, propriedadeAtual, indice);
                }
                else
                {
                    infoPropriedade = GetInfoPropriedade(obj, propriedadeAtual, indice);
                }
            }

            return infoPropriedade;
        }

        private static InfoPropriedade GetInfoPropriedade(object obj, string nomePropriedade, int indice)
        {
            var infoPropriedade = new InfoPropriedade();

            if (obj != null)
            {
                infoPropriedade.Propriedade = obj.GetType().GetProperty(nomePropriedade);
                if (infoPropriedade.Propriedade != null)
                {
                    var valorPropriedadeAtual = infoPropriedade.Propriedade.GetValue(obj);
                    // Indexing needs the value to implement IList. An index past Count leaves
                    // ValorPropriedade null rather than throwing.
                    if (indice >= 0 && valorPropriedadeAtual != null)
                    {
                        if (((System.Collections.IList)valorPropriedadeAtual).Count > indice)
                        {
                            infoPropriedade.ValorPropriedade = ((System.Collections.IList)valorPropriedadeAtual)[indice];
                        }
                    }
                    else
                    {
                        infoPropriedade.ValorPropriedade = valorPropriedadeAtual;
                    }
                }
            }

            return infoPropriedade;
        }

        /// <summary>
        /// Returns the MaximumLength of the first StringLengthAttribute, including inherited ones.
        /// It returns 0 when the property name, which is matched case-sensitively, or the attribute
        /// is absent.
        /// </summary>
        public static int RetornaStringLength(Type objeto, string propriedade)
        {
            var retorno = 0;

            var info = objeto.GetProperties().FirstOrDefault(p => p.Name == propriedade);

            if (info != null)
            {
                var attrs = info.GetCustomAttributes(typeof(StringLengthAttribute), true);
                if (attrs.Count() > 0)
                {
                    var retornoAttributos = attrs.First();
                    retorno = retornoAttributos != null ? ((StringLengthAttribute)retornoAttributos).MaximumLength : 0;
                }
            }

            return retorno;
        }

        /// <summary>
        /// A property without DisplayFormat gets the dd/MM/yyyy default, but an unknown property
        /// name returns null.
        /// </summary>
        public static string RetornaDisplayFormat(Type objeto, string propriedade)
        {
            var retorno = "{0:dd/MM/yyyy}";

            var info = objeto.GetProperties().FirstOrDefault(p => p.Name == propriedade);
            if (info != null)
            {
                var attrs = info.GetCustomAttributes(typeof(DisplayFormatAttribute), true);
                if (attrs.Count() > 0)
                {
                    var retornoAttributos = attrs.First();
                    retorno = retornoAttributos != null ? ((DisplayFormatAttribute)retornoAttributos).DataFormatString : "{0:dd/MM/yyyy}";
                }
            }
            else
            { 
                return null;
            }

            return retorno;
        }

        /// <summary>
        /// The match must be exact under invariant culture, so single-digit days or months without
        /// a leading zero fail.
        /// </summary>
        public static bool IsDateTime(string valor)
        {
            var dateTimeFormats = new string[] { "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss", "MM/yyyy", "dd-MM-yyyy", "dd-MM-yyyy HH:mm:ss", "MM-yyyy" };
            return DateTime.TryParseExact(valor, dateTimeFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _);
        }


        [Obsolete("Método obsoleto, utilizar \"ClonarObjeto\" da classe \"Reflexao\"")]
        public static T Clonar<T>(this T source)
        {
            // The serializability check runs before the null check, so a null source of a
            // non-serializable T still throws.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("O tipo deve ser serializável.", "source");
            }

            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            // Serializes by the runtime type and keeps shared and cyclic references. The stream is
            // rewound so that ReadObject reads what was just written.
            var formatter = new DataContractSerializer(source.GetType(), new DataContractSerializerSettings { PreserveObjectReferences = true });
            Stream stream = new MemoryStream();
            using (stream)
            {
                formatter.WriteObject(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.ReadObject(stream);
            }
        }

        public static bool TryCast<T>(this object obj, out T result)
        {
            // A null obj fails this test for every T, so result is then default.
            if (obj is T)
            {
                result = (T)obj;
                return true;
            }

            result = default(T);
            return false;
        }
    }
}
