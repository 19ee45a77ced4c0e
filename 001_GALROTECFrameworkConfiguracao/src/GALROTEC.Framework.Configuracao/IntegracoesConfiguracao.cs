/*
 * Static, process-wide integration settings that other classes read directly: storage, cache, Key
 * Vault, Service Bus, external APIs and encryption values. No defaults are set, so strings start
 * null and flags start false. Startup code must fill them before the dependent classes are first
 * used.
 */
namespace GALROTEC.Framework.Configuracao
{
    public static class Integracoes
    {
        public static string URLLinkAPI { get; set; }
        public static string URLAPIExternaMaduPortalCliente { get; set; }
        public static string AzureStorageConexao { get; set; }
        public static bool AzureStorageUsarSufixoDaMaquina { get; set; }
        public static bool AzureStorageAtivo { get; set; }
        public static string AzureStorageRegexDeExtensoesAceitas { get; set; }
        public static bool RedisAtivo { get; set; }
        public static string RedisConexao { get; set; }
        /// <summary>
        /// AzureKeyVaultConexao captures these four values in its static initializer, so they must
        /// be set before that class is first touched.
        /// </summary>
        public static string AzureKeyVaultURL { get; set; }
        public static string AzureKeyVaultClientId { get; set; }
        public static string AzureKeyVaultClientSecret { get; set; }
        public static string AzureKeyVaultTenantId { get; set; }
        public static bool AzureKeyVaultUsarSufixoNomeDaMaquina { get; set; }
        /// <summary>
        /// Read once, on the first AzureServiceBusConexao.AdminClient access.
        /// </summary>
        public static string AzureServiceBusConexao { get; set; }
        /// <summary>
        /// These two suffixes and the flag below form the queue names in AzureServiceBusConfig.
        /// When the flag is true, "_" plus the lowercased host name is appended.
        /// </summary>
        public static string AzureServiceBusSufixoFilaCalculos { get; set; }
        public static string AzureServiceBusSufixoFilaProcessos { get; set; }
        public static bool AzureServiceBusUsarSufixoNomeDaMaquina { get; set; }
        public static string URLBaseViaCEP {get;set;}
        public static string URLBaseMetaAuth { get; set; }
        public static string URLBaseMetaSign { get; set; }
        public static string ApiLocalColetoresKeyVaultUrl { get; set; }
        public static string ApiLocalColetoresClientId { get; set; }
        public static string ApiLocalColetoresClientSecret { get; set; }
        public static string ApiLocalColetoresDirectoryId { get; set; }
        public static string ApiLocalColetoresKeySecretDev { get; set; }
        public static string OpenAIKey { get; set; }
        public static string StimulsoftKey { get; set; }
        
        public static string PortalMaduCriptografiaVector { get; set; }
        public static string PortalMaduCriptografiaPassPhrase { get; set; }
        
    }
}
