using System.ComponentModel;

namespace ServicosComuns.ProcessosECalculos.TiposComplexos;

/// <summary>
/// Enumerador usado para identificar o Estado de um Processo
/// </summary>
public enum EnumeradorDeEstadoDoProcesso
{
	/// <summary>
	/// Agendado is 0, so it is what default(EnumeradorDeEstadoDoProcesso) yields.
	/// </summary>
	[Description("Agendado")]
	Agendado = 0,

	[Description("Pendente")]
	Pendente = 1,

	[Description("Iniciando")]
	Iniciando = 2,

	[Description("Em Andamento")]
	EmAndamento = 3,

	[Description("Cancelando")]
	Cancelando = 4,

	[Description("Cancelado pelo Usuário")]
	CanceladoPeloUsuario = 5,

	[Description("Cancelado por Exceção")]
	CanceladoPorExcecao = 6,

	[Description("Finalizado")]
	Finalizado = 7,

	[Description("Finalizado com erro(s)")]
	FinalizadoComErro = 8,

	[Description("Depreciado")]
	Depreciado = 9,

	/// <summary>
	/// The numbers do not follow lifecycle order. Depreciado (9) sits between the finished states,
	/// so a range check on the values would not isolate the finished states.
	/// </summary>
	[Description("Finalizado com aviso(s)")]
	FinalizadoComAviso = 10,
}

/// <summary>
/// Enumerador usado para identificar o Estado de um Processo com Folha
/// </summary>
public enum EnumeradorDeEstadoDoProcessoComFolha
{
	/// <summary>
	/// Here 0 is EmAndamento. The numbers do not line up with EnumeradorDeEstadoDoProcesso.
	/// </summary>
	[Description("Em andamento")]
	EmAndamento = 0,

	[Description("Finalizado")]
	Finalizado = 1,

	[Description("Finalizado com erro")]
	FinalizadoComErro = 2,

	[Description("Cancelado")]
	Cancelado = 3,

	[Description("Encaminhado para a Folha")]
	EncaminhadoParaFolha = 4,

	[Description("Efetivado na Folha")]
	EfetivadoNaFolha = 5,

	[Description("Excluído")]
	Excluido = 6,

	[Description("Consolidada")]
	Consolidada = 7,

	[Description("Reaberto")]
	Reaberto = 8,

	[Description("Digitado")]
	Digitado = 9,

	[Description("Efetivado com alteração")]
	EfetivadoComAlteracao = 10,

	[Description("Inclusão Manual")]
	InclusaoManual = 11,
}

/// <summary>
/// No member is 0, so default(EnumeradorDeMetodoDeExecucao) is an unnamed value.
/// </summary>
public enum EnumeradorDeMetodoDeExecucao
{
	Sequencial = 1,
	Paralelo = 2,
}

/// <summary>
/// Enumerador responsável por indicar o que deve ser feito no banco de dados com um registro
/// Inserir = Caso exista no banco, altera, caso não exista, insere
/// Editar = Só altera caso já exista no banco de dados
/// Excluir = Só remove caso exista no banco de dados
/// NaoAlterar = Não executa nenhuma ação. Apenas ignora por completo
/// </summary>
public enum EnumeradorDeOperacao
{
	/// <summary>
	/// No member is 0, so default(EnumeradorDeOperacao) is an unnamed value.
	/// </summary>
	Inserir = 1,
	Editar = 2,
	Excluir = 3,
	NaoAlterar = 4,
	NovoRegistro = 5,
}

/// <summary>
/// Identifica onde foi originado o evento na Linha do Tempo
/// </summary>
public enum EnumeradorDeOrigemNaLinhaDoTempo
{
	ProgramacaoPorContrato = 1,

	ProgramacaoIndividual = 2,

	ProgramacaoPorPostoDeTrabalhoFuncao = 3,

	/// <summary>
	/// Historico is 6, with 4 and 5 unused. The same name is 1 in the next enum.
	/// </summary>
	Historico = 6,
}

public enum EnumeradorDeOrigemNaLinhaDoTempoDaAtualizacaoDaNecessidadeDeExame
{
	Historico = 1,
	Rescisao = 2,
	InicioDeAfastamento = 3,
	TerminoDeAfastamento = 4,
	/// <summary>
	/// 99 sits well outside the 1–4 range of the other members.
	/// </summary>
	Ignorar = 99,
}

/// <summary>
/// Enumerador responsável por definir o tipo de log do processo (ex: afetado, com erro...)
/// </summary>
public enum EnumeradorDeTipoDeLogDeProcesso
{
	/// <summary>
	/// No member is 0, so default(EnumeradorDeTipoDeLogDeProcesso) is an unnamed value.
	/// </summary>
	[Description("Registro Afetado")]
	RegistroAfetado = 1,

	[Description("Registro com Erro")]
	RegistroComErro = 2,

	[Description("Registro de Aviso")]
	RegistroDeAviso = 3,
}
