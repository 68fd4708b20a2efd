using System;
using VisuValoConsole;

namespace Records
{
    /// <summary>
    /// Récupère dans le dossier de sauvegarde l'archive PMSI validée sur ePMSI et en extrait les
    /// fichiers dans le dossier temporaire, par l'ImporterSrv.
    /// </summary>
    public class PmsiExporter
    {
        private String m_BackupFolder;//dossier des archives PMSI
        private String m_TempFolder;//dossier d'extraction

        public void SetBackupFolder(String backupFolder)
        {
            m_BackupFolder = backupFolder;
        }

        public void SetTempFolder(String tempFolder)
        {
            m_TempFolder = tempFolder;
        }

        /// <summary>vrai si l'archive validée a été trouvée et extraite</summary>
        public bool ImportPmsiFile(String finess, String annee, String mois)
        {
            ImporterSrv importeur = new ImporterSrv();
            importeur.RepTrav = m_TempFolder;
            return importeur.RecupereFichierValiderEPmsi(finess, annee, mois, m_BackupFolder) != null;
        }
    }
}
