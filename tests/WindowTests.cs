/*
 * Drives Form1 through reflection, reading its private labels and clicking its private buttons,
 * while stub cards connect to the form's listener on port 8234. Each test gets a fresh form, shown
 * in the constructor and torn down in Dispose, which ends the test's cards, disposes the form and
 * closes the server on that port. Pump runs the message loop so the form's timers tick, and stops
 * once a condition holds or ten seconds pass.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

namespace Tests
{
    // Form1 as Program creates it, shown under Xvfb; its timers tick while Pump runs the message loop.
    public class WindowTests : IDisposable
    {
        readonly Form1 form = new Form1();
        Process[] cards = new Process[0];

        public WindowTests()
        {
            form.Show();
        }

        public void Dispose()
        {
            Cards.End(cards);
            form.Dispose();
            // Closes the server on 8234 so the next test's form can listen there.
            Form1.Server_TCPClose(8234);
        }

        T Field<T>(string name)
        {
            // Throws NullReferenceException if Form1 has no private instance field of that name,
            // and InvalidCastException if its type is not T.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        string Text(string label)
        {
            return Field<Label>(label).Text;
        }

        void Click(string button)
        {
            Field<Button>(button).PerformClick();
        }

        int Count(string daq)
        {
            // Reads "DAQ1:42" as 42; other text such as "DAQ1 stop!" gives -1, so waits for a
            // count above zero keep waiting until counting begins.
            Match m = Regex.Match(Text(daq), daq + @":(\d+)$");
            return m.Success ? int.Parse(m.Groups[1].Value) : -1;
        }

        bool Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Checks once more after the loop, so a condition met at the deadline still counts;
            // false means ten seconds passed.
            return done();
        }

        void ConnectTwoCards()
        {
            cards = Cards.Start(2);
            // The label text is the failure message, so a timeout shows what the form displayed
            // instead.
            Assert.True(Pump(() => Text("label1").StartsWith("已连接卡（2）")), Text("label1"));
        }

        [Fact]
        public void MonitorShowsConnectedCardsAndBytesPerSecond()
        {
            ConnectTwoCards();
            // Starts sampling through Form1's static call for cards 0 and 1 without the buttons;
            // the test expects 0 from each.
            Assert.Equal(0, Form1.VK70xNMC_StartSampling(0));
            Assert.Equal(0, Form1.VK70xNMC_StartSampling(1));
            // The speed must be a positive whole number with no leading zero.
            Assert.True(Pump(() => Regex.IsMatch(Text("label1"), "^已连接卡（2）传输速度：[1-9][0-9]*字节每秒$")), Text("label1"));
        }

        [Fact]
        public void InitializeSetsUpEachConnectedCard()
        {
            ConnectTwoCards();
            Click("button3");
            // label2 holds the message for card 01, the last one set up; DAQ3 has no card behind
            // it.
            Assert.Equal("DQA[01] Initialize successfully!", Text("label2"));
            Assert.Equal("DAQ1:0", Text("DAQ1"));
            Assert.Equal("DAQ2:0", Text("DAQ2"));
            Assert.Equal("DAQ3 disconnected!", Text("DAQ3"));
        }

        [Fact]
        public void StartSamplesAndCountsThePointsOfEachCard()
        {
            ConnectTwoCards();
            Click("button1");
            Assert.Equal("DQA[01] Start to sampling!!", Text("label2"));
            Assert.True(Pump(() => Count("DAQ1") > 0 && Count("DAQ2") > 0), Text("DAQ1") + " " + Text("DAQ2"));
            int first = Count("DAQ1"), second = Count("DAQ2");
            // A second wait for both counts to pass the first readings shows that counting keeps
            // going.
            Assert.True(Pump(() => Count("DAQ1") > first && Count("DAQ2") > second), Text("DAQ1") + " " + Text("DAQ2"));
        }

        [Fact]
        public void StopEndsSamplingOnEachCard()
        {
            ConnectTwoCards();
            Click("button1");
            Assert.True(Pump(() => Count("DAQ2") > 0));
            Click("button2");
            Assert.Equal("DAQ1 stop!", Text("DAQ1"));
            Assert.Equal("DAQ2 stop!", Text("DAQ2"));
            Assert.Equal("DQA[01] had been stop!", Text("label2"));
            Assert.False(Field<System.Windows.Forms.Timer>("timer2").Enabled);
            int bytes = 0;
            Thread.Sleep(200);
            // The test expects card 1's received-byte count, read again 300 ms later, to be 0 once
            // sampling has stopped.
            Form1.Server_Get_RxTotoalBytes(ref bytes, 1);
            Thread.Sleep(300);
            Form1.Server_Get_RxTotoalBytes(ref bytes, 1);
            Assert.Equal(0, bytes);
            Cards.End(cards[1]);
            // Ending the second card must bring the count down to one on later timer ticks.
            Assert.True(Pump(() => Text("label1").StartsWith("已连接卡（1）")), Text("label1"));
        }

        [Fact]
        public void ButtonsChangeNoLabelWithNoCardConnected()
        {
            var watch = Stopwatch.StartNew();
            // Lets the timers tick for 1.2 s with no card, so the labels settle before the
            // snapshot.
            Pump(() => watch.ElapsedMilliseconds > 1200);
            string[] labels = { "label1", "label2", "DAQ1", "DAQ2", "DAQ3", "DAQ4", "DAQ5" };
            string[] before = labels.Select(Text).ToArray();
            Click("button3");
            Click("button1");
            Click("button2");
            // Initialize, Start and Stop must leave every label unchanged.
            Assert.Equal(before, labels.Select(Text).ToArray());
        }

        [Fact]
        public void InitializeFailsForACardGoneSinceTheLastTick()
        {
            ConnectTwoCards();
            Cards.End(cards[1]);
            // Waits without Pump, so that timer1 does not tick and ConnectedCardNum stays at 2.
            int cnum = 2;
            // Polls the server every 10 ms, for about 2 s at most, until it reports one client;
            // Initialize then still works from the form's count of 2.
            for (int i = 0; i < 200 && cnum != 1; i++, Thread.Sleep(10))
                Form1.Server_Get_ConnectedClientNumbers(ref cnum);
            Click("button3");
            // Setting up card 01 fails, while card 00 still shows a count of 0.
            Assert.Equal("DQA[01] Initialize Failed!", Text("label2"));
            Assert.Equal("DAQ1:0", Text("DAQ1"));
            Assert.Equal("DAQ2 disconnected!", Text("DAQ2"));
        }
    }
}
