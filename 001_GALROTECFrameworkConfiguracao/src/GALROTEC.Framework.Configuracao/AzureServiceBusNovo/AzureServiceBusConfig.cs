/*
 * Creates, checks and deletes two Service Bus queues per domain, one for calculations and one for
 * processes, through the shared AzureServiceBusConexao.AdminClient. Queue names come only from
 * RetornaNomeFila*, which combine the domain, a configured suffix and, optionally, the host name.
 * Creation and deletion first check for the queue, so repeating either call does nothing when the
 * queue is already in the wanted state. The catch blocks rethrow unchanged, and callers receive
 * the original exception and stack.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Azure;
using Azure.Messaging.ServiceBus.Administration;
using Azure.Security.KeyVault.Secrets;

namespace GALROTEC.Framework.Configuracao
{
    public static class AzureServiceBusConfig
    {

        /// <summary>
        /// Runs sequentially, calculations first. If that step throws, the processes queue is not
        /// attempted.
        /// </summary>
        public async static Task CriarFilasNoServiceBus(string dominio)
        {
            await CriarFilaDeCalculosNoServiceBus(dominio);
            await CriarFilaDeProcessosNoServiceBus(dominio);
        }
        public async static Task<bool> ExisteFilaDeCalculosNoServiceBus(string dominio)
        {
            string fila = AzureServiceBusConfig.RetornaNomeFilaDeCalculosServiceBus(dominio);
            // Response<bool> converts implicitly to bool when returned, giving the Value reported
            // by the service.
            Response<bool> resposta = await AzureServiceBusConexao.AdminClient.QueueExistsAsync(fila);
            return resposta;
        }
        public async static Task<bool> ExisteFilaDeProcessosNoServiceBus(string dominio)
        {
            string fila = AzureServiceBusConfig.RetornaNomeFilaDeProcessosServiceBus(dominio);
            try
            {
                Response<bool> resposta = await AzureServiceBusConexao.AdminClient.QueueExistsAsync(fila);
                return resposta;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async static Task<bool> ExisteFilaNoServiceBus(string fila)
        {
            try
            {
                Response<bool> resposta = await AzureServiceBusConexao.AdminClient.QueueExistsAsync(fila);
                return resposta;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// The existence check makes this a no-op for an existing queue, and an existing queue
        /// keeps whatever settings it already has. Sessions are required, so senders must set a
        /// SessionId. MaxDeliveryCount 1 means a message whose single delivery is abandoned or
        /// whose five-minute lock expires is moved to the dead-letter queue instead of being
        /// retried.
        /// </summary>
        public async static Task CriarFilaDeCalculosNoServiceBus(string dominio)
        {
            try
            {
                string nomeDaFila = RetornaNomeFilaDeCalculosServiceBus(dominio);
                bool existe = await ExisteFilaNoServiceBus(nomeDaFila);
                if (!existe)
                {
                    var opcoes = new CreateQueueOptions(nomeDaFila) { RequiresSession = true, LockDuration = TimeSpan.FromMinutes(5), MaxDeliveryCount = 1 };
                    await AzureServiceBusConexao.AdminClient.CreateQueueAsync(opcoes);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Same options and existence check as the calculations queue, applied to the processes
        /// queue name.
        /// </summary>
        public async static Task CriarFilaDeProcessosNoServiceBus(string dominio)
        {
            try
            {
                string nomeDaFila = RetornaNomeFilaDeProcessosServiceBus(dominio);
                bool existe = await ExisteFilaNoServiceBus(nomeDaFila);
                if (!existe)
                {
                    var opcoes = new CreateQueueOptions(nomeDaFila) { RequiresSession = true, LockDuration = TimeSpan.FromMinutes(5), MaxDeliveryCount = 1 };
                    await AzureServiceBusConexao.AdminClient.CreateQueueAsync(opcoes);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Deletes sequentially, calculations first. A failure there leaves the processes queue
        /// untouched.
        /// </summary>
        public async static Task ExcluirFilasNoServiceBus(string dominio)
        {
            try
            {
                await ExcluirFilaDeCalculosNoServiceBus(dominio);
                await ExcluirFilaDeProcessosNoServiceBus(dominio);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A queue that is already missing is skipped and causes no error.
        /// </summary>
        public async static Task ExcluirFilaDeCalculosNoServiceBus(string dominio)
        {
            try
            {
                string fila = RetornaNomeFilaDeCalculosServiceBus(dominio);
                bool existe = await ExisteFilaNoServiceBus(fila);
                if (existe)
                {
                    await AzureServiceBusConexao.AdminClient.DeleteQueueAsync(fila);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async static Task ExcluirFilaDeProcessosNoServiceBus(string dominio)
        {
            try
            {
                string fila = RetornaNomeFilaDeProcessosServiceBus(dominio);
                bool existe = await ExisteFilaNoServiceBus(fila);
                if (existe)
                {
                    await AzureServiceBusConexao.AdminClient.DeleteQueueAsync(fila);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Colons and dots become hyphens. Example: domain "app.exemplo.com:8080" with suffix
        /// "calculos" gives "app-exemplo-com-8080-calculos". With the machine-name flag on host
        /// "SRV01", it gives "app-exemplo-com-8080-calculos_srv01". A null domain throws.
        /// </summary>
        public static string RetornaNomeFilaDeCalculosServiceBus(string dominio)
        {
            string nome = $"{dominio.Replace(":", "-").Replace(".", "-")}-{Integracoes.AzureServiceBusSufixoFilaCalculos}";
            if (Integracoes.AzureServiceBusUsarSufixoNomeDaMaquina)
            {
                nome += "_" + Dns.GetHostName().ToLower();
            }
            return nome;
        }
        /// <summary>
        /// Same rule as the calculations name, using AzureServiceBusSufixoFilaProcessos. The
        /// create, exists and delete calls must all use these helpers to agree on a name.
        /// </summary>
        public static string RetornaNomeFilaDeProcessosServiceBus(string dominio)
        {
            string nome = $"{dominio.Replace(":", "-").Replace(".", "-")}-{Integracoes.AzureServiceBusSufixoFilaProcessos}";
            if (Integracoes.AzureServiceBusUsarSufixoNomeDaMaquina)
            {
                nome += "_" + Dns.GetHostName().ToLower();
            }
            return nome;
        }
    }
}
