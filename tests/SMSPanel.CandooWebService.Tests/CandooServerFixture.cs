using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SMSPanel.CandooWebService.Tests
{
    // Starts the Candoo stand-in from stubs/ in the test process and points the library's settings at it.
    public class CandooServerFixture
    {
        public CandooServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            var address = $"http://127.0.0.1:{port}/";
            probe.Stop();
            // A background thread keeps the endless listen loop from holding the test process
            // open.
            new Thread(() => CandooServer.Program.Main(new[] { address })) { IsBackground = true }.Start();
            while (true)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Dispose();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
            ConfigurationManager.AppSettings["CandooServiceUrl"] = address + "services/rest/index.php";
            ConfigurationManager.AppSettings["CandooApiUrl"] = address + "api/v3.0.1";
            ConfigurationManager.AppSettings["SlackWebhookUrl"] = address + "slack";
        }
    }
}
