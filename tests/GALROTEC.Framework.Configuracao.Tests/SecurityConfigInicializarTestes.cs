/*
 * Checks that the static configuration bootstrap copies values from an in-memory IConfiguration
 * into static settings holders, decrypting the entries that were stored encrypted. It also checks
 * that the base directory is taken from the content root, from an executable path, or from a
 * configured path. Secret values are prepared with ServicoDeCriptografia, so each assertion
 * compares plain text. Every result lands in static state shared across tests, so the assembly
 * turns off parallel test execution. The second test relies on the order of its calls:
 * ConfigPrincipal, then Executar with a path, then Executar after configuracaoJson has been
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GALROTEC.Framework.Configuracao;
using Microsoft.Extensions.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALROTEC.Framework.Configuracao.Tests
{
    /// <summary>ConfigPrincipal e Executar.</summary>
    public class SecurityConfigInicializarTestes
    {
        /// <summary>
        /// One shared instance encrypts the secret entries below, and the assertions expect the
        /// bootstrap to turn them back into exactly these plain strings.
        /// </summary>
        private static readonly ServicoDeCriptografia Criptografia = new ServicoDeCriptografia();

        /// <summary>
        /// Builds an IConfiguration from flat keys in which a colon separates section from key, as
        /// in "Configuracoes:URLExt"; the second test also uses it to replace configuracaoJson
        /// directly.
        /// </summary>
        public static IConfiguration Configuracao(Dictionary<string, string> valores) => new ConfigurationBuilder().AddInMemoryCollection(valores).Build();

        [Fact]
        public void ConfigPrincipalPreencheAsConfiguracoesEChamaOPreparaBuild()
        {
            // Only some keys of each section are supplied, and the absent ones pin down the
            // defaults: an empty string for SenhaRede, client_id, the passphrase and OpenAIKey,
            // null for the license URL, true for the key-vault suffix flag and false for Redis.
            var configuracao = Configuracao(new Dictionary<string, string>
            {
                ["Configuracoes:URLExt"] = "https://ext",
                ["Configuracoes:VersaoDaAplicacao"] = "1.2.3",
                ["Configuracoes:DiretorioBase"] = Path.GetTempPath(),
                ["Configuracoes:UsuarioRede"] = Criptografia.GerarCriptografiaSimples("usuario"),
                ["EmailSettings:SMTP2GOAPI"] = Criptografia.GerarCriptografiaSimples("chave-smtp2go"),
                ["EmailSettings:SMTP2GOAPIPath"] = "https://smtp2go/v3",
                ["EmailSettings:Sender"] = "nao-responda@metadados.com.br",
                ["EmailSettings:SendGridAPIKey"] = Criptografia.GerarCriptografiaSimples("chave-sendgrid"),
                ["Assinaturadigital:URLAPIAuth"] = "https://auth",
                ["Assinaturadigital:clientSecret"] = Criptografia.GerarCriptografiaSimples("segredo-assinatura"),
                ["AssinaturaDigitalA3Nuvem:URLBaseAPI"] = "https://a3",
                ["AssinaturaDigitalA3Nuvem:clientId"] = Criptografia.GerarCriptografiaSimples("id-a3"),
                ["ContaAzul:urlReturnAPI"] = "https://retorno",
                ["ContaAzul:clientSecret"] = Criptografia.GerarCriptografiaSimples("segredo-contaazul"),
                ["Integracoes:URLAPIExternaMaduPortalCliente"] = "https://portal",
                ["Integracoes:PortalMaduCriptografiaVector"] = "vetor",
                ["Integracoes:AzureServiceBusUsarSufixoNomeDaMaquina"] = "false",
                ["Integracoes:AzureStorageAtivo"] = "true",
            });
            // Becomes true only if ConfigPrincipal invokes the callback passed as its third
            // argument.
            bool preparou = false;

            // The last argument is the environment name, read back below from
            // ConfiguracaoStrings.Ambiente.
            SecurityConfigInicializar.ConfigPrincipal(configuracao, "/app", () => preparou = true, "Development");

            Assert.True(preparou);
            Assert.Equal("Development", WebConfig.ConfiguracaoStrings.Ambiente);
            Assert.Equal("https://ext", WebConfig.ConfiguracaoStrings.URLExt);
            Assert.Equal("1.2.3", WebConfig.ConfiguracaoStrings.VersaoDaAplicacao);
            // UsuarioRede was stored encrypted, so equality with "usuario" shows the value was
            // decrypted on load.
            Assert.Equal("usuario", WebConfig.ConfiguracaoStrings.UsuarioRede);
            Assert.Equal(string.Empty, WebConfig.ConfiguracaoStrings.SenhaRede);
            Assert.Null(WebConfig.ConfiguracoesDeLicenca.URL);

            // The same encrypted key must come out decrypted in two holders, EmailSettings and
            // SMTP2GOAPI.
            Assert.Equal("chave-smtp2go", EmailSettings.SMTP2GO_API);
            Assert.Equal("chave-smtp2go", SMTP2GOAPI.api_key);
            Assert.Equal("https://smtp2go/v3", SMTP2GOAPI.api_path);
            Assert.Equal("nao-responda@metadados.com.br", EmailSettings.Sender);
            Assert.Equal("chave-sendgrid", EmailSettings.SendGrid_APIKey);
            Assert.Equal("", EmailSettings.EmailParaLogJS);

            Assert.Equal("https://auth", ConfigAssinaturaDigital.urlAPIAuth);
            Assert.Equal("segredo-assinatura", ConfigAssinaturaDigital.client_secret);
            Assert.Equal(string.Empty, ConfigAssinaturaDigital.client_id);
            Assert.Equal("https://a3", ConfigAssinaturaDigitalA3Nuvem.urlBaseAPI);
            Assert.Equal("id-a3", ConfigAssinaturaDigitalA3Nuvem.client_id);
            Assert.Equal("https://retorno", ConfigContaAzul.urlReturnAPI);
            Assert.Equal("segredo-contaazul", ConfigContaAzul.client_secret);

            Assert.Equal("https://portal", Integracoes.URLAPIExternaMaduPortalCliente);
            Assert.Equal("vetor", Integracoes.PortalMaduCriptografiaVector);
            Assert.Equal(string.Empty, Integracoes.PortalMaduCriptografiaPassPhrase);
            Assert.Equal(string.Empty, Integracoes.OpenAIKey);
            // The string "false" from configuration is parsed to a bool; the other three flags
            // have no key and show their defaults.
            Assert.False(Integracoes.AzureServiceBusUsarSufixoNomeDaMaquina);
            Assert.True(Integracoes.AzureKeyVaultUsarSufixoNomeDaMaquina);
            Assert.True(Integracoes.AzureStorageAtivo);
            Assert.False(Integracoes.RedisAtivo);
        }

        [Fact]
        public void ExecutarTiraODiretorioBaseDoCaminhoDaConfiguracaoOuDoContentRoot()
        {
            // With an empty configuration the base directory comes from the content root with a
            // trailing slash added: "/srv/conteudo" becomes "/srv/conteudo/".
            SecurityConfigInicializar.ConfigPrincipal(Configuracao(new Dictionary<string, string>()), "/srv/conteudo", () => { });
            Assert.Equal("/srv/conteudo/", SecurityConfigInicializar.baseDirectory);

            // With an executable path and a file name, the directory is the path minus the file
            // name: "/srv/app/bin/App.dll" without "App.dll" gives "/srv/app/bin/". The third
            // argument turns on console debugging.
            SecurityConfigInicializar.Executar("/srv/app/bin/App.dll", "App.dll", true);
            Assert.Equal("/srv/app/bin/", SecurityConfigInicializar.baseDirectory);
            Assert.True(SecurityConfigInicializar._consoleDebug);

            // After configuracaoJson is assigned directly, Executar with no arguments must use the
            // configured DiretorioBase with its backslashes turned into forward slashes, and must
            // take DiretorioLicenca as it is.
            SecurityConfigInicializar.configuracaoJson = Configuracao(new Dictionary<string, string>
            {
                ["Configuracoes:DiretorioBase"] = "dados\\base\\",
                ["Configuracoes:DiretorioLicenca"] = "/srv/licencas/",
            });
            SecurityConfigInicializar.Executar();
            Assert.Equal("dados/base/", SecurityConfigInicializar.baseDirectory);
            Assert.Equal("/srv/licencas/", SecurityConfigInicializar.diretorioLicenca);
            // Same, not Equal: SecurityConfig must hold the very same configuration instance.
            Assert.Same(SecurityConfigInicializar.configuracaoJson, SecurityConfig.configuracaoJson);
        }
    }
}
