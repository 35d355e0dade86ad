using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The window and the console program both listen on port 8234: no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts stubs/daq_device cards, which connect to 127.0.0.1:8234, and ends them by their ids.
    static class Cards
    {
        public static readonly string Stubs = FindStubs(AppDomain.CurrentDomain.BaseDirectory);

        /// <summary>
        /// Walks up parent directories until stubs/daq_device is found. If none has it,
        /// GetDirectoryName eventually returns null and the next Path.Combine throws.
        /// </summary>
        static string FindStubs(string dir)
        {
            while (!File.Exists(Path.Combine(dir, "stubs", "daq_device")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(dir, "stubs");
        }

        public static Process[] Start(int count)
        {
            return Enumerable.Range(0, count)
                .Select(i => Process.Start(new ProcessStartInfo(Path.Combine(Stubs, "daq_device")) { UseShellExecute = false }))
                .ToArray();
        }

        /// <summary>
        /// Already exited processes are skipped. WaitForExit ensures the card is gone before the
        /// caller goes on.
        /// </summary>
        public static void End(params Process[] processes)
        {
            foreach (Process p in processes)
                if (!p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit();
                }
        }
    }
}
