/*
 * Runs one processing pass for an establishment number and a period, and shows the window that
 * collects those inputs. A click on the run button copies two optional reference files into a work
 * folder under ApplicationData and sets the shared static state on Moteur. It then validates the
 * fields and calls TreatmentExecute, which runs four steps in order: build the SQLite base, import
 * the exported data, download and import the valuation zip and write the XML result, then clean
 * up. Field values are restored from Properties.Settings on load and saved before each run and on
 * closing. A summary log is written to the result folder whether the run succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Quatevia.Pmsi.Lamda.Donnees;
using Quatevia.Lets.Metier;
using Quatevia.Outils.ZipLib;
using System.Reflection;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using Quatevia.ePMSI.Tools;
using Quatevia.ePMSI;
using Records;
using Validation;

namespace VisualValoLamdaSej
{
    /// <summary>
    /// The form keeps no run state between clicks: everything a run needs is re-read from the
    /// controls, and the static Moteur and paramSQLite members are reassigned at the start of each
    /// run.
    /// </summary>
    public class frmVisualValoLamdaSej : Form
    {

        private Quatevia.ePMSI.ePmsiInfo.Archive fileArchive;


        #region Setup
        public frmVisualValoLamdaSej()
        {
            this.fileArchive = new Quatevia.ePMSI.ePmsiInfo.Archive();
            InitializeComponent();
        }
        #endregion



        #region EventHandlers

        /// <summary>
        /// The default input folder is filled in first; FormLoadSettings then replaces it with the
        /// saved folder, but only if that folder still exists on disk.
        /// </summary>
        private void frmVisualValoLamdaSej_Load(object sender, System.EventArgs e)
        {
            this.Text = RenvoiTitreFenetre();
            if (this.UseDefaultDirectoryCheckBox.Checked)
            {
                this.OutputFolderTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Quatevia\Anonymizer\Sortie";
            }
            this.FormLoadSettings();
        }


        /// <summary>
        /// Validation errors are thrown as exceptions inside the try, so they end in the same
        /// message box as processing failures and are logged as "Echec.".
        /// </summary>
        private void cmdTraitement_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            DateTime dbDebut = DateTime.Now;
            bool treatOK = false;

            // This work folder has no trailing separator yet; one is added further down, once the
            // reference files have been copied.
            string repTravail = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Quatevia\VisualValoLamdaSej";

            string strPathFichier_FINESS = null;
            strPathFichier_FINESS = Application.StartupPath + "\\etablissements.sqlite";

            // These static Moteur paths and the boolPbFINESS flag are reset on every click, so a
            // previous run's values never carry over.
            Moteur.FicFINESS = repTravail + "\\etablissements.sqlite";
            Moteur.FicRSSSuppr = repTravail + @"\RSSSuppr.txt";
            Moteur.boolPbFINESS = false;
            Directory.CreateDirectory(repTravail);
            // The reference base is optional. When it is present beside the executable,
            // boolPbFINESS becomes true, and GenerationResultat then uses Moteur.IPE instead of
            // the typed number. CalculeFiness receives the field as typed, before the empty-field
            // check further down.
            if (File.Exists(strPathFichier_FINESS))
            {
                Moteur.boolPbFINESS = true;
                if (File.Exists(Moteur.FicFINESS))
                {
                    File.Delete(Moteur.FicFINESS);
                }
                File.Copy(strPathFichier_FINESS, Moteur.FicFINESS);
                Moteur.CalculeFiness(this.numFINESStextBox.Text);
            }

            string strPathFichier_Chaine = null;
            strPathFichier_Chaine = Application.StartupPath + @"\etablissements.txt";
            Moteur.FicChaine = repTravail + @"\etablissements.txt";

            if (File.Exists(strPathFichier_Chaine))
            {
                if (File.Exists(Moteur.FicChaine))
                {
                    File.Delete(Moteur.FicChaine);
                }
                File.Copy(strPathFichier_Chaine, Moteur.FicChaine);
                // Only the first line of the copied text file is read, decoded with the system
                // ANSI code page (Encoding.Default).
                System.IO.StreamReader myReader = new System.IO.StreamReader(Moteur.FicChaine, Encoding.Default);
                Moteur.Chaine = myReader.ReadLine();
                myReader.Close();
            }

            // Demo mode takes priority over the line read from the file, whether or not that file
            // was present.
            if (Moteur.Mode)
            {
                Moteur.Chaine = "DEMO";
            }

            // Every later path built from repTravail is a plain concatenation, such as repTravail
            // + "temp\" or strRepTravail + "valorisation.zip", so the trailing separator must be
            // there.
            if (!repTravail.EndsWith("\\")) repTravail += "\\";
            try
            {
                if (this.UseDefaultDirectoryCheckBox.Checked)
                {
                    this.OutputFolderTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Quatevia\Anonymizer\Sortie";
                }

                // Settings are saved before the field checks, so even empty or invalid values are
                // persisted.
                this.FormSaveSettings();

                // When the folder exists, it is deleted with everything in it. The CreateDirectory
                // call for temp\ just below then recreates repTravail as well, because
                // CreateDirectory builds every missing parent.
                if (Directory.Exists(repTravail))
                {
                    foreach (string fileToDel in Directory.GetFiles(repTravail))
                    {
                        File.Delete(fileToDel);
                    }
                    Directory.Delete(repTravail, true);
                }
                else
                {
                    Directory.CreateDirectory(repTravail);
                }
                if (!Directory.Exists(repTravail + @"temp\")) Directory.CreateDirectory(repTravail + @"temp\");
                if (this.numFINESStextBox.Text == "") throw new Exception("Veuillez saisir un N° FINESS");
                if (this.periodeListBox.Text == "") throw new Exception("Veuillez préciser une période (Ex : 0410)");
                if (this.OutputFolderResult.Text == "") throw new Exception("Veuillez préciser un répertoire où stocker le résultat du traitement");
                // The year is the first four characters of the period entry, for example "2014"
                // from "2014 / Déc(2013)".
                string strAnnee = this.periodeListBox.Text.Substring(0, 4);
                // The month is the rank of its three-letter name, which starts at character 7, for
                // example 3 from "2014 / Mar" and 12 from "2014 / Déc(2013)".
                string strMois = (Array.IndexOf(new string[] { "Jan", "Fév", "Mar", "Avr", "Mai", "Jui", "Jul", "Aou", "Sep", "Oct", "Nov", "Déc" }, this.periodeListBox.Text.Substring(7, 3)) + 1).ToString();

                // The arguments map as follows: the input data folder is OutputFolderTextBox, the
                // work folder is repTravail, the SQLite folder is repTravail\temp\, and the
                // destination is OutputFolderResult.
                TreatmentExecute(
                    this.numFINESStextBox.Text
                    , strAnnee
                    , strMois
                    , this.OutputFolderTextBox.Text
                    , repTravail
                    , repTravail + @"temp\", this.OutputFolderResult.Text);
                // This is reached only when TreatmentExecute returns without throwing; any
                // exception leaves treatOK false for the log.
                treatOK = true;

            }
            catch (Exception ex)
            {
                // Lower-level steps may already have shown their own message before rethrowing, so
                // one failure can produce two dialogs; this one adds the stack trace.
                MessageBox.Show(ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace, "ePmsiLamdaSej", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                this.Cursor = Cursors.Default;
                // The end time is taken in finally, so failed runs are timed as well.
                DateTime dbFin = DateTime.Now;

                // The log goes into the result folder, and is written only when that folder
                // exists; the message already shown is then the only report of the run.
                if (Directory.Exists(this.OutputFolderResult.Text))
                {
                    // The second argument is false, so each run overwrites the previous log rather
                    // than appending to it.
                    using (StreamWriter summaryLogFile = new StreamWriter(this.OutputFolderResult.Text + @"\treatmentResults.txt", false, Encoding.Default))
                    {
                        const string HYPHENS = "================================================================================";
                        // Only the Hours, Minutes and Seconds components of the span are printed;
                        // a run of 75 seconds reads "0 heures 1 minutes 15 secondes".
                        TimeSpan t = dbFin.Subtract(dbDebut);
                        summaryLogFile.WriteLine(HYPHENS);
                        summaryLogFile.WriteLine("{0} Version {1}"
                            , Application.ProductName
                            , Application.ProductVersion
                            );
                        summaryLogFile.WriteLine("Numéro FINESS établissement de soins: {0}"
                            , this.numFINESStextBox.Text
                            );
                        summaryLogFile.WriteLine("Période: {0}"
                            , this.periodeListBox.Text
                            );
                        summaryLogFile.WriteLine("Début du traitement : {0} à {1}"
                            , dbDebut.ToShortDateString()
                            , dbDebut.ToShortTimeString()
                            );
                        summaryLogFile.WriteLine("Temps de traitement : {0} heures {1} minutes {2} secondes"
                            , t.Hours, t.Minutes, t.Seconds
                            );
                        summaryLogFile.WriteLine("Résultat du traitement : {0}"
                            , treatOK ?
                            "Succès."
                            : "Echec."
                            );
                        if (treatOK)
                        {
                            summaryLogFile.WriteLine("Copie du résultat du traitement dans \"{0}\""
                                , this.OutputFolderResult.Text
                            );
                        }
                        summaryLogFile.WriteLine(HYPHENS);
                    }
                }

                // The log is opened with its associated program. A Win32Exception, raised for
                // example when no program is associated, is ignored so that it cannot mask the
                // run's outcome.
                if (File.Exists(this.OutputFolderResult.Text + @"\treatmentResults.txt"))
                {
                    try
                    {
                        OuvrirAvecApplicationAssociee(this.OutputFolderResult.Text + @"\treatmentResults.txt");
                    }
                    catch (System.ComponentModel.Win32Exception)
                    { ;}
                }

            }
        }


        /// <summary>
        /// The same FolderBrowserDialog serves both browse buttons, so it starts from whichever
        /// path was chosen last. Cancelling leaves the field unchanged.
        /// </summary>
        private void cmdFichierResultat_Click(object sender, System.EventArgs e)
        {

            if (folderBrowserDialogEntree.ShowDialog(this) == DialogResult.OK)
            {
                this.OutputFolderResult.Text = folderBrowserDialogEntree.SelectedPath;
            }

        }




        /// <summary>
        /// This button is disabled while the default-folder box is checked, so this path is only
        /// reachable when the user picks the input folder manually.
        /// </summary>
        private void cmdFichierSortie_Click(object sender, System.EventArgs e)
        {

            if (folderBrowserDialogEntree.ShowDialog(this) == DialogResult.OK)
            {
                this.OutputFolderTextBox.Text = folderBrowserDialogEntree.SelectedPath;
            }

        }





        /// <summary>
        /// Closing raises FormClosing, which saves the settings; the menu handler below behaves the
        /// same way.
        /// </summary>
        private void cmdQuit_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }


        private void quitterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// If the guide is not beside the executable, nothing happens and no message is shown. The
        /// message appears only when opening the file throws.
        /// </summary>
        private void aideUtilisateur_Click(object sender, EventArgs e)
        {
            try
            {
                if (File.Exists(Application.StartupPath + @"\ePMSILamda_Guide Utilisateur.pdf"))
                {
                    OuvrirAvecApplicationAssociee(Application.StartupPath + @"\ePMSILamda_Guide Utilisateur.pdf");
                }
            }
            catch
            {
                MessageBox.Show("Impossible d'ouvrir ePMSILamda_Guide Utilisateur.pdf.", "Erreur ouverture fichier", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// The text box follows the button's state, so both are either editable or locked to the
        /// default folder.
        /// </summary>
        private void UseDefaultDirectoryCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.OutputDirectoryBrowseButton.Enabled = !this.UseDefaultDirectoryCheckBox.Checked;
            this.OutputFolderTextBox.Enabled = this.OutputDirectoryBrowseButton.Enabled;
        }

        /// <summary>
        /// Moteur.Mode is static and is read on the next run to force Chaine to "DEMO". The
        /// checkbox is created hidden, so only code can change it.
        /// </summary>
        private void checkMode_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkMode.Checked)
            {
                Moteur.Mode = true;
            }
            else
            {
                Moteur.Mode = false;
            }
        }

        /// <summary>
        /// The tooltip shows the full path, which may be wider than the text box.
        /// </summary>
        private void OutputFolderTextBox_MouseHover(object sender, EventArgs e)
        {
            this.toolTip1.SetToolTip(this.OutputFolderTextBox, OutputFolderTextBox.Text);
        }

        #endregion


        /// <summary>
        /// Settings are saved however the window is closed, including by the title-bar button.
        /// </summary>
        private void frmVisualValoLamdaSej_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.FormSaveSettings();
        }

        #region settings
        /// <summary>
        /// Setting Checked here can raise CheckedChanged. The Enabled states are then set
        /// explicitly anyway, so they match the restored value either way.
        /// </summary>
        private void FormLoadSettings()
        {
            this.numFINESStextBox.Text = Properties.Settings.Default.FINESS;
            this.UseDefaultDirectoryCheckBox.Checked = Properties.Settings.Default.UseDefaultDir;
            if (Directory.Exists(Properties.Settings.Default.RepSauvAnonymiser))
                this.OutputFolderTextBox.Text = Properties.Settings.Default.RepSauvAnonymiser;
            if (Directory.Exists(Properties.Settings.Default.RepSauvSortie))
                this.OutputFolderResult.Text = Properties.Settings.Default.RepSauvSortie;
            this.OutputDirectoryBrowseButton.Enabled = !this.UseDefaultDirectoryCheckBox.Checked;
            this.periodeListBox.Text = Properties.Settings.Default.UseDefautPeriode;
            this.OutputFolderTextBox.Enabled = this.OutputDirectoryBrowseButton.Enabled;

            // Every session starts outside demo mode, whatever the hidden checkbox held before.
            Moteur.Mode = false;
        }


        /// <summary>
        /// Save writes the values to the user's settings store so that FormLoadSettings finds them
        /// at the next start.
        /// </summary>
        private void FormSaveSettings()
        {
            Properties.Settings.Default.FINESS = this.numFINESStextBox.Text;
            Properties.Settings.Default.UseDefaultDir = this.UseDefaultDirectoryCheckBox.Checked;
            Properties.Settings.Default.RepSauvAnonymiser = this.OutputFolderTextBox.Text;
            Properties.Settings.Default.RepSauvSortie = this.OutputFolderResult.Text;
            Properties.Settings.Default.UseDefautPeriode = this.periodeListBox.Text;
            Properties.Settings.Default.Save();
        }
        #endregion

        #region fonctions utilitaires

        /// <summary>
        /// Returns true when the establishment field is filled in. Otherwise it throws with a
        /// message from Strings.ResourceString25, and the catch passes the exception on unchanged.
        /// </summary>
        private bool ControleSaisie()
        {

            try
            {
                if (String.IsNullOrEmpty(this.numFINESStextBox.Text))
                {
                    throw new Exception(Strings.ResourceString25());
                }

                return true;

            }
            catch
            {   //remonte l'erreur
                throw;
            }
        }


        /// <summary>
        /// Ouvre un fichier ou un dossier avec l'application associée. Le Mono de Debian (6.8)
        /// n'ouvre par Process.Start que les exécutables : hors Windows, xdg-open s'en charge.
        /// </summary>
        private static void OuvrirAvecApplicationAssociee(string chemin)
        {
            // On Unix the path is made absolute and wrapped in quotes, so a path containing spaces
            // reaches xdg-open as a single argument.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xdg-open", "\"" + Path.GetFullPath(chemin) + "\"");
            else
                System.Diagnostics.Process.Start(chemin);
        }

        /// <summary>
        /// Renvoie le titre de la fenêtre
        /// </summary>
        /// <returns>le titre de la fenêtre</returns>
        public string RenvoiTitreFenetre()
        {
            Assembly maDLL = this.GetType().Assembly;
            string strTitre = Application.ProductName.Trim();
            string strVersion = maDLL.GetName().Version.ToString();
            return (strTitre + " Version " + strVersion);
        }
        #endregion

        #region traitements


        /// <summary>Création de la base sqlite</summary>
        /// <param name="repTravail">Répertoire de travail</param>
        private static void CreationBase(string repTravail)
        {
            // paramSQLite.RepTravail is assigned before RecalculeCheminBase and
            // GestionBase.CreationBase are called, in that order. The caller passes the temp\
            // subfolder, so the base lives inside the work folder that is deleted at cleanup.
            try
            {
                paramSQLite.RepTravail = repTravail;
                paramSQLite.RecalculeCheminBase();
                GestionBase.CreationBase();
            }
            catch (Exception ex)
            {
                // The message is shown here and the exception is then rethrown unchanged, so the
                // run still stops and is reported as failed.
                MessageBox.Show(ex.Message, "Création de la base sqlite", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                throw;
            }
        }



        /// <summary>Import des données en base</summary>
        /// <param name="ipe">Numéro d'identification de l'établissement</param>
        /// <param name="strAnnee">Année d'envoi</param>
        /// <param name="strMois">Mois d'envoi</param>
        /// <param name="strRepEntree">Répertoire des données d'entrée</param>
        /// <param name="strRepTravail">Répertoire de travail</param>
        private static void ImportDonnees(string ipe, string strAnnee, string strMois
            , string strRepEntree, string strRepTravail)
        {
            // The exporter reads from the input data folder and writes into the work folder.
            // Because strRepTravail ends with a separator, the formatted import paths contain a
            // doubled backslash before the file name.
            try
            {
                PmsiExporter chargeur = new PmsiExporter();
                chargeur.SetBackupFolder(strRepEntree);
                chargeur.SetTempFolder(strRepTravail);
                // The two import calls run only when ImportPmsiFile returns true; false becomes an
                // exception, so the run never continues without loaded data.
                if (chargeur.ImportPmsiFile(ipe, strAnnee, strMois))
                {
                    GestionBase.Import_TRA(
                        String.Format("{0}\\TRA_TRA_epmsi_tra_master.txt"
                            , strRepTravail)
                        , "TRA");

                    GestionBase.Import_STA(
                        String.Format("{0}\\STA_STA_staepmsi_sta_master.txt"
                            , strRepTravail)
                        , "STA");
                }
                else
                {
                    // This message is what appears in the dialog and makes the log read "Echec.".
                    throw new Exception("Problème dans l'Hydratation du Chargeur");
                }

            }
            catch
            {
                throw;
            }

        }


        /// <summary>Téléchargement du fichier valorisation</summary>
        /// <param name="strUrl">Lien Internet</param>
        /// <param name="repTempo">Répertoire temporaire</param>
        private static void TelechargementValorisation(string strUrl, string repTempo)
        {
            // These three are declared outside the try so that finally can release whichever of
            // them were actually created before a failure.
            System.IO.Stream objStream = null;
            System.IO.FileStream objFileStream = null;
            System.IO.BinaryWriter objBWriter = null;
            try
            {
                //permet de forcer l'affichage 
                Application.DoEvents();

                //récupération de la configuration proxy 
                EPOPClientConfiguration clientConfig = new EPOPClientConfiguration();
                // Proxy settings come from the client configuration file. Without a proxy, the
                // request sends the current Windows user's credentials.
                clientConfig.LoadFromFile();

                // Timeout -1 means the request waits without limit, so a stalled server keeps the
                // UI thread blocked.
                HttpWebRequest objWebRequest = (HttpWebRequest)HttpWebRequest.Create(new Uri(strUrl));
                objWebRequest.Timeout = -1; // timeout infini

                if (clientConfig.UseProxy)
                    objWebRequest.Proxy = Library.CreateProxy(clientConfig.UseProxy, clientConfig.ProxyHost, clientConfig.ProxyPort, clientConfig.UseProxyAutentification, clientConfig.ProxyUser, clientConfig.ProxyPassword); //proxy standard avec autentification ou pas.
                else
                    objWebRequest.Credentials = CredentialCache.DefaultCredentials; //utilisation des credentials par défaub pour le proxy

                // The response is copied in 1024-byte chunks into valorisation.zip in the work
                // folder. Any previous file of that name is deleted first, and FileMode.Create
                // truncates it anyway.
                objStream = ((HttpWebResponse)objWebRequest.GetResponse()).GetResponseStream();
                byte[] tabBuffer = new byte[1024];
                // Create the file containing the updated data.
                File.Delete(repTempo + "valorisation.zip");
                objFileStream = new System.IO.FileStream(
                    repTempo + "valorisation.zip"
                    , System.IO.FileMode.Create
                    );
                // This BinaryWriter receives the chunks copied from the response stream in the
                // loop below and writes them into the zip file.
                objBWriter = new System.IO.BinaryWriter(objFileStream, Encoding.Default);
                int offset = 0;

                while (true)
                {
                    int bytesRead = objStream.Read(tabBuffer, 0, tabBuffer.Length);
                    if (bytesRead == 0)
                        break;
                    //si une erreur 404 fichier non trouve survient 
                    if (offset == 0 && tabBuffer[0] == 75)
                        //lance une exception
                        throw new Exception("Fichier de valorisation introuvable sur le serveur.");
                    // offset counts the chunks read, so the first-byte test above applies only to
                    // the first chunk, before anything has been written.
                    offset++;
                    //écriture 
                    objBWriter.Write(tabBuffer, 0, bytesRead);
                }
            }
            catch (Exception ex)
            {
                // The message is shown here and the exception is rethrown, so GenerationResultat
                // and the click handler report it again.
                MessageBox.Show("Erreur lors du téléchargement de l'exécutable de valorisation\n" + ex.Message, "Erreur Téléchargement", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                throw;
            }
            finally
            {
                if (objStream != null)
                {
                    objStream.Dispose();
                }
                if (objFileStream != null)
                {
                    objFileStream.Dispose();
                }
                if (objBWriter != null)
                {
                    objBWriter.Close();
                }
            }
        }


        /// <summary>Génération du fichier résultat pour export EPMSI Client</summary>
        /// <param name="ipe">Numéro d'identification de l'établissement</param>
        /// <param name="strAnnee">Année d'envoi</param>
        /// <param name="strMois">Mois d'envoi</param>
        /// <param name="strRepTravail">Répertoire de travail</param>
        /// <param name="strRepDest">Répertoire destination du fichier</param>
        private static void GenerationResultat(string ipe, string strAnnee, string strMois
            , string strRepTravail, string strRepDest)
        {

            try
            {
                string strIpe;
                // boolPbFINESS was set in cmdTraitement_Click when the reference base existed, and
                // Moteur.IPE was computed then by CalculeFiness.
                if (Moteur.boolPbFINESS)
                    strIpe = Moteur.IPE;
                else
                    strIpe = ipe;

                // The month is not zero-padded, because it comes from an int's ToString; number
                // 123456789, year 2014 and month "3" give "123456789_2014_3".
                string periode = string.Format(
                    "{0}_{1}_{2}"
                    , strIpe
                    , strAnnee
                    , strMois);


                // The URL template comes from settings; argument {0} is the year, {1} the month
                // and {2} the establishment number.
                string strUrlValorisation = string.Format(
                    Properties.Settings.Default.UrlValorisation
                    , strAnnee
                    , strMois
                    , strIpe
                    );



                //Téléchargement du fichier de Valorisation
                TelechargementValorisation(
                    strUrlValorisation
                    , strRepTravail
                    );

                // The zip is expanded into B567_FichierEPMSIresultat under the work folder.
                // NettoyageRepperto removes that folder by the same name.
                QuateviaZipNetLib zip = new QuateviaZipNetLib();

                zip.ZipFileName = strRepTravail + "valorisation.zip";
                zip.OutputFolder = strRepTravail + @"B567_FichierEPMSIresultat";

                string strDecompressionDetail;
                zip.Unzip();

                // The expected detail file sits directly in the work folder, not in the extraction
                // folder. When it is absent, the first .txt found in the extraction folder is
                // moved there under this name; if no .txt was extracted, the index throws and the
                // run fails.
                strDecompressionDetail = string.Format(
                        @"{0}B567_RESULTAT_{1}.txt"
                        , strRepTravail
                        , periode
                        );

                //renommage du fichier issu de Du par nom de PROD
                if (!File.Exists(strDecompressionDetail))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(strRepTravail + @"B567_FichierEPMSIresultat");
                    File.Move(dirInfo.GetFiles("*.txt")[0].FullName, strDecompressionDetail);
                }

                //import des données
                GestionBase.Import_VALO(
                    strDecompressionDetail
                    , "VALO");


                //création des tables utiles
                GestionBase.CREATE_EPMSI_LOCAL(
                    "TRAnomalieVisual");
                // Both table creations take the same name argument and run after Import_VALO, once
                // the imported data they may depend on is in the base.
                GestionBase.CREATE_EPMSI_PMSI(
                    "TRAnomalieVisual");

                // The XML file is written inside the destination folder, as the log is.
                GestionBase.CreateResultFile(
                    strIpe
                    , strDecompressionDetail
                    , string.Format(
                        @"{0}\EPMS_{1}.XML"
                        , strRepDest
                        , periode));

            }
            catch (Exception ex)
            {
                // Shown with the stack trace and then rethrown; the caller's dialog repeats the
                // same exception.
                MessageBox.Show(ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace, "Maskéa", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                throw;
            }

        }


        /// <summary>Fonction principale de traitement</summary>
        /// <param name="ipe">Numéro d'identification de l'établissement</param>
        /// <param name="strAnnee">Année d'envoi</param>
        /// <param name="strMois">Mois d'envoi</param>
        /// <param name="strRepEntree">Répertoire des données d'entrée</param>
        /// <param name="strRepTravail">Répertoire de travail</param>
        /// <param name="strRepTempo">Répertoire temporaire</param>
        /// <param name="strRepDest">Répertoire destination du fichier</param>
        private static void TreatmentExecute(string ipe, string strAnnee, string strMois
            , string strRepEntree, string strRepTravail, string strRepTempo, string strRepDest)
        {
            // The steps share the SQLite base and the work folder, so their order is fixed: the
            // base must exist before the import, and the imported data before the result is
            // generated.
            try
            {
                //Création de la base sqlite
                CreationBase(strRepTempo);

                //Import en base des données du chargeur
                ImportDonnees(ipe, strAnnee, strMois
                    , strRepEntree, strRepTravail);

                //Téléchargement du fichier valorisation, création des tables et génération fichier résultat
                GenerationResultat(ipe, strAnnee, strMois
               , strRepTravail, strRepDest);
            }
            catch
            {
                // finally runs cleanup on success and on failure. If NettoyageRepperto itself
                // throws, that exception replaces the original one on its way to the caller.
                throw;
            }
            finally
            {
                //appel du ménage
                NettoyageRepperto(ipe, strAnnee, strMois
                    , strRepTravail);
            }

        }



        /// <summary>Effectue le ménage du répertoire de travail</summary>
        /// <param name="ipe">Numéro d'identification de l'établissement</param>
        /// <param name="strAnnee">Année d'envoi</param>
        /// <param name="strMois">Mois d'envoi</param>
        /// <param name="strRepTravail">Répertoire de travail</param>
        private static void NettoyageRepperto(string ipe, string strAnnee, string strMois, string strRepTravail)
        {
            // Tables are dropped through GestionBase before any folder is deleted, while the base
            // file under temp\ still exists.
            try
            {
                //suppression des tables
                GestionBase.CleanUpDB();

                // The extraction folder, when the run got as far as the unzip, is removed first,
                // then the whole work folder with everything left in it.
                if (Directory.Exists(strRepTravail + @"B567_FichierEPMSIresultat"))
                    Directory.Delete(strRepTravail + @"B567_FichierEPMSIresultat", true);
                // The whole work folder, including temp\ with the SQLite base and the downloaded
                // zip, is removed recursively; the next run recreates it.
                Directory.Delete(strRepTravail, true);
            }
            catch
            {
                throw;
            }
        }



        /// <summary>
        /// A non-empty path is handed to the associated program, normally a file browser. Any
        /// failure, including a folder that no longer exists, ends in the warning dialog of the
        /// catch.
        /// </summary>
        private void cmdAfficherRepertoireSortie_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.OutputFolderResult.Text != string.Empty)
                {
                    OuvrirAvecApplicationAssociee(this.OutputFolderResult.Text);
                }
                else
                {
                    const string Titre = "Répertoire de résultat non précisé";
                    MessageBox.Show("Vous n'avez pas précisé de répertoire de résultat!"
                        + "\nCliquez sur le bouton n°4 du panneau \"2. Traitement\" pour choisir le répertoire où sera"
                        + " généré votre fichier de résultat."
                        , Titre
                        , MessageBoxButtons.OK
                        , MessageBoxIcon.Warning
                        );
                }
            }
            catch (Exception ex)
            {
                const string Titre = "Répertoire de résultat non précisé";
                MessageBox.Show("Une erreur c'est produite..."
                + "\nDétail de l'erreur : " + ex.Message, Titre
                , MessageBoxButtons.OK
                , MessageBoxIcon.Warning
                );

            }
        }
        #endregion

        #region désignée

        /// <summary>
        /// components holds the tooltip created in InitializeComponent; disposing the container
        /// releases it with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Génération de code Windows Form
        /// <summary>
        /// Builds and places the controls and wires their events. The period entries are fixed
        /// strings in the "YYYY / Mmm" form that cmdTraitement_Click parses by position. The
        /// establishment field accepts at most 9 characters, and the default-folder box starts
        /// checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVisualValoLamdaSej));
            this.folderBrowserDialogEntree = new System.Windows.Forms.FolderBrowserDialog();
            this.fichierMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.quitterMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.referentielsMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.telechargerFinessMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideVideMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideUtilisateurMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.GroupBox3 = new System.Windows.Forms.GroupBox();
            this.numFINESStextBox = new System.Windows.Forms.TextBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.periodeListBox = new System.Windows.Forms.ComboBox();
            this.cmdQuit = new System.Windows.Forms.Button();
            this.cmdTraitement = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.fichierMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.quitterMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.referentielsMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.telechargerFinessMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideVideMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideUtilisateurMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.fichierMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.quitterMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.referentielsMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.telechargerFinessMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideVideMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.aideUtilisateurMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuPrincipal = new System.Windows.Forms.MenuStrip();
            this.fichierMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quitterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aideMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aideUtilisateurMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.OutputDirectoryBrowseButton = new System.Windows.Forms.Button();
            this.OutputFolderTextBox = new System.Windows.Forms.TextBox();
            this.UseDefaultDirectoryCheckBox = new System.Windows.Forms.CheckBox();
            this.ResultDirectoryBrowseButton = new System.Windows.Forms.Button();
            this.Label1 = new System.Windows.Forms.Label();
            this.OutputFolderResult = new System.Windows.Forms.TextBox();
            this.lStatus = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.checkMode = new System.Windows.Forms.CheckBox();
            this.cmdAfficherRepertoireSortie = new System.Windows.Forms.Button();
            this.GroupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.menuPrincipal.SuspendLayout();
            this.GroupBox1.SuspendLayout();
            this.SuspendLayout();
            this.fichierMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quitterMenuItem1});
            this.fichierMenuItem1.Name = "fichierMenuItem1";
            this.fichierMenuItem1.Size = new System.Drawing.Size(50, 20);
            this.fichierMenuItem1.Text = "Fichier";
            this.quitterMenuItem1.Name = "quitterMenuItem1";
            this.quitterMenuItem1.Size = new System.Drawing.Size(111, 22);
            this.quitterMenuItem1.Text = "Quitter";
            this.quitterMenuItem1.Click += new System.EventHandler(this.quitterToolStripMenuItem_Click);
            this.referentielsMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.telechargerFinessMenuItem1});
            this.referentielsMenuItem1.Name = "referentielsMenuItem1";
            this.referentielsMenuItem1.Size = new System.Drawing.Size(81, 20);
            this.referentielsMenuItem1.Text = "Référentiels";
            this.telechargerFinessMenuItem1.Name = "telechargerFinessMenuItem1";
            this.telechargerFinessMenuItem1.Size = new System.Drawing.Size(248, 22);
            this.telechargerFinessMenuItem1.Text = "Télécharger FINESS";
            this.aideMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aideVideMenuItem1,
            this.aideUtilisateurMenuItem1});
            this.aideMenuItem1.Name = "aideMenuItem1";
            this.aideMenuItem1.Size = new System.Drawing.Size(24, 20);
            this.aideMenuItem1.Text = "?";
            this.aideVideMenuItem1.Name = "aideVideMenuItem1";
            this.aideVideMenuItem1.Size = new System.Drawing.Size(169, 22);
            this.aideUtilisateurMenuItem1.Name = "aideUtilisateurMenuItem1";
            this.aideUtilisateurMenuItem1.Size = new System.Drawing.Size(169, 22);
            this.aideUtilisateurMenuItem1.Text = "Aide utilisateur";
            this.aideUtilisateurMenuItem1.Click += new System.EventHandler(this.aideUtilisateur_Click);
            this.GroupBox3.Controls.Add(this.numFINESStextBox);
            this.GroupBox3.Controls.Add(this.Label2);
            this.GroupBox3.Location = new System.Drawing.Point(12, 34);
            this.GroupBox3.Name = "GroupBox3";
            this.GroupBox3.Size = new System.Drawing.Size(167, 78);
            this.GroupBox3.TabIndex = 1;
            this.GroupBox3.TabStop = false;
            this.GroupBox3.Text = "1. Etablissement";
            this.numFINESStextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numFINESStextBox.Location = new System.Drawing.Point(68, 20);
            this.numFINESStextBox.MaxLength = 9;
            this.numFINESStextBox.Name = "numFINESStextBox";
            this.numFINESStextBox.Size = new System.Drawing.Size(84, 20);
            this.numFINESStextBox.TabIndex = 1;
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(7, 24);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(54, 13);
            this.Label2.TabIndex = 0;
            this.Label2.Text = "N° FINESS";
            this.periodeListBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.periodeListBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.periodeListBox.FormattingEnabled = true;
            this.periodeListBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.periodeListBox.Items.AddRange(new object[] {
            "2014 / Jan",
            "2014 / Fév",
            "2014 / Mar",
            "2014 / Avr",
            "2014 / Mai",
            "2014 / Jui",
            "2014 / Jul",
            "2014 / Aou",
            "2014 / Sep",
            "2014 / Oct",
            "2014 / Nov",
            "2014 / Déc(2013)",
            "2015 / Jan"});
            this.periodeListBox.Location = new System.Drawing.Point(12, 135);
            this.periodeListBox.Name = "periodeListBox";
            this.periodeListBox.Size = new System.Drawing.Size(167, 21);
            this.periodeListBox.TabIndex = 3;
            this.cmdQuit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdQuit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdQuit.Location = new System.Drawing.Point(523, 256);
            this.cmdQuit.Name = "cmdQuit";
            this.cmdQuit.Size = new System.Drawing.Size(110, 23);
            this.cmdQuit.TabIndex = 7;
            this.cmdQuit.Text = "Quitter";
            this.cmdQuit.UseVisualStyleBackColor = true;
            this.cmdQuit.Click += new System.EventHandler(this.cmdQuit_Click);
            this.cmdTraitement.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdTraitement.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdTraitement.Location = new System.Drawing.Point(6, 19);
            this.cmdTraitement.Name = "cmdTraitement";
            this.cmdTraitement.Size = new System.Drawing.Size(605, 23);
            this.cmdTraitement.TabIndex = 6;
            this.cmdTraitement.Text = "3. Traitement";
            this.cmdTraitement.UseVisualStyleBackColor = true;
            this.cmdTraitement.Click += new System.EventHandler(this.cmdTraitement_Click);
            this.groupBox2.Controls.Add(this.cmdTraitement);
            this.groupBox2.Location = new System.Drawing.Point(13, 194);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(620, 56);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.fichierMenuItem2.Name = "fichierMenuItem2";
            this.fichierMenuItem2.Size = new System.Drawing.Size(50, 20);
            this.fichierMenuItem2.Text = "Fichier";
            this.quitterMenuItem2.Name = "quitterMenuItem2";
            this.quitterMenuItem2.Size = new System.Drawing.Size(152, 22);
            this.quitterMenuItem2.Text = "Quitter";
            this.quitterMenuItem2.Click += new System.EventHandler(this.quitterToolStripMenuItem_Click);
            this.referentielsMenuItem2.Name = "referentielsMenuItem2";
            this.referentielsMenuItem2.Size = new System.Drawing.Size(81, 20);
            this.referentielsMenuItem2.Text = "Référentiels";
            this.telechargerFinessMenuItem2.Name = "telechargerFinessMenuItem2";
            this.telechargerFinessMenuItem2.Size = new System.Drawing.Size(247, 22);
            this.telechargerFinessMenuItem2.Text = "Télécharger FINESS";
            this.aideMenuItem2.Name = "aideMenuItem2";
            this.aideMenuItem2.Size = new System.Drawing.Size(24, 20);
            this.aideMenuItem2.Text = "?";
            this.aideVideMenuItem2.Name = "aideVideMenuItem2";
            this.aideVideMenuItem2.Size = new System.Drawing.Size(32, 19);
            this.aideUtilisateurMenuItem2.Name = "aideUtilisateurMenuItem2";
            this.aideUtilisateurMenuItem2.Size = new System.Drawing.Size(152, 22);
            this.aideUtilisateurMenuItem2.Text = "Aide utilisateur";
            this.aideUtilisateurMenuItem2.Click += new System.EventHandler(this.aideUtilisateur_Click);
            this.fichierMenuItem3.Name = "fichierMenuItem3";
            this.fichierMenuItem3.Size = new System.Drawing.Size(50, 20);
            this.fichierMenuItem3.Text = "Fichier";
            this.quitterMenuItem3.Name = "quitterMenuItem3";
            this.quitterMenuItem3.Size = new System.Drawing.Size(152, 22);
            this.quitterMenuItem3.Text = "Quitter";
            this.quitterMenuItem3.Click += new System.EventHandler(this.quitterToolStripMenuItem_Click);
            this.referentielsMenuItem3.Name = "referentielsMenuItem3";
            this.referentielsMenuItem3.Size = new System.Drawing.Size(81, 20);
            this.referentielsMenuItem3.Text = "Référentiels";
            this.telechargerFinessMenuItem3.Name = "telechargerFinessMenuItem3";
            this.telechargerFinessMenuItem3.Size = new System.Drawing.Size(243, 22);
            this.telechargerFinessMenuItem3.Text = "Télécharger FINESS";
            this.aideMenuItem3.Name = "aideMenuItem3";
            this.aideMenuItem3.Size = new System.Drawing.Size(24, 20);
            this.aideMenuItem3.Text = "?";
            this.aideVideMenuItem3.Name = "aideVideMenuItem3";
            this.aideVideMenuItem3.Size = new System.Drawing.Size(32, 19);
            this.aideUtilisateurMenuItem3.Name = "aideUtilisateurMenuItem3";
            this.aideUtilisateurMenuItem3.Size = new System.Drawing.Size(152, 22);
            this.aideUtilisateurMenuItem3.Text = "Aide utilisateur";
            this.aideUtilisateurMenuItem3.Click += new System.EventHandler(this.aideUtilisateur_Click);
            this.menuPrincipal.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fichierMenuItem,
            this.aideMenuItem});
            this.menuPrincipal.Location = new System.Drawing.Point(0, 0);
            this.menuPrincipal.Name = "menuPrincipal";
            this.menuPrincipal.Size = new System.Drawing.Size(645, 24);
            this.menuPrincipal.TabIndex = 0;
            this.menuPrincipal.Text = "MenuStrip1";
            this.fichierMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quitterMenuItem});
            this.fichierMenuItem.Name = "fichierMenuItem";
            this.fichierMenuItem.Size = new System.Drawing.Size(54, 20);
            this.fichierMenuItem.Text = "Fichier";
            this.quitterMenuItem.Name = "quitterMenuItem";
            this.quitterMenuItem.Size = new System.Drawing.Size(111, 22);
            this.quitterMenuItem.Text = "Quitter";
            this.quitterMenuItem.Click += new System.EventHandler(this.quitterToolStripMenuItem_Click);
            this.aideMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aideUtilisateurMenuItem});
            this.aideMenuItem.Name = "aideMenuItem";
            this.aideMenuItem.Size = new System.Drawing.Size(24, 20);
            this.aideMenuItem.Text = "?";
            this.aideUtilisateurMenuItem.Name = "aideUtilisateurMenuItem";
            this.aideUtilisateurMenuItem.Size = new System.Drawing.Size(114, 22);
            this.aideUtilisateurMenuItem.Text = "Aide utilisateur";
            this.aideUtilisateurMenuItem.Click += new System.EventHandler(this.aideUtilisateur_Click);
            this.GroupBox1.Controls.Add(this.OutputDirectoryBrowseButton);
            this.GroupBox1.Controls.Add(this.OutputFolderTextBox);
            this.GroupBox1.Controls.Add(this.UseDefaultDirectoryCheckBox);
            this.GroupBox1.Location = new System.Drawing.Point(185, 34);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(448, 78);
            this.GroupBox1.TabIndex = 12;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "2. Répertoire des données d\'entrée";
            this.OutputDirectoryBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.OutputDirectoryBrowseButton.Image = ((System.Drawing.Image)(resources.GetObject("btnOutputDir.Image")));
            this.OutputDirectoryBrowseButton.Location = new System.Drawing.Point(413, 35);
            this.OutputDirectoryBrowseButton.Name = "OutputDirectoryBrowseButton";
            this.OutputDirectoryBrowseButton.Size = new System.Drawing.Size(29, 29);
            this.OutputDirectoryBrowseButton.TabIndex = 14;
            this.OutputDirectoryBrowseButton.UseVisualStyleBackColor = true;
            this.OutputDirectoryBrowseButton.Click += new System.EventHandler(this.cmdFichierSortie_Click);
            this.OutputFolderTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.OutputFolderTextBox.Location = new System.Drawing.Point(6, 41);
            this.OutputFolderTextBox.Name = "OutputFolderTextBox";
            this.OutputFolderTextBox.Size = new System.Drawing.Size(401, 20);
            this.OutputFolderTextBox.TabIndex = 13;
            this.OutputFolderTextBox.MouseHover += new System.EventHandler(this.OutputFolderTextBox_MouseHover);
            this.UseDefaultDirectoryCheckBox.AutoSize = true;
            this.UseDefaultDirectoryCheckBox.Checked = true;
            this.UseDefaultDirectoryCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.UseDefaultDirectoryCheckBox.Location = new System.Drawing.Point(6, 20);
            this.UseDefaultDirectoryCheckBox.Name = "UseDefaultDirectoryCheckBox";
            this.UseDefaultDirectoryCheckBox.Size = new System.Drawing.Size(248, 17);
            this.UseDefaultDirectoryCheckBox.TabIndex = 12;
            this.UseDefaultDirectoryCheckBox.Text = "Répertoire par defaut : %ApplicationData%\\Quatevia\\";
            this.UseDefaultDirectoryCheckBox.UseVisualStyleBackColor = true;
            this.UseDefaultDirectoryCheckBox.CheckedChanged += new System.EventHandler(this.UseDefaultDirectoryCheckBox_CheckedChanged);
            this.ResultDirectoryBrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ResultDirectoryBrowseButton.Image = ((System.Drawing.Image)(resources.GetObject("InputDirectoryBrowseButton.Image")));
            this.ResultDirectoryBrowseButton.Location = new System.Drawing.Point(598, 130);
            this.ResultDirectoryBrowseButton.Name = "ResultDirectoryBrowseButton";
            this.ResultDirectoryBrowseButton.Size = new System.Drawing.Size(29, 29);
            this.ResultDirectoryBrowseButton.TabIndex = 17;
            this.ResultDirectoryBrowseButton.UseVisualStyleBackColor = true;
            this.ResultDirectoryBrowseButton.Click += new System.EventHandler(this.cmdFichierResultat_Click);
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(188, 119);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(170, 13);
            this.Label1.TabIndex = 16;
            this.Label1.Text = "Répertoire de sortie du traitement";
            this.OutputFolderResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.OutputFolderResult.Location = new System.Drawing.Point(191, 136);
            this.OutputFolderResult.Name = "OutputFolderResult";
            this.OutputFolderResult.Size = new System.Drawing.Size(401, 20);
            this.OutputFolderResult.TabIndex = 15;
            this.lStatus.AutoSize = true;
            this.lStatus.BackColor = System.Drawing.Color.Orange;
            this.lStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lStatus.ForeColor = System.Drawing.Color.White;
            this.lStatus.Location = new System.Drawing.Point(13, 525);
            this.lStatus.Name = "lStatus";
            this.lStatus.Size = new System.Drawing.Size(0, 13);
            this.lStatus.TabIndex = 13;
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(12, 119);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(43, 13);
            this.Label3.TabIndex = 18;
            this.Label3.Text = "Periode";
            this.checkMode.AutoSize = true;
            this.checkMode.Location = new System.Drawing.Point(13, 262);
            this.checkMode.Name = "checkMode";
            this.checkMode.Size = new System.Drawing.Size(15, 14);
            this.checkMode.TabIndex = 19;
            this.checkMode.UseVisualStyleBackColor = true;
            this.checkMode.Visible = false;
            this.checkMode.CheckedChanged += new System.EventHandler(this.checkMode_CheckedChanged);
            this.cmdAfficherRepertoireSortie.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmdAfficherRepertoireSortie.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdAfficherRepertoireSortie.Location = new System.Drawing.Point(335, 165);
            this.cmdAfficherRepertoireSortie.Name = "cmdAfficherRepertoireSortie";
            this.cmdAfficherRepertoireSortie.Size = new System.Drawing.Size(257, 23);
            this.cmdAfficherRepertoireSortie.TabIndex = 20;
            this.cmdAfficherRepertoireSortie.Text = "Afficher le répertoire de sortie du traitement";
            this.cmdAfficherRepertoireSortie.UseVisualStyleBackColor = true;
            this.cmdAfficherRepertoireSortie.Click += new System.EventHandler(this.cmdAfficherRepertoireSortie_Click);
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(645, 295);
            this.Controls.Add(this.cmdAfficherRepertoireSortie);
            this.Controls.Add(this.checkMode);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.periodeListBox);
            this.Controls.Add(this.ResultDirectoryBrowseButton);
            this.Controls.Add(this.lStatus);
            this.Controls.Add(this.cmdQuit);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.GroupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.OutputFolderResult);
            this.Controls.Add(this.GroupBox3);
            this.Controls.Add(this.menuPrincipal);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuPrincipal;
            this.MaximizeBox = false;
            this.Name = "frmVisualValoLamdaSej";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VisualValoLamdSej";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVisualValoLamdaSej_FormClosing);
            this.Load += new System.EventHandler(this.frmVisualValoLamdaSej_Load);
            this.GroupBox3.ResumeLayout(false);
            this.GroupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.menuPrincipal.ResumeLayout(false);
            this.menuPrincipal.PerformLayout();
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shared by both browse buttons, for the input folder and for the result folder.
        /// </summary>
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogEntree;
        private System.Windows.Forms.ToolStripMenuItem fichierMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem quitterMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem referentielsMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem telechargerFinessMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aideMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aideVideMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aideUtilisateurMenuItem1;
        private System.Windows.Forms.GroupBox GroupBox3;
        private System.Windows.Forms.Label Label2;
        /// <summary>
        /// Holds the establishment number used for the import, the URL, file names and the log.
        /// </summary>
        private System.Windows.Forms.TextBox numFINESStextBox;
        private System.Windows.Forms.Button cmdQuit;
        private System.Windows.Forms.Button cmdTraitement;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ToolStripMenuItem fichierMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem quitterMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem referentielsMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem telechargerFinessMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem aideMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem aideVideMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem aideUtilisateurMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem fichierMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem quitterMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem referentielsMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem telechargerFinessMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem aideMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem aideVideMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem aideUtilisateurMenuItem3;
        private System.Windows.Forms.MenuStrip menuPrincipal;
        private System.Windows.Forms.ToolStripMenuItem fichierMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quitterMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aideMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aideUtilisateurMenuItem;
        /// <summary>
        /// A drop-down list only, so its text is always one of the fixed entries or empty, which
        /// the substring parsing in cmdTraitement_Click relies on.
        /// </summary>
        private System.Windows.Forms.ComboBox periodeListBox;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox GroupBox1;
        private System.Windows.Forms.Button OutputDirectoryBrowseButton;
        /// <summary>
        /// Despite its name, this field holds the input data folder, which is passed as the
        /// exporter's backup folder.
        /// </summary>
        private System.Windows.Forms.TextBox OutputFolderTextBox;
        private System.Windows.Forms.CheckBox UseDefaultDirectoryCheckBox;
        private System.Windows.Forms.Label lStatus;
        private System.Windows.Forms.Label Label1;
        /// <summary>
        /// The destination folder; it receives the XML result and treatmentResults.txt.
        /// </summary>
        private System.Windows.Forms.TextBox OutputFolderResult;
        private System.Windows.Forms.Button ResultDirectoryBrowseButton;
        private System.Windows.Forms.Label Label3;
        /// <summary>
        /// Hidden at design time; it is the only control that sets Moteur.Mode.
        /// </summary>
        private System.Windows.Forms.CheckBox checkMode;
        private System.Windows.Forms.Button cmdAfficherRepertoireSortie;
        #endregion

    }
}
