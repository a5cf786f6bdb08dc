// Stand-in for the eWIC remote key server: a small server that the caller starts on a loopback port with one account.
// It answers Client's lines: LOGIN user password, then DIVERSIFY pan motherKeyName dataHex, which diversifies the
// named stand-in mother key (RentaRa.WICKeys) over the data and gives the 16-byte key back in hex.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RentaRa.WICKeys;

namespace eWIC.Remote
{
    public class KeyServer : IDisposable
    {
        private readonly string user;
        private readonly string password;
        private TcpListener listener;

        public KeyServer(string user, string password)
        {
            this.user = user;
            this.password = password;
        }

        /// <summary>The loopback port the server listens on, chosen when it starts.</summary>
        public int Port { get; private set; }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient connection = listener.AcceptTcpClient();
                    new Thread(() => Serve(connection)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
                // stopped
            }
        }

        private void Serve(TcpClient connection)
        {
            using (connection)
            {
                StreamReader reader = new StreamReader(connection.GetStream());
                StreamWriter writer = new StreamWriter(connection.GetStream()) { AutoFlush = true, NewLine = "\n" };
                bool loggedIn = false;
                string line;
                try
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] request = line.Split('\t');
                        if (request[0] == "LOGIN")
                        {
                            loggedIn = request.Length == 3 && request[1] == user && request[2] == password;
                            writer.WriteLine(loggedIn ? "OK" : "ERR\tInvalid user or password.");
                        }
                        else if (!loggedIn)
                        {
                            writer.WriteLine("ERR\tNot logged in.");
                        }
                        else
                        {
                            writer.WriteLine(Diversify(request));
                        }
                    }
                }
                catch (IOException)
                {
                    // the client went away
                }
            }
        }

        private static string Diversify(string[] request)
        {
            int motherKey = request.Length == 4 && request[0] == "DIVERSIFY" ? Diversification.IndexOf(request[2]) : -1;
            if (motherKey < 1)
            {
                return "ERR\tUnknown request or mother key.";
            }
            byte[] data = Convert.FromHexString(request[3]);
            return "OK\t" + Convert.ToHexString(Diversification.Diversify(motherKey, data));
        }
    }
}
