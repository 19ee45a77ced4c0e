/*
 * Shape of the registration reply: the shared status fields plus Registros as a plain list of
 * strings.
 */
using System.Collections.Generic;

namespace LeitorBiometricoCore.Models
{
    public class APICadastrarResponse
    {
        public RetornoAPICadastrarResponse Retorno { get; set; }
    }

    public class RetornoAPICadastrarResponse : Retorno
    {
        public List<string> Registros { get; set; }
    }
}
