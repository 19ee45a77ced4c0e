/*
 * Process-wide API base URL and client credentials, held in static settable properties that every
 * caller shares.
 */
namespace GALROTEC.Framework.Configuracao
{
    public static class ConfigAssinaturaDigitalA3Nuvem
    {
        public static string urlBaseAPI { get; set; }
        public static string client_id { get; set; }
        public static string client_secret { get; set; }
    }
}
