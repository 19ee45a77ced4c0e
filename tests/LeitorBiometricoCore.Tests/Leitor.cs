/*
 * Drives the real reader executable under Mono for end-to-end tests. Each Leitor asks the system
 * server at UrlDoSistema for a link, parses it into Parametros, and gives the process its own
 * temporary folder for fingerprint images and configuration. Iniciar then starts the process,
 * passing those paths through environment variables. Tests poll the server's /estado endpoint
 * through Sessao, wait with Esperar, and click tray menus and windows through X with xdotool and
 * xwininfo. Dispose kills a process that is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LeitorBiometricoCore.Tests
{
    /// <summary>
    /// Executa o LeitorBiometricoCore.exe real (Mono) com um link emitido pelo substituto do sistema Metadados.
    /// </summary>
    public sealed class Leitor : IDisposable
    {
        /// <summary>
        /// The SISTEMA_METADADOS_URL environment variable overrides this address; otherwise a local
        /// HTTPS port is used.
        /// </summary>
        public static readonly string UrlDoSistema = Environment.GetEnvironmentVariable("SISTEMA_METADADOS_URL") ?? "https://localhost:5443";
        /// <summary>
        /// Shared by every instance, and every call blocks on .Result.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        private static readonly Random Aleatorio = new Random();

        public string Link { get; set; }
        public Parametros Parametros { get; }
        public string PastaDeDigitais { get; }
        public string ArquivoDeLog { get; }
        public Process Processo { get; private set; }
        /// <summary>
        /// Filled with stdout and stderr lines by the event handlers, for use in assertion
        /// messages.
        /// </summary>
        public System.Text.StringBuilder Saida { get; } = new System.Text.StringBuilder();

        public Leitor(string acao, int pessoa, int? dedo = null, bool log = false, string[] digitais = null, int falhas = 0)
        {
            // The server issues the link from the action, person, finger, log flag and failure
            // count; a null dedo becomes an empty query value.
            Link = Http.GetStringAsync($"{UrlDoSistema}/link?acao={acao}&pessoa={pessoa}&dedo={dedo}&log={(log ? "true" : "false")}&falhas={falhas}").Result;
            // The scheme prefix and trailing slash are removed before the rest goes to
            // Parametros.Criar.
            Parametros = new Parametros().Criar(Link.Replace("metadados://", "").TrimEnd('/'));

            // A fresh GUID folder for each instance keeps runs from sharing images or
            // configuration.
            string pasta = Path.Combine(Path.GetTempPath(), "leitor-" + Guid.NewGuid().ToString("N"));
            PastaDeDigitais = Path.Combine(pasta, "digitais");
            // Lies under the config folder that Iniciar passes as XDG_CONFIG_HOME.
            ArquivoDeLog = Path.Combine(pasta, "config", "Metadados", "log.txt");
            Directory.CreateDirectory(pasta);
            // The images subfolder exists only once ColocarDigitais runs, here or later.
            if (digitais != null)
                ColocarDigitais(digitais);
        }

        /// <summary>
        /// Gives a random person id of at least 1000 for each test, so sessions on the server are
        /// unlikely to collide.
        /// </summary>
        public static int NovaPessoa() => Aleatorio.Next(1000, int.MaxValue);

        public static string Digital(string nome) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "digitais", nome + ".png");

        /// <summary>Cria a pasta do leitor (conecta o leitor) com as digitais na ordem dada.</summary>
        public void ColocarDigitais(params string[] digitais)
        {
            // The folder is filled under a temporary name and then moved into place, so it appears
            // already complete; images are named 00.png, 01.png and so on, in the given order.
            string temporaria = PastaDeDigitais + ".tmp";
            Directory.CreateDirectory(temporaria);
            for (int i = 0; i < digitais.Length; i++)
                File.Copy(Digital(digitais[i]), Path.Combine(temporaria, $"{i:00}.png"));
            // Directory.Move throws if PastaDeDigitais already exists, so this can succeed only
            // once per instance.
            Directory.Move(temporaria, PastaDeDigitais);
        }

        public Leitor Iniciar()
        {
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LeitorBiometricoCore.exe")}\" \"{Link}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Points the process at the images folder and at the per-instance config folder.
            info.EnvironmentVariables["CIDBIO_DIGITAIS"] = PastaDeDigitais;
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Path.GetDirectoryName(PastaDeDigitais), "config");
            Processo = Process.Start(info);
            Processo.OutputDataReceived += (s, e) => Saida.AppendLine(e.Data);
            Processo.ErrorDataReceived += (s, e) => Saida.AppendLine(e.Data);
            // Asynchronous reading starts only after the handlers are attached, and it keeps the
            // redirected pipes drained.
            Processo.BeginOutputReadLine();
            Processo.BeginErrorReadLine();
            return this;
        }

        public static JObject Estado() => JObject.Parse(Http.GetStringAsync(UrlDoSistema + "/estado").Result);

        /// <summary>
        /// Looks up this run's session in the server state by its token.
        /// </summary>
        public JObject Sessao() => (JObject)Estado()["Sessoes"][Parametros.Token];

        public string Log() => File.Exists(ArquivoDeLog) ? File.ReadAllText(ArquivoDeLog) : "";

        /// <summary>
        /// Polls every 250 ms until the deadline, then checks once more, so a condition met at the
        /// last moment still counts; 30 seconds gives about 120 tries.
        /// </summary>
        public static bool Esperar(Func<bool> condicao, int segundos = 30)
        {
            var limite = DateTime.Now.AddSeconds(segundos);
            while (DateTime.Now < limite)
            {
                if (condicao())
                    return true;
                Thread.Sleep(250);
            }
            return condicao();
        }

        private static string[] Executar(string programa, string argumentos)
        {
            var processo = Process.Start(new ProcessStartInfo(programa, argumentos) { UseShellExecute = false, RedirectStandardOutput = true });
            // All output is read before WaitForExit, so a full pipe cannot block the child
            // process.
            var linhas = processo.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            processo.WaitForExit();
            return linhas;
        }

        /// <summary>Janelas visíveis cujo texto atende ao padrão (xdotool).</summary>
        public static string[] Janelas(string padrao, string opcoes = "")
        {
            // Returns the window ids that xdotool prints one per line; options such as "--maxdepth
            // 1" limit the search to top-level windows.
            return Executar("xdotool", $"search --onlyvisible {opcoes} --name \"{padrao}\"");
        }

        /// <summary>Abre pelo X o menu do ícone mais novo da bandeja (trayer) e clica no último item (Fechar).</summary>
        public static void ClicarEmFecharNoMenuDaBandeja()
        {
            string icone = null;
            // Finds the single window named panel, lists its children, and takes the first id that
            // is not 1x1, retrying until one appears.
            Esperar(() => (icone = Executar("xwininfo", "-children -id " + Janelas("^panel$").Single()).Select(x => x.Trim())
                .FirstOrDefault(x => x.StartsWith("0x") && !x.Contains(" 1x1+"))?.Split(' ')[0]) != null);
            // Top-level windows before the right click, so the menu can be found as the one new
            // window.
            var antes = Janelas("", "--maxdepth 1");
            Process.Start("xdotool", $"mousemove --window {icone} 12 12 click 3").WaitForExit();

            string menu = null;
            Esperar(() => (menu = Janelas("", "--maxdepth 1").Except(antes).FirstOrDefault()) != null, 5);
            // HEIGHT comes from the shell geometry output, and the click aims 12 pixels above the
            // bottom, at the last item.
            int altura = int.Parse(Executar("xdotool", "getwindowgeometry --shell " + menu).Single(x => x.StartsWith("HEIGHT=")).Substring(7));
            Process.Start("xdotool", $"mousemove --window {menu} 20 {altura - 12} click 1").WaitForExit();
        }

        /// <summary>Clica, pelo X (xdotool), nas janelas visíveis com esse texto.</summary>
        public static bool Clicar(string texto)
        {
            // The text is anchored with ^ and $, so only windows whose whole title matches are
            // clicked.
            var janelas = Janelas("^" + texto + "$");
            foreach (var janela in janelas)
                Process.Start("xdotool", $"mousemove --window {janela} 10 10 click 1").WaitForExit();
            return janelas.Any();
        }

        /// <summary>Com o leitor já ativo, clica no botão até a condição ser atendida.</summary>
        public bool ClicarAte(string botao, Func<bool> condicao)
        {
            // Returns false if the session never reports an active status.
            if (!Esperar(() => Sessao()["Status"].Values<bool>().Contains(true)))
                return false;
            Thread.Sleep(3000);
            // Each round clicks once and then gives the condition two seconds, for up to 60
            // seconds in all.
            return Esperar(() =>
            {
                Clicar(botao);
                return Esperar(condicao, 2);
            }, 60);
        }

        public static void Cadastrar(int pessoa, int dedo, string template)
        {
            // The Leitor is created only to get a token and application name from a Cadastrar
            // link; its process is never started.
            var leitor = new Leitor("Cadastrar", pessoa, dedo);
            var requisicao = new HttpRequestMessage(HttpMethod.Post, $"{UrlDoSistema}/{leitor.Parametros.NomeDaAplicacao}/api/v1/Plugin")
            {
                Content = new StringContent(JsonConvert.SerializeObject(new { IdDaPessoa = pessoa, Dedo = dedo, Template = template }), System.Text.Encoding.UTF8, "application/json")
            };
            requisicao.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", leitor.Parametros.Token);
            // Throws on a non-success status, so a failed setup stops the test.
            Http.SendAsync(requisicao).Result.EnsureSuccessStatusCode();
        }

        public void Dispose()
        {
            // Kills a process that is still running, then waits up to five seconds for it to exit.
            if (Processo != null && !Processo.HasExited)
                Processo.Kill();
            Processo?.WaitForExit(5000);
        }
    }
}
