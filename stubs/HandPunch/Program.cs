// Stand-in for the hand reader itself: serves the datalogs of a text file on 127.0.0.1 port 3001,
// one connection after another. Each command is a line "<address> STATUS|GET|PREV"; STATUS is
// answered by the number of datalogs ready, GET and PREV by a datalog line or an empty line.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace HandPunch
{
    class Program
    {
        static void Main(string[] args)
        {
            string[] datalogs = File.ReadAllLines(args[0]).Where(line => line.Trim().Length > 0).ToArray();
            // Datalogs before next have been read by GET, and stay read, as on a reader.
            int next = 0;
            int last = -1;

            TcpListener listener = new TcpListener(IPAddress.Loopback, 3001);
            listener.Start();
            Console.WriteLine("HandPunch listening on 127.0.0.1:3001");

            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                    string command;
                    while ((command = reader.ReadLine()) != null)
                    {
                        string answer = "";
                        switch (command.Substring(command.IndexOf(' ') + 1))
                        {
                            case "STATUS":
                                answer = (datalogs.Length - next).ToString();
                                break;
                            case "GET":
                                if (next < datalogs.Length)
                                {
                                    last = next++;
                                    answer = datalogs[last];
                                }
                                break;
                            case "PREV":
                                // The one before the last one read, stepping back at each call.
                                if (last > 0)
                                {
                                    answer = datalogs[--last];
                                }
                                break;
                        }
                        writer.WriteLine(answer);
                    }
                }
            }
        }
    }
}
