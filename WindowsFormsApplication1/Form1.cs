/*
 * Drives a set of networked acquisition cards through a native library. The form opens a TCP
 * server, and a one-second timer polls how many clients are connected and how many bytes have
 * arrived. Three buttons initialize, start and stop every connected card, each looping over card
 * indexes 0 to ConnectedCardNum-1. Starting turns timer1 off and the 10 ms timer2 on, which pulls
 * readings from each card and adds the returned counts to per-card totals in the DAQ1 to DAQ5
 * labels. Stopping swaps the timers back, so the card count is frozen while sampling runs, and no
 * handler checks which button ran before it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Count of connected clients last reported by timer1_Tick; it stays zero until the first
        /// successful poll, so all three buttons do nothing before then.
        /// </summary>
        private int ConnectedCardNum;
        /// <summary>
        /// Running sample totals for card indexes 0 to 4 only; cards at index 5 or above are still
        /// called in every loop but have no counter or label.
        /// </summary>
        private int DAQ1SampleNum;
        private int DAQ2SampleNum;
        private int DAQ3SampleNum;
        private int DAQ4SampleNum;
        private int DAQ5SampleNum;
       
        /// <summary>
        /// timer1 starts polling at once, while timer2 stays off until button1_Click enables it;
        /// every DAQ label begins in a disconnected state.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            timer1.Interval = 1000;
            timer1.Enabled = true;
            timer2.Interval = 10;
            timer2.Enabled = false;
            ConnectedCardNum = 0;
            DAQ1SampleNum = 0;
            DAQ2SampleNum = 0;
            DAQ3SampleNum = 0;
            DAQ4SampleNum = 0;
            DAQ5SampleNum = 0;
            label1.Text = "已连接卡（0）传输速度：0字节每秒";
            DAQ1.Text = "DAQ1 disconnected!";
            DAQ2.Text = "DAQ2 disconnected!";
            DAQ3.Text = "DAQ3 disconnected!";
            DAQ4.Text = "DAQ4 disconnected!";
            DAQ5.Text = "DAQ5 disconnected!";
            label2.Text = "";
            // Opens the TCP server on port 8234 whose connected clients timer1_Tick counts as
            // cards; the first tick needs the message loop, so it comes only after this
            // constructor returns.
            Server_TCPOpen(8234);
        }
        /// <summary>
        /// Every import uses the Cdecl convention, which must match the native exports or the stack
        /// is left unbalanced after each call; the mci argument is the card index used throughout
        /// this form.
        /// </summary>
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Set_SystemMode(int mci, int modelval, int samplemethod, int sdfilefmt);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Initialize(int mci, double refvol, int bitmode, int sr, int volrg15, int volrg26, int volrg37, int volrg48);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_Initialize_2(int mci, double refvol, int bitmode, int sr, int npoints, int timeinval, int[] volrg);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_StartSampling(int mci);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_StartSampling_NPoints(int mci, int Npointsnums);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int VK70xNMC_StopSampling(int mci);

        /// <summary>
        /// Array arguments are passed as buffers for the native call to write into, with rsamplenum
        /// giving the number of samples requested.
        /// </summary>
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
        public static extern int Server_TCPClose(int portnumber);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_TCPOpen(int portnumber);

        /// <summary>
        /// Parameters passed by ref receive values written back by the native call, as timer1_Tick
        /// relies on for cnum and totalbytesnum.
        /// </summary>
        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Get_ServerPort(ref int iport);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Bind_ConnectedClient(int tflag);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Get_ConnectedClientNumbers(ref int cnum);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Get_ConnectedClientHandle(int mci, ref int ihadble,byte[] ipadr);

        [DllImport("VK70xNMC_DAQ2.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Server_Get_RxTotoalBytes(ref int totalbytesnum, int clrflag);

        /// <summary>
        /// Initializes each connected card in index order with identical settings, resetting its
        /// counter and label as it succeeds.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (ConnectedCardNum > 0)
            {
                label2.Text = "Start to Setup!";
                // Both timers go off and neither is turned back on here, so the card count stays
                // fixed until button2_Click re-enables timer1.
                timer1.Enabled = false;
                timer2.Enabled = false;
                for (int i = 0; i < ConnectedCardNum; i++)
                {
                    // Every card gets refvol 4.0, bitmode 24, sr 1000 and 0 for all four volrg
                    // arguments; a negative return counts as failure.
                    int res = VK70xNMC_Initialize(i, 4.0, 24, 1000, 0, 0, 0, 0);
                    if (res >= 0)
                        label2.Text = "DQA[" + String.Format("{0:00}", i) + "] Initialize successfully!";
                    else
                    {
                        label2.Text = "DQA[" + String.Format("{0:00}", i) + "] Initialize Failed!";
                        // The first failure ends the loop, so later cards are not initialized and
                        // label2 keeps the failure message.
                        break;
                    }
                    // Resets the counter and label of the card just handled; indexes above 4 match
                    // no branch and change nothing.
                    if (i == 0)
                    {
                        DAQ1SampleNum = 0;
                        DAQ1.Text = "DAQ1:" + String.Format("{0}", DAQ1SampleNum);
                    }
                    else if (i == 1)
                    {
                        DAQ2SampleNum = 0;
                        DAQ2.Text = "DAQ2:" + String.Format("{0}", DAQ2SampleNum);
                    }
                    else if (i == 2)
                    {
                        DAQ3SampleNum = 0;
                        DAQ3.Text = "DAQ3:" + String.Format("{0}", DAQ3SampleNum);
                    }
                    else if (i == 3)
                    {
                        DAQ4SampleNum = 0;
                        DAQ4.Text = "DAQ4:" + String.Format("{0}", DAQ4SampleNum);
                    }
                    else if (i == 4)
                    {
                        DAQ5SampleNum = 0;
                        DAQ5.Text = "DAQ5:" + String.Format("{0}", DAQ5SampleNum);
                    }
                    // Pauses the UI thread about 1 ms per card, so five cards add roughly 5 ms
                    // before the form responds again.
                    System.Threading.Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Starts sampling on each card with the same loop shape as button3_Click, zeroing each
        /// started card's total so counts run from this start.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (ConnectedCardNum > 0)
            {
                label2.Text = "Start to Setup!";
                timer1.Enabled = false;
                timer2.Enabled = false;
                for (int i = 0; i < ConnectedCardNum; i++)
                {
                    int res = VK70xNMC_StartSampling(i);
                    if (res >= 0)
                        label2.Text = "DQA[" + String.Format("{0:00}", i) + "] Start to sampling!!";
                    else
                    {
                        label2.Text = "DQA[" + String.Format("{0:00}", i) + "] Open sampling failed!";
                        // timer2 is still enabled below after a break: with 3 cards and card 1
                        // failing, card 0 is started, card 2 is not, and timer2 still polls all
                        // three.
                        break;
                    }
                    if (i == 0)
                    {
                        DAQ1SampleNum = 0;
                        DAQ1.Text = "DAQ1:" + String.Format("{0}", DAQ1SampleNum);
                    }
                    else if (i == 1)
                    {
                        DAQ2SampleNum = 0;
                        DAQ2.Text = "DAQ2:" + String.Format("{0}", DAQ2SampleNum);
                    }
                    else if (i == 2)
                    {
                        DAQ3SampleNum = 0;
                        DAQ3.Text = "DAQ3:" + String.Format("{0}", DAQ3SampleNum);
                    }
                    else if (i == 3)
                    {
                        DAQ4SampleNum = 0;
                        DAQ4.Text = "DAQ4:" + String.Format("{0}", DAQ4SampleNum);
                    }
                    else if (i == 4)
                    {
                        DAQ5SampleNum = 0;
                        DAQ5.Text = "DAQ5:" + String.Format("{0}", DAQ5SampleNum);
                    }
                    System.Threading.Thread.Sleep(1);
                }
                // Reading begins only after the loop ends, so no tick reads a card while start
                // calls are still being made.
                timer2.Enabled = true;
            }
        }

        /// <summary>
        /// Unlike the other two buttons, a failure does not end this loop: every card gets a stop
        /// call, each DAQ label shows stop either way, and label2 ends with the last card's result.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (ConnectedCardNum > 0)
            {
                for (int i = 0; i < ConnectedCardNum; i++)
                {
                    int res = VK70xNMC_StopSampling(i);
                    if (res >= 0)
                        label2.Text = "DQA[" + String.Format("{0:00}", i) + "] had been stop!";
                    else
                        label2.Text = "DQA[" + String.Format("{0:00}", i) + "] stop sampling failed!";
                    if (i == 0)
                        DAQ1.Text = "DAQ1 stop!";
                    else if (i == 1)
                        DAQ2.Text = "DAQ2 stop!";
                    else if (i == 2)
                        DAQ3.Text = "DAQ3 stop!";
                    else if (i == 3)
                        DAQ4.Text = "DAQ4 stop!";
                    else if (i == 4)
                        DAQ5.Text = "DAQ5 stop!";
                }
                // Reading ends and connection polling resumes, so ConnectedCardNum can change
                // again only once timer2 is off; with a count of zero neither timer is touched.
                timer2.Enabled = false;
                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Runs every 1000 ms while timer1 is on, which is from construction until Start or
        /// Initialize and again after Stop.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            int res;
            int cnum = 0;
            int totalbytesnum = 0;
            res = Server_Get_ConnectedClientNumbers(ref cnum);
            if (res >= 0)
            {
                // ConnectedCardNum changes only here and only on a non-negative return; on failure
                // the previous count is kept.
                ConnectedCardNum = cnum;
                // Passes 1 as clrflag; the label presents the returned total as bytes per second,
                // matching timer1's 1000 ms interval.
                res = Server_Get_RxTotoalBytes(ref totalbytesnum, 1);
                label1.Text = "已连接卡（" + String.Format("{0}", cnum) + "）传输速度：" + String.Format("{0}", totalbytesnum) + "字节每秒";
            }
        }

        /// <summary>
        /// Runs every 10 ms while sampling and tallies how many readings each card returns.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            int res;
            // A new 12000-element buffer is allocated on every tick and shared by all cards in
            // turn; only the returned counts are kept, and the values written into it are dropped
            // when the tick ends.
            double[] pbuffer = new double[12000];
            if (ConnectedCardNum > 0)
            {
                for (int i = 0; i < ConnectedCardNum; i++)
                {
                    // Asks each card for 1000 readings; a positive return is added to that card's
                    // total, so three ticks returning 1000, 1000 and 400 give 2400.
                    res = VK70xNMC_GetFourChannel(i, pbuffer, 1000);
                    if (res > 0)
                    {
                        if (i == 0)
                        {
                            DAQ1SampleNum += res;
                            DAQ1.Text = "DAQ1:" + String.Format("{0}", DAQ1SampleNum);
                        }
                        else if (i == 1)
                        {
                            DAQ2SampleNum += res;
                            DAQ2.Text = "DAQ2:" + String.Format("{0}", DAQ2SampleNum);
                        }
                        else if (i == 2)
                        {
                            DAQ3SampleNum += res;
                            DAQ3.Text = "DAQ3:" + String.Format("{0}", DAQ3SampleNum);
                        }
                        else if (i == 3)
                        {
                            DAQ4SampleNum += res;
                            DAQ4.Text = "DAQ4:" + String.Format("{0}", DAQ4SampleNum);
                        }
                        else if (i == 4)
                        {
                            DAQ5SampleNum += res;
                            DAQ5.Text = "DAQ5:" + String.Format("{0}", DAQ5SampleNum);
                        }
                    }
                    else
                    {
                        // Zero or negative returns leave that card's counter and label unchanged
                        // and move on to the next card.
                        continue;
                    }
                }
            }
        }
    }
}
