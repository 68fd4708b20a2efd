/*
 * Values of one request to the ePMSI platform. GetInfoPMSI formats each property into its query
 * string, enums by member name. An untouched instance therefore sends year 0, period 0, an empty
 * Finess and the single member of each enum.
 */
using System;

namespace Quatevia.ePMSI.ePmsiInfo
{
    /// <summary>
    /// Paramètres d'une demande d'information à la plateforme ePMSI
    /// </summary>
    public class ParamInfoPMSI
    {
        private int m_Annee;
        public int Annee
        {
            get { return m_Annee; }
            set { m_Annee = value; }
        }

        private String m_Finess;
        public String Finess
        {
            get { return m_Finess; }
            set { m_Finess = value; }
        }

        /// <summary>
        /// Sent as a plain number with no zero padding, so it lines up with the period part of
        /// archive names of the form finess.year.period.
        /// </summary>
        private int m_Periode;
        public int Periode
        {
            get { return m_Periode; }
            set { m_Periode = value; }
        }

        private EnumParamEpmsi.ChampPMSI m_ChampDuPMSI;
        public EnumParamEpmsi.ChampPMSI ChampDuPMSI
        {
            get { return m_ChampDuPMSI; }
            set { m_ChampDuPMSI = value; }
        }

        private EnumParamEpmsi.StatutEtab m_StatutEtablissement;
        public EnumParamEpmsi.StatutEtab StatutEtablissement
        {
            get { return m_StatutEtablissement; }
            set { m_StatutEtablissement = value; }
        }

        private EnumParamEpmsi.TypeFichier m_TypeFichier;
        public EnumParamEpmsi.TypeFichier TypeFichier
        {
            get { return m_TypeFichier; }
            set { m_TypeFichier = value; }
        }
    }
}
