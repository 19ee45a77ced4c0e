/*
 * Tests of SecurityConfig's license loading against a SQL Server on port 14330. Each test writes
 * license files into its own temp folder, which the constructor makes the license and base
 * directory through SecurityConfigInicializar.ConfigPrincipal and Dispose deletes afterwards. The
 * two static caches, by domain and by database name, are cleared in the constructor so that
 * licenses loaded by earlier tests don't show up. A license is expected in the caches only when
 * its database login succeeds, and loading must not stall on a server that never answers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GALROTEC.Framework.Configuracao;
using Newtonsoft.Json;
using Xunit;

namespace GALROTEC.Framework.Configuracao.Tests
{
    /// <summary>
    /// Licenças e conexões dos clientes, contra o substituto do SQL Server de stubs/Servidores
    /// (porta 14330, conta metadados/Senha@2026 com os bancos cliente1 e cliente2).
    /// </summary>
    public class LicencasTestes : IDisposable
    {
        private const string Servidor = "localhost,14330";
        private static readonly ServicoDeCriptografia Criptografia = new ServicoDeCriptografia();
        /// <summary>
        /// Ends in "/" because paths are built by concatenation, as in _pasta + "Logs".
        /// </summary>
        private readonly string _pasta = Path.Combine(Path.GetTempPath(), "licencas-" + Guid.NewGuid().ToString("N")) + "/";

        public LicencasTestes()
        {
            Directory.CreateDirectory(_pasta + "Logs");
            SecurityConfigInicializar.ConfigPrincipal(SecurityConfigInicializarTestes.Configuracao(new Dictionary<string, string>
            {
                ["Configuracoes:Licenca"] = "https://licencas.metadados.com.br",
                ["Configuracoes:DiretorioBase"] = _pasta,
                ["Configuracoes:DiretorioLicenca"] = _pasta,
            }), _pasta, () => { });
            SecurityConfig.cacheDeLicencaPorDominio.Clear();
            SecurityConfig.cacheDeLicencaPorBase.Clear();
        }

        public void Dispose() => Directory.Delete(_pasta, true);

        /// <summary>
        /// senha goes into the JSON as given: some tests pass it already encrypted, others in plain
        /// text, and both are expected to log in; criptografar encrypts the whole JSON once more.
        /// </summary>
        private void CriarLicenca(string dominio, string banco, string senha, bool criptografar = true, string servidor = Servidor)
        {
            string json = JsonConvert.SerializeObject(new OJsonHashBD
            {
                ChaveDoProduto = "PRODUTO-1",
                Dominio = dominio,
                HostDoBancoDeDados = servidor,
                NomeDoBancoDeDados = banco,
                UsuarioDoBancoDeDados = "metadados",
                SenhaDoBancoDeDados = senha,
            });
            // Escrito fora e movido para a pasta, para o monitor não ler o arquivo pela metade.
            string temporario = Path.GetTempFileName();
            File.WriteAllText(temporario, criptografar ? Criptografia.GerarCriptografiaSimples(json) : json);
            // ':' is not allowed in Windows file names, so a domain ending in ":8080" is stored
            // ending in "-8080", followed by the extension, which the monitor test shows is
            // metaLicenca.
            File.Move(temporario, _pasta + dominio.Replace(":", "-") + "." + SecurityConfig.extensaoLicenca);
        }

        [Fact]
        public void LicencaComBancoAcessivelERetornadaPorDominioEPorBase()
        {
            CriarLicenca("cliente.metadados.com.br:8080", "cliente1", Criptografia.GerarCriptografiaSimples("Senha@2026"));

            // Looked up by the original domain, colon and port included.
            var porDominio = SecurityConfig.retornaLicencaPorDominio("cliente.metadados.com.br:8080");

            Assert.NotNull(porDominio);
            // Both caches hold the very same object, not copies.
            Assert.Same(porDominio, SecurityConfig.retornaLicencaPorBaseDeDados("cliente1"));
            // The password, stored encrypted, comes back decrypted.
            Assert.Equal("Senha@2026", porDominio.SenhaDoBancoDeDados);
            Assert.Equal("https://licencas.metadados.com.br", porDominio.URL);
            // After the lookup, the global LicencaConfiguracoes and GALROTECConfiguracoes are
            // expected to reflect this license and the constructor's license URL.
            Assert.Equal("https://licencas.metadados.com.br", LicencaConfiguracoes.Configuracoes.URL);

            var configuracoes = GALROTECConfiguracoes.Configuracoes;
            Assert.Equal("SQLServer", configuracoes.ProvedorDeDados);
            Assert.Contains("Initial Catalog=cliente1", configuracoes.StringDeConexao);
            Assert.Contains("Data Source=" + Servidor, configuracoes.StringDeConexao);

            // Domínio e base sem licença, com outras licenças carregadas, não têm licença.
            Assert.Null(SecurityConfig.retornaLicencaPorDominio("sem-licenca.metadados.com.br"));
            Assert.Null(SecurityConfig.retornaLicencaPorBaseDeDados("sem-licenca"));
            // Um arquivo apagado depois de listado não conta como em uso: o erro chega a quem lê.
            Assert.Throws<FileNotFoundException>(() => SecurityConfig.IsFileLocked(_pasta + "apagada." + SecurityConfig.extensaoLicenca));
        }

        [Fact]
        public void LicencaSemLoginNoBancoNaoEGuardada()
        {
            // A wrong password, an unknown database and a valid license: only the last may end up
            // in either cache.
            CriarLicenca("senha-errada", "cliente1", "OutraSenha");
            CriarLicenca("banco-desconhecido", "desconhecido", "Senha@2026");
            CriarLicenca("valida", "cliente2", "Senha@2026");

            SecurityConfig.Principal();

            Assert.Equal(new[] { "valida" }, SecurityConfig.cacheDeLicencaPorDominio.Keys);
            Assert.Equal(new[] { "cliente2" }, SecurityConfig.cacheDeLicencaPorBase.Keys);
        }

        [Fact]
        public void ServidorQueNaoRespondeOLoginNaoPrendeACargaDasLicencas()
        {
            // Port 0 picks a free port; the listener accepts TCP connections but never sends
            // anything, so a SQL login to it waits for a reply that never comes.
            var servidorMudo = new TcpListener(IPAddress.Loopback, 0);
            servidorMudo.Start();
            CriarLicenca("mudo", "cliente1", "Senha@2026", servidor: "localhost," + ((IPEndPoint)servidorMudo.LocalEndpoint).Port);

            var relogio = Stopwatch.StartNew();
            SecurityConfig.Principal();

            Assert.Empty(SecurityConfig.cacheDeLicencaPorDominio);
            // The whole load must finish within a minute and leave this license out.
            Assert.True(relogio.Elapsed < TimeSpan.FromMinutes(1), relogio.Elapsed.ToString());
            servidorMudo.Stop();
        }

        [Fact]
        public void LicencaEmTextoPuroTambemELida()
        {
            CriarLicenca("texto-puro", "cliente2", "Senha@2026", criptografar: false);

            Assert.Equal("cliente2", SecurityConfig.retornaLicencaPorDominio("texto-puro").NomeDoBancoDeDados);
        }

        [Fact]
        public void SemUrlDeLicencaPrincipalNaoCarregaNada()
        {
            CriarLicenca("valida", "cliente2", "Senha@2026");
            // With no license URL, Principal loads nothing even though a valid file is present.
            WebConfig.ConfiguracoesDeLicenca.URL = null;

            SecurityConfig.Principal();

            Assert.Empty(SecurityConfig.cacheDeLicencaPorDominio);
        }

        [Fact]
        public void MonitoraLicencasAvisaQuandoUmArquivoApareceEQuandoESaido()
        {
            var avisos = new List<string>();
            // The handler may run on another thread while Avisado reads the list, so both lock it.
            SecurityConfig.monitoraLicencas((origem, evento) => { lock (avisos) avisos.Add(((FileSystemEventArgs)evento).ChangeType + " " + ((FileSystemEventArgs)evento).Name); });

            CriarLicenca("monitorada", "cliente2", "Senha@2026");
            // The file arrives by a move into the folder, which is reported as Created with the
            // file's name.
            Assert.True(Esperar(() => Avisado(avisos, "Created monitorada.metaLicenca")));
            // Once the event has been seen, the cache is expected to hold the new license, and to
            // have dropped it after the delete.
            Assert.True(SecurityConfig.cacheDeLicencaPorDominio.ContainsKey("monitorada"));

            File.Delete(_pasta + "monitorada.metaLicenca");
            Assert.True(Esperar(() => Avisado(avisos, "Deleted monitorada.metaLicenca")));
            Assert.False(SecurityConfig.cacheDeLicencaPorDominio.ContainsKey("monitorada"));
        }

        private static bool Avisado(List<string> avisos, string aviso)
        {
            lock (avisos) return avisos.Contains(aviso);
        }

        /// <summary>
        /// Polls every 100 ms for up to 10 seconds and then evaluates the condition once more, so a
        /// condition met right at the deadline still passes.
        /// </summary>
        private static bool Esperar(Func<bool> condicao)
        {
            var limite = DateTime.Now.AddSeconds(10);
            while (!condicao() && DateTime.Now < limite)
                Thread.Sleep(100);
            return condicao();
        }
    }
}
