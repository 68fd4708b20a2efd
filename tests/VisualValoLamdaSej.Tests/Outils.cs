/*
 * Shared test helpers and the server fixture. Outils builds fresh folders, zip archives and
 * fixed-width PMSI lines, and reaches private members by reflection. ServeursFactices starts one
 * Python server process for the serveurs collection and waits until its port accepts connections.
 * It then writes the client configuration and the in-memory valuation URL that point to that
 * process. Parallel runs are disabled because all of this is shared.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

// Les tests partagent la configuration du client ePMSI, les réglages et les membres statiques de Moteur.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VisualValoLamdaSej.Tests
{
    /// <summary>Aides des tests : dossiers, archives, lignes des fichiers PMSI et accès à la fenêtre.</summary>
    static class Outils
    {
        public static string NouveauDossier()
        {
            // The GUID suffix keeps each call's folder distinct across tests and across runs.
            string dossier = Path.Combine(Path.GetTempPath(), "vvls-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            return dossier;
        }

        public static void EcrireZip(string chemin, params string[] nomsEtContenus)
        {
            using (ZipArchive zip = ZipFile.Open(chemin, ZipArchiveMode.Create))
            {
                // Arguments alternate name and content. With an odd count, the last name's entry
                // is created before the content read throws IndexOutOfRangeException.
                for (int i = 0; i < nomsEtContenus.Length; i += 2)
                {
                    using (StreamWriter sw = new StreamWriter(zip.CreateEntry(nomsEtContenus[i]).Open(), Encoding.Default))
                        sw.Write(nomsEtContenus[i + 1]);
                }
            }
        }

        /// <summary>Ligne TRA : IRGNIP, REFERENCE, 10 blancs, NIP, date d'entrée, 6 blancs, date de sortie.</summary>
        public static string LigneTra(int irgnip, string reference, string nip, string entree, string sortie)
        {
            // Columns are 10, 20, 10 and 20 wide, so the entry date starts at column 61 and the
            // exit date at column 75 when the reference and NIP fit. Longer values are not cut,
            // which shifts every later field.
            return irgnip.ToString("D10") + reference.PadRight(20) + new string(' ', 10) + nip.PadRight(20) + entree + new string(' ', 6) + sortie;
        }

        /// <summary>Ligne STA de 52 caractères : 9 caractères, IRGNIP, STA.</summary>
        public static string LigneSta(int irgnip, string sta)
        {
            // 9 + 10 + 33 makes 52 characters when sta fits in 33. For example, LigneSta(1, " 0 60
            // ") gives STA000000, then 0000000001, then the status padded with spaces.
            return "STA000000" + irgnip.ToString("D10") + sta.PadRight(33);
        }

        /// <summary>Ligne de valorisation : les 89 premiers caractères, puis la fin recopiée au résultat.</summary>
        public static string LigneValo(int rang, string numReg, string epmsip, string fin)
        {
            // Example: LigneValo(1, "11", "1", "A") formats 000000001;11;1; (15 characters), pads
            // it to 89 and puts A at column 90. A prefix longer than 89 is not cut.
            return string.Format("{0:D9};{1};{2};", rang, numReg, epmsip).PadRight(89) + fin;
        }

        public static T Champ<T>(object objet, string nom)
        {
            // A wrong field name makes GetField return null and the call throw
            // NullReferenceException; a wrong T throws InvalidCastException.
            return (T)objet.GetType().GetField(nom, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objet);
        }

        public static void Appelle(object objet, string methode)
        {
            // Exceptions thrown by the handler reach the caller wrapped in
            // TargetInvocationException.
            objet.GetType().GetMethod(methode, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objet, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Les réglages du programme : ceux en mémoire, ou relus de leur fichier.</summary>
        public static ApplicationSettingsBase Reglages(bool relus)
        {
            Type type = typeof(frmVisualValoLamdaSej).Assembly.GetType("VisualValoLamdaSej.Properties.Settings");
            // With relus true, a new Settings instance is created (non-public constructors
            // allowed), so its values are read from the saved files. With false, the shared
            // Default instance is returned, including unsaved changes.
            return (ApplicationSettingsBase)(relus ? Activator.CreateInstance(type, true) : type.GetProperty("Default").GetValue(null));
        }

        /// <summary>Configuration du client ePMSI lue à côté du programme.</summary>
        public static void EcrireConfiguration(bool proxy, int portProxy, string adresse)
        {
            // Every later EPOPClientConfiguration load reads this file. The proxy host is always
            // loopback, authentication is off, and the flag is written in lowercase.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EPOPClientConfiguration.xml"), string.Format(
                "<EPOPClientConfiguration><UseProxy>{0}</UseProxy><ProxyHost>127.0.0.1</ProxyHost><ProxyPort>{1}</ProxyPort>" +
                "<UseProxyAutentification>false</UseProxyAutentification><ProxyUser /><ProxyPassword /><AdresseEPMSI>{2}</AdresseEPMSI></EPOPClientConfiguration>",
                proxy.ToString().ToLower(), portProxy, adresse));
        }
    }

    /// <summary>Le stand-in des deux serveurs (stubs/serveurs.py), sur un port libre, et la configuration qui le désigne.</summary>
    public sealed class ServeursFactices : IDisposable
    {
        /// <summary>
        /// Passed to the server process; tests drop archives in its epmsi subfolder and valuation
        /// files in valorisation.
        /// </summary>
        public readonly string Donnees = Outils.NouveauDossier();
        public readonly int Port;
        private readonly Process m_Process;

        public ServeursFactices()
        {
            Directory.CreateDirectory(Path.Combine(Donnees, "epmsi"));
            Directory.CreateDirectory(Path.Combine(Donnees, "valorisation"));
            // Binding to port 0 lets the system choose a free port, which is released again so the
            // server process can take it.
            TcpListener ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            Port = ((IPEndPoint)ecoute.LocalEndpoint).Port;
            ecoute.Stop();

            string racine = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up parent folders from the base directory until the script is found. The
            // trailing slash is trimmed first so that GetDirectoryName climbs one level each time.
            while (!File.Exists(Path.Combine(racine, "stubs", "serveurs.py")))
                racine = Path.GetDirectoryName(racine.TrimEnd('/'));
            m_Process = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(racine, "stubs", "serveurs.py"), Port, Donnees)) { UseShellExecute = false });
            // Polls every 100 ms until a connection succeeds. The socket error is rethrown on the
            // 102nd failure, after about ten seconds.
            for (int essai = 0; ; essai++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) break; }
                catch (SocketException) { if (essai > 100) throw; Thread.Sleep(100); }
            }

            Outils.EcrireConfiguration(false, 0, "http://127.0.0.1:" + Port + "/epmsi");
            // Changes only the in-memory settings. The format slots follow the query's An, Mois
            // and Etab parameters.
            Outils.Reglages(false)["UrlValorisation"] = "http://127.0.0.1:" + Port + "/telechargement?An={0}&Mois={1}&Etab={2}";
        }

        public void Dispose()
        {
            // Stops the server once the collection ends; the data folder stays on disk.
            m_Process.Kill();
        }
    }

    /// <summary>
    /// Binds the serveurs name to one ServeursFactices, created before the collection's first test
    /// and disposed after its last.
    /// </summary>
    [CollectionDefinition("serveurs")]
    public class CollectionServeurs : ICollectionFixture<ServeursFactices>
    {
    }
}
