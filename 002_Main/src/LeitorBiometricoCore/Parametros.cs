/*
 * Holds the launch parameters, which arrive as an encrypted string that is decrypted with
 * ServicoDeCriptografia and then deserialized from JSON with Json.NET.
 */
using Newtonsoft.Json;
using GALROTEC.Framework.Configuracao;
using LeitorBiometricoCore.Models.Enums;
using System;

namespace LeitorBiometricoCore
{
    public class Parametros
    {
        /// <summary>
        /// This is an instance method that returns a new object and leaves the instance it is
        /// called on unchanged. Members absent from the decoded JSON keep the initial values
        /// declared below.
        /// </summary>
        public Parametros Criar(string args)
        {
            return JsonConvert.DeserializeObject<Parametros>(new ServicoDeCriptografia().DescriptografarCriptografiaSimples(args));
        }

        public string Acao { get; set; }

        public string Dominio { get; set; }

        public int? IdDoUsuario { get; set; }

        public string Token { get; set; }

        public int? IdDaPessoa { get; set; }

        public int? IdDoDedo { get; set; }

        public bool HabilitarLog { get; set; } = false;

        public Guid? Guid { get; set; }

        /// <summary>
        /// Stays 15 when the decoded JSON omits this member, but an explicit null in the JSON
        /// replaces it with null.
        /// </summary>
        public int? SegundosTimeout { get; set; } = 15;

        public EnumeradorDeTipoDeLicenca TipoDeLicenca { get; set; }

        public string NomeDaAplicacao { get; set; }
    }
}
