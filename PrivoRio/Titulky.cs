/*
 * Talks to a subtitle website: checks credentials, searches for subtitles that match a film name
 * and size, downloads one subtitle by its id, and turns server error codes into dialogs.
 * Konfigurace has to be constructed first, because its constructor sets Globalni.isLegal by
 * comparing the calling assembly's Guid attribute with two registered values, and stores the
 * newest published version in Globalni.PosledniVerze. VysledekXML and Zapis do nothing while
 * isLegal is false. User settings are joined with the DELI character, DES-encrypted,
 * Base64-encoded and kept in one registry value, which Nacteni reads back. Shared state lives in
 * the static fields of Globalni, and each new Konfigurace copies them as its defaults.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;

namespace PrivoRio
{
    /// <summary>
    /// Globální proměnné nebo konstanty 
    /// </summary>
    public static class Globalni
    {
        /// <summary>
        /// Compared with PosledniVerze in VysledekXML to decide on the update prompt or exit, and
        /// sent to the server as the Program parameter by getTitulky.
        /// </summary>
        public const double VERZE = 1.003;
        /// <summary>
        /// The codes are strings because DisplayError switches on the raw text of the server
        /// response. Only ERR_NOVETITULKY, ERR_LIMITSTAZENIIP, ERR_LIMITSTAZENIUCET and ERR_ABUSE
        /// have their own dialog; other codes reach the default branch, which shows the code
        /// itself.
        /// </summary>
        public const string ERR_PRIHLASENI = "10";
        public const string ERR_PREMIUM = "20";
        public const string ERR_NOVETITULKY = "30";
        public const string ERR_LIMITSTAZENIIP = "40";
        public const string ERR_LIMITSTAZENIUCET = "50";
        public const string ERR_ABUSE = "60";
        public const string ERR_OSTATNI = "99";
        /// <summary>
        /// Field separator for the stored settings string; a login, password or player path that
        /// contains this character would shift every later field when Nacteni splits it.
        /// </summary>
        public const char DELI = '¥';
        /// <summary>
        /// Adresář, do kterého se stahují titulky.
        /// </summary>
        public static string AdresarTitulky = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Aktuální vybraný jazyk titulků
        /// </summary>
        public static int JazykIndex = 0;      // 0 - vse, 1 - Cech, 2 - Slovak
        /// <summary>
        /// Indexed by JazykIndex, so the order must stay 0 = any, 1 = Czech, 2 = Slovak as the
        /// comment above says.
        /// </summary>
        public static string[] Jazyky = { "nezáleží", "Česky", "Slovensky" };
        /// <summary>
        /// Pokud je false, pak není užití DLL povoleno.
        /// </summary>
        public static bool isLegal = false;
        /// <summary>
        /// GUID zaregistrovaný pro programování - srovná se s pokusem o oficiální užití.
        /// </summary>
        internal static string GUID = "2508d2d5-72f9-46a6-8bdf-7b4ce3e017e4";
        /// <summary>
        /// A second accepted value; the Konfigurace constructor allows a caller whose Guid matches
        /// either GUID or GUID2.
        /// </summary>
        internal static string GUID2 = "0d14ed2d-9e40-4f78-aebd-27327620d7a4";
        internal static string Login = string.Empty;            // uzivatelske jmeno
        internal static string Heslo = ""; // uzivatelske heslo
        /// <summary>
        /// Path relative to HKEY_CURRENT_USER, used both by Zapis and by Nacteni.
        /// </summary>
        internal static string RegistryCesta = @"Software\TorraTia\";
        /// <summary>
        /// Defaults 0 to 4 for the five search priorities; Konfigurace copies them at construction,
        /// and VysledekXML sends them as o1 to o5.
        /// </summary>
        internal static int Priorita1 = 0;                  // nejprve od konkretniho clena - DB ID
        internal static int Priorita2 = 1;                  // nasledne z vlastnich, ktere stahoval (oblibene)
        internal static int Priorita3 = 2;                  // nasledne z top 100
        internal static int Priorita4 = 3;                  // nasledne od Premium clenu
        internal static int Priorita5 = 4;                  // nasledne podle stahovanosti
        internal static int TypUctu;               // 0 - obecny, 1 - VIP, 2 - premium
        /// <summary>
        /// Empty defaults for the player paths, stored as the last two settings fields.
        /// </summary>
        internal static string PrehravacAVI="";
        internal static string PrehravacMKV="";
        /// <summary>
        /// Nejaktualnejsi verze programu. Pokud je <see cref="Globalni.VERZE"/> menší než <see cref="Globalni.PosledniVerze"/> pak je nabídnuto stažení nové verze.
        /// </summary>
        public static double PosledniVerze;
        /// <summary>
        /// Vstupní název filmu, nesmí být prázdný
        /// </summary>
        public static string FilmNazev;
        /// <summary>
        /// Velikost souboru filmu. Hodnota se posílá při hledání.
        /// </summary>
        public static long FilmVelikost;
    }
    /// <summary>
    /// Srovnání verzí
    /// </summary>
    public static class Verzovani
    {
        /// <summary>
        /// Zjistí, zda je dostupna novější verze této rutiny. Verze se načte nyní v konstruktoru <see cref="Konfigurace"/>.
        /// </summary>
        /// <returns>Aktuální verze.</returns>
        public static double AktualizovanaVerze()
        {
            WebClient wc = new WebClient();
            string verze;
            try
            {
                // Only the first semicolon-separated element of the response is treated as the
                // version.
                verze = wc.DownloadString("http://www.filmsubs.example/program/current.ver");      // string obsahujici verzi, pripadne vice prvku oddeleno strednikem
                string vstr = verze.Split(new string[] { ";" }, System.StringSplitOptions.None)[0];
                // The dot is swapped for the current culture's decimal separator, so "1.004"
                // becomes "1,004" on a comma culture before Double.Parse reads it.
                Globalni.PosledniVerze = Double.Parse(vstr.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            }
            catch (Exception)
            {
                // On any failure 0.0 is returned and PosledniVerze keeps its earlier value, which
                // is 0 unless set before; VysledekXML then shows no update prompt.
                return 0.0;
            }
            return Globalni.PosledniVerze;
        }
    }

    public static class Prihlaseni
    {
        /// <summary>
        /// Zkontroluje přihlašovací údaje
        /// </summary>
        /// <param name="login">Login</param>
        /// <param name="heslo">Heslo</param>
        /// <returns>Návratová hodnota ze serveru, -1 pokud ji nelze zjistit.</returns>
        public static int CheckLogin(string login, string heslo)
        {
            // Stays -1 only when the body is empty or whitespace; int.TryParse sets the value to 0
            // when the body is not an integer.
            int originalResult = -1;
            WebRequest myReq = WebRequest.Create("http://www.filmsubs.example/program/login.php?Login=" + Uri.EscapeDataString(login) + "&Password=" + Uri.EscapeDataString(heslo));
            myReq.Method = "GET";

            // Network errors from GetResponse are not caught here and reach the caller.
            using (StreamReader r = new StreamReader(myReq.GetResponse().GetResponseStream()))
            {
                string result = r.ReadToEnd();
                if (!string.IsNullOrWhiteSpace(result))
                {
                    int.TryParse(result, out originalResult);
                }
            }
            return originalResult;
        }
    }

    public static class Sifrovani
    {
        /// <summary>
        /// Fixed 8-byte key and IV, the sizes DES needs. Crypt and Decrypt share them, so a value
        /// written by Zapis can be read back by Nacteni.
        /// </summary>
        private static byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8 };
        private static byte[] iv = { 8, 7, 6, 5, 4, 3, 2, 1 };

        /// <summary>
        /// Encrypt
        /// </summary>
        public static string Crypt(this string text)
        {
            SymmetricAlgorithm algorithm = DES.Create();
            ICryptoTransform transform = algorithm.CreateEncryptor(key, iv);
            // UTF-16 bytes; Decrypt must decode with Encoding.Unicode too, or the text comes back
            // garbled.
            byte[] inputbuffer = Encoding.Unicode.GetBytes(text);
            // TransformFinalBlock pads the final block with the algorithm's default padding, so
            // any text length can be encrypted.
            byte[] outputBuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);
            return Convert.ToBase64String(outputBuffer);
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        public static string Decrypt(this string text)
        {
            SymmetricAlgorithm algorithm = DES.Create();
            ICryptoTransform transform = algorithm.CreateDecryptor(key, iv);
            // Invalid Base64 throws FormatException, and wrong data makes the final block throw
            // CryptographicException; Nacteni catches both.
            byte[] inputbuffer = Convert.FromBase64String(text);
            byte[] outputBuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);
            return Encoding.Unicode.GetString(outputBuffer);
        }

        /// <summary>
        /// Vypocet retezce na MD5
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns every non-ASCII character into '?', so two inputs that differ
            // only in such characters give the same hash.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" writes two lowercase hex digits per byte, so the 16-byte MD5 becomes a
                // 32-character string.
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }


    public class Titulky
    {
        public static Dictionary<int, string> dic = new Dictionary<int, string>();

        /// <summary>
        /// Replaces each character that is not allowed in a file name, e.g. "a:b?.srt" becomes
        /// "a_b_.srt"; a null name throws.
        /// </summary>
        public static string GetSafeFileName(string name, char replace = '_')
        {
            var invalids = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalids.Contains(c) ? replace : c).ToArray());
        }

        /// <summary>
        /// Joins the description with the value of each node the XPath selects, adding a space
        /// after each one, e.g. "Jazyk: " plus nodes "cz" and "sk" gives "Jazyk: cz sk ".
        /// </summary>
        private static string GetStringValues(string description, XPathNavigator navigator, string xpath)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(description);
            XPathNodeIterator nodes = navigator.Select(xpath);
            while (nodes.MoveNext())
            {
                sb.Append(string.Format("{0} ", nodes.Current.Value));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Zjistí výchozí přehrávač pro daný typ souboru
        /// </summary>
        /// <param name="typ">Přípona souboru, např. .avi nebo .mkv</param>
        /// <returns>Vraci cestu k přehrávači nebo prázdný text pokud se nenašel.</returns>
        public static string getDefaultPlayerPath(string typ)
        {
            // registr
            string key = null;
            RegistryKey pRegKey;
            string vratit = "";

            // zjisteni verze systemu
            OperatingSystem os = Environment.OSVersion;

            // On NT 6 and later the per-user UserChoice Progid is read first and resolved through
            // HKEY_CLASSES_ROOT. When that key is absent, HKLM\SOFTWARE\Classes is used instead;
            // older systems read HKEY_CLASSES_ROOT directly.
            if (os.Platform == PlatformID.Win32NT && os.Version.Major >= 6) // Microsoft Windows 7, Vista
            {
                pRegKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\" + typ + @"\UserChoice", false);
                if (pRegKey != null)
                {
                    key = pRegKey.GetValue("Progid")?.ToString();
                    pRegKey = Registry.ClassesRoot.OpenSubKey(key + @"\shell\open\command", false);
                    if (pRegKey != null)
                    {
                        key = pRegKey.GetValue("")?.ToString();
                    }
                }
                else
                {
                    pRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\" + typ + @"\shell\open\command", false);
                    if (pRegKey != null)
                    {
                        key = pRegKey.GetValue("")?.ToString();
                    }
                }
            }
            else
            {
                pRegKey = Registry.ClassesRoot.OpenSubKey(typ + @"\shell\open\command", false);
                if (pRegKey != null)
                {
                    key = pRegKey.GetValue("")?.ToString();
                }
            }

            // A command that contains "Titulky" is rejected, so the result is empty. IndexOf is
            // case-sensitive here.
            if (!string.IsNullOrEmpty(key) && key.IndexOf("Titulky") == -1)
            {
                // Captures the text after the first quote up to the next quote: a command like
                // "C:\P\player.exe" "%1" yields C:\P\player.exe. An unquoted command does not
                // match and the method returns an empty string.
                Match match = Regex.Match(key, "\"([^\"]*)");

                if (match.Success)
                {
                    vratit = match.Groups[1].Value;
                }
            }

            return vratit;
        }

        /// <summary>
        /// Výsledky hledání
        /// </summary>
        public static XmlNodeList VysledekXML(Konfigurace AktualniKonfigurace)
        {
            // Returns null until a Konfigurace constructor has set isLegal.
            if (Globalni.isLegal==false) { return null; }
            if (Globalni.PosledniVerze > Globalni.VERZE)
            {
                if (MessageBox.Show("Ke stažení je novější verze programu. Měli byste navštívit oficální stránky www.filmsubs.example/program a stáhnout si ji." + Environment.NewLine + "Přejete si stáhnout nyní?", "Upozornění na novou verzi", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    Process.Start("http://www.filmsubs.example/program/download/setup.exe");
                }

                // The process exits only when the newest version is more than one whole unit
                // ahead: with VERZE 1.003, a version of 1.9 only prompts, while 2.1 exits.
                if (Globalni.PosledniVerze - 1 > Globalni.VERZE)
                {
                    Environment.Exit(200);
                    return null;
                }
            }

            // The search needs a film name; without one the method shows an error and returns null
            // before any request is made.
            if (string.IsNullOrEmpty(Globalni.FilmNazev))
            {
                MessageBox.Show("Hledaný název filmu není zadán. Přiřaďte filmový soubor nebo zadejte název filmu do vyhledávacích parametrů.", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            string requestUri = "";

            XmlDocument xmlDocument = new XmlDocument();

            try
            {

                // The film name and login are escaped because they go into the query string. The
                // priorities, file size and two-letter culture language are appended as they are.
                requestUri = "http://www.filmsubs.example/program/xmlsearch.php?ARelease=" + Uri.EscapeDataString(Globalni.FilmNazev);
                requestUri += "&o1=" + AktualniKonfigurace.getPriorita1();                    // nejprve od konkretniho clena - DB ID
                requestUri += "&o2=" + AktualniKonfigurace.getPriorita2();                   // nasledne z vlastnich, ktere stahoval (oblibene)
                requestUri += "&o3=" + AktualniKonfigurace.getPriorita3();                   // nasledne z top 100
                requestUri += "&o4=" + AktualniKonfigurace.getPriorita4();                   // nasledne od Premium clenu
                requestUri += "&o5=" + AktualniKonfigurace.getPriorita5();                   // nasledne podle stahovanosti
                requestUri += "&V=" + Globalni.FilmVelikost;
                requestUri += "&J=" + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                requestUri += "&login=" + Uri.EscapeDataString(AktualniKonfigurace.getLogin());

                XmlReaderSettings settings = new XmlReaderSettings();
                // Ignoring the DTD lets a response that declares one load without DTD processing.
                settings.DtdProcessing = DtdProcessing.Ignore;
                using (XmlReader reader = XmlReader.Create(requestUri, settings))
                {
                    xmlDocument.Load(reader);
                }
                XmlNode node = xmlDocument.DocumentElement;
                // Selects the Titulky elements that sit under a Hledani element anywhere in the
                // response; the caller gets an empty list when there are none.
                return node.SelectNodes("//Hledani/Titulky");
            }
            catch (SystemException)
            {
                return null;
            }
        }

        /// <summary>
        /// Stáhne titulky na základě zadaného ID. Vrací odpověď serveru - titulky nebo kód chyby.
        /// </summary>
        /// <param name="MainId">DB ID titulků pro stažení</param>
        /// <returns></returns>
        public static string getTitulky(int MainId, string Login, string MD5heslo)
        {
            // When MainId is zero or negative, no request is sent and an empty string is returned.
            string vratit = "";
            // pokud se jedná o požadavek o stažení, pak proveďte
            if (MainId > 0)
            {
                // The login is escaped with EscapeDataString, while the hash and version use
                // EscapeUriString. VERZE.ToString follows the current culture, so the version may
                // be sent with a comma.
                WebRequest myReq = WebRequest.Create("http://www.filmsubs.example/program/stahnout.php?titulky=" + MainId + "&Login=" + Uri.EscapeDataString(Login) + "&Pass5=" + Uri.EscapeUriString(MD5heslo) + "&Program=" + Uri.EscapeUriString(Globalni.VERZE.ToString()));
                myReq.Method = "GET";

                // The body is decoded as windows-1250 and holds either the subtitle text or an
                // error code for DisplayError.
                using (StreamReader r = new StreamReader(myReq.GetResponse().GetResponseStream(), Encoding.GetEncoding("windows-1250")))
                {
                    vratit = r.ReadToEnd();
                }
            }
            return vratit;
        }

        public static DialogResult DisplayError(string chyba)
        {
            string popis = "Chyba stažení titulků";
            DialogResult vysledek = DialogResult.Cancel;
            // The button set depends on the code: YesNo for new subtitles, RetryCancel for the IP
            // limit and unknown codes, and OKCancel for the account limit and abuse. Callers must
            // read the DialogResult according to the code they passed.
            switch (chyba)
            {
                case Globalni.ERR_NOVETITULKY:
                    vysledek = MessageBox.Show("Požadované titulky jsou nově uloženy. V tomto případě je nutné vaše přihlášení, aby bylo možné stažení titulků zapsat k vašemu účtu." + System.Environment.NewLine + "Chcete se přihlásit nyní?", popis, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    break;
                case Globalni.ERR_LIMITSTAZENIIP:
                    vysledek = MessageBox.Show("Byl dosažen limit stažených titulků pro tuto hodinu. Limity pro standardní účty nebo pro nepřihlášené uživatele se vyhodnocují dle IP adresy, která může být pochopitelně i sdílená s více uživateli. V případě prémiových účtů je limit vyšší a je vyhrazen pouze pro váš účet.", popis, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
                    break;
                case Globalni.ERR_LIMITSTAZENIUCET:
                    vysledek = MessageBox.Show("Byl dosažen limit stažených titulků pro tuto hodinu. Vyčkejte prosím a stažení pak opakujte. Můžete také navštívit přímo stránky www.filmsubs.example, kde jsou limity nastaveny odlišně." + System.Environment.NewLine + "Chcete otevřít stránku s titulky?", popis, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    break;
                case Globalni.ERR_ABUSE:
                    vysledek = MessageBox.Show("Požadované titulky bohužel není možné stáhnout z důvodu kolize autorských práv. Na stránkách www.filmsubs.example jsou uvedeny detailnější informace." + System.Environment.NewLine + "Chcete otevřít stránku s detaily titulků?", popis, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    break;
                default:
                    vysledek = MessageBox.Show("Vznikla chyba při stahování titulků." + System.Environment.NewLine + chyba, popis, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
                    break;
            }
            return vysledek;
        }
    }


    public class Konfigurace
    {
        /// <summary>
        /// Field initializers copy the current Globalni values when each instance is created; later
        /// changes to Globalni do not reach existing instances.
        /// </summary>
        private string Login = Globalni.Login;            // uzivatelske jmeno
        private string Heslo = Globalni.Heslo;            // uzivatelske heslo
        private string Settings = string.Empty;
        // Statistika
        private int Priorita1 = Globalni.Priorita1;                  // nejprve od konkretniho clena - DB ID
        private int Priorita2 = Globalni.Priorita2;                  // nasledne z vlastnich, ktere stahoval (oblibene)
        private int Priorita3 = Globalni.Priorita3;                  // nasledne z top 100
        private int Priorita4 = Globalni.Priorita4;                  // nasledne od Premium clenu
        private int Priorita5 = Globalni.Priorita5;                  // nasledne podle stahovanosti
        private string PrehravacAVI = Globalni.PrehravacAVI;
        private string PrehravacMKV = Globalni.PrehravacMKV;

        public Konfigurace()
        {
            // Frame 1 is the method that called this constructor, so it is the calling assembly's
            // Guid that is checked, not this one's.
            StackTrace sta = new StackTrace(); // http://msdn.microsoft.com/en-us/library/system.diagnostics.stacktrace.aspx
			Assembly ass = sta.GetFrame(1).GetMethod().Module.Assembly;  // pristup k samotne rutine
            // Indexing [0] throws when the calling assembly has no GuidAttribute, and then
            // construction fails.
            GuidAttribute attribute = (GuidAttribute)ass.GetCustomAttributes(typeof(GuidAttribute), true)[0];
            Globalni.isLegal = (attribute.Value == Globalni.GUID)||(attribute.Value == Globalni.GUID2);
            // Blocks on a network request each time an instance is made. The result lands in
            // Globalni.PosledniVerze, and the return value is ignored.
            Verzovani.AktualizovanaVerze();
        }

        /// <summary>
        /// Zapíše nastavení do registru
        /// </summary>
        public bool Zapis()
        {
            if (Globalni.isLegal == false)
                return false;
            // CreateSubKey opens the key, or creates it when it is missing, so the first save also
            // works.
            RegistryKey pRegKey = Registry.CurrentUser.CreateSubKey(Globalni.RegistryCesta);
            // Nine fields in a fixed order; Nacteni reads them back by the indexes 0 to 8, so both
            // methods must change together.
            Settings = Login + Globalni.DELI + Heslo +
                    Globalni.DELI + Priorita1.ToString() +
                Globalni.DELI + Priorita2.ToString() +
                Globalni.DELI + Priorita3.ToString() +
                Globalni.DELI + Priorita4.ToString() +
                Globalni.DELI + Priorita5.ToString() +
                Globalni.DELI + PrehravacAVI +
                Globalni.DELI + PrehravacMKV;
            // Stored as Base64 text of the DES-encrypted UTF-16 bytes.
            pRegKey.SetValue("Settings", Settings.Crypt());

            return true;
        }

        public string getLogin() { return Login; }

        public string getHeslo() { return Heslo; }

        public int getPriorita1() { return Priorita1; }

        public int getPriorita2() { return Priorita2; }

        public int getPriorita3() { return Priorita3; }

        public int getPriorita4() { return Priorita4; }

        public int getPriorita5() { return Priorita5; }

        public string getPrehravacAVI() { return PrehravacAVI; }

        public string getPrehravacMKV() { return PrehravacMKV; }

        /// <summary>
        /// Setters change only this instance; Zapis must be called to keep the values in the
        /// registry.
        /// </summary>
        public void settLogin(string x) { Login = x; }

        public void settHeslo(string x) { Heslo = x; }

        public void settPriorita1(int x) { Priorita1 = x; }

        public void settPriorita2(int x) { Priorita2 = x; }

        public void settPriorita3(int x) { Priorita3 = x; }

        public void settPriorita4(int x) { Priorita4 = x; }

        public void settPriorita5(int x) { Priorita5 = x; }

        public void settPrehravacAVI(string x) { PrehravacAVI = x; }

        public void settPrehravacMKV(string x) { PrehravacMKV = x; }

        public bool Nacteni()
        {
            try
            {
                RegistryKey pRegKey = Registry.CurrentUser.OpenSubKey(Globalni.RegistryCesta);
                if (pRegKey != null)
                {
                    // When the value is missing, the cast gives null and Decrypt throws; the catch
                    // then makes the method return false.
                    Settings = (string)pRegKey.GetValue("Settings");
                    Settings = Settings.Decrypt();
                    string[] nastaveni = Settings.Split(Globalni.DELI);
                    // When the string has more than one field but fewer than nine, the earlier
                    // fields are assigned before an IndexOutOfRangeException. That is caught, so
                    // the method returns false with the instance partly updated.
                    if (nastaveni.Length > 1)
                    {
                        Login = nastaveni[0];
                        Heslo = nastaveni[1];
                        // Convert.ToInt16 throws for text that is not a number or lies outside the
                        // Int16 range; such an error is caught and the method returns false.
                        Priorita1 = Convert.ToInt16(nastaveni[2]);
                        Priorita2 = Convert.ToInt16(nastaveni[3]);
                        Priorita3 = Convert.ToInt16(nastaveni[4]);
                        Priorita4 = Convert.ToInt16(nastaveni[5]);
                        Priorita5 = Convert.ToInt16(nastaveni[6]);
                        PrehravacAVI = nastaveni[7];
                        PrehravacMKV = nastaveni[8];
                    }
                    // Also returns true when the split gives only one field, in which case no
                    // setting was changed.
                    return true;
                }
            }
            catch (Exception)
            {
                // není nastaveno nebo je problém
            }
            // Reached when the registry key is missing or any step above threw.
            return false;
        }
    }
}
