// Stand-in for eWIC.Remote's Client, the key server's client: it sends one tab-separated line a request to the key
// server (see KeyServer) and reads one line back, "OK" and a value or "ERR" and a message.
using System;
using System.IO;
using System.Net.Sockets;

namespace eWIC.Remote
{
    public class CommandResult
    {
        public bool Success { get; internal set; }

        public string ErrorMessage { get; internal set; }
    }

    public class DiversifyKeyResult : CommandResult
    {
        public string KEYVALUE { get; internal set; }
    }

    public class Client
    {
        private readonly string host;
        private readonly int port;
        private TcpClient tcpClient;
        private StreamReader reader;
        private StreamWriter writer;

        /// <summary>serverName names the server the client expects at host.</summary>
        public Client(string serverName, string host, int port)
        {
            // In this stub, serverName is neither kept nor used, so nothing checks which server
            // answers at host and port.
            this.host = host;
            this.port = port;
        }

        public bool IsConnected
        {
            get { return tcpClient != null && tcpClient.Connected; }
        }

        public void Connect()
        {
            tcpClient = new TcpClient(host, port);
            NetworkStream stream = tcpClient.GetStream();
            reader = new StreamReader(stream);
            writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
        }

        public CommandResult Login(string user, string password)
        {
            CommandResult result = new CommandResult();
            Send(result, "LOGIN", user, password);
            return result;
        }

        public DiversifyKeyResult DiversifyKey(string pan, string motherKeyName, string data)
        {
            DiversifyKeyResult result = new DiversifyKeyResult();
            result.KEYVALUE = Send(result, "DIVERSIFY", pan, motherKeyName, data);
            return result;
        }

        public void Disconnect()
        {
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }
        }

        private string Send(CommandResult result, params string[] request)
        {
            writer.WriteLine(String.Join("\t", request));
            string[] answer = (reader.ReadLine() ?? "ERR\tThe key server closed the connection.").Split('\t');
            result.Success = answer[0] == "OK";
            string value = answer.Length > 1 ? answer[1] : string.Empty;
            result.ErrorMessage = result.Success ? null : value;
            return result.Success ? value : null;
        }
    }
}
