/*
 * Downloads a subtitle file for a movie given on the command line and can then start a player on
 * that movie. Main reads the file path and an optional mode, loads settings through Konfigurace,
 * stores the movie name and size in Globalni, asks Titulky for search results, and fetches
 * subtitle text for the first result's MainId. The text is saved beside the movie as an .srt file.
 * Every failure goes through AddError into the shared chyby string, which decides at the end
 * whether to print errors or report success and minimize the console.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Threading;
using System.Runtime.InteropServices;
using PrivoRio;

[assembly: Guid("21018893-521c-448a-957b-766d7290d07d")]

namespace TorraTiaUtil
{
    class Program
    {
        /// <summary>
        /// Show-window command values for the user32 ShowWindow call that Minimalizace makes.
        /// </summary>
        const int SW_MINIMIZE = 6;
        const int SW_MAXIMIZE = 3;
        const int SW_RESTORE = 9; // returns a minimized window back to its previous position and size

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Accumulated error messages separated by newlines; empty means nothing has failed yet,
        /// and each later stage checks it before going on.
        /// </summary>
        internal static string chyby = "";

        static void Main(string[] args)
        {
            string sFilePath = "";
            string sMode = "";
            string sNazev = "";
            int MainId = 0;
            string s = "ENCRYPTED_SECRET_PLACEHOLDER";
            var sAdresar = "";
            string sPouzePripona = ".mkv";
            var sPrehravacAVI = "";
            var sPrehravacMKV = "";
            
            if (args.Length > 0)
            {
                sFilePath = args[0];
                // The second argument is optional; when it is missing the index throws, the mode
                // falls back to empty, and no player is started.
                try { sMode = args[1]; } catch (Exception) { sMode = ""; }
                try
                {
                    // For example "C:\Films\Movie.avi" gives the folder "C:\Films", the name
                    // "Movie" and the extension ".avi", which replaces the .mkv default.
                    sAdresar = Path.GetDirectoryName(sFilePath);
                    sNazev = Path.GetFileNameWithoutExtension(sFilePath);
                    sPouzePripona = Path.GetExtension(sFilePath);
                    Console.WriteLine("Hledá se: " + sNazev);
                }
                catch (Exception)
                {
                    AddError("Nelze nalézt vstupní soubor s filmem.");
                }
            }
            else
            {
                AddError("Nezadaný vstupní film.");
            }

            // An empty name means no argument was given or parsing failed, so settings and the
            // search are skipped.
            if (sNazev != "")
            {

                var k = new Konfigurace();
                k.Nacteni();

                sPrehravacAVI = k.getPrehravacAVI();
                sPrehravacMKV = k.getPrehravacMKV();

                Globalni.FilmNazev = sNazev;
                try
                {
                    var fi = new System.IO.FileInfo(sFilePath);
                    Globalni.FilmVelikost = fi.Length;
                }
                catch (Exception)
                {
                    AddError("Chyba při práci se vstupním filmovým souborem.");
                }

                // A failure reading the file size skips the search entirely.
                if (chyby == "")
                {
                    XmlNodeList vysledek = Titulky.VysledekXML(k);


                    // Only the first result node is used, and its MainId element must parse as an
                    // int; otherwise this counts the same as no results.
                    if (vysledek != null && vysledek.Count > 0 && int.TryParse(vysledek[0].SelectSingleNode("MainId").InnerText, out MainId))
                    {
                        // The password value sent is the MD5 hash of the decrypted s followed by
                        // the configured password.
                        var subText = Titulky.getTitulky(MainId, k.getLogin(), Sifrovani.CalculateMD5Hash(Sifrovani.Decrypt(s) + k.getHeslo()));
                        // A reply shorter than 100 characters is handled as an error code or
                        // message rather than as subtitle text.
                        if (subText.Length < 100)
                        {
                            ChybyStazeni(subText, MainId);
                        }
                        else
                        {
                            var fileName = Titulky.GetSafeFileName(sNazev, '_') + ".srt";

                            try
                            {
                                // A null folder becomes empty, so the file lands in the working
                                // directory; false overwrites any existing file of that name.
                                using (StreamWriter sw = new StreamWriter(Path.Combine(sAdresar ?? "", fileName), false, Encoding.GetEncoding("windows-1250")))
                                {
                                    sw.Write(subText);
                                    sw.Close();
                                }
                            }
                            catch (Exception)
                            {
                                AddError("Chyba při ukládání titulků " + MainId.ToString() + ".");
                            }
                        }

                    }
                    else
                    {
                        AddError("Nebyly nalezeny žádné titulky");
                    }


                }
            }
            if (chyby == "")
            {
                Console.WriteLine("Byly staženy titulky z www.titulky.com/titulky-" + MainId.ToString() + ".htm");
                if (sMode == "play")
                {
                    // The extension is compared case-insensitively: ".MKV" picks the MKV player,
                    // and any other extension picks the AVI player.
                    string soubor = sPouzePripona.ToLower() == ".mkv" ? sPrehravacMKV : sPrehravacAVI;
                    if(!string.IsNullOrWhiteSpace(soubor))
                    {
                        var p = new ProcessStartInfo();
                        p.FileName = soubor;

                        // The path is quoted so that spaces in it stay part of one argument.
                        p.Arguments = "\"" + sFilePath + "\"";
                        Process.Start(p);
                        Minimalizace();
                    } 
                    else
                    {
                        Console.WriteLine("Nepodařilo se spustit přehrávač. Byl zvolen v nastavení programu?");
                    }                
                }
                else
                {
                    Minimalizace();
                }
            }
            else
            {
                Console.WriteLine(chyby);
            }
            // Waits for a key so the messages stay readable even after the window is minimized.
            Console.ReadKey();

        }

        /// <summary>
        /// A newline goes in only when chyby already holds text, so the first message has no
        /// leading separator.
        /// </summary>
        static void AddError(string chyba)
        {
            if(!string.IsNullOrWhiteSpace(chyby))
            {
                chyby += Environment.NewLine;
            }
            chyby += chyba;
        }

        /// <summary>
        /// Takes this process's main window handle, waits two seconds, then minimizes that window.
        /// </summary>
        static void Minimalizace()
        {
            IntPtr hWnd = Process.GetCurrentProcess().MainWindowHandle;

            Thread.Sleep(2 * 1000);
            ShowWindow(hWnd, SW_MINIMIZE);

        }

        /// <summary>
        /// Maps the known Globalni error codes to Czech explanations, two of which point to the
        /// subtitle's page by MainId; any other reply is shown under a generic message followed by
        /// the raw text. AddError then makes chyby non-empty, so the success branch is skipped.
        /// </summary>
        static void ChybyStazeni(string chyba,int MainId)
        {
            string strChyba = "";

            switch(chyba)
            {
                case Globalni.ERR_NOVETITULKY:
                strChyba="Požadované titulky jsou nově uloženy. V tomto případě je nutné vaše přihlášení, aby bylo možné stažení titulků zapsat k vašemu účtu.";
                break;
                case Globalni.ERR_LIMITSTAZENIIP:
                strChyba="Byl dosažen limit stažených titulků pro tuto hodinu. Limity pro standardní účty nebo pro nepřihlášené uživatele se vyhodnocují dle IP adresy, která může být pochopitelně i sdílená s více uživateli. V případě prémiových účtů je limit vyšší a je vyhrazen pouze pro váš účet.";
                break;
                case Globalni.ERR_LIMITSTAZENIUCET:
                strChyba="Byl dosažen limit stažených titulků pro tuto hodinu. Vyčkejte prosím a stažení pak opakujte. Můžete také navštívit přímo stránky www.titulky.com/titulky-" + MainId.ToString() + ".htm, kde jsou limity nastaveny odlišně.";
                    break;
                case Globalni.ERR_ABUSE:
                strChyba="Požadované titulky bohužel není možné stáhnout z důvodu kolize autorských práv. Na stránkách www.titulky.com/titulky-" + MainId.ToString() + ".htm jsou uvedeny detailnější informace.";
                    break;
                default:
                strChyba="Vznikla chyba při stahování titulků."+Environment.NewLine+chyba;
                    break;
            }

            AddError(strChyba);
        }
    }
}
