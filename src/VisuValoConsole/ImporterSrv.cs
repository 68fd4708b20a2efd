/*
 * Finds the validated MCO PMSI file of an establishment for a given year and period. A lookup
 * first gets the archive signature, then a backup folder is searched for that archive. RepTrav
 * should be set before the call, as it becomes the archive's temporary folder. When the engine's
 * boolPbFINESS flag is set, engine-held identifiers replace the caller's finess. Every failure or
 * empty result gives null.
 */
using System;
using Quatevia.ePMSI.ePmsiInfo;

namespace VisuValoConsole
{
    public class ImporterSrv
    {
        /// <summary>
        /// Working folder handed to each Archive as RepertoireTmp.
        /// </summary>
        private String m_RepTrav;//répertoire de travail
        public String RepTrav
        {
            get { return m_RepTrav; }
            set { m_RepTrav = value; }
        }


        #region fonction epmsi

        /// <summary>
        /// fonction qui récupère le fichier VALIDE
        /// </summary>
        public String RecupereFichierValiderEPmsi(String finess, String annee, String periode, String dossiersauvegarde)
        {
            Quatevia.ePMSI.ePmsiInfo.Archive _objArchive = null;
            String Reponse = null;
            Quatevia.ePMSI.ePmsiInfo.ParamInfoPMSI _objParamInfoPMSI = new Quatevia.ePMSI.ePmsiInfo.ParamInfoPMSI();
            // Convert.ToInt32 runs outside the try, so a non-numeric year or period throws instead
            // of returning null.
            _objParamInfoPMSI.Annee = Convert.ToInt32(annee);
            if (Quatevia.Lets.Metier.Moteur.boolPbFINESS)
            {
                // The lookup uses IPE, while the later search uses NoFinessPMSI.
                _objParamInfoPMSI.Finess = Quatevia.Lets.Metier.Moteur.IPE;
            }
            else
            {
                _objParamInfoPMSI.Finess = finess;
            }
            _objParamInfoPMSI.Periode = Convert.ToInt32(periode);
            _objParamInfoPMSI.ChampDuPMSI = Quatevia.ePMSI.ePmsiInfo.EnumParamEpmsi.ChampPMSI.PMSI_MCO;
            _objParamInfoPMSI.StatutEtablissement = Quatevia.ePMSI.ePmsiInfo.EnumParamEpmsi.StatutEtab.E;
            _objParamInfoPMSI.TypeFichier = Quatevia.ePMSI.ePmsiInfo.EnumParamEpmsi.TypeFichier.Valide;
            Quatevia.ePMSI.ePmsiInfo.GetInfoPMSI _Infopmsi = new GetInfoPMSI(_objParamInfoPMSI);
            // An empty signature means there is no archive to look for, so the method stops before
            // building an Archive.
            if (_Infopmsi.SignatureArchive == "")
            {
                return null;
            }

            _objArchive = new Quatevia.ePMSI.ePmsiInfo.Archive();

            _objArchive.ExtensionsFiltrees = new string[] { ".txt", ".hli", ".edp", ".edn" };
            _objArchive.DossierSauvegarde = dossiersauvegarde;
            _objArchive.RepertoireTmp = m_RepTrav;

            // Only the search is guarded: any exception it raises becomes a null result.
            try
            {
                if (Quatevia.Lets.Metier.Moteur.boolPbFINESS)
                {
                    Reponse = _objArchive.SearchBackUpFile(
                                    Quatevia.Lets.Metier.Moteur.NoFinessPMSI,
                                    annee,
                                    periode,
                                    _Infopmsi.SignatureArchive);
                }
                else
                {
                    Reponse = _objArchive.SearchBackUpFile(
                                                         finess,
                                                         annee,
                                                         periode,
                                                         _Infopmsi.SignatureArchive);
                }

            }
            catch
            {
                return null;
            }
            // An empty answer is turned into null, so callers need only one check.
            if (String.IsNullOrEmpty(Reponse))
            {
                return null;
            }
            return Reponse;
        }
        #endregion

    }
}
