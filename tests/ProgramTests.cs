using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace traedatos.Tests
{
    // Runs the built traedatos.exe under Mono, as the README starts it, against the reader stand-in.
    // The stand-in's port is fixed, so these tests stay in one class, which xunit runs one at a time.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test binaries to the folder that holds traedatos.slnx.
        /// </summary>
        private static readonly string Root = FindRoot(AppContext.BaseDirectory);
        /// <summary>
        /// xunit makes a new instance for each test, so each test gets its own folder, and both
        /// processes write registros and datalogs.txt here.
        /// </summary>
        private readonly string work = Directory.CreateTempSubdirectory("traedatos").FullName;
        private Process reader;

        [Fact]
        public void DownloadsAccessRecordsToNamedFile()
        {
            // Dates and times lose their leading zeros, so 2024-03-05 09:07 becomes 5-3-2024 and
            // 9:7, and the ENROLL datalog is only reported on the console.
            StartReader("ACCESS,12,3,2024-03-05 09:07\nENROLL,15,0,2024-03-05 09:10,1\nACCESS,7,1,2024-11-20 17:45\n");

            string output = Run("127.0.0.1", "salida.csv");

            Assert.Contains("User 15 was enrolled at 9:10.", output);
            string file = Path.Combine(work, "registros", "salida.csv");
            Assert.Equal("id,taCode,Date,time\n12,3,5-3-2024,9:7\n7,1,20-11-2024,17:45\n", File.ReadAllText(file));

            Run("127.0.0.1", "salida.csv");
            Assert.Equal("id,taCode,Date,time\n", File.ReadAllText(file));
        }

        [Fact]
        public void NamesFileAfterAddressAndTime()
        {
            StartReader("ACCESS,12,3,2024-03-05 09:07\n");

            Run("127.0.0.1");

            string file = Assert.Single(Directory.GetFiles(Path.Combine(work, "registros")));
            // The name is the address followed by six numeric groups, the third of four digits.
            Assert.Matches(@"^127\.0\.0\.1_\d\d_\d\d_\d{4}_\d\d_\d\d_\d\d\.csv$", Path.GetFileName(file));
        }

        [Fact]
        public void ReportsMissingReader()
        {
            string output = Run("127.0.0.1", "salida.csv");

            Assert.Contains("Falla al intentar conectarse al HandPunch", output);
            Assert.False(Directory.Exists(Path.Combine(work, "registros")));
            // Running with no arguments ends in the same connection failure message.
            Assert.Contains("Falla al intentar conectarse al HandPunch", Run());
        }

        [Fact]
        public void StopsAtDatalogThatCannotBeRead()
        {
            // A reader that gives one datalog, then still reports one ready but gives none.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 3001);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader commands = new StreamReader(client.GetStream());
                    StreamWriter answers = new StreamWriter(client.GetStream()) { AutoFlush = true };
                    // Each command line gets the next entry in turn, whatever the command is, and
                    // an empty answer makes the stub's datalog reads return 0.
                    foreach (string answer in new[] { "1", "ACCESS,12,3,2024-03-05 09:07", "1", "", "", "", "", "1" })
                    {
                        commands.ReadLine();
                        answers.WriteLine(answer);
                    }
                }
            });

            string output = Run("127.0.0.1", "salida.csv");
            // Frees port 3001 for the tests that follow.
            listener.Stop();

            Assert.Contains("There was an error while retrieving the logs from the reader.", output);
            Assert.Equal("id,taCode,Date,time\n12,3,5-3-2024,9:7\n", File.ReadAllText(Path.Combine(work, "registros", "salida.csv")));
        }

        [Fact]
        public void ReportsFileThatCannotBeMade()
        {
            StartReader("ACCESS,12,3,2024-03-05 09:07\n");
            // A plain file named registros takes the place of the output folder, so the CSV cannot
            // be created.
            File.WriteAllText(Path.Combine(work, "registros"), "");

            string output = Run("127.0.0.1", "salida.csv");

            Assert.Contains("Ha habido un error al intentar crear el fichero", output);
        }

        public void Dispose()
        {
            if (reader != null)
            {
                reader.Kill();
                reader.WaitForExit();
            }
            Directory.Delete(work, true);
        }

        private void StartReader(string datalogs)
        {
            string file = Path.Combine(work, "datalogs.txt");
            File.WriteAllText(file, datalogs);
            reader = Start("stubs/HandPunch/bin/Debug/net48/HandPunch.exe", file);
            // The stand-in prints one line once it listens.
            reader.StandardOutput.ReadLine();
        }

        private string Run(params string[] args)
        {
            using (Process program = Start("src/bin/Debug/net48/traedatos.exe", args))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot leave
                // both processes waiting on each other.
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                return output;
            }
        }

        private Process Start(string exe, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono") { WorkingDirectory = work, RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(Root, exe));
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            // Asks Mono to map Windows-style paths, such as backslashes and letter case, onto the
            // local file system.
            info.Environment["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        private static string FindRoot(string directory)
        {
            // Trailing slashes are trimmed so that GetDirectoryName moves up one level instead of
            // only dropping the slash.
            return File.Exists(Path.Combine(directory, "traedatos.slnx")) ? directory : FindRoot(Path.GetDirectoryName(directory.TrimEnd('/')));
        }
    }
}
