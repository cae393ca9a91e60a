/*
 * Connects to a hand-reader terminal over Winsock at the address given on the command line. It
 * then pulls its datalogs one by one while the reader reports records ready, and writes the access
 * records as CSV text into a registros folder under the working directory. Main only picks the two
 * arguments and hands them to conectar. conectar does the whole connect, read, save and disconnect
 * sequence and ends the process with exit code 1 after a connection, retrieval or file error.
 */
using System;
using RecogSys.RdrAccess;
using System.Text;
using System.IO;
using RecogSys;



namespace traedatos
{
    class Program
    {

        

        /// <summary>
        /// The three device objects are created fresh on each conectar call and shared by its
        /// connect, read and disconnect steps.
        /// </summary>
        private CRsiComWinsock myIP;
        private CRsiNetwork myNetwork;
        private CRsiHandReader myRdr;



        static void Main(string[] args)
        {
            Program p = new Program();

            string[] parametros = Environment.GetCommandLineArgs();

            Console.WriteLine("GetCommandLineArgs: {0}",
                  string.Join(", ", parametros));


            // GetCommandLineArgs puts the executable path first, so three entries mean an address
            // plus a file name.
            if (parametros.Length == 3)
            {

                p.conectar(parametros[1], parametros[2]);

            }
            else
            {
                // Any argument count other than 3 lands here. With no arguments at all, the
                // address is empty and the connection fails.
                p.conectar(parametros.Length > 1 ? parametros[1] : "","");
            }




        
        }




