/*
 * Runs a TCP server through the native DAQ library, watches for acquisition devices that connect
 * to it, configures and starts sampling on each newly connected one, and then keeps reading
 * four-channel data from every configured device. Main loops forever with a 10 ms sleep per pass.
 * Every 63rd pass it asks the library for the client count, sets up any devices whose indices lie
 * between the old and new counts, and prints a byte total. On every pass it reads up to 1000
 * points from each configured device into one shared buffer. Setup per device follows a fixed
 * order: system mode, then initialize, then start sampling.
 */
using System;
using System.Linq;
using System.Text;

using System.Net.Sockets;



using System.Threading;
using System.Runtime.InteropServices; //需要引用

namespace ConsoleApplication1
{
    /// <summary>
    /// Holds the native entry points of VK70xNMC_DAQ2.dll and the console loop that drives them;
    /// all state lives in statics and Main's locals.
    /// </summary>
    class Program
    {
        #region dll
        /// <summary>
        /// Every import here uses the Cdecl calling convention against the same DLL. Main treats a
        /// negative return from Set_SystemMode, Initialize and StartSampling as failure and
        /// anything zero or above as success.
        /// </summary>
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Initialize(int mci, double refvol, int bitmode, int sr, int volrg15, int volrg26, int volrg37, int volrg48);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Initialize_2(int mci, double refvol, int bitmode, int sr, int npoints, int timeinval, int[] volrg);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_StartSampling(int mci);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_StartSampling_NPoints(int mci,int Npointsnums);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_StopSampling(int mci);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Set_SystemMode(int mci, int modelval, int samplemethod, int sdfilefmt);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Set_AdditionalFeature(int mci, int funcNo, int para1, double para2);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Set_DeviceDefaultParameter(int mci,byte[] wrmodel,byte[] wrsn,int[] para);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Set_eNetParameter(int mci, byte[] para,int len);


