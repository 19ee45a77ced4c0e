/*
 * Declares licence settings as eight read-write strings, the same set
 * WebConfig.ConfiguracoesDeLicenca keeps as static properties.
 */
namespace GALROTEC.Framework.Configuracao
{
    public interface ILicencaConfiguracoes
    {
        string URL { get; set; }
        string Chave { get; set; }
        string HostDoBancoDeDados { get; set; }
        string NomeDoBancoDeDados { get; set; }
        string UsuarioDoBancoDeDados { get; set; }
        string SenhaDoBancoDeDados { get; set; }
        string ChaveDoProduto { get; set; }
        string Dominio { get; set; }
    }
}
