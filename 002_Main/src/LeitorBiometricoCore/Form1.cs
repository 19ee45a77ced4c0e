using ControliD;
using GALROTEC.Framework.Configuracao;
using LeitorBiometricoCore;
using LeitorBiometricoCore.Models;
using LeitorBiometricoCore.Models.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static ServicosComuns.StringUtils;

namespace LeitorBiometricoCore
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Maximum number of failed captures allowed for one reading before the operation is
        /// reported as failed; in Cadastrar the count restarts after each good capture.
        /// </summary>
        private const int Tentativas = 99;
        /// <summary>
        /// Used twice: as the number of good captures Cadastrar merges into one template, and as
        /// the maximum number of POST attempts in RealizarChamadaParaAPI.
        /// </summary>
        private const int TentativasRequests = 3;
        private const int Precisao = 3;
        /// <summary>
        /// Threshold for capture quality in Capturar and for the match percentage in Validar; both
        /// comparisons are strict, so exactly 70 fails.
        /// </summary>
        private const int LimiteQualidade = 70;

        /// <summary>
        /// Single reader instance used for capture, matching and merging; Init and Terminate are
        /// called statically on the class.
        /// </summary>
        private readonly CIDBio IdBio = new CIDBio();
        /// <summary>
        /// Last reader status; set by IniciarLeitor, by the capture loops when the reader reports
        /// NoEventObject and by BtnFechar_Click, and read to decide whether to run the action or
        /// keep retrying.
        /// </summary>
        public ControliD.RetCode Ret { get; set; }
        /// <summary>
        /// Filled by ValidarParametros; file logging dereferences it, so nothing that logs to file
        /// may run before it is set.
        /// </summary>
        public Parametros Parametros { get; set; }
        public CriadorDeURLs CriadorDeURLs { get; set; }

        public Form1()
        {
            InitializeComponent();
            // The save button stays disabled until Cadastrar or Validar succeeds and attaches a
            // handler to it.
            BtnSalvarEFechar.Enabled = false;
            txtLog.ReadOnly = true;
            // Hooking ProcessExit lets Domain_ProcessExit send the inactive status when Sair or
            // the tray menu calls Environment.Exit.
            AppDomain.CurrentDomain.ProcessExit += Domain_ProcessExit;
        }

        private void AtualizarStatus(bool ativo)
        {
            // Skipped when parameters failed to load or carry no token, so an early exit sends
            // nothing.
            if (Parametros?.Token != null)
            {
                AdicionarLogDeRequestNoArquivo(CriadorDeURLs.URLAtualizarStatus(), JsonConvert.SerializeObject(new { Ativo = ativo }));
                // The async POST runs inside Task.Run, so the blocking Wait does not depend on the
                // caller's synchronization context; the caller is held until the request and its
                // retries finish.
                Task.Run(() => RealizarChamadaParaAPI<APICadastrarResponse>(
                   CriadorDeURLs.URLAtualizarStatus(),
                   JsonConvert.SerializeObject(new { Ativo = ativo }))).Wait();
            }
        }

        private void Domain_ProcessExit(object sender, EventArgs e)
        {
            // The tray icon is disposed before the status request, which blocks until its retries
            // finish.
            notifyIcon1.Dispose();
            AtualizarStatus(false);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            AtualizarMensagemPrincipal("Iniciando...");
            // A failed parse exits at once with Sair(0), so the code below can rely on Parametros
            // and CriadorDeURLs being set.
            if (!ValidarParametros())
            {
                MessageBox.Show("Parâmetros inválidos", "Leitor Biométrico Metadados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Sair(0);
            }

            // Theme setup and the active-status request run on a worker thread, bounded by
            // SegundosTimeout; Wait returns false when the time runs out, which leads to the
            // warning and exit. Because Wait blocks the UI thread, the IniciarLeitor posted with
            // BeginInvoke only runs after Form1_Load returns.
            if (!Task.Run(() => {
                // Realiza o ajuste do tema
                if (!AjustarTema())
                {
                    // This runs on the worker thread, so a failure here exits the process from
                    // that thread.
                    MessageBox.Show("Parâmetros de tema inválidos", "Leitor Biométrico Metadados", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Sair(0);
                }

                // Atualiza o status do dispositivo na API
                AtualizarStatus(true);

                // Inicia o leitor biométrico
                BeginInvoke((Action)IniciarLeitor);
            }).Wait(TimeSpan.FromSeconds((double)Parametros.SegundosTimeout))) 
            {
                MessageBox.Show("Não foi possível estabelecer a conexão com o sistema. Por favor tente novamente.", "Leitor Biométrico Metadados", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                AdicionarLogNoArquivo("Tempo de espera para inicialização excedido.");
                Sair(0);
            }
        }

        private bool ValidarParametros()
        {
            try
            {
                // Transforma os parâmetros para string e remove metadados:// do início da string
                var parametros = Environment.GetCommandLineArgs()[1].Replace("metadados://", "");

                //Caso termine com / remove
                parametros = parametros.EndsWith("/") ? parametros.SubistituiUltimaOcorrencia("/", "") : parametros;

                // Cria os parâmetros a partir das informações recebidas
                Parametros = new Parametros().Criar(parametros);
                // The token is removed from a JSON copy of the parameters so it is not written to
                // the log file.
                var parametrosParaLog = JObject.FromObject(Parametros);
                parametrosParaLog.Remove(nameof(Parametros.Token));
                AdicionarLogNoArquivo("Parâmetros validados com sucesso. Parâmetros recebidos: " + parametrosParaLog.ToString(Formatting.None));

                // Every API URL used later is built by this object from the domain and application
                // name.
                CriadorDeURLs = new CriadorDeURLs(Parametros.Dominio, Parametros.NomeDaAplicacao);

                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool AjustarTema()
        {
            try
            {
                // Licence types other than the two listed leave the buttons without images and
                // still count as success; only an exception returns false.
                switch (Parametros.TipoDeLicenca)
                {
                    case EnumeradorDeTipoDeLicenca.Madu:
                        BtnSalvarEFechar.Image = madu.SalvarEFechar;
                        BtnFechar.Image = madu.Fechar;
                        break;
                    case EnumeradorDeTipoDeLicenca.Flow:
                        BtnSalvarEFechar.Image = flow.FlowSalvarEFechar;
                        BtnFechar.Image = flow.FlowFechar;
                        break;
                    default: break;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private void Acao()
        {
            // Does nothing unless the reader initialised successfully; action names are matched
            // exactly, and any other value leaves the window idle.
            if (Ret == RetCode.Success)
            {
                switch (Parametros.Acao)
                {
                    case "Cadastrar":
                        Cadastrar();
                        break;

                    case "Validar":
                        Validar();
                        break;

                    default:
                        break;
                }
            }
        }

        private void Log(string msg, bool substituir = false)
        {
            // The timer uses replacement so repeated waiting messages do not pile up.
            if (substituir)
            {
                txtLog.Text = msg;
            }
            else
            {
                txtLog.Text += msg;
            }

            // Refresh paints the text at once, which matters because callers such as Sair may
            // block the UI thread right afterwards; the caret then moves to the end so the newest
            // line stays in view.
            txtLog.Refresh();
            txtLog.Focus();
            txtLog.SelectionStart = txtLog.Text.Length;
            txtLog.ScrollToCaret();
        }

        private void AtualizarMensagemPrincipal(string mensagem)
        {
            AtualizarMensagemPrincipal(mensagem, Color.Black);
        }

        private void AtualizarMensagemPrincipal(string mensagem, Color corDoTexto)
        {
            textMensagemPrincipal.Text = mensagem;
            textMensagemPrincipal.ForeColor = corDoTexto;
        }

        private void AdicionarLogNoArquivo(string msg)
        {
            // Each call appends one timestamped line to log.txt in a Metadados folder under the
            // roaming application-data directory, creating the folder if needed.
            if (Parametros.HabilitarLog)
            {
                // Prepara o diretório para guardar os logs
                string diretorio = Path.Combine(Environment
                                    .GetFolderPath(Environment.SpecialFolder.ApplicationData), "Metadados");

                // Cria o diretório caso ainda não exista
                Directory.CreateDirectory(diretorio);

                // Insere o texto ao final do log
                File.AppendAllText(Path.Combine(diretorio, "log.txt"), DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + msg + Environment.NewLine);
            }
        }

        private void AdicionarLogDeRequestNoArquivo(string url, string json)
        {
            AdicionarLogNoArquivo("Request:" + Environment.NewLine + "URL:" + url + Environment.NewLine + "JSON:" + json);
        }

        private void AdicionarLogDeRetornoNoArquivo<T>(HttpClientResponse<T> retorno)
        {
            // The status is written both as its name and as its numeric value, and the response
            // object as JSON.
            var msg = String.Format("Retorno: Status: {0}({1}) | Mensagem de Erro: {2} | Objeto: {3}", retorno.StatusCode, (int?)retorno.StatusCode, retorno.MensagemDeErro, JsonConvert.SerializeObject(retorno.Objeto));
            AdicionarLogNoArquivo(msg);
        }

        private void LogErroCadastrar()
        {
            AtualizarMensagemPrincipal("Erro ao cadastrar biometria", Color.Red);
            Log("Não foi possível cadastrar a digital da pessoa." + Environment.NewLine);
        }

        private void LogErroTestar()
        {
            AtualizarMensagemPrincipal("Erro ao validar biometria", Color.Red);
            Log("Não foi possível testar a digital da pessoa." + Environment.NewLine);
        }

        private void LogEnviandoInformacoes()
        {
            Log(Environment.NewLine + "Enviando informação da biometria para o sistema." + Environment.NewLine);
        }

        /// <summary>
        /// Reads one fingerprint, fetches the person's stored templates and compares them in turn.
        /// The first match above the limit whose log request the API accepts enables the save
        /// button as a plain close. Being async void, it catches every exception below and shows it
        /// in the log.
        /// </summary>
        private async void Validar()
        {
            try
            {
                var templates = new List<(int, string, int)>();
                var imagemParaGuardar = String.Empty;
                var qtd = 1;
                AtualizarMensagemPrincipal("Lendo biometria");

                while (qtd <= Tentativas)
                {
                    var qualidade = 0;
                    Log("Escaneando Biometria...");
                    // Capture runs on a worker thread. A non-negative code ends the loop,
                    // NoEventObject stops it and is stored in Ret, and any other code counts as a
                    // failed try. Only templates[0] is used later.
                    var ret = await Task.Run(() => Capturar(templates, 1, out imagemParaGuardar, out qualidade));
                    if (ret >= 0)
                    {
                        Log($" OK (qualidade: {qualidade})" + Environment.NewLine);
                        break;
                    }
                    else if (ret == RetCode.NoEventObject)
                    {
                        Ret = ret;
                        break;
                    }

                    qtd++;
                    Log($" Erro (qualidade: {qualidade})" + Environment.NewLine);
                }

                Log(Environment.NewLine);

                // True only after 99 failed captures in a row.
                if (qtd > Tentativas)
                {
                    LogErroTestar();
                    return;
                }

                // Ret still holds the Success from IniciarLeitor unless the loop stored
                // NoEventObject.
                if (Ret == RetCode.Success)
                {
                    Log("Biometria capturada com sucesso." + Environment.NewLine);

                    var respostaBuscar = await BuscarTemplates();

                    // When a finger is given, only stored templates for that finger are compared;
                    // otherwise every returned finger is tried. An empty list skips the loop and
                    // leaves no result message.
                    if (Parametros.IdDoDedo != null)
                    {
                        respostaBuscar = respostaBuscar.Where(x => x.Dedo == Parametros.IdDoDedo).ToList();
                    }

                    foreach (var item in respostaBuscar)
                    {
                        Log(Environment.NewLine + "Comparando biometria com o dedo " + item.DescricaoDedo + ": ");

                        if (String.IsNullOrEmpty(item.Template))
                        {
                            // A stored entry without a template aborts the whole comparison
                            // through the catch below.
                            throw new Exception("Erro ao buscar biometria para comparação.");
                        }

                        IdBio.MatchTemplates(templates[0].Item2, item.Template, out int score);

                        // The score is turned into an integer percentage of 20000 before the
                        // comparison: 15000 gives 75 and passes, while 14000 gives 70 and fails.
                        if (((score * 100) / 20000) > LimiteQualidade)
                        {
                            Log("OK" + Environment.NewLine);

                            // If the server rejects the log request, the next stored finger is
                            // tried without any message.
                            if (!await EnviarLog((int)item.Dedo, templates[0].Item2))
                            {
                                continue;
                            }

                            Log("Reconhecimento Biométrico realizado com sucesso." + Environment.NewLine);
                            AtualizarMensagemPrincipal("Biometria validada com sucesso", Color.Green);

                            // In this mode the save button only closes the window; there is no
                            // template to send.
                            BtnSalvarEFechar.Click += (sender, e) => BtnFechar_Click(sender, e);
                            BtnSalvarEFechar.Enabled = true;
                            return;
                        }

                        // A miss does not stop the loop, so these messages are overwritten if a
                        // later finger matches.
                        Log("Biometria não foi validada com sucesso." + Environment.NewLine);
                        AtualizarMensagemPrincipal("Biometria não foi validada", Color.Red);
                    }
                }
                else
                {
                    LogErroTestar();
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// Enrolls a finger by capturing three templates, merging them and leaving the result for
        /// BtnSalvarEFechar_Click to send. Unlike Validar, every failure path closes the window
        /// after three seconds.
        /// </summary>
        private async void Cadastrar()
        {
            try
            {

                var templates = new List<(int, string, int)>();
                var imagemParaGuardar = String.Empty;
                var id = 1;
                var qtd = 1;
                AtualizarMensagemPrincipal("Lendo biometria");

                // id counts good captures (1 to 3) and qtd counts failures for the current one; a
                // good capture resets qtd, so each reading gets its own 99 tries.
                while (id <= TentativasRequests && qtd <= Tentativas)
                {
                    var qualidade = 0;
                    Log($"Tentativa número {id}...");

                    // The lambda reads id when it runs, which is before id is incremented, so each
                    // template is tagged with its reading number.
                    var ret = await Task.Run(() => Capturar(templates, id, out imagemParaGuardar, out qualidade));
                    if (ret >= 0)
                    {
                        Log($" OK (qualidade: {qualidade})" + Environment.NewLine);
                        qtd = 1;
                        id++;
                    }
                    else
                    {
                        if (ret == RetCode.NoEventObject)
                        {
                            Ret = ret;
                            break;
                        }

                        qtd++;
                        Log($" Erro (qualidade: {qualidade})" + Environment.NewLine);
                    }
                }

                Log(Environment.NewLine);

                // Reached only when one reading failed 99 times in a row.
                if (qtd > Tentativas)
                {
                    LogErroCadastrar();
                    return;
                }

                if (Ret == RetCode.Success)
                {
                    if (IdBio.MergeTemplates(templates[0].Item2, templates[1].Item2, templates[2].Item2, out var templateOficial) == RetCode.Success)
                    {
                        Log("Biometria capturada com sucesso." + Environment.NewLine);
                        Log("Clique em Salvar e Fechar para cadastrá-la." + Environment.NewLine);
                        AtualizarMensagemPrincipal("Biometria cadastrada com sucesso", Color.Green);
                        // The handler needs the merged template as an extra argument, so it is
                        // attached through a lambda instead of in the designer; the template is
                        // sent only when the user clicks.
                        BtnSalvarEFechar.Click += (sender, e) => BtnSalvarEFechar_Click(sender, e, templateOficial);
                        BtnSalvarEFechar.Enabled = true;
                    }
                    else
                    {
                        LogErroCadastrar();
                        // Sair blocks the UI thread for three seconds so the error stays visible,
                        // then exits.
                        Sair(3000);
                    }

                    return;
                }

                LogErroCadastrar();
                Sair(3000);
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                Sair(3000);
            }
        }

        /// <summary>
        /// Runs on a worker thread. On a successful read it shows the image, then keeps the
        /// template only when its quality is above LimiteQualidade, returning
        /// ErrorExtractingTemplate otherwise. imagemParaGuardar is filled only when this capture's
        /// quality is at least that of every kept template: with kept qualities 80 and then 75, the
        /// second call leaves it empty.
        /// </summary>
        private RetCode Capturar(List<(int, string, int)> templates, int id, out string imagemParaGuardar, out int qualidade)
        {
            // Variável auxiliar para qualidade
            int qualidadeInterna;

            imagemParaGuardar = "";
            qualidade = 0;

            RetCode ret = IdBio.CaptureImageAndTemplate(out string strNewTemplate, out byte[] imageBuffer, out uint imageWidth, out uint imageHeight, out qualidadeInterna);
            if (ret == RetCode.Success)
            {
                qualidade = qualidadeInterna;
                using Bitmap fingerPrintImage = ImageBufferToBitmap(imageBuffer, imageWidth, imageHeight);

                // Invoke is synchronous, so the clone is taken before the using statement disposes
                // the bitmap; the previous image is disposed to release its GDI+ resources.
                if (pictureBox1.InvokeRequired)
                {
                    pictureBox1.Invoke((Action)delegate
                    {
                        pictureBox1.Image?.Dispose();
                        pictureBox1.Image = (Bitmap)fingerPrintImage.Clone();
                    });
                }
                else
                {
                    pictureBox1.Image?.Dispose();
                    pictureBox1.Image = (Bitmap)fingerPrintImage.Clone();
                }

                if (qualidadeInterna > LimiteQualidade)
                {
                    templates.Add((id, strNewTemplate, qualidade));

                    // The new tuple is already in the list, so the check includes itself and
                    // passes when the new quality ties or beats every earlier one.
                    if (templates.All(x => x.Item3 <= qualidadeInterna))
                    {
                        using MemoryStream memory = new MemoryStream();
                        fingerPrintImage.Save(memory, ImageFormat.Bmp);
                        imagemParaGuardar = Convert.ToBase64String(memory.ToArray());
                    }

                    return ret;
                }

                return RetCode.ErrorExtractingTemplate;
            }

            return ret;
        }

        /// <summary>
        /// Sends the merged enrollment template for the person and finger from the parameters.
        /// IdDaPessoa and IdDoDedo must both be set, since Value throws on a null nullable. Success
        /// means Status_Processamento equals 1; a null response or Retorno counts as failure.
        /// </summary>
        private async Task<bool> EnviarTemplate(string template)
        {
            LogEnviandoInformacoes();

            var requestJson = JsonConvert.SerializeObject(new PluginCadastrarDigitalRequest
            {
                IdDaPessoa = Parametros.IdDaPessoa.Value,
                Dedo = Parametros.IdDoDedo.Value,
                Template = template,
                Guid = Parametros.Guid
            });
            AdicionarLogDeRequestNoArquivo(CriadorDeURLs.URLPlugin(), requestJson);

            // Realiza a requisição para cadastrar a biometria
            var cadastrarBiometriaRetorno = await RealizarChamadaParaAPI<APICadastrarResponse>(
                        CriadorDeURLs.URLPlugin(),
                        requestJson);

            if (cadastrarBiometriaRetorno?.Retorno?.Status_Processamento == 1)
            {
                Log(Environment.NewLine);
                Log("Biometria registrada com sucesso." + Environment.NewLine);

                return true;
            }

            Log(Environment.NewLine);
            Log("Erro ao registar a Biometria." + Environment.NewLine);

            return false;
        }

        /// <summary>
        /// Records a recognition for the matched finger; returns true only when the API answers
        /// with Status_Processamento 1.
        /// </summary>
        private async Task<bool> EnviarLog(int dedoReconhecido, string template)
        {
            LogEnviandoInformacoes();

            var requestJson = JsonConvert.SerializeObject(new PluginCadastrarLogDigitalRequest
            {
                IdDaPessoa = Parametros.IdDaPessoa.Value,
                Dedo = dedoReconhecido,
                Template = template,
                Guid = Parametros.Guid
            });
            AdicionarLogDeRequestNoArquivo(CriadorDeURLs.URLCadastrarLogDigital(), requestJson);

            // Realiza a requisição para cadastrar o log da biometria
            var cadastrarBiometriaRetorno = await RealizarChamadaParaAPI<APICadastrarResponse>(
                        CriadorDeURLs.URLCadastrarLogDigital(),
                        requestJson);

            return (cadastrarBiometriaRetorno?.Retorno?.Status_Processamento == 1);
        }

        /// <summary>
        /// Asks the API for the person's stored templates. Any unsuccessful answer is logged and
        /// turned into an empty list, so Validar then compares nothing.
        /// </summary>
        private async Task<List<RegistroAPIBuscarDigitalResponse>> BuscarTemplates()
        {
            Log(Environment.NewLine);
            Log("Buscando informação da biometria para comparação..." + Environment.NewLine);

            // The cast of IdDaPessoa throws if it is null; Dedo is passed as is and may be null.
            var request = new PluginCadastrarDigitalRequest
            {
                IdDaPessoa = (int)Parametros.IdDaPessoa,
                Dedo = Parametros.IdDoDedo,
            };

            var requestJson = JsonConvert.SerializeObject(request);
            AdicionarLogDeRequestNoArquivo(CriadorDeURLs.URLPluginBuscar(), requestJson);

            var buscarPessoa = await RealizarChamadaParaAPI<APIBuscarDigitalResponse>(
                CriadorDeURLs.URLPluginBuscar(),requestJson);

            if (buscarPessoa != null && buscarPessoa.Retorno?.Status_Processamento == 1)
            {
                Log("Informação encontrada com sucesso." + Environment.NewLine);
                return buscarPessoa.Retorno.Registros;
            }

            Log("Erro ao buscar a Biometria." + Environment.NewLine);
            return new List<RegistroAPIBuscarDigitalResponse>();
        }

        /// <summary>
        /// Retries only when no response comes back or the status is 500. tentativas is 0, 1 and 2
        /// before the three posts, and the fourth check breaks, so at most three posts are made;
        /// other error statuses return at once. The body is read as object and converted to
        /// TRetorno by a JSON round trip.
        /// </summary>
        private async Task<TRetorno> RealizarChamadaParaAPI<TRetorno>(string url, string json)
        {
            HttpClientResponse<object> retorno = null;
            var tentativas = 0;

            while (retorno == null || retorno.StatusCode == HttpStatusCode.InternalServerError)
            {
                if (tentativas++ >= TentativasRequests)
                    break;

                retorno = await ServicoHttpClient.PostAsync<object>(
                    url,
                    json,
                    Parametros.Token,
                    null,
                    MissingMemberHandling.Error,
                    null);
            }

            AdicionarLogDeRetornoNoArquivo(retorno);

            return JsonConvert.DeserializeObject<TRetorno>(JsonConvert.SerializeObject(retorno.Objeto));
        }

        /// <summary>
        /// Treats the buffer as one grayscale byte per pixel, stored row by row, and copies each
        /// byte into red, green and blue. For a width of 256, pixel (3, 2) is read from index 3 +
        /// 256*2 = 515. The buffer must hold at least width*height bytes.
        /// </summary>
        private static Bitmap ImageBufferToBitmap(byte[] imageBuf, uint width, uint height)
        {
            Bitmap bmp = new Bitmap((int)width, (int)height);
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                {
                    Color colorGray = Color.FromArgb(imageBuf[x + bmp.Width * y],
                                                          imageBuf[x + bmp.Width * y],
                                                          imageBuf[x + bmp.Width * y]);
                    bmp.SetPixel(x, y, colorGray);
                }
            return bmp;
        }

        private void BtnFechar_Click(object sender, EventArgs e)
        {
            // The reader is released before the process exits; Validar also routes its save button
            // here.
            Ret = CIDBio.Terminate();
            Sair(0);
        }

        private async void BtnSalvarEFechar_Click(object sender, EventArgs e, string template)
        {
            // Disabled during the request so repeated clicks cannot send the template twice; it is
            // re-enabled only if sending failed, so the user can retry.
            BtnSalvarEFechar.Enabled = false;

            var sucesso = await EnviarTemplate(template);
            BtnSalvarEFechar.Enabled = !sucesso;

            if (sucesso)
            {
                Sair(3000);
            }
        }

        /// <summary>
        /// The designer attaches this to the context menu's DoubleClick event.
        /// </summary>
        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            Show();
        }

        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Items are matched by their designer Name; the status item has no case and does
            // nothing.
            switch (e.ClickedItem.Name)
            {
                case "toolStripMenuConfig":
                    new Configuracoes().Show();
                    break;

                case "toolStripMenuFechar":
                    // Exits at once with code 1; ProcessExit still sends the inactive status.
                    Environment.Exit(1);
                    break;

                default:
                    break;
            }
        }

        private void IniciarLeitor()
        {
            // Called first through Form1_Load and then by each timer tick until it succeeds.
            Ret = CIDBio.Init();

            if (Ret == RetCode.Success)
            {
                // Sleeps on the UI thread before the action starts.
                Thread.Sleep(2000);
                AdicionarLogNoArquivo("Leitor biométrico ativado com sucesso.");
                Log("Leitor Biométrico ativado..." + Environment.NewLine);
                // Stopping the timer here and the Success check in timer1_Tick both keep Acao from
                // running twice.
                VerificaLeitor.Enabled = false;
                Acao();
            }
            else if (Ret < 0)
            {
                // Negative codes are written to the file as errors; other non-success codes are
                // written as warnings and also shown in the window. Both keep the 5-second timer
                // running so initialisation is retried.
                AdicionarLogNoArquivo("Erro ao ativar leitor biométrico, mensagem: " + CIDBio.GetErrorMessage(Ret) + ".");
                VerificaLeitor.Enabled = true;
            }
            else
            {
                AdicionarLogNoArquivo("Aviso ao ativar leitor biométrico, código: " + CIDBio.GetErrorMessage(Ret) + ".");
                VerificaLeitor.Enabled = true;
                Log("Aviso ao iniciar: " + CIDBio.GetErrorMessage(Ret) + Environment.NewLine);
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (Ret != RetCode.Success)
            {
                // Replaces the log instead of appending, so the waiting message does not repeat
                // every five seconds.
                Log("Aguardando o Leitor Biométrico... " + Environment.NewLine, true);
                IniciarLeitor();
            }
        }

        /// <summary>
        /// Sleeps on the calling thread first so the last messages stay visible, then ends the
        /// process with code 0, which raises ProcessExit and sends the inactive status. A zero wait
        /// exits immediately.
        /// </summary>
        private void Sair(int tempoDeEspera = 3000)
        {
            if (tempoDeEspera > 0)
                Thread.Sleep(tempoDeEspera);

            Environment.Exit(0);
        }
    }
}
