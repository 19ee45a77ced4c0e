// Substituto (stand-in) do caminho até api.sendgrid.com, cujo endereço o cliente SendGrid fixa: um proxy HTTPS
// (HTTPS_PROXY) que só aceita CONNECT para api.sendgrid.com:443 e o liga ao substituto do SendGrid local.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Servidores
{
    public class ProxyHttps : ServidorTcp
    {
        private readonly int _portaDoSendGrid;

        protected override int Porta { get; }

        public ProxyHttps(IConfiguration configuracao)
        {
            Porta = configuracao.GetValue<int>("ProxyHttps:Porta");
            _portaDoSendGrid = configuracao.GetValue<int>("SendGrid:Porta");
        }

        protected override async Task Atender(TcpClient cliente)
        {
            using (cliente)
            {
                try
                {
                    var fluxo = cliente.GetStream();
                    string cabecalho = await LerCabecalho(fluxo);
                    if (!cabecalho.StartsWith("CONNECT api.sendgrid.com:443 ", StringComparison.OrdinalIgnoreCase))
                    {
                        await fluxo.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\n\r\n"));
                        return;
                    }

                    using var destino = new TcpClient();
                    await destino.ConnectAsync(IPAddress.Loopback, _portaDoSendGrid);
                    await fluxo.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));

                    var fluxoDoDestino = destino.GetStream();
                    await Task.WhenAny(fluxo.CopyToAsync(fluxoDoDestino), fluxoDoDestino.CopyToAsync(fluxo));
                }
                catch (Exception)
                {
                    // Conexão encerrada por uma das pontas.
                }
            }
        }

        private static async Task<string> LerCabecalho(NetworkStream fluxo)
        {
            var cabecalho = new StringBuilder();
            var umByte = new byte[1];
            while (!cabecalho.ToString().EndsWith("\r\n\r\n") && await fluxo.ReadAsync(umByte) == 1)
                cabecalho.Append((char)umByte[0]);
            return cabecalho.ToString();
        }
    }
}
