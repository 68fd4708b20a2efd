using System;

namespace Quatevia.ePMSI.ePmsiInfo
{
    /// <summary>
    /// Valeurs des paramètres d'une demande à la plateforme ePMSI
    /// </summary>
    public class EnumParamEpmsi
    {
        public enum ChampPMSI { PMSI_MCO }

        public enum StatutEtab { E }

        public enum TypeFichier { Valide }
    }
}
