/*
 * A flat data record with no behavior, holding an id, integer license-type and
 * installation-location codes, a product key, a domain, database host, name, user and password, a
 * last-update timestamp and a string value.
 */
using System;

namespace ServicosComuns
{
    public class ObjetoJsonHashBD
    {
        public ObjetoJsonHashBD() { }

        public int Id { get; set; }

        public int TipoDaLicenca { get; set; }

        public int LocalDaInstalacao { get; set; }

        public string ChaveDoProduto { get; set; }

        public string Dominio { get; set; }

        public string HostDoBancoDeDados { get; set; }

        public string NomeDoBancoDeDados { get; set; }

        public string UsuarioDoBancoDeDados { get; set; }

        public string SenhaDoBancoDeDados { get; set; }

        public DateTime UltimaAtualizacao { get; set; }

        public string Valor { get; set; }
    }
}
