/*
 * Integration tests that drive AzureKeyVaultConfig, AzureServiceBusConfig and WebConfig against
 * local endpoints. xUnit builds a new instance for every test, so the constructor rewrites the
 * static Integracoes settings before each one, and _sufixo gives each test its own secret and
 * queue names. The constructor does not set the machine-suffix flags, so each test whose names
 * depend on them sets them first. The queue test also reads the created queue back through
 * AzureServiceBusConexao.AdminClient to check its properties.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Azure.Messaging.ServiceBus;
using GALROTEC.Framework.Configuracao;
using GALROTEC.Framework.Configuracao.TiposComplexos;
using Xunit;

namespace GALROTEC.Framework.Configuracao.Tests
{
    /// <summary>
    /// Azure Key Vault e filas do Service Bus, contra os substitutos de stubs/Servidores
    /// (Entra ID e Key Vault na porta 5444, Service Bus na 5445, credenciais de appsettings.json).
    /// </summary>
    public class AzureTestes
    {
        /// <summary>
        /// First 8 hex digits of a new GUID; each test runs on its own instance, so its names
        /// cannot collide with another test's.
        /// </summary>
        private readonly string _sufixo = Guid.NewGuid().ToString("N").Substring(0, 8);

        public AzureTestes()
        {
            // Azure.Identity reads AZURE_AUTHORITY_HOST as the token authority, so client-secret
            // sign-in goes to the local server on 5444 instead of Microsoft Entra ID.
            Environment.SetEnvironmentVariable("AZURE_AUTHORITY_HOST", "https://localhost:5444/dstsv2/");
            Integracoes.AzureKeyVaultURL = "https://127.0.0.1:5444/";
            Integracoes.AzureKeyVaultClientId = "backend-testes";
            Integracoes.AzureKeyVaultClientSecret = "segredo-do-entra";
            Integracoes.AzureKeyVaultTenantId = "7b0d3c1e-5a4f-4e2b-9c8d-1f2e3a4b5c6d";
            // UseDevelopmentEmulator=true tells the Service Bus client that the endpoint is a
            // development emulator rather than an Azure namespace.
            Integracoes.AzureServiceBusConexao = "Endpoint=sb://localhost:5445/;SharedAccessKeyName=RootManageSharedAccessKey;SharedAccessKey=chave-do-service-bus;UseDevelopmentEmulator=true";
            // These suffixes end the queue names, as in "cliente-com-br-8080-calculos" below.
            Integracoes.AzureServiceBusSufixoFilaCalculos = "calculos";
            Integracoes.AzureServiceBusSufixoFilaProcessos = "processos";
        }

        [Fact]
        public void SalvaLeConfereEExcluiSegredos()
        {
            string nome = "cliente-" + _sufixo + "-stringdeconexao";

            AzureKeyVaultConfig.SalvaConteudo(nome, "Server=localhost");

            Assert.Equal("Server=localhost", AzureKeyVaultConfig.RetornaConteudo(nome));
            Assert.True(AzureKeyVaultConfig.Existe(nome));

            AzureKeyVaultConfig.Excluir(nome);

            // Existe is checked right after Excluir with no waiting, so the deletion must be
            // visible at once.
            Assert.False(AzureKeyVaultConfig.Existe(nome));
        }

        [Fact]
        public void ListaLicencasEEscolheOServicoEsocialComMenosLicencas()
        {
            // Only names ending in "-licenca" count as licenses: the "-stimulsoft" secret of the
            // same client must stay out of ListarLicencas.
            string licenca = "cliente-" + _sufixo + "-licenca", outro = "cliente-" + _sufixo + "-stimulsoft";
            string servicoCheio = "servico-a-" + _sufixo + "-servicoesocial", servicoVazio = "servico-b-" + _sufixo + "-servicoesocial";
            AzureKeyVaultConfig.SalvaConteudo(licenca, "{}");
            AzureKeyVaultConfig.SalvaConteudo(outro, "chave");
            // servicoVazio holds one '|'-separated item and servicoCheio three, so the eSocial
            // service with fewer licenses is servicoVazio.
            AzureKeyVaultConfig.SalvaConteudo(servicoVazio, "um");
            AzureKeyVaultConfig.SalvaConteudo(servicoCheio, "um|dois|tres");

            // The finally removes all four secrets even when an assertion fails, so they cannot
            // turn up in later listings or eSocial choices.
            try
            {
                var licencas = AzureKeyVaultConfig.ListarLicencas().Select(x => x.Name).ToList();
                Assert.Contains(licenca, licencas);
                Assert.DoesNotContain(outro, licencas);
                Assert.Equal(servicoVazio, AzureKeyVaultConfig.BuscarServicoEsocialComMenorQuantidadeDeLicencas());
            }
            finally
            {
                foreach (var nome in new[] { licenca, outro, servicoVazio, servicoCheio })
                    AzureKeyVaultConfig.Excluir(nome);
            }
        }

        [Fact]
        public void NomeDoSegredoComESemOSufixoDaMaquina()
        {
            // Dots become hyphens, letters are lowercased and the Licenca key type appends
            // "-licenca".
            Integracoes.AzureKeyVaultUsarSufixoNomeDaMaquina = false;
            Assert.Equal("cliente-metadados-com-br-licenca", AzureKeyVaultConfig.RetornaNomeKeyVault("Cliente.Metadados.com.br", EnumeradorDeTipoDeChaveKeyVault.Licenca));
            // RetornaDominioDoKeyVault only strips the type ending, so the result keeps hyphens
            // where the domain had dots.
            Assert.Equal("cliente-metadados-gp", AzureKeyVaultConfig.RetornaDominioDoKeyVault(AzureKeyVaultConfig.RetornaNomeKeyVault("Cliente.Metadados.gp", EnumeradorDeTipoDeChaveKeyVault.Licenca)));

            Integracoes.AzureKeyVaultUsarSufixoNomeDaMaquina = true;
            // With the flag on, "-" and the host name are appended and the whole name lowercased;
            // underscores become hyphens, since Key Vault secret names accept only letters, digits
            // and hyphens.
            Assert.Equal(("cliente-metadados-com-br-licenca-" + Dns.GetHostName().Replace("_", "-")).ToLower(),
                AzureKeyVaultConfig.RetornaNomeKeyVault("Cliente.Metadados.com.br", EnumeradorDeTipoDeChaveKeyVault.Licenca));
        }

        [Fact]
        public void WebConfigLeOsValoresDeProducaoDoCofreEUsaOsPadroesNosOutrosAmbientes()
        {
            AzureKeyVaultConfig.SalvaConteudo(nameof(EnumeradorDeTipoDeChaveKeyVault.ExecutarPosCommitAposSegundos), "25");
            AzureKeyVaultConfig.SalvaConteudo(nameof(EnumeradorDeTipoDeChaveKeyVault.TempoMaximoDoUsuarioSuporteEmHoras), "8");
            AzureKeyVaultConfig.SalvaConteudo(nameof(EnumeradorDeTipoDeChaveKeyVault.TempoDeEsperaParaRelatorioEmMilisegundos), "60000");
            AzureKeyVaultConfig.SalvaConteudo(nameof(EnumeradorDeTipoDeChaveKeyVault.HabilitarLogDeRelatorios), "false");

            // In Production the four properties are read from the vault values just saved, as
            // short, int and bool.
            WebConfig.ConfiguracaoStrings.Ambiente = "Production";
            Assert.Equal((short)25, WebConfig.ConfiguracaoStrings.ExecutarPosCommitAposSegundos);
            Assert.Equal((short)8, WebConfig.ConfiguracaoStrings.TempoMaximoDoUsuarioSuporteEmHoras);
            Assert.Equal(60000, WebConfig.ConfiguracaoStrings.TempoDeEsperaParaRelatorioEmMilisegundos);
            Assert.False(WebConfig.ConfiguracaoStrings.HabilitarLogDeRelatorios);

            // In Development the same properties give the fixed defaults 10, 4, 300000 and true,
            // even though the vault now holds other values.
            WebConfig.ConfiguracaoStrings.Ambiente = "Development";
            Assert.Equal((short)10, WebConfig.ConfiguracaoStrings.ExecutarPosCommitAposSegundos);
            Assert.Equal((short)4, WebConfig.ConfiguracaoStrings.TempoMaximoDoUsuarioSuporteEmHoras);
            Assert.Equal(300000, WebConfig.ConfiguracaoStrings.TempoDeEsperaParaRelatorioEmMilisegundos);
            Assert.True(WebConfig.ConfiguracaoStrings.HabilitarLogDeRelatorios);
        }

        [Fact]
        public async Task CriaAsDuasFilasUmaVezConfereEExclui()
        {
            // Set here because the constructor leaves the flag as an earlier test put it.
            Integracoes.AzureServiceBusUsarSufixoNomeDaMaquina = false;
            string dominio = "cliente" + _sufixo + ".metadados.com.br";

            await AzureServiceBusConfig.CriarFilasNoServiceBus(dominio);
            // The second call must not fail on queues that already exist.
            await AzureServiceBusConfig.CriarFilasNoServiceBus(dominio);

            Assert.True(await AzureServiceBusConfig.ExisteFilaDeCalculosNoServiceBus(dominio));
            Assert.True(await AzureServiceBusConfig.ExisteFilaDeProcessosNoServiceBus(dominio));
            // The stored properties: sessions required, a 5-minute lock and a single delivery, so
            // a message not completed on its first delivery goes to the dead-letter queue.
            var fila = (await AzureServiceBusConexao.AdminClient.GetQueueAsync(AzureServiceBusConfig.RetornaNomeFilaDeCalculosServiceBus(dominio))).Value;
            Assert.True(fila.RequiresSession);
            Assert.Equal(TimeSpan.FromMinutes(5), fila.LockDuration);
            Assert.Equal(1, fila.MaxDeliveryCount);

            await AzureServiceBusConfig.ExcluirFilasNoServiceBus(dominio);

            Assert.False(await AzureServiceBusConfig.ExisteFilaNoServiceBus(AzureServiceBusConfig.RetornaNomeFilaDeCalculosServiceBus(dominio)));
            Assert.False(await AzureServiceBusConfig.ExisteFilaDeProcessosNoServiceBus(dominio));
            // Deleting queues that are already gone must not throw.
            await AzureServiceBusConfig.ExcluirFilasNoServiceBus(dominio);
        }

        [Fact]
        public void NomesDasFilasComESemOSufixoDaMaquina()
        {
            Integracoes.AzureServiceBusUsarSufixoNomeDaMaquina = false;
            // Dots and the port colon become hyphens, then "-" and the constructor's suffix:
            // "cliente.com.br:8080" gives "cliente-com-br-8080-calculos".
            Assert.Equal("cliente-com-br-8080-calculos", AzureServiceBusConfig.RetornaNomeFilaDeCalculosServiceBus("cliente.com.br:8080"));

            Integracoes.AzureServiceBusUsarSufixoNomeDaMaquina = true;
            // Queue names take the lowercased host name after an underscore, with no underscore
            // replacement, unlike secret names, which use a hyphen.
            Assert.Equal("cliente-com-br-8080-processos_" + Dns.GetHostName().ToLower(), AzureServiceBusConfig.RetornaNomeFilaDeProcessosServiceBus("cliente.com.br:8080"));
        }
    }
}
