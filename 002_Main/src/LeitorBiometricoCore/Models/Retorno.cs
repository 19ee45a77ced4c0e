/*
 * Status fields shared by every reply wrapper; each subclass adds its own typed Registros list.
 */
using System.Collections.Generic;

namespace LeitorBiometricoCore.Models
{
    public abstract class Retorno
    {
        public int Status_Processamento { get; set; }

        public string Status { get; set; }

        public int Total { get; set; }

        public List<object> Erros { get; set; }
    }
}
