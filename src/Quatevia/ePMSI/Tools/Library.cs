using System;
using System.Net;

namespace Quatevia.ePMSI.Tools
{
    public class Library
    {
        /// <summary>
        /// Proxy host:port, avec les identifiants donnés seulement si l'authentification est demandée
        /// </summary>
        public static WebProxy CreateProxy(bool useProxy, String host, int port, bool useAutentification, String user, String password)
        {
            if (!useProxy)
                return null;

            WebProxy proxy = new WebProxy(host, port);
            if (useAutentification)
                proxy.Credentials = new NetworkCredential(user, password);
            return proxy;
        }
    }
}
