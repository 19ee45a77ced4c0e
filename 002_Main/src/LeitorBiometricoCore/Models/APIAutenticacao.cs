/*
 * Shapes of the authentication reply: the shared status fields from Retorno plus a Registros list
 * whose entries each hold one Token string.
 */
using System.Collections.Generic;

namespace LeitorBiometricoCore.Models
{
    public class APIAutenticacaoResponse
    {
        public APIAutenticacaoRetorno Retorno { get; set; }
    }

    public class APIAutenticacaoRetorno : Retorno
    {
        public List<RegistroAPIAutenticacao> Registros { get; set; }
    }

    public class RegistroAPIAutenticacao
    {
        public string Token { get; set; }
    }
}
