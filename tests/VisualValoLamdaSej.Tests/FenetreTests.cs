/*
 * Tests the main window, reaching its controls as private fields through Outils.Champ. They cover
 * the title, the settings saved on quit and restored by the next window, the default-folder check
 * box toggling the folder inputs, and the tooltip of the input folder.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace VisualValoLamdaSej.Tests
{
    public class FenetreTests
    {
        [Fact]
        public void Ouverture_AfficheLeTitreEtSaVersion()
        {
            using (frmVisualValoLamdaSej fenetre = new frmVisualValoLamdaSej())
            {
                fenetre.Show();
                // The title is expected to be a single word followed by the assembly version.
                Assert.Matches(@"^\S+ Version 1\.0\.0\.0$", fenetre.Text);
                fenetre.Close();
            }
        }

        [Fact]
        public void Quitter_EnregistreLaSaisieQueLaFenetreSuivanteRestaure()
        {
            string entree = Outils.NouveauDossier(), sortie = Outils.NouveauDossier();
            // A random nine-digit finess ensures the restored value comes from this run's saved
            // settings and not from an earlier run.
            string finess = new System.Random().Next(100000000, 999999999).ToString();
            using (frmVisualValoLamdaSej premiere = new frmVisualValoLamdaSej())
            {
                premiere.Show();
                Outils.Champ<TextBox>(premiere, "numFINESStextBox").Text = finess;
                Outils.Champ<CheckBox>(premiere, "UseDefaultDirectoryCheckBox").Checked = false;
                Outils.Champ<TextBox>(premiere, "OutputFolderTextBox").Text = entree;
                Outils.Champ<TextBox>(premiere, "OutputFolderResult").Text = sortie;
                Outils.Champ<ComboBox>(premiere, "periodeListBox").Text = "2014 / Avr";
                // Reglages(true) rereads the settings from disk, proving that quitting persisted
                // them rather than only keeping them in memory.
                Outils.Champ<Button>(premiere, "cmdQuit").PerformClick();
                Assert.False(premiere.Visible);
            }
            Assert.Equal(finess, Outils.Reglages(true)["FINESS"]);
            // Only the result folder is removed between the two windows; the input folder stays
            // and is expected to come back.
            Directory.Delete(sortie);

            using (frmVisualValoLamdaSej seconde = new frmVisualValoLamdaSej())
            {
                seconde.Show();
                Assert.Equal(finess, Outils.Champ<TextBox>(seconde, "numFINESStextBox").Text);
                Assert.False(Outils.Champ<CheckBox>(seconde, "UseDefaultDirectoryCheckBox").Checked);
                Assert.Equal(entree, Outils.Champ<TextBox>(seconde, "OutputFolderTextBox").Text);
                // Un dossier enregistré qui n'existe plus n'est pas restauré.
                Assert.Equal("", Outils.Champ<TextBox>(seconde, "OutputFolderResult").Text);
                Assert.Equal("2014 / Avr", Outils.Champ<ComboBox>(seconde, "periodeListBox").Text);
                seconde.Close();
            }
        }

        [Fact]
        public void RepertoireParDefaut_ActiveEtDesactiveLaSaisieDuDossier()
        {
            using (frmVisualValoLamdaSej fenetre = new frmVisualValoLamdaSej())
            {
                // The form is never shown here; the test expects the toggle to work on a form that
                // has only been constructed.
                CheckBox parDefaut = Outils.Champ<CheckBox>(fenetre, "UseDefaultDirectoryCheckBox");
                parDefaut.Checked = false;
                Assert.True(Outils.Champ<TextBox>(fenetre, "OutputFolderTextBox").Enabled);
                Assert.True(Outils.Champ<Button>(fenetre, "OutputDirectoryBrowseButton").Enabled);
                parDefaut.Checked = true;
                Assert.False(Outils.Champ<TextBox>(fenetre, "OutputFolderTextBox").Enabled);
                Assert.False(Outils.Champ<Button>(fenetre, "OutputDirectoryBrowseButton").Enabled);
            }
        }

        [Fact]
        public void SurvolDuDossierDEntree_AfficheSonTexteEnInfobulle()
        {
            using (frmVisualValoLamdaSej fenetre = new frmVisualValoLamdaSej())
            {
                TextBox dossier = Outils.Champ<TextBox>(fenetre, "OutputFolderTextBox");
                dossier.Text = "/donnees/pmsi";
                // Calls the private hover handler directly with a null sender and empty arguments
                // instead of simulating the mouse.
                Outils.Appelle(fenetre, "OutputFolderTextBox_MouseHover");
                Assert.Equal("/donnees/pmsi", Outils.Champ<ToolTip>(fenetre, "toolTip1").GetToolTip(dossier));
            }
        }
    }
}
