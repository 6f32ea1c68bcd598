/*
 * Runs the built TorraTiaUtil.exe under mono as a child process and checks its console output when
 * the film argument is missing, valid or points to no file.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace TorraTiaUtil.Tests
{
    public class ProgramTests
    {
        static string Spust(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TorraTiaUtil.exe");
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(psi))
            {
                // Closing stdin means the child reads end of input instead of waiting for input.
                p.StandardInput.Close();
                // Stdout is read to the end before WaitForExit, so a full pipe cannot block the
                // child.
                var vystup = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // A nonzero exit code fails the test, with stderr as the message.
                Assert.True(p.ExitCode == 0, p.StandardError.ReadToEnd());
                return vystup;
            }
        }

        [Fact]
        public void KonciVlastnimiZpravami()
        {
            Assert.Contains("Nezadaný vstupní film.", Spust());

            var film = Path.Combine(Path.GetTempPath(), "Film.Name.2010.mkv");
            File.WriteAllText(film, "film");
            // The searched title is the file name without its extension, and lines end with "\n".
            Assert.Equal("Hledá se: Film.Name.2010\nNebyly nalezeny žádné titulky\n", Spust("\"" + film + "\""));

            Assert.Contains("Chyba při práci se vstupním filmovým souborem.", Spust("\"" + film + ".neni\""));
        }
    }
}
