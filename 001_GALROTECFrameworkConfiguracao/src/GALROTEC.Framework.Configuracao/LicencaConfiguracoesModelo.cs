/*
 * Turns a stored OJsonHashBD record into license settings. It copies the product key, domain and
 * database fields, derives Chave from the whole record, and reads the database password whether it
 * is stored encrypted or plain. URL is not set by the constructor and stays null until assigned.
 */
using Newtonsoft.Json;

namespace GALROTEC.Framework.Configuracao
{
    public class LicencaConfiguracoesModelo : ILicencaConfiguracoes
    {
        public LicencaConfiguracoesModelo(OJsonHashBD objeto)
        {           
            ChaveDoProduto = objeto.ChaveDoProduto;
            // Chave is computed from the JSON of the entire record, including Id, TipoDaLicenca,
            // UltimaAtualizacao, Valor and the password exactly as stored. A change to any of
            // these fields yields a different Chave.
            Chave = new ServicoDeCriptografia().GerarCriptografiaSimples(JsonConvert.SerializeObject(objeto));
            Dominio = objeto.Dominio;
            HostDoBancoDeDados = objeto.HostDoBancoDeDados;
            NomeDoBancoDeDados = objeto.NomeDoBancoDeDados;
            UsuarioDoBancoDeDados = objeto.UsuarioDoBancoDeDados;
            // If decryption throws, the stored value is used as is. This lets both encrypted and
            // plain-text passwords load without error.
            try
            {
                SenhaDoBancoDeDados = new ServicoDeCriptografia().DescriptografarCriptografiaSimples(objeto.SenhaDoBancoDeDados);   
            }
            catch
            {
                SenhaDoBancoDeDados = objeto.SenhaDoBancoDeDados;
            }
            
        }
        public string Chave { get; set; }
        public string ChaveDoProduto { get; set; }
        public string HostDoBancoDeDados { get; set; }
        public string NomeDoBancoDeDados { get; set; }
        public string SenhaDoBancoDeDados { get; set; }
        public string URL { get; set; }
        public string UsuarioDoBancoDeDados { get; set; }
        public string Dominio { get; set; }
    }
    public class OJsonHashBD
    {
        public OJsonHashBD() { } 
        public int Id { get; set; }
        public int TipoDaLicenca { get; set; }
        public string ChaveDoProduto { get; set; }
        public string Dominio { get; set; }
        public string HostDoBancoDeDados { get; set; }
        public string NomeDoBancoDeDados { get; set; }
        public string UsuarioDoBancoDeDados { get; set; }
        public string SenhaDoBancoDeDados { get; set; }
        public System.DateTime UltimaAtualizacao { get; set; }
        public string Valor { get; set; }
    }
}
