/*
 * Tests the import and table rules on a fresh SQLite database in a temporary folder. They cover
 * the TRA, STA and valuation imports, the local and PMSI status tables, the result file and the
 * finess lookup. Each constructor repoints the shared working folder and RSSSuppr file, so these
 * tests cannot run in parallel. Lignes reads any query back as pipe-joined rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Quatevia.Lets.Metier;
using Quatevia.Pmsi.Lamda.Donnees;
using Xunit;

namespace VisualValoLamdaSej.Tests
{
    /// <summary>Les règles des imports et des tables sur lesquelles repose le traitement.</summary>
    public class ReglesTests
    {
        private readonly string m_Dossier = Outils.NouveauDossier();

        public ReglesTests()
        {
            // Set before RecalculeCheminBase and CreationBase, called in that order, so the
            // database is built inside this test's folder.
            paramSQLite.RepTravail = m_Dossier + Path.DirectorySeparatorChar;
            paramSQLite.RecalculeCheminBase();
            Assert.True(GestionBase.CreationBase());
            Moteur.FicRSSSuppr = Path.Combine(m_Dossier, "RSSSuppr.txt");
        }

        string Fichier(string nom, params string[] lignes)
        {
            string chemin = Path.Combine(m_Dossier, nom);
            File.WriteAllLines(chemin, lignes);
            return chemin;
        }

        /// <summary>
        /// Also used for INSERT statements, which simply return no rows. Each row is its values
        /// joined with a pipe, in column order.
        /// </summary>
        static List<string> Lignes(string requete)
        {
            List<string> lignes = new List<string>();
            using (SQLiteConnection connexion = new SQLiteConnection("Data source=" + paramSQLite.connectionSQLite))
            {
                connexion.Open();
                using (SQLiteCommand commande = new SQLiteCommand(requete, connexion))
                using (SQLiteDataReader lecteur = commande.ExecuteReader())
                {
                    while (lecteur.Read())
                    {
                        object[] valeurs = new object[lecteur.FieldCount];
                        lecteur.GetValues(valeurs);
                        lignes.Add(string.Join("|", valeurs));
                    }
                }
            }
            return lignes;
        }

        [Fact]
        public void Import_TRA_FormateLesDatesEtGardeLaReferenceDepuisSon13eCaractere()
        {
            // The reference is expected to keep only RSS00007, from its 13th character on, and
            // both ddmmyyyy dates are expected in dd/mm/yyyy form.
            GestionBase.Import_TRA(Fichier("tra.txt", Outils.LigneTra(7, "ABCDEFGHIJKLRSS00007", "NIP7", "31122013", "02012014")), "TRA");
            Assert.Equal(new[] { "7|RSS00007|31/12/2013|02/01/2014" }, Lignes("SELECT IRGNIP, REFERENCE, DTENTRE, DTSORTIE FROM TRA"));
        }

        [Fact]
        public void Import_STA_LitLesDeuxDispositionsEtNormaliseLeStatut()
        {
            // Covers both layouts: the fixed 52-character line with " 0 60 ", and a semicolon line
            // whose third field is "0 7 0". Both statuses are expected without spaces, as 060 and
            // 070.
            GestionBase.Import_STA(Fichier("sta.txt", Outils.LigneSta(1, " 0 60 "), "STA000000" + "0000000002;x;0 7 0;y"), "STA");
            Assert.Equal(new[] { "1|060", "2|070" }, Lignes("SELECT IRGNIP, STA FROM STA ORDER BY IRGNIP"));
        }

        [Fact]
        public void Import_VALO_ReporteLesNumRegNulsDansRSSSupprSansLesValoriser()
        {
            string nul = Outils.LigneValo(2, "0", "+9", "X1Y2Z3-77;1");
            // The header line is expected to be skipped. EPMSIP +12*, +9 and -5 are expected as
            // 12, 0 and 5. The NUM_REG 0 row is expected to become 8000000001 and to be copied
            // unchanged into RSSSuppr.
            string valo = Fichier("valo.txt", "ENTETE", Outils.LigneValo(1, "1000000001", "+12*", "A"), nul, Outils.LigneValo(3, "1000000003", "-5", "C"));
            GestionBase.Import_VALO(valo, "VALO");
            // Un second import du même fichier donne les mêmes lignes.
            GestionBase.Import_VALO(valo, "VALO");
            Assert.Equal(new[] { "1|1000000001|12", "2|8000000001|0", "3|1000000003|5" }, Lignes("SELECT IRGNIP, NUM_REG, EPMSIP FROM VALO ORDER BY IRGNIP"));
            Assert.Equal(new[] { nul }, File.ReadAllLines(Moteur.FicRSSSuppr));
        }

        [Fact]
        public void CREATE_EPMSI_LOCAL_NeGardeQueLesSejoursDeStatut060()
        {
            // Stay 1 has status "0 60" and stay 2 has 070. Only stay 1 is expected in the local
            // table, with its NIP keeping the 20-character padding of the TRA line.
            GestionBase.Import_TRA(Fichier("tra.txt", Outils.LigneTra(1, "REFERENCE000RSS00001", "NIP1", "01022014", "05022014"), Outils.LigneTra(2, "REFERENCE000RSS00002", "NIP2", "03022014", "04022014")), "TRA");
            GestionBase.Import_STA(Fichier("sta.txt", Outils.LigneSta(1, "0 60"), Outils.LigneSta(2, "070")), "STA");
            GestionBase.Import_VALO(Fichier("valo.txt", "ENTETE", Outils.LigneValo(1, "11", "1", "A"), Outils.LigneValo(2, "12", "2", "B")), "VALO");

            GestionBase.CREATE_EPMSI_LOCAL("TRAnomalieVisual");
            Assert.Equal(new[] { "1|RSS00001|NIP1                |01/02/2014|05/02/2014|060" }, Lignes("SELECT IRGNIP, REFERENCE, NIP, DATEENTREE, DATESORTIE, STA FROM TRAnomalieVisual"));
            // Running CREATE_EPMSI_PMSI afterwards is expected to put both stays and their
            // statuses into the same table.
            GestionBase.CREATE_EPMSI_PMSI("TRAnomalieVisual");
            Assert.Equal(new[] { "1|060", "2|070" }, Lignes("SELECT IRGNIP, STA FROM TRAnomalieVisual ORDER BY IRGNIP"));
        }

        [Fact]
        public void CreateResultFile_NeRetireQueLesSejoursDontLaReferenceEstUnRSSU()
        {
            // The second reference ends in RSSU. With RSSSuppr empty, only stay 1 is expected in
            // the result, with code A01 from its valuation end A;1.
            Lignes("INSERT INTO TRAnomalieVisual (IRGNIP, REFERENCE, NIP, DATEENTREE, DATESORTIE, STA) VALUES " +
                   "(1, 'RSS00001', 'NIP1', '01/02/2014', '05/02/2014', '060'), (2, 'REFERENCE000000000RSSU', 'NIP2', '03/02/2014', '04/02/2014', '060')");
            File.WriteAllText(Moteur.FicRSSSuppr, "");
            string resultat = Path.Combine(m_Dossier, "EPMS.XML");
            GestionBase.CreateResultFile("130786049", Fichier("valo.txt", "ENTETE", Outils.LigneValo(1, "11", "1", "A;1"), Outils.LigneValo(2, "12", "2", "B;2")), resultat);
            Assert.Equal(new[] { "FINESS;IRGNIP;NUM_FINESS;NUM_ADM;NUM_REG;CODE;DATE;CODE_ERR;CODE_STA", "130786049;1;NIP1;01/02/2014;05/02/2014;A01" }, File.ReadAllLines(resultat));
        }

        [Fact]
        public void CalculeFiness_DonneLeNumeroCorrespondantALaPremiereLigneDuNumeroSaisi()
        {
            // Either ; or a space may separate the two numbers. For a repeated first number the
            // earlier line wins, so 310000550 maps to 310781406 and not to 999999999.
            Moteur.FicFINESS = Fichier("etablissements.sqlite", "310000550;310781406", "130000011 130786049", "310000550;999999999");
            Moteur.CalculeFiness("130000011");
            Assert.Equal("130786049", Moteur.IPE);
            Moteur.CalculeFiness("310000550");
            Assert.Equal("310781406", Moteur.IPE);
            // NoFinessPMSI is expected to keep the number as typed, while IPE holds the mapped
            // one.
            Assert.Equal("310000550", Moteur.NoFinessPMSI);
        }
    }
}
