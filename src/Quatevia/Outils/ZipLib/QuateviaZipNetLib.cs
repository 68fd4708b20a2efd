/*
 * Extracts a zip archive into a folder. Set ZipFileName and OutputFolder before calling Unzip,
 * which passes both to ZipFile.ExtractToDirectory.
 */
using System;
using System.IO.Compression;

namespace Quatevia.Outils.ZipLib
{
    /// <summary>
    /// Décompression d'une archive zip dans un dossier
    /// </summary>
    public class QuateviaZipNetLib
    {
        private String m_ZipFileName;
        public String ZipFileName
        {
            get { return m_ZipFileName; }
            set { m_ZipFileName = value; }
        }

        private String m_OutputFolder;
        public String OutputFolder
        {
            get { return m_OutputFolder; }
            set { m_OutputFolder = value; }
        }

        public void Unzip()
        {
            // This overload creates OutputFolder when it is absent. It does not overwrite, so a
            // file that already exists at a target path throws IOException.
            ZipFile.ExtractToDirectory(m_ZipFileName, m_OutputFolder);
        }
    }
}
