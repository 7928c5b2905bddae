/*
 * Runs RenvaTec.exe under mono in a fresh temporary folder for each sale and checks which result
 * file it leaves: aut.ini on acceptance, or blad.ini with the reason on rejection or on missing
 * configuration. RunSale prepares the folder, plants a stale result, sets the terminal status and
 * delay variables when given, and waits for the program to close by itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built RenvaTec.exe as its Program starts it, in a folder of its own that holds
    /// C:\TaltavioPinPad\ECRConf.ini as a plain file name (Mono on Linux, no MONO_IOMAP).
    /// </summary>
    public class RenvaTecTests
    {
        /// <summary>
        /// Two levels above the test assembly's folder: for an assembly in R/a/b, Root is R, which
        /// must hold 002_RenvaTec.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(RenvaTecTests).Assembly.Location), "..", ".."));
        /// <summary>
        /// Used whole as one file name on Linux, backslashes included.
        /// </summary>
        const string Ini = "C:\\TaltavioPinPad\\ECRConf.ini";
        const string Aut = "C:\\TaltavioPinPad\\aut.ini";
        const string Blad = "C:\\TaltavioPinPad\\blad.ini";

        static string RunSale(bool withIni, string status, string delay = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "renvatec-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            if (withIni) File.Copy(Path.Combine(Root, "002_RenvaTec", "ECRConf.ini"), Path.Combine(folder, Ini));
            // A result left from an earlier run must not stand for this one.
            File.WriteAllText(Path.Combine(folder, withIni && status == null ? Blad : Aut), "earlier run");
            // The executable path is quoted so a space in Root stays within one argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "002_RenvaTec", "bin", "RenvaTec.exe") + "\"")
            {
                WorkingDirectory = folder,
                UseShellExecute = false
            };
            if (status != null) start.EnvironmentVariables["POSBRIDGE_TRX_STATUS"] = status;
            if (delay != null) start.EnvironmentVariables["POSBRIDGE_DELAY"] = delay;
            using (Process program = Process.Start(start))
            {
                // Waits up to 60 seconds, and kills a hung process before the assertion so it does
                // not outlive the test.
                bool closed = program.WaitForExit(60000);
                if (!closed) program.Kill();
                Assert.True(closed, "the program did not close itself");
            }
            // The folder is left in place so the caller can read the result files.
            return folder;
        }

        // Delay "0": the terminal ends the sale within the PayAppSell call.
        [Theory]
        [InlineData(null)]
        [InlineData("0")]
        public void Sale_is_accepted_and_leaves_aut_ini(string delay)
        {
            string folder = RunSale(true, null, delay);
            Assert.Contains("Akceptacja", File.ReadAllText(Path.Combine(folder, Aut)));
            // RunSale planted blad.ini for this case, so this passes only if the program removed
            // it.
            Assert.False(File.Exists(Path.Combine(folder, Blad)));
        }

        [Theory]
        [InlineData("25", "Wygasła ważność karty")]
        [InlineData("16", "REJECTED_BY_HOST")]
        public void Rejected_sale_leaves_blad_ini_with_the_reason(string status, string reason)
        {
            string folder = RunSale(true, status);
            Assert.Contains(reason, File.ReadAllText(Path.Combine(folder, Blad)));
            // aut.ini was planted by RunSale, so its absence shows the program removed the stale
            // result.
            Assert.False(File.Exists(Path.Combine(folder, Aut)));
        }

        [Fact]
        public void Without_ECRConf_ini_the_initialization_problem_goes_to_blad_ini()
        {
            string folder = RunSale(false, null);
            Assert.Contains("Nastąpił problem z inicjalizacją transakcji", File.ReadAllText(Path.Combine(folder, Blad)));
            Assert.False(File.Exists(Path.Combine(folder, Aut)));
        }
    }
}
