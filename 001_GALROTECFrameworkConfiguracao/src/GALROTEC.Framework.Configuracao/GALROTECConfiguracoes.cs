/*
 * Exposes database connection settings as instance properties that read and write straight through
 * to the static WebConfig.GALROTECConnectionStrings, so every instance shares one state. It also
 * holds the static AutoMapper configuration, the mapper and a profile list. The Configuracoes
 * getter calls SecurityConfig.Principal() before building each new instance. Its initializer
 * writes the current values back through the setters, which turns nulls into empty strings.
 */
using System.Collections.Generic;
using AutoMapper;
using AutoMapper.Configuration;

namespace GALROTEC.Framework.Configuracao
{
    public class GALROTECConfiguracoes
    {
        public static GALROTECConfiguracoes Configuracoes
        {
            get
            {
                SecurityConfig.Principal();

                return new GALROTECConfiguracoes()
                {
                    ProvedorDeDados = WebConfig.GALROTECConnectionStrings.ProvedorDeDados,
                    SchemaDoBanco = WebConfig.GALROTECConnectionStrings.SchemaDoBanco,
                    StringDeConexao = WebConfig.GALROTECConnectionStrings.StringDeConexao
                };
            }
        }
        public static MapperConfiguration ConfiguracaoDoMapper = null;
        public static IMapper Mapeador { get; set; }
        public static List<Profile> ProfilesDoMapper { get; } = new List<Profile>();
        public static List<Profile> AdicionarProfileDoMapper(Profile profile)
        {
            // Duplicates are allowed; the same shared list is returned each time.
            ProfilesDoMapper.Add(profile);
            return ProfilesDoMapper;
        }
        public virtual string StringDeConexao
        {
            get
            {
                return WebConfig.GALROTECConnectionStrings.StringDeConexao;
            }
            set
            {
                // A null assignment is stored as "".
                WebConfig.GALROTECConnectionStrings.StringDeConexao = value ?? "";
            }
        }

        public virtual string SchemaDoBanco
        {
            get
            {
                return WebConfig.GALROTECConnectionStrings.SchemaDoBanco;
            }
            set
            {
                WebConfig.GALROTECConnectionStrings.SchemaDoBanco = value ?? "";
            }
        }
        public virtual string ProvedorDeDados
        {
            get
            {
                string retorno = WebConfig.GALROTECConnectionStrings.ProvedorDeDados;
                // An empty or whitespace-only provider falls back to "SQLServer" when read, but
                // the stored value is left unchanged.
                if (retorno == null || string.IsNullOrWhiteSpace(retorno))
                {
                    return "SQLServer";
                }
                return retorno;
            }
            set
            {
                WebConfig.GALROTECConnectionStrings.ProvedorDeDados = value ?? "";
            }
        }
    }
}