        /// <summary>
        /// The ref parameters and arrays are filled by the native side, so array arguments must be
        /// allocated by the caller with enough room before the call.
        /// </summary>
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_ADCConfigParameter(int mci, ref int sr, ref int npoints, ref int timeintervals, ref int bitmode, int[] para, int timeout);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_SystemMode(int mci, ref int sysmode, ref int samplecmd, ref int sdfilefmt, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_DeviceDefaultParameter(int mci, byte[] rdmodol, byte[] rdswver, byte[] rdhdver, byte[] rdsn, int[] para, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_eNetParameter(int mci, byte[] tvalue, int timeout);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern char[] VK70xNMC_GetVersionLot();
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_GetOneChannel(int mci, int CHNum, double[] adcbuffer, int rsamplenum);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_GetFourChannel(int mci, double[] adcbuffer, int rsamplenum);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_GetAllChannel(int mci, double[] adcbuffer, int rsamplenum);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_GetOneChannel_WithIOStatus(int mci, int CHNum, double[] adcbuffer, int rsamplenum, int ioenable);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_GetFourChannel_WithIOStatus(int mci, double[] adcbuffer, int rsamplenum, int ioenable);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_GetAllChannel_WithIOStatus(int mci, double[] adcbuffer, int rsamplenum, int ioenable);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_GetFixedFourChannel_CH1CH2_IO2IO3(int mci, double[] adcbuffer, int rsamplenum);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_GetFixedFourChannel_CH3CH4_IO2IO3(int mci, double[] adcbuffer, int rsamplenum);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_GetIOStatus(int mci, int[] iostatus);


        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_AllIOS_Blocking(int mci, ref int iobuffer, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_IO1_Blocking(int mci, ref int iovalue, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_IO2_Blocking(int mci, ref int iovalue, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_IO3_Blocking(int mci, ref int iovalue, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_IO4_Blocking(int mci, ref int iovalue, int timeout);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_PWM_Blocking(int mci,ref double dutyval, ref int freqval, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_DAC_Blocking(int mci, ref int dacvalue, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_Counter_Blocking(int mci, ref int countervalue, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_Temperature_Blocking(int mci,ref double tempvalue, int timeout);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_Freq_Blocking(int mci, ref int freqvalue, int timeout);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Set_SaveFileDeafultPath(int tflag,char[] defaultdir);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_SDFileRuningInformation(int mci, int[] para);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Enter_SDFileSystem(int mci);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Exit_SDFileSystem(int mci);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_SDFileDIR(int mci);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_OneSDFile(int mci,int fileindex);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_MultiSDFiles(int mci);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Delete_OneSDFile(int mci,int fileindex);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Delete_MultiSDFiles(int mci);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_TCPClose(int portnumber);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_TCPOpen(int portnumber);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Get_ServerPort(ref int iport);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Bind_ConnectedClient(int tflag);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Get_ConnectedClientNumbers(ref int cnum);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Get_ConnectedClientHandle(int mci, ref int ihadble, byte[] ipadr);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Get_RxTotoalBytes(ref int totalbytesnum, int clrflag);


        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK702NHMC_Set_DeviceEnterUpgradeMode(int mci);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Get_ConvertBin2Text_Progress(ref int precent, ref int tstatus);
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Start_ConvertBin2Text(char[] filename);
        #endregion
        /// <summary>
        /// Decodes the whole array with the given encoding, so any zero bytes in the array become
        /// '\0' characters in the result.
        /// </summary>
        static private string ByteToStr(byte[] bt, Encoding encoding)
        {
            return encoding.GetString(bt);
        }
        /// <summary>
        /// Each byte becomes "0x" plus two uppercase hex digits followed by a comma, e.g. {0x0A,
        /// 0xFF} gives "0x0A,0xFF,". Trim removes only whitespace, so the final comma stays.
        /// </summary>
        static private string ToHexStrFromByte(byte[] byteDatas)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < byteDatas.Length; i++)
            {
                builder.Append(string.Format("0x{0:X2}", byteDatas[i]) + ",");
            }
            return builder.ToString().Trim();
        }
        /// <summary>
        /// Compares byte by byte after a length check; differing lengths return false at once, and
        /// two empty arrays return true.
        /// </summary>
        static private bool check_hex(byte[] num1, byte[] num2)
        {
            if (num1.Length != num2.Length)
                return false;
            for (int i = 0; i < num1.Length; i++)
            {
                if (num1[i] != num2[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A static 1032-byte buffer shared by all code in the class.
        /// </summary>
        static byte[] recvBuf = new byte[1032];

        static void Main(string[] args)
        {
            // One buffer is reused for every device and every pass, so each read overwrites
            // whatever the previous read stored.
            double[] daqdata = new double[12000];
            // Counts 10 ms passes so that the device check runs only periodically instead of on
            // every pass.
            int time_count=0;

            int socketret;
            // nClientCountconnect receives the library's current client count, while
            // ClientCountconnect is the count already configured; the gap between them gives the
            // indices of new devices.
            int nClientCountconnect=0, ClientCountconnect = 0;

            int retnum=0;

            int ressum = 0;

            // Fixes the console at 180 columns by 47 rows; making the buffer the same size as the
            // window leaves no scrollback, so older output scrolls away.
            Console.WindowWidth = 180;
            Console.WindowHeight = 47;
            Console.SetBufferSize(Console.WindowWidth, Console.WindowHeight);

            // Opens the library's TCP server on port 8234; devices connect as clients and are then
            // addressed by their index mci, starting at 0.
            socketret = Server_TCPOpen(8234);
            Console.WriteLine("==================================================");
            Console.WriteLine("Start to monitor the DAQ device ...");
            Console.WriteLine("Waiting ......");


            while (true)
            {
                // The 10 ms sleep sets the pace of the data reads below and of the periodic check.
                Thread.Sleep(10);

                time_count++;
                // time_count reaches 63 after 63 passes, triggers the check and resets to 0, so
                // the check repeats every 63 passes, roughly 630 ms plus the time spent in the
                // calls.
                if (time_count > 62)
                {
                    time_count = 0;
                    socketret = Server_Get_ConnectedClientNumbers(ref nClientCountconnect);
                    // Setup happens only when the count changes. With 2 configured and 3 now
                    // connected, the loop runs once for mci 2. If the count drops, the loop does
                    // not run and ClientCountconnect is simply lowered, so fewer devices are read.
                    if (nClientCountconnect != ClientCountconnect)
                    {
                        Console.WriteLine("Found the connected DAQ device: " + String.Format("{0:00}", nClientCountconnect));
                        for (int mci = ClientCountconnect; mci < nClientCountconnect; mci++)
                        {
                            Console.WriteLine("-----------------------------------------------");
                            // A 100 ms pause comes before each setup command to a device, so the
                            // commands to one device are spaced apart.
                            Thread.Sleep(100);

                            // Sets the device's system mode with 0 for the mode, sample method and
                            // SD file format arguments; this precedes Initialize in the setup
                            // order.
                            socketret = VK70xNMC_Set_SystemMode(mci, 0, 0, 0);
                            if (socketret >= 0)
                                Console.WriteLine("DQA[" + String.Format("{0:00}", mci) + "] Setup successfully!");
                            else
                                Console.WriteLine("DQA[" + String.Format("{0:00}", mci) + "] Setup Failed!");
                             Thread.Sleep(100);

                            // The message is printed before Initialize runs, so it appears even
                            // when setup then fails.
                            Console.WriteLine("DQA[" + String.Format("{0:00}", mci) + "] is ready;Sample rate 1000HZ;the voltage range of channel 1-4: 0");
                            // Passes refvol 4, bitmode 24, sample rate 1000 and 0 for each of the
                            // four range arguments; the message above restates the rate and the
                            // ranges.
                            socketret = VK70xNMC_Initialize(mci, 4, 24, 1000, 0, 0, 0, 0);
                            if (socketret >= 0)
                                Console.WriteLine("DQA[" + String.Format("{0:00}", mci) + "] Setup successfully!");
                            else
                                Console.WriteLine("DQA[" + String.Format("{0:00}", mci) + "] Setup Failed!");

                            Thread.Sleep(100);
                            // Sampling starts only after mode and initialization, and it is
                            // attempted even if either earlier step reported failure.
                            socketret = VK70xNMC_StartSampling(mci);
                            if (socketret >= 0)
                                Console.WriteLine("DQA[" + String.Format("{0:00}", mci) + "] Start to sampling............");
                            else
                                Console.WriteLine("DQA[" + String.Format("{0:00}", mci) + "] Open sampling failed!");
                            Console.WriteLine("-----------------------------------------------");
                        }
                        // Recording the new count after the loop ensures each index is set up
                        // once; later checks start from this value.
                        ClientCountconnect = nClientCountconnect;
                    }
                    
                    // Calls with clrflag set to 1, and the value returned in ressum is printed.
                    // The {0:00} format pads to at least two digits, so 5 prints as "05" and 1234
                    // prints unchanged.
                    Server_Get_RxTotoalBytes(ref ressum, 1);
                    Console.WriteLine("Speed [" + String.Format("{0:00}", ressum) + "] bytes per second");
                    
                }
                // Runs on every pass, not only on check passes, and covers indices 0 through
                // ClientCountconnect - 1 in order, so devices are read one after another into the
                // same buffer.
                for (int mci = 0; mci < ClientCountconnect; mci++)
                {
                    // Requests 1000 points from the device into daqdata. A positive return is the
                    // number of points read, and zero or negative results are skipped without
                    // output.
                    retnum = VK70xNMC_GetFourChannel(mci, daqdata, 1000);
                    if (retnum > 0)
                    {
                        // Only the count is reported; the sample values in daqdata are not printed
                        // or kept, and the next read overwrites them.
                        Console.WriteLine("DAQ [" + String.Format("{0:00}",mci) + "] the number of data points is read: " + String.Format("{0:00}", retnum));
                    }
                }
            }

        }
    }
}
