/*
 * Runs the console program under mono with TERM set to dumb and captures its standard output. It
 * then starts two stub cards and checks that each card was set up, started and read, and that some
 * speed line reported more than zero bytes per second. Output lines arrive on another thread, so
 * every read of the shared builder is locked. Cards and console are ended before any assertion
 * runs, so the assertions check one final snapshot.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    public class ConsoleProgramTests
    {
        [Fact]
        public void SetsUpStartsAndReadsEachConnectedCard()
        {
            // Started as the README starts it: TERM=dumb mono ConsoleApplication1.exe
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConsoleApplication1.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["TERM"] = "dumb";
            var output = new StringBuilder();
            Process console = Process.Start(start);
            console.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            console.BeginOutputReadLine();
            Process[] cards = new Process[0];
            string text = "";
            try
            {
                // Polls every 50 ms for up to 100 tries, about 5 s; the cards start even if the
                // waiting line never appears.
                for (int i = 0; i < 100 && !text.Contains("Waiting ......"); i++, Thread.Sleep(50))
                    lock (output) text = output.ToString();
                cards = Cards.Start(2);
                // Waits up to 150 polls of 100 ms, about 15 s, for the first read of card 01, the
                // second card.
                for (int i = 0; i < 150 && !text.Contains("DAQ [01] the number of data points is read"); i++, Thread.Sleep(100))
                    lock (output) text = output.ToString();
                Thread.Sleep(1500);
                lock (output) text = output.ToString();
            }
            finally
            {
                // Runs even when polling throws, so no stub or console process is left on port
                // 8234.
                Cards.End(cards.Concat(new[] { console }).ToArray());
            }

            Assert.Contains("Found the connected DAQ device: 02", text);
            foreach (string mci in new[] { "00", "01" })
            {
                Assert.Contains("DQA[" + mci + "] Setup successfully!", text);
                Assert.Contains("DQA[" + mci + "] Start to sampling............", text);
                // With 0*[1-9], a count of 0 fails, while 3 or 10 passes.
                Assert.Matches(@"DAQ \[" + mci + @"\] the number of data points is read: 0*[1-9]", text);
            }
            // Passes if any speed line is positive; int.Parse throws on a value beyond int range.
            Assert.Contains(Regex.Matches(text, @"Speed \[(\d+)\] bytes per second").Cast<Match>(), m => int.Parse(m.Groups[1].Value) > 0);
        }
    }
}
