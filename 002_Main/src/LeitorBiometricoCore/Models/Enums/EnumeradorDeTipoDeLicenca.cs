/*
 * Licence kinds held in Parametros.TipoDeLicenca; Madu is the default zero value.
 */
namespace LeitorBiometricoCore.Models.Enums
{
    public enum EnumeradorDeTipoDeLicenca
    {
        Madu,
        Flow,
    }
}
