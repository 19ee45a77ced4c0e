/*
 * Static helpers that read, write, list and delete Key Vault secrets through the shared client in
 * AzureKeyVaultConexao, and that build or take apart secret names. A name is the domain with dots
 * turned into hyphens, then a hyphen and the key type, optionally followed by the machine's host
 * name, all lowercased. The two listing methods pick secrets by looking for a hyphen plus the
 * lowercased type name anywhere in the name. Existe turns a missing secret into false, while
 * RetornaConteudo lets the same failure propagate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Azure;
using Azure.Security.KeyVault.Secrets;

namespace GALROTEC.Framework.Configuracao
{
    public static class AzureKeyVaultConfig
    {
        public static bool Existe(string nomeKeyVault)
        {
            try
            {
                var secret = AzureKeyVaultConexao.Client.GetSecret(nomeKeyVault);

                return secret != null;
            }
            catch (RequestFailedException erro)
            {
                // Only the SecretNotFound error code counts as absent; any other request failure
                // is rethrown with its original stack.
                if (erro.ErrorCode == "SecretNotFound")
                    return false;
                else
                    throw;
            }
        }

        public static string RetornaConteudo(string nomeKeyVault)
        {
            Response<KeyVaultSecret> resultado = AzureKeyVaultConexao.Client.GetSecret(nomeKeyVault);

            if (resultado != null)
            {
                return resultado.Value?.Value;
            }
            else
                return null;
        }

        public static void SalvaConteudo(string nomeKeyVault, string conteudo)
        {
            AzureKeyVaultConexao.Client.SetSecret(nomeKeyVault, conteudo);
        }

        public static List<SecretProperties> ListarLicencas()
        {
            var secrets = AzureKeyVaultConexao.Client.GetPropertiesOfSecrets();
            List<SecretProperties> listaDeSecrets = new List<SecretProperties>();
            // Matches names containing "-licenca", case-insensitively, and returns only the
            // properties, not the secret values.
            foreach (var item in secrets.Where(x => x.Name.ToLower().Contains("-" + TiposComplexos.EnumeradorDeTipoDeChaveKeyVault.Licenca.ToString().ToLower())))
            {
                listaDeSecrets.Add(item);
            }
            return listaDeSecrets;
        }
        public static string BuscarServicoEsocialComMenorQuantidadeDeLicencas()
        {
            var secrets = AzureKeyVaultConexao.Client.GetPropertiesOfSecrets();
            
            // Stays empty when no secret name contains "-servicoesocial".
            string servicoComMenosLicencas = string.Empty;
            int menorQuantidade = int.MaxValue;
            foreach (var item in secrets.Where(x => x.Name.ToLower().Contains("-" + TiposComplexos.EnumeradorDeTipoDeChaveKeyVault.ServicoESocial.ToString().ToLower())))
            {
                string licencas = RetornaConteudo(item.Name);
                // Counts licences by splitting on "|", so "a|b|c" gives 3 and an empty value still
                // counts as 1.
                int total = licencas.Split("|").Length;
                // Because of "<=", a tie goes to the later secret in enumeration order.
                if (total <= menorQuantidade)
                {
                    servicoComMenosLicencas = item.Name;
                    menorQuantidade = total;
                }
            }

            return servicoComMenosLicencas;
        }
        public static void Excluir(string nomeKeyVault)
        {
            // Blocks until the delete operation reports completion.
            AzureKeyVaultConexao.Client.StartDeleteSecret(nomeKeyVault).WaitForCompletion();
        }

        public static string RetornaNomeKeyVault(string dominio, TiposComplexos.EnumeradorDeTipoDeChaveKeyVault tipoDeChave)
        {
            // Example: domain "cliente.gp" with type Licenca gives "cliente-gp-Licenca", which is
            // returned as "cliente-gp-licenca"; underscores in the host suffix become hyphens.
            string nome = $"{dominio.Replace(".", "-")}-{tipoDeChave}";
            if (Integracoes.AzureKeyVaultUsarSufixoNomeDaMaquina)
            {
                nome += "-" + Dns.GetHostName().Replace("_","-");
            }
            return nome.ToLower();
        }
        public static string RetornaDominioDoKeyVault(string nomeKeyVault)
        {
            // Keeps everything up to and including the first "-gp": for "cliente-gp-licenca",
            // IndexOf gives 7, final is 10, and the result is "cliente-gp". Without "-gp", IndexOf
            // gives -1, so only the first two characters are kept.
            int final = nomeKeyVault.IndexOf("-gp") + 3;
            string dominio = nomeKeyVault.Substring(0, final);
            return dominio.ToLower();
        }
    }
}
