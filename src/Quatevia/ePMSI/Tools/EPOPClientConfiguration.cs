/*
 * Reads the ePMSI client settings (proxy and platform address) from an XML file in the program's
 * base directory. Call LoadFromFile before reading the getters: until then, and when the file is
 * absent, the flags are false, the port is 0 and the strings are null. Each value is the text of
 * the root child element with the same name.
 */
using System;
using System.IO;
using System.Xml;

namespace Quatevia.ePMSI.Tools
{
    /// <summary>
    /// Configuration du client ePMSI : proxy et adresse de la plateforme, lues dans le fichier
    /// EPOPClientConfiguration.xml placé à côté du programme.
    /// </summary>
    public class EPOPClientConfiguration
    {
        /// <summary>
        /// Looked up in AppDomain base directory, not the working directory; the tests'
        /// EcrireConfiguration writes the file to that same place.
        /// </summary>
        public const String NomFichier = "EPOPClientConfiguration.xml";

        private bool m_UseProxy;
        public bool UseProxy
        {
            get { return m_UseProxy; }
        }

        private String m_ProxyHost;
        public String ProxyHost
        {
            get { return m_ProxyHost; }
        }

        private int m_ProxyPort;
        public int ProxyPort
        {
            get { return m_ProxyPort; }
        }

        private bool m_UseProxyAutentification;
        public bool UseProxyAutentification
        {
            get { return m_UseProxyAutentification; }
        }

        private String m_ProxyUser;
        public String ProxyUser
        {
            get { return m_ProxyUser; }
        }

        private String m_ProxyPassword;
        public String ProxyPassword
        {
            get { return m_ProxyPassword; }
        }

        private String m_AdresseEPMSI;//adresse de la plateforme ePMSI
        public String AdresseEPMSI
        {
            get { return m_AdresseEPMSI; }
        }

        /// <summary>
        /// Lit la configuration; sans fichier, ni proxy ni adresse de plateforme.
        /// </summary>
        public void LoadFromFile()
        {
            String chemin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, NomFichier);
            if (!File.Exists(chemin))
                return;

            XmlDocument doc = new XmlDocument();
            doc.Load(chemin);
            XmlElement racine = doc.DocumentElement;
            // All seven elements must be present: for a missing one the indexer returns null and
            // the read throws. Convert.ToBoolean ignores case, so the lowercase true and false
            // written by the tests parse.
            m_UseProxy = Convert.ToBoolean(racine["UseProxy"].InnerText);
            m_ProxyHost = racine["ProxyHost"].InnerText;
            // Must be integer text; an empty ProxyPort element makes Convert.ToInt32 throw
            // FormatException even when UseProxy is false.
            m_ProxyPort = Convert.ToInt32(racine["ProxyPort"].InnerText);
            m_UseProxyAutentification = Convert.ToBoolean(racine["UseProxyAutentification"].InnerText);
            m_ProxyUser = racine["ProxyUser"].InnerText;
            m_ProxyPassword = racine["ProxyPassword"].InnerText;
            m_AdresseEPMSI = racine["AdresseEPMSI"].InnerText;
        }
    }
}
