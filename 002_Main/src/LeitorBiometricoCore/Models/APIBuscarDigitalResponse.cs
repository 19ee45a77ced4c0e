/*
 * Shapes of the fingerprint lookup reply: the shared status fields plus a Registros list where
 * each entry pairs an optional finger number and its description with a Template string.
 */
using System.Collections.Generic;

namespace LeitorBiometricoCore.Models
{
    public class APIBuscarDigitalResponse
    {
        public RetornoAPIBuscarDigitalResponse Retorno { get; set; }
    }

    public class RetornoAPIBuscarDigitalResponse : Retorno
    {
        public List<RegistroAPIBuscarDigitalResponse> Registros { get; set; }
    }

    public class RegistroAPIBuscarDigitalResponse
    {
        public int? Dedo { get; set; }

        public string DescricaoDedo { get; set; }

        public string Template { get; set; }
    }
}
