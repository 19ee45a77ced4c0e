/*
 * License settings that implement ILicencaConfiguracoes. URL and Chave pass straight through to
 * the static WebConfig.ConfiguracoesDeLicenca, so all instances share them, while the other
 * properties are per-instance. Configuracoes calls SecurityConfig.Principal() and then copies
 * Dominio and ChaveDoProduto from WebConfig into a new instance.
 */
using Newtonsoft.Json;

namespace GALROTEC.Framework.Configuracao
{
    public class LicencaConfiguracoes : ILicencaConfiguracoes
    {
        public static LicencaConfiguracoes Configuracoes
        {
            get
            {
                SecurityConfig.Principal();

                return new LicencaConfiguracoes()
                {
                    Chave = WebConfig.ConfiguracoesDeLicenca.Chave,
                    URL = WebConfig.ConfiguracoesDeLicenca.URL,
                    Dominio = WebConfig.ConfiguracoesDeLicenca.Dominio,
                    ChaveDoProduto = WebConfig.ConfiguracoesDeLicenca.ChaveDoProduto
                };
            }
        }
        public virtual string URL
        {
            get
            {
                return WebConfig.ConfiguracoesDeLicenca.URL;
            }
            set
            {
                // Unlike GALROTECConfiguracoes, a null is stored as is.
                WebConfig.ConfiguracoesDeLicenca.URL = value;
            }
        }

        public virtual string Chave
        {
            get
            {
                return WebConfig.ConfiguracoesDeLicenca.Chave;
            }
            set
            {
                WebConfig.ConfiguracoesDeLicenca.Chave = value;
            }
        }
        /// <summary>
        /// Configuracoes never fills the four database fields, so they stay null until a caller
        /// sets them.
        /// </summary>
        public string HostDoBancoDeDados { get; set; }
        public string NomeDoBancoDeDados { get; set; }
        public string UsuarioDoBancoDeDados { get; set; }
        public string SenhaDoBancoDeDados { get; set; }
        public string Dominio { get; set; }
        public string ChaveDoProduto { get; set; }
    }
}
