/*
 * Static, process-wide settings for a signature service: endpoint URLs and client credentials.
 * Nothing here sets or checks them, so they stay null until assigned elsewhere.
 */
namespace GALROTEC.Framework.Configuracao
{
    public static class ConfigAssinaturaDigital
    {
        public static string urlAPIAuth { get; set; }
        public static string urlAPIPDFInicializar { get; set; }
        public static string urlAPIPDFFinalizar { get; set; }
        public static string urlAPIPDFGerarImagem { get; set; }
        public static string urlAPIPDFAssinaturaEletronica { get; set; }
        public static string client_id { get; set; }
        public static string client_secret { get; set; }
    }
}
