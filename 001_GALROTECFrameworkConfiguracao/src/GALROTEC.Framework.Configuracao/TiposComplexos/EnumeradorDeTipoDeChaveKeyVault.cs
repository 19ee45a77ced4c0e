/*
 * Names kinds of configuration keys, each with a fixed integer value and a readable label attached
 * through DescriptionAttribute.
 */
using System.ComponentModel;

namespace GALROTEC.Framework.Configuracao.TiposComplexos
{
    /// <summary>
    /// No member equals 0, so a default or uninitialized value of this enum matches none of the
    /// names.
    /// </summary>
    public enum EnumeradorDeTipoDeChaveKeyVault
    {
        [Description("Módulos e Funcionalidades de Licença")]
        Licenca = 1,

        [Description("String de Conexao com o banco de dados")]
        StringDeConexao = 2,

        [Description("Chave do Stimulsoft")]
        Stimulsoft = 3,

        [Description("Tempo de Espera para Relatórios em milisegundos")]
        TempoDeEsperaParaRelatorioEmMilisegundos = 4,

        [Description("Tempo Máximo do Usuário de Suporte em Horas")]
        TempoMaximoDoUsuarioSuporteEmHoras = 5,

        [Description("Habilitar Log de Relatórios")]
        HabilitarLogDeRelatorios = 6,

        [Description("Executar Funções Poscommit após segundos")]
        ExecutarPosCommitAposSegundos = 7,

        /// <summary>
        /// Value 99 stands apart from the run of 1 to 7, so Enum.IsDefined returns false for any
        /// number from 8 to 98.
        /// </summary>
        [Description("Servico eSocial")]
        ServicoESocial = 99
    }
}
