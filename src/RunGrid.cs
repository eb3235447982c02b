/*
 * Runs one SWMM simulation for a remote server and reports to it over TCP. Two connections are
 * opened to serverAddress and port: one whose listener thread waits for the server's cancel reply,
 * and one that carries progress, errors and the final done message. Each connection starts with a
 * handshake in which the server speaks first and then receives the scenario index and local IP
 * address; the cancel connection also sends REQ. Progress goes out about twenty times over the
 * simulated duration, or after ten seconds without a message, as lines of a code and a value;
 * stopRun, set by the listener, ends the step loop.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Net;
using System.Net.Sockets;
namespace RunSWMM5
{
    /// <summary>
    /// Run a SWMM5 and report progress to the server
    /// </summary>
    class RunGrid
    {
        private string serverAddress;
        private int port;        
        private string inpPath;
        private int scenarioIndex;
        private SWMM5Fns.TSWMM SWMM5Version;
        /// <summary>
        /// Simulated start date, built from the OLE Automation date passed to Run, used to turn
        /// elapsed days into a calendar date.
        /// </summary>
        private DateTime startDate;
        private double DurationInSeconds;
        private bool connected;
        /// <summary>
        /// Wall-clock time when stepping began, used for the elapsed and remaining run times.
        /// </summary>
        private DateTime startSimulationDate;
        /// <summary>
        /// Shared with the listener thread; it is cleared when the run finishes or a send fails,
        /// which ends both loops.
        /// </summary>
        private bool keepalive;
        private Socket sendSocket;
        private const int SecondsInOneDay = 86400;
        /// <summary>
        /// Result codes from start, alongside the engine's own codes; they decide which closing
        /// messages runSWMM5 sends.
        /// </summary>
        public const int Run_Canceled = -111;
        public const int File_Not_Exist = -1111;
        /// <summary>
        /// Set by the listener thread when the server cancels, and checked after every step.
        /// </summary>
        private bool stopRun;
        /// <summary>
        /// Number of evenly spaced progress marks over the simulated duration.
        /// </summary>
        public const int UpdateNumber = 20;
        /// <summary>
        /// REQ is sent on the cancel connection after its handshake; a later ACK reply on that
        /// connection means cancel.
        /// </summary>
        public const string REQ = "REQ";
        public const string ACK = "OK";
        private Thread listenner;
        private Socket receiveSock;
        /// <summary>
        /// Codes that start each line sent to the server, each followed by a comma and a value.
        /// </summary>
        public const string Comm_Progress = "0";
        public const string Comm_CurrentDate = "1";
        public const string Comm_CompleteTime = "2";
        public const string Comm_RemainTime = "3";
        public const string Comm_Done = "4";
        public const string Comm_Error = "5";
        internal RunGrid()
        {
            connected = false;
            keepalive = false;
            stopRun = false;
        }

        /// <summary>
        /// Stores the run settings and runs synchronously; startOA is an OLE Automation date, and
        /// duration is in seconds.
        /// </summary>
        internal void Run(string inpPath, string serverIP, int serverPort, int index, SWMM5Fns.TSWMM version, double startOA, double duration)
        {
            this.inpPath = inpPath;
            serverAddress = serverIP;
            port = serverPort;
            scenarioIndex = index;
            SWMM5Version = version;
            startDate = DateTime.FromOADate(startOA);
            DurationInSeconds = duration;
            stopRun = false;

            run();
        }

        private void run()
        {
            // Set before the receiver starts, so the listener loop runs.
            keepalive = true;

            // The cancel connection is opened before the progress connection.
            EstablishReceiver();

            EstablishConnection();

            // `connected` reflects only the most recent socket connect attempt, so a failed send
            // connection means no run.
            if (connected)
            {
                runSWMM5();
            }
        }

        /// <summary>
        /// keepalive is cleared at the end of the body and in the catch, so the body runs once. It
        /// sends the closing error and done messages, then closes both connections.
        /// </summary>
        private void runSWMM5()
        {
            long err = -1;

            while (keepalive)
            {
                try
                {
                    err = start();

                    string fileName = Path.GetFileNameWithoutExtension(inpPath);

                    // Engine errors get the first ERROR entry from the report, joined with <br/>,
                    // plus where that report lies on this machine. A missing input file has
                    // already sent its own message, and a cancel is announced by the listener.
                    if (err != 0 && err != File_Not_Exist && err != Run_Canceled)
                    {
                        string errMessage = GetError(Path.ChangeExtension(inpPath, ".rpt"), "<br/>") +
                            string.Format("Error: Check {2}{0} at {1} for details."
                                , fileName + ".rpt"
                                , GetLocalIP()
                                , Path.GetDirectoryName(inpPath) + Path.DirectorySeparatorChar)
                            ;
                        sendMsgToServer(sendSocket, Comm_Error + "," + errMessage);
                    }

                    // A successful run already sent Done inside start, and a cancelled run sends
                    // none; the 2 s timeout limits the wait for the reply to this last message.
                    if (err != 0 && err != Run_Canceled)
                    {
                        sendSocket.ReceiveTimeout = 2000;
                        secureSend(sendSocket, Comm_Done);
                    }

                    sendSocket.Shutdown(SocketShutdown.Both);
                    sendSocket.Close();

                    keepalive = false;
                    connected = false;
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                    keepalive = false;
                }
            }

            // Closing the cancel socket makes a pending receive in the listener fail, and a
            // listener still alive after that is aborted.
            if (receiveSock != null)
            {
                receiveSock.Close();
            }

            if (listenner != null && listenner.IsAlive)
            {
                listenner.Abort();
            }
        }

        /// <summary>
        /// Runs the simulation and returns 0, File_Not_Exist, Run_Canceled, -1 or an engine error
        /// code. The input file and duration checks, delete failures and exceptions each send their
        /// own error message before returning.
        /// </summary>
        private long start()
        {
            long err = 0;

            try
            {
                if (!File.Exists(inpPath))
                {
                    sendMsgToServer(sendSocket, Comm_Error + "," + string.Format("Input file not found ({0}).", inpPath));
                    return File_Not_Exist;
                }

                if (DurationInSeconds == 0)
                {
                    sendMsgToServer(sendSocket, Comm_Error + ",Unable to run - Zero duration.  \r\nPlease check the option section in the input file.");
                    return -1;
                }

                string rptPath = Path.ChangeExtension(inpPath, ".rpt");
                string outPath = Path.ChangeExtension(inpPath, ".out");

                double elapsedTimeInDays = 0;

                // Stays -1 if the old report and output cannot be deleted, so no run happens.
                err = -1;

                if (deleteFiles(rptPath, outPath))
                {

                    DateTime lastUpdate = DateTime.Now;

                    SWMM5Fns swmm5 = new SWMM5Fns(SWMM5Version);
                    err = swmm5.Open(inpPath, rptPath, outPath);

                    if (err == 0)
                    {

                        err = swmm5.Start(1);

                        if (err == 0)
                        {
                            startSimulationDate = DateTime.Now;

                            double factor = DurationInSeconds / UpdateNumber;

                            int iUpdate = 0;
                            do
                            {
                                err = swmm5.Step(ref elapsedTimeInDays);

                                DateTime now = DateTime.Now;
                                TimeSpan diff = now - lastUpdate;

                                // Sends when the simulated seconds pass factor * iUpdate, or when
                                // 10 s have passed since the last message. With 36000 s, factor is
                                // 1800: the first step past 0 sends, then steps past 1800 s, 3600
                                // s and so on, one mark per message.
                                double threshold = factor * iUpdate;
                                if (elapsedTimeInDays * SecondsInOneDay > threshold || diff.TotalSeconds > 10)
                                {
                                    iUpdate++;
                                    lastUpdate = now;
                                    UpdateProgressDisplay(elapsedTimeInDays);
                                }

                            }
                            while (elapsedTimeInDays > 0 && err == 0 && stopRun == false);
                        }

                        // A cancel replaces any other result code, including an engine error.
                        if (stopRun == true)
                        {
                            err = Run_Canceled;
                        }

                        // End runs only if Open succeeded, while Close runs whenever the old files
                        // could be deleted.
                        swmm5.End();
                    }

                    swmm5.Close();

                    // Success ends with a final progress line equal to the full duration, then
                    // Done.
                    if (err == 0)
                    {
                        string UpdateMessageEnd = Comm_Progress + "," + DurationInSeconds.ToString();
                        secureSend(sendSocket, UpdateMessageEnd);
                        secureSend(sendSocket, Comm_Done);
                    }
                    else if (err == Run_Canceled)
                    {
                        // A cancelled run removes its partial report and output.
                        deleteFiles(rptPath, outPath);
                    }
                }
            }
            catch (Exception e)
            {
                sendMsgToServer(sendSocket, Comm_Error + "," + e.Message);
                err = -1;
            }

            return err;
        }

        /// <summary>
        /// Sends one message of four lines: progress in simulated seconds, current simulated date,
        /// wall-clock seconds since stepping began, and projected seconds remaining. With a
        /// duration of 0 or less, the first line is a bare comma.
        /// </summary>
        private void UpdateProgressDisplay(double time)
        {
            double seconds = time * SecondsInOneDay;

            int progressInSeconds;

            string strSecondsElapsed = ",";

            string break1 = "\r\n";

            if (DurationInSeconds > 0)
            {
                progressInSeconds = (int)seconds;
                strSecondsElapsed = Comm_Progress + "," + progressInSeconds.ToString();
            }

            // time is in days and is added to startDate; the date text uses the current culture.
            DateTime thisMoment = startDate.AddDays(time);
            if (strSecondsElapsed == null)
                strSecondsElapsed = Comm_CurrentDate + "," + thisMoment.ToString();
            else
                strSecondsElapsed += break1 + Comm_CurrentDate + ","
                    + thisMoment.ToString();

            TimeSpan ts = DateTime.Now - startSimulationDate;
            int ss = (int)(ts.TotalSeconds);
            strSecondsElapsed += break1 + Comm_CompleteTime + "," + ss.ToString();

            double totalDays = (DurationInSeconds / SecondsInOneDay);
            double remainDays = totalDays - time;
            // Remaining wall-clock time is projected from the rate so far. For example, 30 s for
            // 0.5 day with 1.5 days left gives 90 s. With time 0 there is no rate, and 0 is sent.
            int rm = time > 0 ? (int)(ts.TotalSeconds / time * remainDays) : 0;
            strSecondsElapsed += break1 + Comm_RemainTime + "," + rm.ToString();

            secureSend(sendSocket, strSecondsElapsed);
        }

        /// <summary>
        /// Removes old results; File.Delete does nothing for a missing file, so only a file that
        /// cannot be removed fails, which sends an error and returns false.
        /// </summary>
        private bool deleteFiles(string rptPath, string outPath)
        {
            try
            {
                File.Delete(rptPath);
                File.Delete(outPath);
            }
            catch (Exception e)
            {
                string message = Comm_Error + ", Error: " + e.Message;
                sendMsgToServer(sendSocket, message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the cancel connection: reads the server's greeting, sends the scenario index and
        /// local IP (each waiting for a reply), sends REQ without waiting, then starts a background
        /// listener on the socket. A failure at any step is only written to the console, and no
        /// listener starts.
        /// </summary>
        private void EstablishReceiver()
        {
            try
            {
                receiveSock = ConnectSocket();

                // the first response is the message from the server to test the connection;
                // another one is waiting server's ack 'REQ'
                ReceiveFromServer(receiveSock);

                secureSend(receiveSock, scenarioIndex.ToString());

                // send local IP address
                secureSend(receiveSock, RunGrid.GetLocalIP());

                sendMsgToServer(receiveSock, RunGrid.REQ);

                listenner = new Thread(Listening);
                listenner.Name = "listener";
                listenner.IsBackground = true;
                listenner.Start(receiveSock);
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }
        }

        /// <summary>
        /// Blocks with no timeout for one reply. An OK reply sets stopRun and tells the server on
        /// the progress connection; any other reply, or a receive error, ends the thread without
        /// cancelling.
        /// </summary>
        private void Listening(object data)
        {
            Socket receiveSocket = (Socket)data;
            receiveSocket.ReceiveTimeout = -1;
            while (keepalive)
            {
                byte[] buffer = new byte[256];
                int n;
                string response = null;
                try
                {
                    n = receiveSocket.Receive(buffer, buffer.Length, SocketFlags.None);
                    response = Encoding.Default.GetString(buffer, 0, n);
                }
                catch (Exception e)
                {
                    Console.Write(e.Message);
                }
                if (response != ACK)
                {
                    break;
                }

                stopRun = true;
                sendMsgToServer(sendSocket, "Run was canceled.");
                return;
            }
        }

        /// <summary>
        /// Returns the first IPv4 address of this host, or the host name when it has none.
        /// </summary>
        public static string GetLocalIP()
        {
            string hostName = Dns.GetHostName();
            IPAddress[] ips = Dns.GetHostEntry(hostName).AddressList;
            foreach (IPAddress iaddr in ips)
            {
                if (iaddr.AddressFamily == AddressFamily.InterNetwork)
                {
                    hostName = iaddr.ToString();
                    break;
                }
            }

            return hostName;
        }

        /// <summary>
        /// Opens the progress connection with the same handshake as EstablishReceiver but without
        /// REQ; the 10 s receive timeout bounds each wait for a reply. A failed connect leaves
        /// connected false, so run skips the simulation.
        /// </summary>
        private void EstablishConnection()
        {
            try
            {
                sendSocket = ConnectSocket();

                sendSocket.ReceiveTimeout = 10000;

                // the first response is the message from the server to test the connection;
                // another one is waiting server's ack 'REQ'
                ReceiveFromServer(sendSocket);

                secureSend(sendSocket, scenarioIndex.ToString());

                // send local IP address
                secureSend(sendSocket, RunGrid.GetLocalIP());
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }
        }

        /// <summary>
        /// Sends msg and waits for one reply, whose content is discarded.
        /// </summary>
        private bool secureSend(Socket sendSocket, string msg)
        {
            sendMsgToServer(sendSocket, msg);
            try
            {
                ReceiveFromServer(sendSocket);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends msg in the system default encoding; a send failure clears keepalive, which ends
        /// the run loop and the listener.
        /// </summary>
        private void sendMsgToServer(Socket sendSocket, string msg)
        {
            try
            {
                byte[] msgSend = Encoding.Default.GetBytes(msg.ToCharArray());
                sendSocket.Send(msgSend, msgSend.Length, SocketFlags.None);
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                keepalive = false;
            }
        }

        /// <summary>
        /// Opens a new TCP connection to serverAddress, which IPAddress.Parse requires to be an IP
        /// address literal.
        /// </summary>
        private Socket ConnectSocket()
        {
            Socket sock = null;
            // Cleared first, so a connect that throws leaves `connected` false.
            connected = false;
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            sock.Connect(IPAddress.Parse(serverAddress), port);
            connected = sock.Connected;

            return sock;
        }

        /// <summary>
        /// Performs one receive of up to 256 bytes and decodes it in the default encoding; any
        /// error, including a timeout, returns null instead of throwing.
        /// </summary>
        private string ReceiveFromServer(Socket s)
        {
            byte[] buffer = new byte[256];
            int n;
            string response = null;
            try
            {
                n = s.Receive(buffer, buffer.Length, SocketFlags.None);
                response = Encoding.Default.GetString(buffer, 0, n);
            }
            catch { }
            return response;
        }

        /// <summary>
        /// Returns the first trimmed report line starting with "ERROR ", plus the next line when it
        /// ends with a colon, followed by lineBreak: a line "ERROR x:" followed by "detail" gives
        /// "ERROR x:&lt;br/&gt;detail&lt;br/&gt;". Returns an empty string when no such line exists
        /// or the file cannot be read.
        /// </summary>
        public static string GetError(string rptPath, string lineBreak)
        {
            string error = string.Empty;

            try
            {
                if (File.Exists(rptPath))
                {
                    string line;
                    StreamReader sr = new StreamReader(rptPath, Encoding.Default);
                    using (sr)
                    {
                        while (!sr.EndOfStream)
                        {
                            line = sr.ReadLine();
                            if (!string.IsNullOrEmpty(line))
                            {
                                line = line.Trim();
                                if (line.StartsWith("ERROR "))
                                {
                                    error = line;
                                    if (line.EndsWith(":"))
                                    {
                                        line = sr.ReadLine();
                                        error += lineBreak + line;
                                    }

                                    error += lineBreak;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch 
            { 
            }

            return error;
        }
    }
}
