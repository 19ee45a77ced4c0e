/*
 * Declares a WCF service contract under the Licenca namespace. Every operation takes one string
 * argument except Autorizacao, which takes two, and returns a string except two void operations
 * and VerificarLicencaSIRH, which returns an int.
 */
namespace ServicosComuns;

/// <summary>
/// The contract namespace is part of the service's message and action names, so clients and service
/// must use the same value.
/// </summary>
[global::System.ServiceModel.ServiceContractAttribute(Namespace="Licenca")]
public interface IAPIDeLicenca
{

	[global::System.ServiceModel.OperationContractAttribute()]
    string Autorizacao(string key, string hashLista);

	[global::System.ServiceModel.OperationContractAttribute()]
    string ObterLicenca(string autorizacao);

	[global::System.ServiceModel.OperationContractAttribute()]
    string ObterLicencaForcada(string autorizacao);

	[global::System.ServiceModel.OperationContractAttribute()]
    string ObterPrimeiraLicenca(string autorizacao);

	[global::System.ServiceModel.OperationContractAttribute()]
	string BuscarProximoProcesso(string parametros);

	[global::System.ServiceModel.OperationContractAttribute()]
	string BuscarProximoCalculo(string parametros);

	[global::System.ServiceModel.OperationContractAttribute()]
	void ServidorEstaOnline(string parametros);

	[global::System.ServiceModel.OperationContractAttribute()]
	string BuscarProximoProcessoEmail(string parametros);

	[global::System.ServiceModel.OperationContractAttribute()]
	void RegistrarDocumentoAssinado(string parametros);

	[global::System.ServiceModel.OperationContractAttribute()]
	int VerificarLicencaSIRH(string parametros);
}
