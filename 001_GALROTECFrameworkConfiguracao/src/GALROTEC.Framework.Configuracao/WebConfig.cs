/*
 * Holds process-wide settings in static properties, grouped by nested static classes for licence
 * data, database connection data and general application strings; nothing in this file assigns
 * them, so they stay null until set. Four derived settings read Ambiente: when it equals
 * "production" in any letter case they fetch their value from AzureKeyVaultConfig.RetornaConteudo
 * on every read, keyed by the name of the matching EnumeradorDeTipoDeChaveKeyVault member, and
 * otherwise return a fixed default.
 */
using System;

namespace GALROTEC.Framework.Configuracao
{
    public static class WebConfig
    {
        public static class ConfiguracoesDeLicenca
        {
           public static string Chave {get; set; }
           public static string URL {get; set; }
           public static string ChaveDoProduto {get; set; }
           public static string HostDoBancoDeDados {get; set; }
           public static string NomeDoBancoDeDados {get; set; }
           public static string SenhaDoBancoDeDados {get; set; }
           public static string UsuarioDoBancoDeDados {get; set; }
           public static string Dominio {get; set; }
        }

        public static class GALROTECConnectionStrings
        {
            public static string StringDeConexao { get; set; }
            public static string SchemaDoBanco { get; set; }
            public static string ProvedorDeDados { get; set; }
        }

        public static class ConfiguracaoStrings
        {
            public static string URLExt { get; set; }
            public static string VersaoDaAplicacao { get; set; }
            public static string DataDeFechamentoDaVersao { get; set; }
            public static string Intercom { get; set; }
            public static string DiretorioBase { get; set; }
            public static string DiretorioLicenca { get; set; }
            public static string UsuarioRede { get; set; }
            public static string SenhaRede { get; set; }
            public static string Ambiente { get; set; }

            /// <summary>
            /// Outside production the value is 10; in production the stored text goes through
            /// Convert.ToInt16, so anything that is not a whole number from -32768 to 32767 throws.
            /// </summary>
            public static short ExecutarPosCommitAposSegundos {
                get
                {
                    // Ambiente must be assigned before any of these getters runs, since ToLower on
                    // a null value throws.
                    if (Ambiente.ToLower() == "production")
                    {
                        return Convert.ToInt16(AzureKeyVaultConfig.RetornaConteudo(TiposComplexos.EnumeradorDeTipoDeChaveKeyVault.ExecutarPosCommitAposSegundos.ToString()));
                    }

                    return 10;
                }
            }

            /// <summary>
            /// Follows the same pattern, with a default of 4 outside production.
            /// </summary>
            public static short TempoMaximoDoUsuarioSuporteEmHoras
            {
                get
                {
                    if (Ambiente.ToLower() == "production")
                    {
                        return Convert.ToInt16(AzureKeyVaultConfig.RetornaConteudo(TiposComplexos.EnumeradorDeTipoDeChaveKeyVault.TempoMaximoDoUsuarioSuporteEmHoras.ToString()));
                    }

                    return 4;
                }
            }
            /// <summary>
            /// Uses Convert.ToInt32, so stored values up to 2147483647 fit; the non-production
            /// default of 300000 ms is 5 minutes.
            /// </summary>
            public static int TempoDeEsperaParaRelatorioEmMilisegundos
            {
                get
                {
                    if (Ambiente.ToLower() == "production")
                    {
                        return Convert.ToInt32(AzureKeyVaultConfig.RetornaConteudo(TiposComplexos.EnumeradorDeTipoDeChaveKeyVault.TempoDeEsperaParaRelatorioEmMilisegundos.ToString()));
                    }

                    return 300000;
                }
            }

            /// <summary>
            /// Convert.ToBoolean accepts only "true" or "false" text in any letter case, so a
            /// stored "1" throws; outside production the logging is on.
            /// </summary>
            public static bool HabilitarLogDeRelatorios
            {
                get
                {
                    if (Ambiente.ToLower() == "production")
                    {
                        return Convert.ToBoolean(AzureKeyVaultConfig.RetornaConteudo(TiposComplexos.EnumeradorDeTipoDeChaveKeyVault.HabilitarLogDeRelatorios.ToString()));
                    }

                    return true;
                }
            }
        }
    }
}
