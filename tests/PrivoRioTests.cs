/*
 * Exercises the subtitle client through xUnit tests that share process-wide static state in
 * Globalni and the Windows registry, so parallel test runs are turned off for the whole assembly.
 * Configuration tests save a Konfigurace and read it back through a second instance. Other tests
 * call Titulky, Prihlaseni and Sifrovani directly and check what they return. When a call opens a
 * modal dialog, Odpovez runs it while a watcher thread answers the first visible open form, and
 * the test then checks both the dialog title and the call's result.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: Guid("f45141c6-7837-4d92-94a7-74742e16bea9")]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivoRio.Tests
{
    public class PrivoRioTests
    {
        /// <summary>
        /// Spustí volání a na dialog, který otevře, odpoví zadaným výsledkem. Vrací titulek dialogu, null pokud žádný nebyl.
        /// </summary>
        internal static string Odpovez<T>(DialogResult odpoved, Func<T> volani, out T vysledek)
        {
            // Stays null when no visible form appears before the call returns, which is how tests
            // detect that no dialog was shown.
            string titulek = null;
            var konec = false;
            var vlakno = new Thread(() =>
            {
                // The flag is read with Volatile so the watcher sees the write made by the calling
                // thread in the finally block.
                while (!Volatile.Read(ref konec))
                {
                    // Only the first open form is checked, about every 100 ms.
                    var f = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
                    // Waits for a created handle and a visible form, because BeginInvoke needs a
                    // handle.
                    if (f != null && f.IsHandleCreated && f.Visible)
                    {
                        // BeginInvoke runs this on the thread that owns the dialog, and setting
                        // DialogResult closes the modal dialog with that value.
                        f.BeginInvoke((Action)(() => { titulek = f.Text; f.DialogResult = odpoved; }));
                        // At most one dialog is answered per call.
                        return;
                    }
                    Thread.Sleep(100);
                }
            });
            vlakno.Start();
            try { vysledek = volani(); }
            finally { Volatile.Write(ref konec, true); vlakno.Join(); }
            return titulek;
        }

        [Fact]
        public void NastaveniSeZapiseANacte()
        {
            var k = new Konfigurace();
            // Before isLegal is set, a new configuration is expected to refuse to save.
            Assert.False(k.Zapis());

            Globalni.isLegal = true;
            k.settLogin("uzivatel");
            k.settHeslo("heslo");
            k.settPriorita3(7);
            k.settPrehravacMKV("/usr/bin/mpv");
            Assert.True(k.Zapis());

            // A second instance shows the values were stored, not only held in memory.
            var n = new Konfigurace();
            Assert.True(n.Nacteni());
            Assert.Equal("uzivatel", n.getLogin());
            Assert.Equal("heslo", n.getHeslo());
            Assert.Equal(7, n.getPriorita3());
            Assert.Equal("/usr/bin/mpv", n.getPrehravacMKV());
        }

        [Fact]
        public void VychoziPrehravacZRegistru()
        {
            // The command is a quoted player path followed by "%1", and the expected result is the
            // path without quotes.
            Registry.ClassesRoot.CreateSubKey(@".tstmkv\shell\open\command").SetValue("", "\"/usr/bin/mpv\" \"%1\"");
            Registry.ClassesRoot.CreateSubKey(@".tstavi\shell\open\command").SetValue("", "\"/opt/Titulky.exe\" \"%1\"");
            Assert.Equal("/usr/bin/mpv", Titulky.getDefaultPlayerPath(".tstmkv"));
            // A command that points to Titulky.exe is expected to give an empty path.
            Assert.Equal("", Titulky.getDefaultPlayerPath(".tstavi"));
            // The key has no default value, which should also give an empty path.
            Registry.ClassesRoot.CreateSubKey(@".tstbez\shell\open\command");
            Assert.Equal("", Titulky.getDefaultPlayerPath(".tstbez"));
        }

        [Fact]
        public void ChybovyDialogVraciOdpoved()
        {
            DialogResult r;
            Assert.Equal("Chyba stažení titulků", Odpovez(DialogResult.Yes, () => Titulky.DisplayError(Globalni.ERR_NOVETITULKY), out r));
            Assert.Equal(DialogResult.Yes, r);
            Assert.NotNull(Odpovez(DialogResult.Retry, () => Titulky.DisplayError(Globalni.ERR_LIMITSTAZENIIP), out r));
            Assert.Equal(DialogResult.Retry, r);
            // A code string that is not one of the named Globalni constants should still show a
            // dialog.
            Assert.NotNull(Odpovez(DialogResult.Retry, () => Titulky.DisplayError("77"), out r));
            Assert.Equal(DialogResult.Retry, r);
        }

        [Fact]
        public void HledaniBezNazvuNeboLicence()
        {
            var k = new Konfigurace();
            System.Xml.XmlNodeList r;
            Globalni.PosledniVerze = 0;
            Globalni.FilmNazev = "";
            // Without a licence and with an empty name, no dialog is expected and the result is
            // null.
            Assert.Null(Odpovez(DialogResult.OK, () => Titulky.VysledekXML(k), out r));
            Assert.Null(r);

            Globalni.isLegal = true;
            // With a licence but an empty name, a dialog titled "Chyba" appears and the result
            // stays null.
            Assert.Equal("Chyba", Odpovez(DialogResult.OK, () => Titulky.VysledekXML(k), out r));
            Assert.Null(r);
        }

        [Fact]
        public void Md5ABezpecnyNazevSouboru()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Sifrovani.CalculateMD5Hash("abc"));
            Assert.Equal("Film_Name.srt", Titulky.GetSafeFileName("Film/Name.srt"));
        }

        // Následující testy volají server filmsubs, zde jeho náhradu stubs/filmsubs (viz README).

        [Fact]
        public void KontrolaVerze()
        {
            Globalni.PosledniVerze = 0;
            new Konfigurace();
            // Creating a Konfigurace is expected to set PosledniVerze to VERZE.
            Assert.Equal(Globalni.VERZE, Globalni.PosledniVerze);
        }

        [Fact]
        public void KontrolaPrihlaseni()
        {
            // A valid login is expected to return 2 and a wrong password 10.
            Assert.Equal(2, Prihlaseni.CheckLogin("novak", "heslo123"));
            Assert.Equal(10, Prihlaseni.CheckLogin("novak", "spatne"));
        }

        [Fact]
        public void HledaniTitulku()
        {
            var k = new Konfigurace();
            Globalni.isLegal = true;
            Globalni.PosledniVerze = 0;
            Globalni.FilmNazev = "Film.Name.2010";
            Assert.Equal("1001", Titulky.VysledekXML(k)[0].SelectSingleNode("MainId").InnerText);
            Globalni.FilmNazev = "Nic.Takoveho.1999";
            // An unknown title gives an empty node list, not null.
            Assert.Equal(0, Titulky.VysledekXML(k).Count);
        }

        [Fact]
        public void DotazNaNovouVerzi()
        {
            var k = new Konfigurace();
            Globalni.isLegal = true;
            // A PosledniVerze above VERZE triggers the new-version prompt, and answering No still
            // returns the search results.
            Globalni.PosledniVerze = Globalni.VERZE + 0.5;
            Globalni.FilmNazev = "Jiny.Film.2012";
            System.Xml.XmlNodeList r;
            Assert.Equal("Upozornění na novou verzi", Odpovez(DialogResult.No, () => Titulky.VysledekXML(k), out r));
            Assert.Equal("1002", r[0].SelectSingleNode("MainId").InnerText);
        }

        [Fact]
        public void StazeniTitulku()
        {
            Assert.Contains("Příliš žluťoučký kůň úpěl ďábelské ódy.", Titulky.getTitulky(1001, "", Sifrovani.CalculateMD5Hash("")));
            // An id of 0 with empty credentials is expected to return an empty string.
            Assert.Equal("", Titulky.getTitulky(0, "", ""));
        }
    }
}
