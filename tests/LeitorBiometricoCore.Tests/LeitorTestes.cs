/*
 * Runs the real executable through the Leitor helper and checks what it does. Leitor starts the
 * process with an action ("Cadastrar" or "Validar"), a person, a finger number and fingerprint
 * files. It also exposes the recorded server state, the session, the log and the window controls.
 * Each test starts one process inside a using block, so it is disposed when the test ends. The
 * test then polls with Leitor.Esperar until the effect shows up in the registry, the log or the
 * server state. TemplateJuntado rebuilds the merged template with the same CIDBio library and
 * files, so a stored template can be compared with it.
 */
using System;
using System.IO;
using System.Linq;
using ControliD;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LeitorBiometricoCore.Tests
{
    /// <summary>
    /// Início, cadastro, validação, fechamento e log pelo executável real, contra o substituto do sistema Metadados e o do leitor ControliD.
    /// </summary>
    public class LeitorTestes
    {
        /// <summary>
        /// Three captures of one finger, matching the three templates that TemplateJuntado merges.
        /// </summary>
        private static readonly string[] DedoUm = { "dedo1_a", "dedo1_b", "dedo1_c" };

        /// <summary>Template juntado das três digitais, pelo mesmo substituto do leitor que o executável usa.</summary>
        private static string TemplateJuntado(params string[] digitais)
        {
            // The Leitor is built only to get the folder that holds these files; Iniciar is not
            // called, so no process starts.
            var pasta = new Leitor("Validar", 1, digitais: digitais).PastaDeDigitais;
            // Points CIDBio at that folder through the variable it names, and does so before Init,
            // so that the captures below read these files.
            Environment.SetEnvironmentVariable(CIDBio.VariavelDaPasta, pasta);
            Assert.Equal(RetCode.Success, CIDBio.Init());
            var idBio = new CIDBio();
            // Select is lazy, so the captures run only when ToArray runs, once per file and in
            // order.
            var templates = digitais.Select(x =>
            {
                idBio.CaptureImageAndTemplate(out string template, out _, out _, out _, out int qualidade);
                return template;
            }).ToArray();
            // Only the first three templates are merged, so callers must pass at least three
            // files.
            Assert.Equal(RetCode.Success, idBio.MergeTemplates(templates[0], templates[1], templates[2], out string junto));
            return junto;
        }

        private static JObject[] Registros(string lista, int pessoa)
        {
            // Reads the whole state again on every call, so a poll through Esperar sees records
            // written since the last call.
            return Leitor.Estado()[lista].Cast<JObject>().Where(x => (int)x["IdDaPessoa"] == pessoa).ToArray();
        }

        [Fact]
        public void LinkValidoLeOsParametrosAtivaOLeitorERegistraOProtocolo()
        {
            // Registro anterior do protocolo sem o comando: o Leitor cria o comando.
            Registry.ClassesRoot.CreateSubKey("metadados").Close();
            // Deletes only the shell subtree and leaves the protocol key in place; passing false
            // means a subtree that is already missing does not throw.
            Registry.ClassesRoot.DeleteSubKeyTree(@"metadados\shell", false);

            using (var leitor = new Leitor("Cadastrar", Leitor.NovaPessoa(), 2, digitais: DedoUm).Iniciar())
            {
                // Passes once the session has recorded at least one true status, meaning the
                // reader was reported active.
                Assert.True(Leitor.Esperar(() => leitor.Sessao()["Status"].Values<bool>().Contains(true)));

                // O Mono grava as chaves abertas no registro alguns segundos depois (o Windows, na hora).
                Assert.True(Leitor.Esperar(() =>
                {
                    // OpenSubKey returns null until the key is written, so the null-conditional
                    // keeps the poll running; an empty "URL Protocol" value is what marks a
                    // Windows class key as a URL protocol.
                    using (var protocolo = Registry.ClassesRoot.OpenSubKey("metadados"))
                        return (string)protocolo?.GetValue("URL Protocol") == "";
                }));
                Assert.Equal("\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LeitorBiometricoCore.exe") + "\" \"%1\"",
                    Registry.ClassesRoot.OpenSubKey(@"metadados\shell\open\command").GetValue(""));
            }
        }

        [Fact]
        public void LinkQueNaoDescriptografaERejeitado()
        {
            // The link is replaced with one that cannot be decrypted, so reading the parameters
            // must fail.
            using (var leitor = new Leitor("Cadastrar", Leitor.NovaPessoa(), 2, digitais: DedoUm) { Link = "metadados://naoEumLinkCriptografado/" }.Iniciar())
            {
                // The regex matches the title prefix of the error message box.
                Assert.True(Leitor.Esperar(() => Leitor.Janelas("^Leitor Biom").Any()), "a mensagem de parâmetros inválidos não apareceu");
                Leitor.Clicar("OK");

                // Once OK is clicked, the process must exit within 15 seconds; the captured output
                // becomes the failure message.
                Assert.True(leitor.Processo.WaitForExit(15000), leitor.Saida.ToString());
            }
        }

        [Fact]
        public void SemLeitorAguardaEIniciaQuandoOLeitorEConectado()
        {
            // No fingerprint files are given, so the reader is unavailable at start; log: true
            // lets leitor.Log() read the log file.
            using (var leitor = new Leitor("Cadastrar", Leitor.NovaPessoa(), 2, log: true).Iniciar())
            {
                Assert.True(Leitor.Esperar(() => leitor.Log().Contains("Erro ao ativar leitor biométrico")));
                Assert.DoesNotContain("ativado com sucesso", leitor.Log());

                // Supplying the files while the process runs makes the reader available;
                // activation is then expected within a wait argument of 15.
                leitor.ColocarDigitais(DedoUm);

                Assert.True(Leitor.Esperar(() => leitor.Log().Contains("Leitor biométrico ativado com sucesso."), 15));
            }
        }

        [Fact]
        public void CadastrarGuardaOTemplateJuntadoAposRepetirACapturaFracaEUmaFalhaAoSalvar()
        {
            int pessoa = Leitor.NovaPessoa();
            // "fraca" is a weak first capture followed by the three good ones; falhas: 1 makes the
            // server reject the first save.
            using (var leitor = new Leitor("Cadastrar", pessoa, 3, digitais: new[] { "fraca" }.Concat(DedoUm).ToArray(), falhas: 1).Iniciar())
            {
                // O sistema recusa o primeiro envio: o botão volta a ficar ativo e o segundo clique salva.
                Assert.True(leitor.ClicarAte("SALVAR E FECHAR", () => Registros("Digitais", pessoa).Any()));
                // Exactly two requests end in /Plugin: the rejected one and the accepted one.
                Assert.Equal(2, leitor.Sessao()["Requisicoes"].Values<string>().Count(x => x.EndsWith("/Plugin")));

                var digital = Registros("Digitais", pessoa).Single();
                Assert.Equal(3, (int)digital["Dedo"]);
                // The template must equal the merge of the three good captures only, which shows
                // the weak capture was discarded.
                Assert.Equal(TemplateJuntado(DedoUm), (string)digital["Template"]);
                Assert.True(leitor.Processo.WaitForExit(15000));
            }
        }

        [Fact]
        public void ValidarReconheceODedoCadastradoERegistraOLog()
        {
            int pessoa = Leitor.NovaPessoa();
            // Seeds finger 2 on the server directly with the merged template.
            Leitor.Cadastrar(pessoa, 2, TemplateJuntado(DedoUm));

            // "dedo1_d" is a fourth capture of the same finger that is not in the template, so it
            // must be recognized.
            using (var leitor = new Leitor("Validar", pessoa, 2, digitais: new[] { "dedo1_d" }).Iniciar())
            {
                // Matches the log by this run's Guid; Single below then holds because the person
                // is new and has no other logs.
                Assert.True(Leitor.Esperar(() => Registros("Logs", pessoa).Any(x => (Guid)x["Guid"] == leitor.Parametros.Guid)));
                Assert.Equal(2, (int)Registros("Logs", pessoa).Single()["Dedo"]);
            }

            // A different finger, which must not be recognized.
            using (var leitor = new Leitor("Validar", pessoa, 2, digitais: new[] { "dedo2_a" }).Iniciar())
            {
                Assert.True(Leitor.Esperar(() => leitor.Sessao()["Requisicoes"].Values<string>().Any(x => x.EndsWith("Plugin/Buscar"))));
                // After the search request is seen, the test waits two more seconds so that any
                // log the program might write has time to arrive before absence is asserted.
                System.Threading.Thread.Sleep(2000);

                Assert.DoesNotContain(Registros("Logs", pessoa), x => (Guid)x["Guid"] == leitor.Parametros.Guid);
            }
        }

        [Fact]
        public void FecharEncerraOLeitorEInformaInativo()
        {
            using (var leitor = new Leitor("Cadastrar", Leitor.NovaPessoa(), 2, digitais: DedoUm).Iniciar())
            {
                // ClicarAte keeps clicking until the condition holds.
                Assert.True(leitor.ClicarAte("FECHAR", () => leitor.Processo.HasExited));
                Assert.Equal(0, leitor.Processo.ExitCode);
                // The status history must be exactly active and then inactive.
                Assert.Equal(new[] { true, false }, leitor.Sessao()["Status"].Values<bool>());
            }
        }

        [Fact]
        public void ComHabilitarLogOArquivoGuardaRequisicoesERetornosSemOToken()
        {
            using (var leitor = new Leitor("Cadastrar", Leitor.NovaPessoa(), 4, log: true, digitais: DedoUm).Iniciar())
            {
                Assert.True(leitor.ClicarAte("SALVAR E FECHAR", () => leitor.Processo.HasExited));

                string log = leitor.Log();
                // On failure, the message shows both the log and the process output.
                Assert.True(log.Contains("Plugin" + Environment.NewLine), log + leitor.Saida);
                // The request is logged as a URL line followed by a JSON body that starts with
                // IdDaPessoa.
                Assert.Contains("URL:" + Leitor.UrlDoSistema + "/metadados/api/v1/Plugin" + Environment.NewLine + "JSON:{\"IdDaPessoa\"", log);
                Assert.Contains("Retorno: Status: OK(200)", log);
                Assert.Contains("\"Dominio\":\"" + leitor.Parametros.Dominio + "\"", log);
                // The Dominio appears in the log, but the token must not appear anywhere in it.
                Assert.DoesNotContain(leitor.Parametros.Token, log);
            }
        }
    }
}
