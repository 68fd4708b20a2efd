using System;
using System.IO;
using System.Net;
using Quatevia.ePMSI.Tools;

namespace Quatevia.ePMSI.ePmsiInfo
{
    /// <summary>
    /// Demande à la plateforme ePMSI la signature de l'archive enregistrée pour les paramètres
    /// donnés; l'adresse de la plateforme et le proxy sont ceux de la configuration du client ePMSI.
    /// </summary>
    public class GetInfoPMSI
    {
        private String m_SignatureArchive;//signature de l'archive, "" si la plateforme n'en a aucune
        public String SignatureArchive
        {
            get { return m_SignatureArchive; }
        }

        public GetInfoPMSI(ParamInfoPMSI param)
        {
            // The configuration file is read again for each request.
            EPOPClientConfiguration clientConfig = new EPOPClientConfiguration();
            clientConfig.LoadFromFile();

            // Values are inserted without URL escaping. A missing address leaves a relative
            // string, and new Uri throws on it.
            String strUrl = String.Format("{0}?Finess={1}&Annee={2}&Periode={3}&Champ={4}&Statut={5}&Type={6}"
                , clientConfig.AdresseEPMSI
                , param.Finess
                , param.Annee
                , param.Periode
                , param.ChampDuPMSI
                , param.StatutEtablissement
                , param.TypeFichier);

            HttpWebRequest objWebRequest = (HttpWebRequest)HttpWebRequest.Create(new Uri(strUrl));
            // Without a configured proxy, the request keeps the system default proxy.
            if (clientConfig.UseProxy)
                objWebRequest.Proxy = Library.CreateProxy(clientConfig.UseProxy, clientConfig.ProxyHost, clientConfig.ProxyPort, clientConfig.UseProxyAutentification, clientConfig.ProxyUser, clientConfig.ProxyPassword);

            // An error status makes GetResponse throw a WebException, and no signature is set.
            using (HttpWebResponse objReponse = (HttpWebResponse)objWebRequest.GetResponse())
            {
                using (StreamReader sr = new StreamReader(objReponse.GetResponseStream()))
                {
                    // Trim removes a trailing line break. An empty body gives "".
                    m_SignatureArchive = sr.ReadToEnd().Trim();
                }
            }
        }
    }
}
