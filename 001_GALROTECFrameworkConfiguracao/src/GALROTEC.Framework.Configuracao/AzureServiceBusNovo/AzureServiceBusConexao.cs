/*
 * Caches one ServiceBusAdministrationClient for the queue helpers. It is built on the first
 * AdminClient access from Integracoes.AzureServiceBusConexao, so later changes to that string do
 * not affect it.
 */
using Azure.Core;
using Azure.Identity;
using Azure.Messaging.ServiceBus.Administration;
using Azure.Security.KeyVault.Secrets;

namespace GALROTEC.Framework.Configuracao
{
    public sealed class AzureServiceBusConexao
    {
        private static ServiceBusAdministrationClient _adminClient;
        public static ServiceBusAdministrationClient AdminClient
        {
            get
            {
                if (_adminClient == null)
                    _adminClient = new ServiceBusAdministrationClient(Integracoes.AzureServiceBusConexao);
                return _adminClient;
            }
        }
    }
}
