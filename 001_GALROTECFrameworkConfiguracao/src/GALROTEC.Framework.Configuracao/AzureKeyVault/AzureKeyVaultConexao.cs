/*
 * Creates and caches an Azure Key Vault SecretClient that authenticates with a client-secret
 * credential. Each object is built on the first read of its property and reused after that. Client
 * reads Credenciais, so the first Client access also builds the credential.
 */
using System;
using Azure.Core;
using Azure.Identity;
using Azure.Security.KeyVault.Secrets;

namespace GALROTEC.Framework.Configuracao
{
    public sealed class AzureKeyVaultConexao
    {
        /// <summary>
        /// These static initializers copy the Integracoes values the first time the class is used.
        /// Those settings must be assigned before then, and later changes are not seen. A null
        /// AzureKeyVaultURL makes the Uri constructor throw during type initialization.
        /// </summary>
        private static string _clientIdCredencial = Integracoes.AzureKeyVaultClientId;
        private static string _clientSecretCredencial = Integracoes.AzureKeyVaultClientSecret;
        private static Uri _vaultUri = new Uri(Integracoes.AzureKeyVaultURL);
        private static string _tenantId = Integracoes.AzureKeyVaultTenantId;
        private static ClientSecretCredential _credenciais = null;
        private static SecretClient _client = null;
        public static SecretClient Client
        {
            get
            {
                if (_client == null)
                    _client = new SecretClient(_vaultUri, Credenciais);

                return _client;
            }
        }

        public static ClientSecretCredential Credenciais
        {
            get
            {
                if (_credenciais == null)
                    _credenciais = new ClientSecretCredential(_tenantId, _clientIdCredencial, _clientSecretCredencial);

                return _credenciais;
            }
        }
    }
}
