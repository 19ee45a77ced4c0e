/*
 * Holds the SMTP2GO API key and path, plus result shapes for sending and checking e-mails. The key
 * is stored exactly as assigned and decrypted on every read.
 */
namespace GALROTEC.Framework.Configuracao
{
    public static class SMTP2GOAPI
    {
        private static string _api_key { get; set; }
        public static string api_key { 
            // DescriptografarCriptografiaSimples runs on each get, so an undecryptable value only
            // surfaces when the key is read, for example when ObjetoDeEnvioDeEmail is built.
            get
            {
                return new ServicoDeCriptografia().DescriptografarCriptografiaSimples(_api_key);
            }
            set
            {
                _api_key = value;
            }
         }
        public static string api_path { get; set; }
    }
    public class SituacaoDeEnvioDeEmail
    {
        public string Email { get; set; }
        public string EmailId { get; set; }
        public bool Situacao { get; set; }
    }
    public class SituacaoDeVerificacaoDeEmail
    {
        public string Email { get; set; }
        public string EmailId { get; set; }
        public EnumeradorDeRetornoDeEmailSMTP2GO RetornoDeEmail { get; set; }
        public string MensagemDeErro { get; set; }
        public bool ServidorProprio { get; set; } = false;
    }

}