        /// <summary>
        /// Never returns to its caller, because it finishes with Environment.Exit after
        /// disconnecting.
        /// </summary>
        public void conectar(String handpunchIP, String fileName)
        {


            StringBuilder fileData = new StringBuilder();

            // The header is written even when no record is read, so the file then holds just this
            // line.
            fileData.AppendLine("id,taCode,Date,time");

            myIP = new CRsiComWinsock();
            myNetwork = new CRsiNetwork();
            myRdr = new CRsiHandReader();

            // Starting at 1 lets the first loop test pass; afterwards it holds the result of the
            // latest reader command, where 0 means failure.
            int status=1;
            int result;
            RSI_STATUS myRdrStatus = new RSI_STATUS();
            RSI_DATALOG myDatalog = new RSI_DATALOG();

            bool logFound = false;
            RsiDotNetDLL.Class1 class1 = new RsiDotNetDLL.Class1();

            Console.Write("Conectando...\n");

            result = myIP.Connect(handpunchIP);
            if(result==1) { 
         
          
                // The reader gets address 0 and is attached to a network that uses the Winsock
                // link before any command is sent to it.
                myRdr.SetAddress(0);

                myNetwork.Attach(myRdr);
                myNetwork.SetCom(myIP);

                result = myRdr.CmdGetStatus(myRdrStatus);
                Console.WriteLine("CONECTADO OK\n");

                // A positive dlog_rdy is read as records waiting on the reader.
                logFound = (0 < myRdrStatus.dlog_rdy);

                Console.WriteLine("HAY REGISTROS?: " +logFound);


                if (logFound && 1 == status)
                {
                    // Each pass fetches one datalog, handles it, then asks the reader for status
                    // again. The loop ends when no records are reported or a command returns 0.
                    while (logFound && 1 == status)
                    {
                        /* Retrieve most recent datalog */
                        status = myRdr.CmdGetDatalog(myDatalog);

                        /*
                        * If we didn't get any datalog on the first try, this is a
                        * scanner.  Go back two of the most recent datalogs.
                        */
                        if (0 == status)
                        {
                            uint i = 0;
                            // Up to three CmdGetPreviousDatalog calls are made, stopping at the
                            // first that returns nonzero.
                            for (i = 0; i < 3 && 0 == status; i++)
                            {
                                status = myRdr.CmdGetPreviousDatalog(myDatalog);
                            }
                        }

                        // When every try failed, the loop stops here, so the last datalog read is
                        // not handled again.
                        if (0 == status)
                        {
                            break;
                        }

                        Console.WriteLine("Datalog format = {0}", myDatalog.format);

                        /* Condition dependent on datalog format. */
                        switch (myDatalog.format)
                        {
                            // Only access records reach the CSV. Each row is the ID, the taCode,
                            // the date as day-month-year and the time as hour:minute.
                            case RSI_DATALOG_FORMAT.DLGFMT_ACCESS:
                                Console.WriteLine("ID {0},{1},{2}-{3}-{4},{5}:{6}",
                                    myDatalog.pOperand.GetID(), myDatalog.taCode, myDatalog.pTimestamp.day, myDatalog.pTimestamp.month, myDatalog.pTimestamp.year, myDatalog.pTimestamp.hour, myDatalog.pTimestamp.minute);

                                Console.WriteLine(myDatalog);

                                fileData.AppendLine(myDatalog.pOperand.GetID() + "," + myDatalog.taCode + "," + myDatalog.pTimestamp.day + "-" + myDatalog.pTimestamp.month + "-" + myDatalog.pTimestamp.year + "," + myDatalog.pTimestamp.hour + ":" + myDatalog.pTimestamp.minute);

                                break;

                            // Enrollment records are only printed, and formats other than access
                            // and enroll are skipped.
                            case RSI_DATALOG_FORMAT.DLGFMT_ENROLL:
                                Console.WriteLine("User {0} was enrolled at {1}:{2}.",
                                    myDatalog.pOperand.GetID(), myDatalog.pTimestamp.hour, myDatalog.pTimestamp.minute);

                                Console.WriteLine("User {0} initiated this enrollment.", myDatalog.pOperator.GetID());
                                break;

                        }


                        // The status call's return value replaces status, so a failed status query
                        // also ends the loop and is reported as an error below.
                        status = myRdr.CmdGetStatus(myRdrStatus);
                        logFound = (0 < myRdrStatus.dlog_rdy);
                    }






                    if (0 == status)
                    {
                        Console.WriteLine("There was an error while retrieving the logs from the reader.");
                        Environment.ExitCode = 1;
                    }
                }




                //Generar el fichero

                if (fileName.Length == 0)
                {
                    // With no file name given, the name is the reader address, an underscore, the
                    // local time as day_month_year_hour_minute_second and .csv.
                    DateTime thisDay = DateTime.Now;

                    String formato = thisDay.ToString("dd_MM_yyyy_HH_mm_ss");

                    fileName = handpunchIP + "_" + formato + ".csv";
                }

                string currDirectory = Directory.GetCurrentDirectory();
                string pathFichero = currDirectory + "\\registros\\" + fileName;

                // The folder is taken from the full path, so any subfolders inside fileName are
                // created as well.
                string pathStructure = Path.GetDirectoryName(pathFichero);

                try
                {

                    //Comprobamos si existe la carpeta del fichero
                    if (!Directory.Exists(pathStructure))
                    {
                        Directory.CreateDirectory(pathStructure);

                    }
                    if (Directory.Exists(pathStructure))
                    {
                        // StreamWriter replaces any existing file of the same name.
                        using (StreamWriter sw = new StreamWriter(pathFichero))
                        {
                            sw.Write(fileData.ToString());
                        }

                        Console.WriteLine("######### REGISTROS GUARDADOS EN LA UBICACION #########");
                        Console.WriteLine(pathFichero);
                        Console.WriteLine("####################################################### \n");
                    }
                }
                catch (Exception e)
                {
                    // Any folder or file error is reported with the file name and message.
                    // Execution then goes on to disconnect.
                    Console.Write("Ha habido un error al intentar crear el fichero:"
                                    + Environment.NewLine
                                    + Environment.NewLine
                                    + fileName
                                    + Environment.NewLine
                                    + Environment.NewLine
                                    + e.Message
                                    + Environment.NewLine
                                    + "Error al crear archivo");
                    Environment.ExitCode = 1;

                   

                }

            }else{
                // On a failed connection no file is written, and a new Winsock object replaces the
                // disposed one before the shared disconnect steps below.
                Console.Write("Falla al intentar conectarse al HandPunch");
                Environment.ExitCode = 1;
                myIP.Dispose();
                myIP = new CRsiComWinsock();
            

            }

            // Both the success and the failure path reach this disconnect and detach.
            myIP.Disconnect();

            myNetwork.Detach(myRdr);

            Console.WriteLine("DESCONECTADO OK");

            // Exit code 1 follows a connection, retrieval or file error, 0 every other path.
            Environment.Exit(Environment.ExitCode);
           
        }




     


    



    }
}
