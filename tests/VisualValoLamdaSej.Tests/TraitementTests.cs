/*
 * End-to-end tests of the treatment started from the main window. Archives sit in an input folder,
 * while the server process serves the same archive's signature and its valuation file. The
 * expected result file and report land in the output folder. A second test calls the static
 * TreatmentExecute by reflection to check the error reported when no validated archive exists.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace VisualValoLamdaSej.Tests
{
    [Collection("serveurs")]
    public class TraitementTests
    {
        private readonly ServeursFactices m_Serveurs;

        public TraitementTests(ServeursFactices serveurs)
        {
            m_Serveurs = serveurs;
        }

        /// <summary>
        /// Sans correspondance, l'établissement saisi est celui de la plateforme; avec
        /// etablissements.sqlite à côté du programme, c'est le numéro qui lui correspond.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Traitement_EcritLeResultatDeLArchiveValideeEtDeSaValorisation(bool correspondance)
        {
            // etab is the number the platform knows. saisi is the number typed in the window: the
            // same number, or 310000550 when the mapping file links it to etab.
            string etab = correspondance ? "310781406" : "130786049", saisi = correspondance ? "310000550" : etab;
            string entree = Outils.NouveauDossier(), resultat = Outils.NouveauDossier();
            string tra = Outils.LigneTra(1, "REFERENCE000RSS00001", "NIP0000001", "01022014", "05022014") + "\r\n" +
                         Outils.LigneTra(2, "REFERENCE000RSS00002", "NIP0000002", "03022014", "04022014") + "\r\n" +
                         Outils.LigneTra(3, "REFERENCE000RSS00003", "NIP0000003", "10022014", "20022014") + "\r\n";
            string sta = Outils.LigneSta(1, "0 60") + "\r\n" + Outils.LigneSta(2, "0 60") + "\r\n" + Outils.LigneSta(3, "070") + "\r\n";
            // An earlier archive of the same period holds other content, so only the signature
            // returned by the server can select the later one.
            Outils.EcrireZip(Path.Combine(entree, saisi + ".2014.3.20140401.zip"), "TRA_TRA_epmsi_tra_master.txt", "0000000009", "STA_STA_staepmsi_sta_master.txt", "");
            Outils.EcrireZip(Path.Combine(entree, saisi + ".2014.3.20140415.zip"), "TRA_TRA_epmsi_tra_master.txt", tra, "STA_STA_staepmsi_sta_master.txt", sta);
            // The server copy is named after etab, so the signature is requested for the mapped
            // number while the archives on disk carry the typed one.
            File.Copy(Path.Combine(entree, saisi + ".2014.3.20140415.zip"), Path.Combine(m_Serveurs.Donnees, "epmsi", etab + ".2014.3.zip"), true);
            File.WriteAllText(Path.Combine(m_Serveurs.Donnees, "valorisation", etab + ".2014.3.txt"), "ENTETE\r\n" +
                Outils.LigneValo(1, "1000000001", "+12*", "V1;A") + "\r\n" +
                Outils.LigneValo(2, "0", "7", "X1Y2Z3-77;1") + "\r\n" +
                Outils.LigneValo(3, "1000000003", "-5", "V3;C") + "\r\n");
            // The mapping file is deleted in finally, so a failed run cannot leave it behind for
            // other tests that start the program.
            string correspondances = Path.Combine(Application.StartupPath, "etablissements.sqlite");
            if (correspondance)
                File.WriteAllText(correspondances, "999999999;111111111\r\n" + saisi + ";" + etab + "\r\n");

            try
            {
                using (frmVisualValoLamdaSej fenetre = new frmVisualValoLamdaSej())
                {
                    Outils.Champ<TextBox>(fenetre, "numFINESStextBox").Text = saisi;
                    Outils.Champ<ComboBox>(fenetre, "periodeListBox").Text = "2014 / Mar";
                    Outils.Champ<CheckBox>(fenetre, "UseDefaultDirectoryCheckBox").Checked = false;
                    Outils.Champ<TextBox>(fenetre, "OutputFolderTextBox").Text = entree;
                    Outils.Champ<TextBox>(fenetre, "OutputFolderResult").Text = resultat;
                    // Runs the click handler directly on a form that has never been shown.
                    Outils.Appelle(fenetre, "cmdTraitement_Click");
                }
            }
            finally
            {
                File.Delete(correspondances);
            }

            Assert.Contains("Résultat du traitement : Succès.", File.ReadAllText(Path.Combine(resultat, "treatmentResults.txt"), System.Text.Encoding.Default));
            Assert.Equal(new[] {
                "FINESS;IRGNIP;NUM_FINESS;NUM_ADM;NUM_REG;CODE;DATE;CODE_ERR;CODE_STA",
                etab + ";1;NIP0000001          ;01/02/2014;05/02/2014;V10A",
                etab + ";2;NIP0000002          ;03/02/2014;04/02/2014;X1Y2Z3-7701",
                etab + ";3;NIP0000003          ;10/02/2014;20/02/2014;V30C",
                saisi + ";0X0Y0Z0-77;1" }, File.ReadAllLines(Path.Combine(resultat, "EPMS_" + etab + "_2014_3.XML")));
            // The run is expected to leave no working folder under the roaming application data
            // folder.
            Assert.False(Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Quatevia\VisualValoLamdaSej"));
        }

        /// <summary>Sans archive validée, c'est l'erreur de l'import qui est rapportée, et le dossier de travail est supprimé.</summary>
        [Fact]
        public void Traitement_SansArchiveValidee_RapporteLErreurDeLImport()
        {
            // The working path ends with a separator, and its temp subfolder exists before the
            // call; TreatmentExecute receives both.
            string travail = Outils.NouveauDossier() + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(travail + "temp");
            // Invoke wraps whatever TreatmentExecute throws in TargetInvocationException, so the
            // import's message is checked on InnerException.
            TargetInvocationException erreur = Assert.Throws<TargetInvocationException>(() =>
                typeof(frmVisualValoLamdaSej).GetMethod("TreatmentExecute", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] {
                    "111111111", "2014", "3", Outils.NouveauDossier(), travail, travail + "temp" + Path.DirectorySeparatorChar, Outils.NouveauDossier() }));
            Assert.Equal("Problème dans l'Hydratation du Chargeur", erreur.InnerException.Message);
            Assert.False(Directory.Exists(travail));
        }
    }
}
