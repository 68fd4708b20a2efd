/*
 * Tests the ePMSI helpers: archive search by signature, zip extraction, proxy creation and the
 * signature request to the platform. The request tests join the serveurs collection so they reach
 * the local server process and the configuration file pointing to it. Archives are written into
 * fresh temporary folders.
 */
using System;
using System.IO;
using System.Net;
using Quatevia.ePMSI.ePmsiInfo;
using Quatevia.ePMSI.Tools;
using Quatevia.Outils.ZipLib;
using Xunit;

namespace VisualValoLamdaSej.Tests
{
    public class ArchiveTests
    {
        [Fact]
        public void SearchBackUpFile_ExtraitLArchiveDeLaSignatureEtSesSeulesExtensionsFiltrees()
        {
            string sauvegarde = Outils.NouveauDossier(), tmp = Outils.NouveauDossier();
            Outils.EcrireZip(Path.Combine(sauvegarde, "123456789.2014.3.20140401.zip"), "TRA.txt", "ancien");
            // Two archives share the requested period but differ in content, so only one matches
            // the signature. The matching one also holds a .dat entry that the .txt filter must
            // skip. The third is period 4, so the finess.year.period.* pattern never lists it.
            Outils.EcrireZip(Path.Combine(sauvegarde, "123456789.2014.3.20140415.zip"), "TRA.txt", "valide", "RSS.dat", "exclu");
            Outils.EcrireZip(Path.Combine(sauvegarde, "123456789.2014.4.20140415.zip"), "TRA.txt", "autre periode");
            string valide = Path.Combine(sauvegarde, "123456789.2014.3.20140415.zip");
            Archive archive = new Archive();
            archive.ExtensionsFiltrees = new string[] { ".txt" };
            archive.DossierSauvegarde = sauvegarde;
            archive.RepertoireTmp = tmp;

            // Passing the signature in lowercase checks that the comparison ignores case, since
            // CalculeSignature produces uppercase hexadecimal.
            Assert.Equal(valide, archive.SearchBackUpFile("123456789", "2014", "3", Signature(valide).ToLower()));
            Assert.Equal("valide", File.ReadAllText(Path.Combine(tmp, "TRA.txt")));
            // Only the filtered entry is extracted, so the temporary folder holds exactly one file
            // afterwards.
            Assert.Equal(new[] { Path.Combine(tmp, "TRA.txt") }, Directory.GetFiles(tmp));

            // La signature d'une archive d'une autre période ne désigne aucune archive de celle-ci.
            Assert.Null(archive.SearchBackUpFile("123456789", "2014", "3", Signature(Path.Combine(sauvegarde, "123456789.2014.4.20140415.zip"))));
        }

        /// <summary>
        /// Recomputes the same uppercase MD5 hexadecimal that Archive uses, from the file's bytes.
        /// </summary>
        static string Signature(string fichier)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(fichier))).Replace("-", "");
        }
    }

    public class OutilsEpmsiTests
    {
        [Fact]
        public void Unzip_DecompresseLArchiveDansLeDossierDeSortie()
        {
            string dossier = Outils.NouveauDossier();
            Outils.EcrireZip(Path.Combine(dossier, "valorisation.zip"), "resultat.txt", "ligne");
            QuateviaZipNetLib zip = new QuateviaZipNetLib();
            zip.ZipFileName = Path.Combine(dossier, "valorisation.zip");
            zip.OutputFolder = Path.Combine(dossier, "sortie");
            zip.Unzip();
            Assert.Equal("ligne", File.ReadAllText(Path.Combine(dossier, "sortie", "resultat.txt")));
        }

        [Fact]
        public void CreateProxy_NeDonneLesIdentifiantsQueSiLAuthentificationEstDemandee()
        {
            WebProxy avec = Library.CreateProxy(true, "proxy.local", 3128, true, "util", "secret");
            Assert.Equal(new Uri("http://proxy.local:3128/"), avec.Address);
            Assert.Equal("util", ((NetworkCredential)avec.Credentials).UserName);
            Assert.Equal("secret", ((NetworkCredential)avec.Credentials).Password);
            // Without authentication the proxy carries no credentials, even though a user and
            // password are passed in.
            Assert.Null(Library.CreateProxy(true, "proxy.local", 3128, false, "util", "secret").Credentials);
        }
    }

    /// <summary>
    /// Shares a single ServeursFactices with the other classes of the serveurs collection, so the
    /// server process starts once for all of them.
    /// </summary>
    [Collection("serveurs")]
    public class PlateformeEpmsiTests
    {
        private readonly ServeursFactices m_Serveurs;

        public PlateformeEpmsiTests(ServeursFactices serveurs)
        {
            m_Serveurs = serveurs;
        }

        static GetInfoPMSI Demande(string finess)
        {
            ParamInfoPMSI param = new ParamInfoPMSI();
            param.Finess = finess;
            param.Annee = 2014;
            param.Periode = 5;
            return new GetInfoPMSI(param);
        }

        [Fact]
        public void GetInfoPMSI_RenvoieLaSignatureDuDepotValideOuRien()
        {
            // The test expects a signature for a deposit named finess.year.period.zip in the
            // server's epmsi folder. For a finess with no deposit it expects an empty body, kept
            // as an empty string after Trim.
            File.WriteAllText(Path.Combine(m_Serveurs.Donnees, "epmsi", "111111111.2014.5.zip"), "depot");
            Assert.Equal("6f13b876f224fb5d11c729c36a871540", Demande("111111111").SignatureArchive);
            Assert.Equal("", Demande("222222222").SignatureArchive);
        }

        [Fact]
        public void GetInfoPMSI_PasseParLeProxyDeLaConfiguration()
        {
            File.WriteAllText(Path.Combine(m_Serveurs.Donnees, "epmsi", "333333333.2014.5.zip"), "depot");
            try
            {
                // The proxy points at the local server's port and the platform at a host under the
                // reserved .invalid domain, which cannot resolve. The expected signature can
                // therefore only arrive through the proxy.
                Outils.EcrireConfiguration(true, m_Serveurs.Port, "http://plateforme.epmsi.invalid/epmsi");
                Assert.Equal("6f13b876f224fb5d11c729c36a871540", Demande("333333333").SignatureArchive);
            }
            finally
            {
                // Restores the direct configuration written by ServeursFactices, even on failure,
                // so later tests of the collection reach the server without a proxy.
                Outils.EcrireConfiguration(false, 0, "http://127.0.0.1:" + m_Serveurs.Port + "/epmsi");
            }
        }
    }
}
