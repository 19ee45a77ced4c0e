/*
 * Plain data classes describing a license as a tree. A license holds modules, each with its
 * add-ons, and standalone features, each with dated packages. The types have no behavior beyond
 * constructors that start their child lists empty. Several date and integer fields are nullable,
 * so a missing value can be told apart from zero or the default date.
 */
using System;
using System.Collections.Generic;

namespace ServicosComuns
{
    public class ObjetoJsonLicenca
    {
        /// <summary>
        /// Both lists start empty, so a fresh license can be filled with Add right away. The
        /// setters still allow replacing them, null included.
        /// </summary>
        public ObjetoJsonLicenca()
        {
            Modulos = new List<ObjetoJsonModulo>();
            FuncionalidadesAvulsas = new List<ObjetoJsonAvulsas>();
        }

        public int Id { get; set; }

        public string Descricao { get; set; }

        public DateTime DataLimite { get; set; }

        public string ChaveDoProduto { get; set; }

        public int Situacao { get; set; }

        public int TipoDaLicenca { get; set; }

        public string Dominio { get; set; }

        public string HostDoBancoDeDados { get; set; }

        public string NomeDoBancoDeDados { get; set; }

        public string UsuarioDoBancoDeDados { get; set; }

        public string SenhaDoBancoDeDados { get; set; }

        public DateTime? UltimaAtualizacaoEm { get; set; }

        /// <summary>
        /// Reset, Ativo, Ativada and AtivacaoDoCliente are nullable ints, so null stays distinct
        /// from 0 when a value is absent.
        /// </summary>
        public int? Reset { get; set; }

        public int? Ativo { get; set; }

        public int? Ativada { get; set; }

        public int? AtivacaoDoCliente { get; set; }

        public IList<ObjetoJsonModulo> Modulos { get; set; }

        public IList<ObjetoJsonAvulsas> FuncionalidadesAvulsas { get; set; }
    }

    public class ObjetoJsonAvulsas
    {
        /// <summary>
        /// Starts Pacotes empty so packages can be added without a null check.
        /// </summary>
        public ObjetoJsonAvulsas()
        {
            Pacotes = new List<ObjetoJsonAvulsasPacotes>();
        }

        public int IdDaFuncionalidadeAvulsa { get; set; }

        public string Codigo { get; set; }

        public string Descricao { get; set; }

        public IList<ObjetoJsonAvulsasPacotes> Pacotes { get; set; }
    }

    public class ObjetoJsonAvulsasPacotes
    {
        public ObjetoJsonAvulsasPacotes() { }

        public string Codigo { get; set; }

        public DateTime Data { get; set; }
    }

    public class ObjetoJsonModulo
    {
        /// <summary>
        /// Starts Adicionais empty, like the other list-owning constructors here.
        /// </summary>
        public ObjetoJsonModulo()
        {
            Adicionais = new List<ObjetoJsonModuloAdicional>();
        }

        public string Sigla { get; set; }

        public int FormaDeLicenciamento { get; set; }

        public int VolumeLicenciado { get; set; }

        public int VolumeUtilizado { get; set; }

        public DateTime? DataCancelamento { get; set; }

        public IList<ObjetoJsonModuloAdicional> Adicionais { get; set; }
    }

    public class ObjetoJsonModuloAdicional
    {
        public ObjetoJsonModuloAdicional() { }

        public int Id { get; set; }

        public string Codigo { get; set; }

        public string Descricao { get; set; }

        public int Situacao { get; set; }

        public string InformacoesAdicionais { get; set; }

        public DateTime? DataCancelamento { get; set; }
    }

}
