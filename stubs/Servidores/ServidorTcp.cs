// Base dos substitutos que atendem conexões TCP numa porta local (login do SQL Server e proxy HTTPS).
using System.Net;
using System.Net.Sockets;

namespace Servidores
{
    public abstract class ServidorTcp : BackgroundService
    {
        protected abstract int Porta { get; }

        protected abstract Task Atender(TcpClient cliente);

        protected override async Task ExecuteAsync(CancellationToken cancelamento)
        {
            var ouvinte = new TcpListener(IPAddress.Loopback, Porta);
            ouvinte.Start();
            cancelamento.Register(ouvinte.Stop);

            while (!cancelamento.IsCancellationRequested)
            {
                TcpClient cliente;
                try { cliente = await ouvinte.AcceptTcpClientAsync(cancelamento); } catch (Exception) { return; }
                _ = Task.Run(() => Atender(cliente));
            }
        }
    }
}
