/*
 * Loads application settings from an IConfiguration into shared static holders, works out the
 * base, log and licence directories for the host OS, and keeps two in-memory licence caches built
 * from licence files on disk. ConfigPrincipal fills the settings, calls Executar to fix
 * baseDirectory, and then runs the caller's build callback. SecurityConfig computes its directory
 * fields from that baseDirectory when the class initializes, so Executar must run before
 * SecurityConfig is first used. TrataConexoes scans the licence folder, decrypts and parses each
 * file, and probes its SQL Server database. It caches reachable licences by domain and by database
 * name, and lookups and the file watcher trigger that rescan again.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading.Tasks;
using GALROTEC.Framework.Configuracao;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Data.SqlClient;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace GALROTEC.Framework.Configuracao
{
    /// <summary>
    /// Static entry point for start-up configuration; its fields are process-wide and read by
    /// SecurityConfig.
    /// </summary>
    public static class SecurityConfigInicializar
    {
        /// <summary>
        /// Root folder for configuration and log subfolders, set only by Executar; SecurityConfig's
        /// static directory fields are derived from it.
        /// </summary>
        public static string baseDirectory;
        /// <summary>
        /// Licence folder read from configuration, assigned only when Executar takes its
        /// configuration branch.
        /// </summary>
        public static string diretorioLicenca;

        /// <summary>
        /// Overwritten on every Executar call, so a later call without the flag turns console
        /// debugging back off.
        /// </summary>
        public static bool _consoleDebug = false;

        /// <summary>
        /// Host content root given to ConfigPrincipal; used as the base-directory fallback and
        /// returned by SecurityConfig.retornaDiretorioLogin.
        /// </summary>
        public static string contentRootPath { get; set; }

        public static IConfiguration configuracaoJson { get; set; }

        /// <summary>
        /// Sets contentRootPath and configuracaoJson before anything else, because Executar reads
        /// both. Each setting is read by key under its section. Values that are stored encrypted
        /// are decrypted with ServicoDeCriptografia when the key has a value and become empty
        /// strings when it is missing. Optional text keys checked with Exists() default to empty,
        /// and the two optional suffix flags default to true.
        /// </summary>
        public static void ConfigPrincipal(IConfiguration configuration, string diretorioCorrente, Action preparabuild, string ambiente = "Production")
        {
            contentRootPath = diretorioCorrente;

            configuracaoJson = configuration;

            IConfigurationSection configSection = configuracaoJson.GetSection("Configuracoes");
            WebConfig.ConfiguracaoStrings.Ambiente = ambiente;
            WebConfig.ConfiguracaoStrings.URLExt = configSection.GetSection("URLExt").Value;
            WebConfig.ConfiguracaoStrings.Intercom = configSection.GetSection("Intercom").Value;
            WebConfig.ConfiguracaoStrings.VersaoDaAplicacao = configSection.GetSection("VersaoDaAplicacao").Value;
            WebConfig.ConfiguracaoStrings.DataDeFechamentoDaVersao = configSection.GetSection("DataDeFechamentoDaVersao").Value;
            WebConfig.ConfiguracoesDeLicenca.URL = configSection.GetSection("Licenca")?.Value;
            WebConfig.ConfiguracaoStrings.DiretorioBase = configSection.GetSection("DiretorioBase").Value;
            WebConfig.ConfiguracaoStrings.DiretorioLicenca = configSection.GetSection("DiretorioLicenca").Value;
            // Network credentials used later by retornaDiretorioBase and retornaDiretorioLicencas
            // when a directory starts with a backslash.
            WebConfig.ConfiguracaoStrings.UsuarioRede = configSection.GetSection("UsuarioRede").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(configSection.GetSection("UsuarioRede").Value) : string.Empty;
            WebConfig.ConfiguracaoStrings.SenhaRede = configSection.GetSection("SenhaRede").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(configSection.GetSection("SenhaRede").Value) : string.Empty;

            IConfigurationSection EmailSettingsSection = configuracaoJson.GetSection("EmailSettings");

            EmailSettings.SMTP2GO_API = EmailSettingsSection.GetSection("SMTP2GOAPI").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(EmailSettingsSection.GetSection("SMTP2GOAPI").Value) : string.Empty;            
            EmailSettings.SMTP2GO_APIPath = EmailSettingsSection.GetSection("SMTP2GOAPIPath").Value;
            SMTP2GOAPI.api_key = EmailSettingsSection.GetSection("SMTP2GOAPI").Value;
            SMTP2GOAPI.api_path = EmailSettings.SMTP2GO_APIPath;
            EmailSettings.SenderName = EmailSettingsSection.GetSection("SenderName").Value;
            EmailSettings.Sender = EmailSettingsSection.GetSection("Sender").Value;
            // Exists() keeps a missing key as an empty string rather than null.
            EmailSettings.EmailParaLogJS = EmailSettingsSection.GetSection("EmailParaLogJS").Exists() ? EmailSettingsSection.GetSection("EmailParaLogJS").Value : "";
            EmailSettings.SendGrid_APIKey = EmailSettingsSection.GetSection("SendGridAPIKey").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(EmailSettingsSection.GetSection("SendGridAPIKey").Value) : string.Empty;

            IConfigurationSection AssinaturaDigitalSection = configuracaoJson.GetSection("Assinaturadigital");
            ConfigAssinaturaDigital.urlAPIAuth = AssinaturaDigitalSection.GetSection("URLAPIAuth").Value;
            ConfigAssinaturaDigital.urlAPIPDFInicializar = AssinaturaDigitalSection.GetSection("URLAPIPDFInicializar").Value;
            ConfigAssinaturaDigital.urlAPIPDFFinalizar = AssinaturaDigitalSection.GetSection("URLAPIPDFFinalizar").Value;
            ConfigAssinaturaDigital.urlAPIPDFGerarImagem = AssinaturaDigitalSection.GetSection("URLAPIPDFGerarImagem").Value;
            ConfigAssinaturaDigital.urlAPIPDFAssinaturaEletronica = AssinaturaDigitalSection.GetSection("URLAPIPDFAssinaturaEletronica").Value;
            ConfigAssinaturaDigital.client_id = AssinaturaDigitalSection.GetSection("clientId").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(AssinaturaDigitalSection.GetSection("clientId").Value) : string.Empty;
            ConfigAssinaturaDigital.client_secret = AssinaturaDigitalSection.GetSection("clientSecret").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(AssinaturaDigitalSection.GetSection("clientSecret").Value) : string.Empty;

            IConfigurationSection AssinaturaDigitalA3NuvemSection = configuracaoJson.GetSection("AssinaturaDigitalA3Nuvem");           
            ConfigAssinaturaDigitalA3Nuvem.urlBaseAPI = AssinaturaDigitalA3NuvemSection.GetSection("URLBaseAPI").Value;
            ConfigAssinaturaDigitalA3Nuvem.client_id = AssinaturaDigitalA3NuvemSection.GetSection("clientId").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(AssinaturaDigitalA3NuvemSection.GetSection("clientId").Value) : string.Empty;
            ConfigAssinaturaDigitalA3Nuvem.client_secret = AssinaturaDigitalA3NuvemSection.GetSection("clientSecret").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(AssinaturaDigitalA3NuvemSection.GetSection("clientSecret").Value) : string.Empty;
           
            IConfigurationSection ContaAzulSection = configuracaoJson.GetSection("ContaAzul");
            ConfigContaAzul.urlBaseAPI = ContaAzulSection.GetSection("URLBaseAPI").Value;
            ConfigContaAzul.urlReturnAPI = ContaAzulSection.GetSection("urlReturnAPI").Value;
            ConfigContaAzul.client_id = ContaAzulSection.GetSection("clientId").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(ContaAzulSection.GetSection("clientId").Value) : string.Empty;
            ConfigContaAzul.client_secret = ContaAzulSection.GetSection("clientSecret").Value != null ? new ServicoDeCriptografia().DescriptografarCriptografiaSimples(ContaAzulSection.GetSection("clientSecret").Value) : string.Empty;

            IConfigurationSection IntegracoesSection = configuracaoJson.GetSection("Integracoes");

            Integracoes.URLBaseViaCEP = IntegracoesSection.GetSection("URLBaseViaCEP").Value;
            Integracoes.URLBaseMetaAuth = IntegracoesSection.GetSection("URLBaseMetaAuth").Value;
            Integracoes.URLBaseMetaSign = IntegracoesSection.GetSection("URLBaseMetaSign").Value;
            Integracoes.URLLinkAPI = IntegracoesSection.GetSection("URLLinkAPI").Value;
            Integracoes.URLAPIExternaMaduPortalCliente = IntegracoesSection.GetSection("URLAPIExternaMaduPortalCliente").Value;
            Integracoes.OpenAIKey = IntegracoesSection.GetSection("OpenAIKey").Exists() ? IntegracoesSection.GetSection("OpenAIKey").Value : string.Empty;
            Integracoes.StimulsoftKey = IntegracoesSection.GetSection("StimulsoftKey").Exists() ? IntegracoesSection.GetSection("StimulsoftKey").Value : string.Empty;
            Integracoes.PortalMaduCriptografiaVector = IntegracoesSection.GetSection("PortalMaduCriptografiaVector").Exists() ? IntegracoesSection.GetSection("PortalMaduCriptografiaVector").Value : string.Empty;
            Integracoes.PortalMaduCriptografiaPassPhrase = IntegracoesSection.GetSection("PortalMaduCriptografiaPassPhrase").Exists() ? IntegracoesSection.GetSection("PortalMaduCriptografiaPassPhrase").Value : string.Empty;

            Integracoes.AzureServiceBusConexao = IntegracoesSection.GetSection("AzureServiceBusConexao").Exists() ? IntegracoesSection.GetSection("AzureServiceBusConexao").Value : String.Empty;
            Integracoes.AzureServiceBusSufixoFilaCalculos = IntegracoesSection.GetSection("AzureServiceBusSufixoFilaCalculos").Exists() ? IntegracoesSection.GetSection("AzureServiceBusSufixoFilaCalculos").Value : string.Empty;
            Integracoes.AzureServiceBusSufixoFilaProcessos = IntegracoesSection.GetSection("AzureServiceBusSufixoFilaProcessos").Exists() ? IntegracoesSection.GetSection("AzureServiceBusSufixoFilaProcessos").Value : string.Empty;
            // Absent key gives true; a present value must be "true" or "false" (any case) or
            // Convert.ToBoolean throws FormatException.
            Integracoes.AzureServiceBusUsarSufixoNomeDaMaquina = IntegracoesSection.GetSection("AzureServiceBusUsarSufixoNomeDaMaquina").Exists() ? Convert.ToBoolean(IntegracoesSection.GetSection("AzureServiceBusUsarSufixoNomeDaMaquina").Value) : true;

            Integracoes.ApiLocalColetoresKeyVaultUrl = IntegracoesSection.GetSection("ApiLocalColetoresKeyVaultUrl").Exists() ? IntegracoesSection.GetSection("ApiLocalColetoresKeyVaultUrl").Value : String.Empty;
            Integracoes.ApiLocalColetoresClientSecret = IntegracoesSection.GetSection("ApiLocalColetoresClientSecret").Exists() ? IntegracoesSection.GetSection("ApiLocalColetoresClientSecret").Value : string.Empty;
            Integracoes.ApiLocalColetoresDirectoryId = IntegracoesSection.GetSection("ApiLocalColetoresDirectoryId").Exists() ? IntegracoesSection.GetSection("ApiLocalColetoresDirectoryId").Value : string.Empty;
            Integracoes.ApiLocalColetoresClientId = IntegracoesSection.GetSection("ApiLocalColetoresClientId").Exists() ? IntegracoesSection.GetSection("ApiLocalColetoresClientId").Value : string.Empty;
            Integracoes.ApiLocalColetoresKeySecretDev = IntegracoesSection.GetSection("ApiLocalColetoresKeySecretDev").Exists() ? IntegracoesSection.GetSection("ApiLocalColetoresKeySecretDev").Value : string.Empty;

            Integracoes.AzureKeyVaultURL = IntegracoesSection.GetSection("AzureKeyVaultURL").Exists() ? IntegracoesSection.GetSection("AzureKeyVaultURL").Value : String.Empty;
            Integracoes.AzureKeyVaultClientId = IntegracoesSection.GetSection("AzureKeyVaultClientId").Exists() ? IntegracoesSection.GetSection("AzureKeyVaultClientId").Value : string.Empty;
            Integracoes.AzureKeyVaultClientSecret = IntegracoesSection.GetSection("AzureKeyVaultClientSecret").Exists() ? IntegracoesSection.GetSection("AzureKeyVaultClientSecret").Value : string.Empty;
            Integracoes.AzureKeyVaultTenantId = IntegracoesSection.GetSection("AzureKeyVaultTenantId").Exists() ? IntegracoesSection.GetSection("AzureKeyVaultTenantId").Value : string.Empty;
            Integracoes.AzureKeyVaultUsarSufixoNomeDaMaquina = IntegracoesSection.GetSection("AzureKeyVaultUsarSufixoNomeDaMaquina").Exists() ? Convert.ToBoolean(IntegracoesSection.GetSection("AzureKeyVaultUsarSufixoNomeDaMaquina").Value) : true;

            // Convert.ToBoolean on a missing key's null value yields false, so these two flags
            // default to off; non-boolean text throws.
            Integracoes.AzureStorageAtivo = Convert.ToBoolean(IntegracoesSection.GetSection("AzureStorageAtivo").Value);
            Integracoes.AzureStorageUsarSufixoDaMaquina = Convert.ToBoolean(IntegracoesSection.GetSection("AzureStorageUsarSufixoDaMaquina").Value);
            Integracoes.AzureStorageConexao = IntegracoesSection.GetSection("AzureStorageConexao").Value;
            Integracoes.AzureStorageRegexDeExtensoesAceitas = IntegracoesSection.GetSection("AzureStorageRegexDeExtensoesAceitas").Value;

            // Same rule as above: missing means false, malformed text throws.
            Integracoes.RedisAtivo = Convert.ToBoolean(IntegracoesSection.GetSection("RedisAtivo").Value);
            Integracoes.RedisConexao = IntegracoesSection.GetSection("RedisConexao").Value;

            // Called with no path, so Executar takes the configuration branch that reads
            // DiretorioBase and DiretorioLicenca.
            Executar();

            //Prepara Build Dinamico
            preparabuild();
        }

        /// <summary>
        /// Sets baseDirectory in one of two ways. With a path, it keeps the part of caminho before
        /// the last occurrence of arquivo. In that case arquivo must be non-null and occur in
        /// caminho, or LastIndexOf or Substring throws. Without a path, it uses the configured
        /// DiretorioBase or falls back to contentRootPath plus a trailing backslash. On Linux,
        /// backslashes become forward slashes.
        /// </summary>
        public static void Executar(string caminho = null, string arquivo = null, bool _console = false)
        {
            if (!string.IsNullOrEmpty(caminho))
            {
                // Example: caminho "C:\apps\site\app.dll" and arquivo "app.dll" give index 13, so
                // the base becomes "C:\apps\site\".
                int posicaoArquivo = caminho.LastIndexOf(arquivo) - 0;
                baseDirectory = !RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? caminho.Substring(0, posicaoArquivo) : caminho.Substring(0, posicaoArquivo).Replace('\\', '/');
            }
            else
            {
                // Requires configuracaoJson to have been set, as ConfigPrincipal does first.
                string diretorioBase = configuracaoJson.GetSection("Configuracoes:DiretorioBase").Value;
                diretorioLicenca = configuracaoJson.GetSection("Configuracoes:DiretorioLicenca").Value;

                if (!string.IsNullOrEmpty(diretorioBase))
                {
                    baseDirectory = RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? diretorioBase.Replace('\\', '/') : diretorioBase;
                }
                else
                {
                    // Appends the separator so later concatenations such as "ConfGerais" land
                    // inside the content root.
                    baseDirectory = RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? (contentRootPath + "\\").Replace('\\', '/') : contentRootPath + "\\";
                }
            }
            // Runs after baseDirectory is set, which matters because touching SecurityConfig can
            // run its static initializers that read baseDirectory.
            SecurityConfig.configuracaoJson = configuracaoJson;
            _consoleDebug = _console;
        }
    }

    /// <summary>
    /// Thin wrappers over RuntimeInformation.IsOSPlatform for the three platforms.
    /// </summary>
    public static class SistemaOperacional
    {
        public static bool IsWindows()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        }

        public static bool IsMacOS()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        }

        public static bool IsLinux()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
        }
    }

    /// <summary>
    /// Holds the licence caches and the derived directories, and rebuilds the caches from licence
    /// files through TrataConexoes.
    /// </summary>
    public static class SecurityConfig
    {
        /// <summary>
        /// Receives each licence newly cached by domain; TrataConexoes only adds to it, even when
        /// it removes that licence from the caches.
        /// </summary>
        public static ObservableCollection<ILicencaConfiguracoes> ObserveListaDeLicencas = new ObservableCollection<ILicencaConfiguracoes>();
        /// <summary>
        /// Last licence found by either lookup method; shared by all callers, so it reflects
        /// whichever lookup ran most recently, including a null result.
        /// </summary>
        public static ILicencaConfiguracoes _licenca = null;
        public static IHostingEnvironment env { get; set; }
        public static IConfiguration configuracaoJson { get; set; }
        /// <summary>
        /// Keyed by domain with colons turned into hyphens, which must match the licence file's
        /// name without extension or TrataConexoes drops the entry.
        /// </summary>
        public static IDictionary<string, ILicencaConfiguracoes> cacheDeLicencaPorDominio = new ConcurrentDictionary<string, ILicencaConfiguracoes>();
        /// <summary>
        /// Keyed by database name; entries are added and removed together with their domain entry.
        /// </summary>
        public static IDictionary<string, ILicencaConfiguracoes> cacheDeLicencaPorBase = new ConcurrentDictionary<string, ILicencaConfiguracoes>();

        public static readonly string extensaoLicenca = "metaLicenca";
        /// <summary>
        /// These three paths are computed once, at type initialization, from baseDirectory and the
        /// licence setting, so later changes to those settings do not update them.
        /// </summary>
        public static string dirConfGerais = SistemaOperacional.IsLinux()
                    ? $"{retornaDiretorioBase()}\\ConfGerais\\".Replace('\\', '/')
                    : retornaDiretorioBase() + "\\ConfGerais\\";
        public static string dirArquivosDeLogs = SistemaOperacional.IsLinux()
                    ? $"{retornaDiretorioBase()}\\Logs\\".Replace('\\', '/')
                    : retornaDiretorioBase() + "\\Logs\\";
        public static string dirLicencas = SistemaOperacional.IsLinux()
                    ? retornaDiretorioLicencas().Replace('\\', '/')
                    : retornaDiretorioLicencas();


        /// <summary>
        /// Watches the top level of the licence folder for files with the licence extension. It
        /// routes created, changed and deleted events to OnFileChanged, which passes them to the
        /// caller's action.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public static void monitoraLicencas(System.Action<object, object> executar)
        {
            string _diretorioLicenca = RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? retornaDiretorioLicencas().Replace('\\', '/') : retornaDiretorioLicencas();

            FileSystemWatcher watcher = new FileSystemWatcher
            {
                Path = _diretorioLicenca,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess,
                Filter = "*." + extensaoLicenca
            };
            // One handler serves all three events; filtering by change type happens in
            // OnFileChanged.
            FileSystemEventHandler changeHandler = new FileSystemEventHandler((s, e) => OnFileChanged(s, e, executar));
            watcher.Changed += changeHandler;
            watcher.Created += changeHandler;
            watcher.Deleted += changeHandler;
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Acts only on created or deleted files, so a content change alone does not rebuild the
        /// caches. The rescan runs before the callback, so the callback sees the updated caches.
        /// </summary>
        private static void OnFileChanged(object source, FileSystemEventArgs e, System.Action<object, object> executar)
        {
            if (e.ChangeType == WatcherChangeTypes.Created || e.ChangeType == WatcherChangeTypes.Deleted)
            {
                TrataConexoes();
                executar(source, e);
            }
        }

        /// <summary>
        /// Returns baseDirectory unchanged. For a path that starts with a backslash (a network
        /// share), it first constructs a NetworkConnection with the configured network user and
        /// password. baseDirectory must already be set, or StartsWith throws.
        /// </summary>
        public static string retornaDiretorioBase()
        {
            string dirBaseTemp = SecurityConfigInicializar.baseDirectory;

            if (dirBaseTemp.StartsWith("\\"))
            {
                string username = WebConfig.ConfiguracaoStrings.UsuarioRede;
                string password = WebConfig.ConfiguracaoStrings.SenhaRede;

                NetworkConnection nc = new NetworkConnection(dirBaseTemp, new NetworkCredential(username, password));
            }

            return dirBaseTemp;
        }

        /// <summary>
        /// Uses the configured licence directory, or "Licencas" under the base directory when none
        /// is set. Callers convert backslashes on Linux themselves. A share path gets the same
        /// NetworkConnection step as retornaDiretorioBase.
        /// </summary>
        public static string retornaDiretorioLicencas()
        {
            string dirLicencaTemp = WebConfig.ConfiguracaoStrings.DiretorioLicenca;

            if (string.IsNullOrEmpty(dirLicencaTemp))
            {
                dirLicencaTemp = retornaDiretorioBase() + "\\Licencas\\";
            }

            if (dirLicencaTemp.StartsWith("\\"))
            {
                string username = WebConfig.ConfiguracaoStrings.UsuarioRede;
                string password = WebConfig.ConfiguracaoStrings.SenhaRede;

                NetworkConnection nc = new NetworkConnection(dirLicencaTemp, new NetworkCredential(username, password));
            }

            return dirLicencaTemp;
        }

        /// <summary>
        /// Returns the content root passed to ConfigPrincipal.
        /// </summary>
        public static string retornaDiretorioLogin()
        {
            return SecurityConfigInicializar.contentRootPath;
        }

        /// <summary>
        /// Reports a file as locked when opening it for reading fails with an IOException while the
        /// file exists. If the file is missing, the filter is false and the exception reaches the
        /// caller.
        /// </summary>
        public static bool IsFileLocked(string file)
        {
            try
            {
                using (File.OpenRead(file))
                {
                    return false;
                }
            }
            catch (IOException) when (File.Exists(file))
            {
                return true;
            }
        }

        /// <summary>
        /// Polls until the file can be opened and then reads it all as text. Each pass rechecks
        /// first and then sleeps one second, so after a lock clears the method still waits once
        /// more before reading.
        /// </summary>
        private static string BuscaConteudoArquivo(string caminho)
        {
            bool IsFileLockedVar = IsFileLocked(caminho);
            while (IsFileLockedVar)
            {
                IsFileLockedVar = IsFileLocked(caminho);
                Task.Delay(1000).Wait();
            }

            return File.ReadAllText(caminho);
        }

        /// <summary>
        /// Looks up a licence by domain and triggers a full rescan on a cache miss. Example:
        /// "localhost:5000" becomes key "localhost-5000", and on a miss TrataConexoes runs before
        /// TryGetValue. A domain that is still missing after the rescan returns null and also sets
        /// _licenca to null.
        /// </summary>
        public static ILicencaConfiguracoes retornaLicencaPorDominio(string dominio)
        {
            dominio = dominio.Replace(":", "-");

            ILicencaConfiguracoes licenca = null;

            if (!string.IsNullOrEmpty(dominio))
            {
                if (!cacheDeLicencaPorDominio.Keys.Contains(dominio))
                {
                    TrataConexoes();
                }

                // If the rescan produced no entries at all, _licenca is left unchanged and null is
                // returned.
                if (cacheDeLicencaPorDominio.Count > 0)
                {
                    cacheDeLicencaPorDominio.TryGetValue(dominio, out licenca);
                    _licenca = licenca;
                }
            }
            return licenca;
        }

        /// <summary>
        /// Same miss-then-rescan lookup as retornaLicencaPorDominio, keyed by database name without
        /// any character replacement.
        /// </summary>
        public static ILicencaConfiguracoes retornaLicencaPorBaseDeDados(string baseDeDados)
        {
            ILicencaConfiguracoes licenca = null;

            if (!string.IsNullOrEmpty(baseDeDados))
            {
                if (!cacheDeLicencaPorBase.Keys.Contains(baseDeDados))
                {
                    TrataConexoes();
                }

                if (cacheDeLicencaPorBase.Count > 0)
                {
                    cacheDeLicencaPorBase.TryGetValue(baseDeDados, out licenca);
                    _licenca = licenca;
                }
            }
            return licenca;
        }

        /// <summary>
        /// Licence loading is enabled only when a licence URL was configured by ConfigPrincipal.
        /// </summary>
        private static bool TrataLicenca()
        {
            if (!string.IsNullOrEmpty(WebConfig.ConfiguracoesDeLicenca.URL))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Licence files may be encrypted or plain; if decryption throws for any reason, the raw
        /// text is returned and parsed as is.
        /// </summary>
        private static string RetornaConteudoDoArquivo(FileInfo arquivo)
        {
            string conteudoEnc = BuscaConteudoArquivo(arquivo.FullName);

            try
            {
                string conteudo = new ServicoDeCriptografia().DescriptografarCriptografiaSimples(conteudoEnc);
                return conteudo;
            }
            catch
            {
                return conteudoEnc;
            }
        }

        /// <summary>
        /// Rebuilds both caches from the licence folder. Domain entries without a matching file are
        /// removed with their database entry. Each licence file is then parsed into a
        /// LicencaConfiguracoesModelo, its connection is tested, and the licence is added only if
        /// that domain is not cached yet. An existing entry is kept rather than replaced.
        /// </summary>
        public static void TrataConexoes()
        {
            string diretorioLicenca = RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? retornaDiretorioLicencas().Replace('\\', '/') : retornaDiretorioLicencas();
            DirectoryInfo d = new DirectoryInfo(diretorioLicenca);
            FileInfo[] Files = d.GetFiles("*." + extensaoLicenca, SearchOption.TopDirectoryOnly);

            // Copies the keys first so entries can be removed while looping.
            List<string> keys = cacheDeLicencaPorDominio.Keys.ToList();

            foreach (string item in keys)
            {
                // Compares the file name without extension to the cache key, so a file
                // "site-443.metaLicenca" keeps key "site-443".
                bool exists = Files.Any(x => Path.GetFileNameWithoutExtension(x.Name) == item);

                if (!exists)
                {
                    var lic = cacheDeLicencaPorDominio[item];
                    cacheDeLicencaPorBase.Remove(lic.NomeDoBancoDeDados);
                    cacheDeLicencaPorDominio.Remove(item);
                }
            }

            foreach (FileInfo arquivo in Files)
            {
                try
                {

                    GALROTECConfiguracoes _configuracoes = new GALROTECConfiguracoes();
                    string conteudo = RetornaConteudoDoArquivo(arquivo);

                    OJsonHashBD hashBD = JsonConvert.DeserializeObject<OJsonHashBD>(conteudo);
                    ILicencaConfiguracoes licenca = new LicencaConfiguracoesModelo(hashBD);

                    // Every licence gets the single configured licence URL, overriding whatever
                    // the file held.
                    licenca.URL = WebConfig.ConfiguracoesDeLicenca.URL;

                    string dominio = licenca.Dominio.Replace(":", "-");
                    string nomeBase = licenca.NomeDoBancoDeDados;

                    SqlConnectionStringBuilder construtorDeConexao = new SqlConnectionStringBuilder
                    {
                        DataSource = licenca.HostDoBancoDeDados ?? string.Empty,
                        InitialCatalog = licenca.NomeDoBancoDeDados ?? string.Empty,
                        MultipleActiveResultSets = true
                    };

                    // A database user selects SQL authentication with a 300-second connect
                    // timeout; without one, Windows integrated security is used.
                    if (!String.IsNullOrEmpty(licenca.UsuarioDoBancoDeDados))
                    {
                        construtorDeConexao.UserID = licenca.UsuarioDoBancoDeDados;
                        construtorDeConexao.Password = licenca.SenhaDoBancoDeDados ?? string.Empty;
                        construtorDeConexao.ConnectTimeout = 300;
                    }
                    else
                    {
                        construtorDeConexao.IntegratedSecurity = true;
                    }
                    _configuracoes.StringDeConexao = construtorDeConexao.ConnectionString;
                    _configuracoes.ProvedorDeDados = "SQLServer";
                    _configuracoes.SchemaDoBanco = "";

                    try
                    {
                        // Probes reachability with a separate 15-second timeout and MARS off. The
                        // stored connection string keeps its own settings.
                        using (SqlConnection connection = new SqlConnection(new SqlConnectionStringBuilder(_configuracoes.StringDeConexao) { ConnectTimeout = 15, MultipleActiveResultSets = false }.ConnectionString))
                        {
                            connection.Open();
                        }
                    }
                    catch (Exception)
                    {
                        // An unreachable database removes any cached entries for this licence,
                        // even ones cached by an earlier scan, and skips to the next file.
                        cacheDeLicencaPorBase.Remove(nomeBase);
                        cacheDeLicencaPorDominio.Remove(dominio);
                        continue;
                    }

                    // Licences with an empty domain are not cached under either key.
                    if (!String.IsNullOrEmpty(dominio))
                    {
                        if (!cacheDeLicencaPorDominio.TryGetValue(dominio, out ILicencaConfiguracoes licencaValueDominio))
                        {
                            cacheDeLicencaPorDominio[dominio] = licenca;
                            // The observable list is notified only for domains seen for the first
                            // time.
                            ObserveListaDeLicencas.Add(licenca);
                        }

                        if (!cacheDeLicencaPorBase.TryGetValue(nomeBase, out ILicencaConfiguracoes licencaValueBase))
                        {
                            cacheDeLicencaPorBase[nomeBase] = licenca;
                        }
                    }

                }
                catch (Exception e)
                {
                    // A parse or other failure for one file is appended to licenca_erro.log in the
                    // logs folder with the file path, and the loop continues with the remaining
                    // files.
                    File.AppendAllText(dirArquivosDeLogs + "licenca_erro.log", arquivo.FullName + " -- " + e.Message + Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Performs the first load only: when the domain cache is empty and a licence URL is
        /// configured, it scans the licence folder. Any failure is rethrown as a plain Exception
        /// carrying only the original message.
        /// </summary>
        public static void Principal()
        {
            try
            {
                if (cacheDeLicencaPorDominio.Count == 0)
                {
                    bool continuar = TrataLicenca();

                    if (continuar)
                    {
                        TrataConexoes();
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }
}
