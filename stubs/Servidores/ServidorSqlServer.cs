// Substituto (stand-in) do SQL Server: só o login TDS. Responde ao PRELOGIN sem criptografia, lê usuário,
// senha e banco do LOGIN7 e aceita (LOGINACK + DONE) quando conferem com as contas das configurações;
// senão responde o erro 18456 (login falhou) ou 4060 (não abre o banco). Nada depois do login é atendido.
using System.Net.Sockets;
using System.Text;

namespace Servidores
{
    /// <summary>
    /// Accepts TCP connections on the configured port and speaks only the TDS login: each message
    /// read by LerMensagem goes to PreLogin or Login, whose token bytes Enviar wraps in one
    /// end-of-message packet, and Login checks the decoded user, password and database against the
    /// accounts from configuration.
    /// </summary>
    public class ServidorSqlServer : ServidorTcp
    {
        public class Conta
        {
            public string Usuario { get; set; }
            public string Senha { get; set; }
            public List<string> BancosDeDados { get; set; } = new List<string>();
        }

        private readonly List<Conta> _contas;

        protected override int Porta { get; }

        public ServidorSqlServer(IConfiguration configuracao)
        {
            Porta = configuracao.GetValue<int>("SqlServer:Porta");
            _contas = configuracao.GetSection("SqlServer:Contas").Get<List<Conta>>() ?? new List<Conta>();
        }

        protected override async Task Atender(TcpClient cliente)
        {
            using (cliente)
            {
                try
                {
                    var fluxo = cliente.GetStream();
                    while (true)
                    {
                        var (tipo, mensagem) = await LerMensagem(fluxo);
                        // Any message other than PRELOGIN or LOGIN7, such as an SQL batch, ends
                        // the connection, where SQL Server would run it.
                        if (tipo == 0x12)
                            await Enviar(fluxo, PreLogin());
                        else if (tipo == 0x10)
                            await Enviar(fluxo, Login(mensagem));
                        else
                            return;
                    }
                }
                catch (Exception)
                {
                    // Conexão encerrada pelo cliente.
                }
            }
        }

        /// <summary>Lê os pacotes TDS até o fim da mensagem (status EOM).</summary>
        private static async Task<(byte, byte[])> LerMensagem(NetworkStream fluxo)
        {
            var mensagem = new MemoryStream();
            byte tipo;
            bool fim;
            do
            {
                var cabecalho = await Ler(fluxo, 8);
                tipo = cabecalho[0];
                fim = (cabecalho[1] & 0x01) != 0;
                int tamanho = (cabecalho[2] << 8) | cabecalho[3];
                mensagem.Write(await Ler(fluxo, tamanho - 8));
            } while (!fim);
            return (tipo, mensagem.ToArray());
        }

        private static async Task<byte[]> Ler(NetworkStream fluxo, int quantidade)
        {
            var dados = new byte[quantidade];
            await fluxo.ReadExactlyAsync(dados);
            return dados;
        }

        private static async Task Enviar(NetworkStream fluxo, byte[] dados)
        {
            var pacote = new byte[dados.Length + 8];
            pacote[0] = 0x04; // resposta tabular
            pacote[1] = 0x01; // fim da mensagem
            pacote[2] = (byte)(pacote.Length >> 8);
            pacote[3] = (byte)pacote.Length;
            pacote[6] = 1;
            dados.CopyTo(pacote, 8);
            await fluxo.WriteAsync(pacote);
        }

        /// <summary>PRELOGIN: versão, sem criptografia (ENCRYPT_NOT_SUP) e sem MARS.</summary>
        private static byte[] PreLogin()
        {
            var opcoes = new (byte Tipo, byte[] Valor)[]
            {
                (0x00, new byte[] { 16, 0, 0, 0, 0, 0 }), // VERSION
                (0x01, new byte[] { 0x02 }),              // ENCRYPTION
                (0x02, new byte[] { 0x00 }),              // INSTOPT
                (0x03, new byte[0]),                      // THREADID
                (0x04, new byte[] { 0x00 }),              // MARS
            };
            var resposta = new List<byte>();
            int deslocamento = opcoes.Length * 5 + 1;
            foreach (var (tipoDaOpcao, valor) in opcoes)
            {
                resposta.AddRange(new[] { tipoDaOpcao, (byte)(deslocamento >> 8), (byte)deslocamento, (byte)(valor.Length >> 8), (byte)valor.Length });
                deslocamento += valor.Length;
            }
            resposta.Add(0xFF);
            foreach (var (_, valor) in opcoes)
                resposta.AddRange(valor);
            return resposta.ToArray();
        }

        private byte[] Login(byte[] login)
        {
            string usuario = Texto(login, 40);
            string banco = Texto(login, 68);
            int inicio = BitConverter.ToUInt16(login, 44);
            var senha = login.Skip(inicio).Take(BitConverter.ToUInt16(login, 46) * 2)
                .Select(x => (byte)(x ^ 0xA5)).Select(x => (byte)((x << 4) | (x >> 4))).ToArray();

            var conta = _contas.FirstOrDefault(x => x.Usuario == usuario && x.Senha == Encoding.Unicode.GetString(senha));
            if (conta == null)
                return Erro(18456, 14, $"Login failed for user '{usuario}'.");
            if (!string.IsNullOrEmpty(banco) && !conta.BancosDeDados.Contains(banco))
                return Erro(4060, 11, $"Cannot open database \"{banco}\" requested by the login. The login failed.");

            // Success sends only LOGINACK and DONE, without the ENVCHANGE tokens for database,
            // packet size and collation that SQL Server sends before LOGINACK.
            var resposta = new List<byte>();
            var programa = Encoding.Unicode.GetBytes("Microsoft SQL Server");
            var ack = new List<byte> { 0x01, 0x74, 0x00, 0x00, 0x04, (byte)(programa.Length / 2) };
            ack.AddRange(programa);
            ack.AddRange(new byte[] { 16, 0, 0, 0 });
            resposta.Add(0xAD);
            resposta.AddRange(BitConverter.GetBytes((ushort)ack.Count));
            resposta.AddRange(ack);
            resposta.AddRange(Done(0x0000));
            return resposta.ToArray();
        }

        private static string Texto(byte[] login, int posicao)
        {
            return Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, posicao), BitConverter.ToUInt16(login, posicao + 2) * 2);
        }

        private static byte[] Erro(int numero, byte classe, string mensagem)
        {
            var corpo = new List<byte>();
            corpo.AddRange(BitConverter.GetBytes(numero));
            corpo.Add(1);      // estado
            corpo.Add(classe);
            corpo.AddRange(BitConverter.GetBytes((ushort)mensagem.Length));
            corpo.AddRange(Encoding.Unicode.GetBytes(mensagem));
            corpo.Add(0);      // nome do servidor
            corpo.Add(0);      // procedimento
            corpo.AddRange(BitConverter.GetBytes(0)); // linha

            var resposta = new List<byte> { 0xAA };
            resposta.AddRange(BitConverter.GetBytes((ushort)corpo.Count));
            resposta.AddRange(corpo);
            resposta.AddRange(Done(0x0002));
            return resposta.ToArray();
        }

        private static byte[] Done(ushort status)
        {
            var done = new List<byte> { 0xFD };
            done.AddRange(BitConverter.GetBytes(status));
            done.AddRange(new byte[10]); // comando atual e linhas afetadas
            return done.ToArray();
        }
    }
}
