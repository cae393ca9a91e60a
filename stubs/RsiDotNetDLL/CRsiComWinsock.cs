// Stand-in for the reader SDK (RsiDotNetDLL): the TCP link to a reader, port 3001,
// one text line a command and one a reply.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace RecogSys.RdrAccess
{
    public class CRsiComWinsock : IDisposable
    {
        private TcpClient client;
        private StreamReader reader;
        private StreamWriter writer;

        // Returns 1 when connected, 0 when the address is refused, unreachable or not an address.
        public int Connect(string address)
        {
            try
            {
                client = new TcpClient();
                client.Connect(IPAddress.Parse(address), 3001);
                reader = new StreamReader(client.GetStream());
                writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                return 1;
            }
            catch (Exception e) when (e is FormatException || e is SocketException)
            {
                Disconnect();
                return 0;
            }
        }

        // Sends one command and returns the reply, or null when the link is closed or lost.
        internal string Send(string command)
        {
            if (client == null)
            {
                return null;
            }
            try
            {
                writer.WriteLine(command);
                return reader.ReadLine();
            }
            catch (IOException)
            {
                return null;
            }
        }

        public void Disconnect()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
