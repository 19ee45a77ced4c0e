/*
 * Builds the API endpoint addresses from a domain and an application name, with each endpoint
 * method appending its route to URLBase.
 */
namespace LeitorBiometricoCore.Models
{
    public class CriadorDeURLs
    {
        public CriadorDeURLs(string dominio, string nomeDaAplicacao)
        {
            Dominio = dominio;
            NomeDaAplicacao = nomeDaAplicacao;
        }

        public string Dominio { get; set; }

        public string NomeDaAplicacao { get; set; }

        public string URLBase()
        {
            return "https://" + Dominio + "/" + NomeDaAplicacao + "/api/v1/";
        }

        public string URLAtualizarStatus()
        {
            return URLBase() + "Plugin/AtualizarStatus";
        }

        public string URLGeraJWToken()
        {
            return URLBase() + "Login/GeraJWToken";
        }

        public string URLPlugin()
        {
            return URLBase() + "Plugin";
        }

        public string URLCadastrarLogDigital()
        {
            return URLBase() + "Plugin/CadastrarLogDigital";
        }

        public string URLPluginBuscar()
        {
            return URLBase() + "Plugin/Buscar";
        }
    }
}
