namespace LeitorBiometricoCore.Models.Enums
{
    public enum EnumeradorDeTipoDeLicenca
    {
        Ixrerix,
        Flow,
    }
}
