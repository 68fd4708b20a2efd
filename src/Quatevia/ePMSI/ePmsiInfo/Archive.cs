using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Quatevia.ePMSI.ePmsiInfo
{
    /// <summary>
    /// Recherche dans le dossier de sauvegarde l'archive dont la signature est celle enregistrée
    /// par la plateforme ePMSI, et en extrait les fichiers utiles dans le répertoire temporaire.
    /// </summary>
    public class Archive
    {
        private String[] m_ExtensionsFiltrees;//extensions des fichiers extraits
        public String[] ExtensionsFiltrees
        {
            get { return m_ExtensionsFiltrees; }
            set { m_ExtensionsFiltrees = value; }
        }

        private String m_DossierSauvegarde;//dossier des archives PMSI
        public String DossierSauvegarde
        {
            get { return m_DossierSauvegarde; }
            set { m_DossierSauvegarde = value; }
        }

        private String m_RepertoireTmp;//répertoire d'extraction
        public String RepertoireTmp
        {
            get { return m_RepertoireTmp; }
            set { m_RepertoireTmp = value; }
        }

        /// <summary>
        /// Renvoie le chemin de l'archive finess.annee.periode.*.zip dont la signature (MD5) est
        /// celle donnée, après en avoir extrait les fichiers filtrés; null si aucune ne convient.
        /// </summary>
        public String SearchBackUpFile(String finess, String annee, String periode, String signature)
        {
            foreach (String fichier in Directory.GetFiles(m_DossierSauvegarde, String.Format("{0}.{1}.{2}.*", finess, annee, periode)))
            {
                if (!String.Equals(Path.GetExtension(fichier), ".zip", StringComparison.OrdinalIgnoreCase)
                    || !String.Equals(CalculeSignature(fichier), signature, StringComparison.OrdinalIgnoreCase))
                    continue;

                using (ZipArchive zip = ZipFile.OpenRead(fichier))
                {
                    foreach (ZipArchiveEntry entree in zip.Entries)
                    {
                        if (Array.IndexOf(m_ExtensionsFiltrees, Path.GetExtension(entree.Name).ToLower()) >= 0)
                            entree.ExtractToFile(Path.Combine(m_RepertoireTmp, entree.Name), true);
                    }
                }
                return fichier;
            }
            return null;
        }

        /// <summary>Signature MD5 d'un fichier, en hexadécimal</summary>
        private static String CalculeSignature(String fichier)
        {
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream fs = File.OpenRead(fichier))
                {
                    return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
                }
            }
        }
    }
}
