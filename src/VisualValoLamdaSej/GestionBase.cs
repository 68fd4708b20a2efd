/*
 * Loads three text exports into a local SQLite database, joins them and writes a
 * semicolon-separated result file. CreationBase prepares the tables. Import_TRA, Import_STA and
 * Import_VALO each empty one table and refill it inside a transaction, with IRGNIP as the shared
 * key. CREATE_EPMSI_LOCAL or CREATE_EPMSI_PMSI then join VALO, TRA and STA into TRAnomalieVisual,
 * and CreateResultFile turns that table into the output. Each method opens and disposes its own
 * connection, so they share only the database and the files on disk, and Import_VALO must run
 * before CreateResultFile, which reads back the VALO file and Moteur.FicRSSSuppr that it writes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data.SQLite;

using Quatevia.Pmsi.Lamda.Donnees;
using Quatevia.Lets.Metier;

namespace VisualValoLamdaSej
{
    /// <summary>
    /// Only static methods and one constant; no instance state is kept, so calls exchange data
    /// solely through the SQLite database named by paramSQLite and the text files passed in.
    /// </summary>
    public class GestionBase
    {
        /// <summary>
        /// Nothing to set up, since every member is static.
        /// </summary>
        public GestionBase()
        {
        }

        /// <summary>
        /// Creates the tables that are missing, then checks that the newly configured database can
        /// be written. It empties TRAnomalieVisual,
        /// makes sure IRGNIP is unique, writes and commits a test row, then empties the table
        /// again. Any failure is shown to the user and reported as false rather than thrown, so
        /// callers must test the return value.
        /// </summary>
        public static bool CreationBase()
        {
            // Declared outside the try so that the finally block can dispose whatever was created
            // before a failure.
            SQLiteConnection l_sqlConnection = null;
            SQLiteCommand l_sqlCommand = null;

            try
            {
                // Uses connectionSQLiteNew, while every other method in this class opens
                // connectionSQLite.
                l_sqlConnection = new SQLiteConnection("Data source=" + paramSQLite.connectionSQLiteNew);

                // The table name is concatenated into the SQL text rather than bound, because
                // SQLite parameters can stand only for values, not for table names.
                string nomTable = "TRAnomalieVisual";

                l_sqlConnection.Open();

                l_sqlCommand = l_sqlConnection.CreateCommand();

                //Création des tables manquantes
                l_sqlCommand.CommandText = "CREATE TABLE IF NOT EXISTS TRAnomalieVisual (IRGNIP INTEGER, REFERENCE TEXT, NIP TEXT, DATEENTREE TEXT, DATESORTIE TEXT, STA TEXT);" +
                                           "CREATE TABLE IF NOT EXISTS TRA (IRGNIP INTEGER, REFERENCE TEXT, DTDEB TEXT, DTENTRE TEXT, DTSORTIE TEXT);" +
                                           "CREATE TABLE IF NOT EXISTS STA (IRGNIP INTEGER, STA TEXT);" +
                                           "CREATE TABLE IF NOT EXISTS VALO (IRGNIP INTEGER, NUM_REG INTEGER, EPMSIP TEXT);";
                // The four statements run in a single ExecuteNonQuery; IF NOT EXISTS leaves any
                // existing table and its rows untouched, so only TRAnomalieVisual is emptied by a
                // second call.
                l_sqlCommand.ExecuteNonQuery();

                // Emptied before the index is built so that duplicate IRGNIP values left from an
                // earlier run cannot make CREATE UNIQUE INDEX fail.
                l_sqlCommand.CommandText = "DELETE FROM " + nomTable;
                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = "CREATE UNIQUE INDEX IF NOT EXISTS " + "UQ_" + nomTable + "_IRGNIP " + "ON " + nomTable + " (IRGNIP)";
                l_sqlCommand.ExecuteNonQuery();

                // The probe row goes through a committed transaction, so a failure to write or to
                // commit raises an exception that the catch turns into false.
                using (SQLiteTransaction transaction = l_sqlConnection.BeginTransaction())
                {
                    using (SQLiteCommand command = l_sqlConnection.CreateCommand())
                    {
                        SQLiteParameter paramIRGNIP = new SQLiteParameter("@IRGNIP");

                        command.CommandText = "INSERT OR REPLACE INTO " + nomTable + " (IRGNIP) VALUES (@IRGNIP)";

                        command.Parameters.Add(paramIRGNIP);
                        // IRGNIP 0 is only a probe value; the DELETE below removes it, so on
                        // success the table is left empty.
                        paramIRGNIP.Value = 0;

                        command.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                l_sqlCommand.CommandText = "DELETE FROM " + nomTable;
                l_sqlCommand.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex )
            {
                // Only ex.Message is shown; the exception is not rethrown, so the false return
                // value is the caller's only signal.
                MessageBox.Show(string.Format("Erreur lors de la création de la base de données{0}{1}", System.Environment.NewLine, ex.Message),
                                "Création de la base de données", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }
            finally
            {
                if (l_sqlCommand != null)
                    l_sqlCommand.Dispose();

                if (l_sqlConnection != null)
                    l_sqlConnection.Dispose();

            }

        }

        //Import des fichiers TRAnomalies
        //par défaut : cheminFichierAImporter = Quatevia.Lets.Metier.Moteur.FicAnoTRA
        //par défaut : nomTable = "TRAnomalieVisual"
        public static void Import_TRA(string cheminFichierAImporter, string nomTable)
        {
            SQLiteConnection l_sqlConnection = null;
            SQLiteCommand l_sqlCommand = null;
            StreamReader l_streamReader =  null;

            try
            {
                l_sqlConnection = new SQLiteConnection("Data source=" + paramSQLite.connectionSQLite);

                l_sqlConnection.Open();

                l_sqlCommand = l_sqlConnection.CreateCommand();

                //Script de requête
                l_sqlCommand.CommandText = "DELETE FROM " + nomTable;

                // The rows are removed outside the transaction below, so if the import later fails
                // the table stays empty instead of keeping the previous data.
                l_sqlCommand.ExecuteNonQuery();

                // Built after the DELETE so that old duplicates cannot block it; together with
                // INSERT OR REPLACE it means that when several lines share an IRGNIP, only the
                // last one read is kept.
                l_sqlCommand.CommandText = "CREATE UNIQUE INDEX IF NOT EXISTS " + "UQ_" + nomTable + "_IRGNIP " + "ON " + nomTable + " (IRGNIP)";

                l_sqlCommand.ExecuteNonQuery();
                // All inserts share one transaction, committed only after the whole file is read;
                // if any line throws, the transaction is disposed uncommitted and none of the
                // file's rows are kept.
                using (SQLiteTransaction transaction = l_sqlConnection.BeginTransaction())
                {
                    using (SQLiteCommand command = l_sqlConnection.CreateCommand())
                    {
                        l_streamReader = new StreamReader(cheminFichierAImporter, Encoding.Default);
                        string strLine = string.Empty;


                        // The parameters are created once and only their Value changes per line,
                        // so the same command runs for every line.
                        SQLiteParameter paramIRGNIP = new SQLiteParameter("@IRGNIP");
                        SQLiteParameter paramREFERENCE = new SQLiteParameter("@REFERENCE");
                        SQLiteParameter paramDTDEB = new SQLiteParameter("@DTDEB");
                        SQLiteParameter paramDTENTRE = new SQLiteParameter("@DTENTRE");
                        SQLiteParameter paramDTSORTIE = new SQLiteParameter("@DTSORTIE");

                        //MAJ de la base de données
                        command.CommandText = "INSERT OR REPLACE INTO " + nomTable + " (IRGNIP, REFERENCE, DTDEB, DTENTRE, DTSORTIE) " + 
                                              "VALUES (@IRGNIP , @REFERENCE, @DTDEB, @DTENTRE, @DTSORTIE)";

                        command.Parameters.Add(paramIRGNIP);
                        command.Parameters.Add(paramREFERENCE);
                        command.Parameters.Add(paramDTDEB);
                        command.Parameters.Add(paramDTENTRE);
                        command.Parameters.Add(paramDTSORTIE);

                        string DTENTREE = string.Empty;
                        string DTSORTIE = string.Empty;

                        // Each line must be at least 82 characters long, since DTSORTIE is read at
                        // offsets 74 to 81; a shorter line throws ArgumentOutOfRangeException and
                        // the whole import is rolled back.
                        while ((strLine = l_streamReader.ReadLine()) != null)
                        {
                            DTENTREE = strLine.Substring(60, 8);
                            DTSORTIE = strLine.Substring(74, 8);

                            // The first ten characters must form an integer: Convert.ToInt32
                            // accepts surrounding spaces but throws FormatException on any other
                            // character and OverflowException above Int32.MaxValue.
                            paramIRGNIP.Value = Convert.ToInt32(strLine.Substring(0, 10));
                            paramREFERENCE.Value = strLine.Substring(10, 20);
                            // Characters 30 to 39 and 68 to 73 are never read.
                            paramDTDEB.Value = strLine.Substring(40, 20);
                            // The eight characters are cut 2-2-4 and joined with slashes, so
                            // "01022020" becomes "01/02/2020".
                            paramDTENTRE.Value = string.Format("{0}/{1}/{2}", DTENTREE.Substring(0, 2), DTENTREE.Substring(2, 2), DTENTREE.Substring(4, 4));
                            paramDTSORTIE.Value = string.Format("{0}/{1}/{2}", DTSORTIE.Substring(0, 2), DTSORTIE.Substring(2, 2), DTSORTIE.Substring(4, 4));

                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
                // SQLite substr is 1-based, so this drops the first 12 characters of REFERENCE: a
                // 20-character value keeps its last 8.
                l_sqlCommand.CommandText = string.Format("UPDATE {0} SET REFERENCE = substr(REFERENCE, 13)", nomTable);

                l_sqlCommand.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
            finally
            {
                // The command and the connection are released before the reader; the file opened
                // inside the transaction stays open until this point.
                if (l_sqlCommand != null)
                    l_sqlCommand.Dispose();

                if (l_sqlConnection != null)
                    l_sqlConnection.Dispose();

                if (l_streamReader != null)
                    l_streamReader.Dispose();

            }
        }

        //Import des fichiers STA
        //par défaut : nomTable = "TRAnomalieVisual"
        public static void Import_STA(string cheminFichierAImporter, string nomTable)
        {
            SQLiteConnection l_sqlConnection = null;
            SQLiteCommand l_sqlCommand = null;
            StreamReader l_streamReader = null;

            try
            {
                l_sqlConnection = new SQLiteConnection("Data source=" + paramSQLite.connectionSQLite);

                l_sqlConnection.Open();

                l_sqlCommand = l_sqlConnection.CreateCommand();

                //Script de requête
                l_sqlCommand.CommandText = "DELETE FROM " + nomTable;

                // Same empty-then-index order as Import_TRA, so a failed import here also leaves
                // the table empty.
                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = "CREATE UNIQUE INDEX IF NOT EXISTS " + "UQ_" + nomTable + "_IRGNIP " + "ON " + nomTable + " (IRGNIP)";

                l_sqlCommand.ExecuteNonQuery();

                using (SQLiteTransaction transaction = l_sqlConnection.BeginTransaction())
                {
                    using (SQLiteCommand command = l_sqlConnection.CreateCommand())
                    {
                        l_streamReader = new StreamReader(cheminFichierAImporter, Encoding.Default);
                        string strLine = string.Empty;
                        // Used only for lines whose length is not exactly 52.
                        char[] delimiterChars = ";".ToCharArray();

                        SQLiteParameter paramIRGNIP = new SQLiteParameter("@IRGNIP");
                        SQLiteParameter paramSTA = new SQLiteParameter("@STA");

                        //MAJ de la base de données
                        command.CommandText = "INSERT OR REPLACE INTO " + nomTable + " (IRGNIP, STA) " +
                                              "VALUES (@IRGNIP , @STA)";

                        command.Parameters.Add(paramIRGNIP);
                        command.Parameters.Add(paramSTA);
                      
                        while ((strLine = l_streamReader.ReadLine()) != null)
                        {
                            // Two layouts are accepted. A 52-character line is fixed-width, with
                            // IRGNIP at characters 9 to 18 and STA in the remaining 33 (19 to 51).
                            // Any other line is read as ';'-separated, with IRGNIP at characters 9
                            // to 18 of the first field and STA in the third field, so such a line
                            // needs at least three fields and a first field of 19 characters or
                            // more.
                            if (strLine.Length == 52)
                            {
                                paramIRGNIP.Value = Convert.ToInt32(strLine.Substring(9, 10));
                                // STA keeps its padding here; the two updates after the commit
                                // strip it.
                                paramSTA.Value = strLine.Substring(19, 33);
                            }
                            else
                            {
                                string[] split = strLine.Split(delimiterChars);
                                // The nine leading characters are skipped, so a first field ending
                                // in "0000000042" gives IRGNIP 42.
                                paramIRGNIP.Value = Convert.ToInt32(split[0].Substring(9, 10));
                                paramSTA.Value = split[2];
                            }
                            // INSERT OR REPLACE on the unique IRGNIP index means that when two
                            // lines share an IRGNIP, the later line wins.
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }

                // After this trim and the replace below, STA holds no spaces at all, so " 0 60 "
                // becomes "060", the form that CREATE_EPMSI_LOCAL compares against.
                l_sqlCommand.CommandText = string.Format("UPDATE {0} SET STA = trim(STA);",nomTable);
                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = string.Format("UPDATE {0} SET STA = replace(STA, ' ', '');", nomTable);
                l_sqlCommand.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (l_sqlCommand != null)
                    l_sqlCommand.Dispose();

                if (l_sqlConnection != null)
                    l_sqlConnection.Dispose();

                if (l_streamReader != null)
                    l_streamReader.Dispose();
            }
        }

        //Import des fichiers VALO
        //par défaut : cheminFichierAImporter = Quatevia.Lets.Metier.Moteur.FicAnoTRAVALO
        //par défaut : nomTable = "TRAnomalieVisual"
        public static void Import_VALO(string cheminFichierAImporter, string nomTable)
        {
            SQLiteConnection l_sqlConnection = null;
            SQLiteCommand l_sqlCommand = null;
            StreamReader l_streamReader = null;
            StreamReader orignalFileReader = null;
            StreamWriter filteredFile = null;
            StreamWriter DoubleValoFileWriter = null;

            string lineRead = null;

            // numReg counts data lines and becomes each row's IRGNIP, so rows are numbered 1, 2, 3
            // in file order, not by any value read from the file.
            int numReg = 0;

            try
            {
                l_sqlConnection = new SQLiteConnection("Data source=" + paramSQLite.connectionSQLite);

                l_sqlConnection.Open();

                l_sqlCommand = l_sqlConnection.CreateCommand();

                //Script de requête
                l_sqlCommand.CommandText = "DELETE FROM " + nomTable;

                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = "CREATE UNIQUE INDEX IF NOT EXISTS " + "UQ_" + nomTable + "_IRGNIP " + "ON " + nomTable + " (IRGNIP)";

                l_sqlCommand.ExecuteNonQuery();

                //Il ne doit pas y avoir 2 nums reg identique ds un même fichier VALO mais l'Etab peut ETRE émetteur de 2 fichiers valo distincts
                File.Copy(cheminFichierAImporter, cheminFichierAImporter + ".origin", true);

                // If a line throws, only the inserts are rolled back; the rewrite of the VALO file
                // and the lines already written to Moteur.FicRSSSuppr inside this block are not
                // undone.
                using (SQLiteTransaction transaction = l_sqlConnection.BeginTransaction())
                {
                    using (SQLiteCommand command = l_sqlConnection.CreateCommand())
                    {
                        //StreamReader pour lire l'ensemble des Rss du fichier original
                        orignalFileReader = new StreamReader(cheminFichierAImporter + ".origin", Encoding.Default);
                        
                        //StreamWriter/streamReader pour copier l'ensemble des RSS
                        filteredFile = new StreamWriter(cheminFichierAImporter, false, Encoding.Default);

                        //StreamWriter pour enregistrer la liste des Rss supprimés dans un fichier à part
                        DoubleValoFileWriter = new StreamWriter(Moteur.FicRSSSuppr, false, Encoding.Default);

                        // Every line of the ".origin" copy is written back unchanged to the
                        // original path, which the writer truncated on opening. The VALO file
                        // therefore ends with the same lines, re-encoded with Encoding.Default and
                        // ended by WriteLine's newline.
                        while ((lineRead = orignalFileReader.ReadLine()) != null)
                        {
                            filteredFile.WriteLine(lineRead);
                        }
                        // Both are closed before the rewritten file is reopened for reading; the
                        // writer to Moteur.FicRSSSuppr, truncated when opened, stays open for the
                        // loop below.
                        orignalFileReader.Close();
                        filteredFile.Close();

                        // Reads the rewritten file at the original path, not the ".origin" copy.
                        l_streamReader = new StreamReader(cheminFichierAImporter, Encoding.Default);

                        string strLine = string.Empty;

                        //Ajout d'une double extraction pour les RSSs ayant un numreg à 0
                        char[] delimiterChars = ";".ToCharArray();

                        SQLiteParameter paramIRGNIP = new SQLiteParameter("@IRGNIP");
                        SQLiteParameter paramNUMREG = new SQLiteParameter("@NUM_REG");
                        SQLiteParameter paramEPMSIP = new SQLiteParameter("@EPMSIP");

                        //MAJ de la base de données - on ne met à jour que les RSS valorisables
                        command.CommandText = "INSERT INTO " + nomTable + " (IRGNIP, NUM_REG, EPMSIP) " +
                        "VALUES (@IRGNIP , @NUM_REG, @EPMSIP)";

                        command.Parameters.Add(paramIRGNIP);
                        command.Parameters.Add(paramNUMREG);
                        command.Parameters.Add(paramEPMSIP);

                        // The first line is read and discarded as a header, so IRGNIP 1 is the
                        // second line of the file; CreateResultFile skips the same line to keep
                        // its pairing with these numbers.
                        strLine = l_streamReader.ReadLine();

                        //Stockage dans la base SQLite
                        while ((strLine = l_streamReader.ReadLine()) != null)
                        {
                            numReg++;
                            // Each line needs at least two ';'-separated fields, and three when
                            // NUM_REG is not 8000000001, or indexing throws and the import is
                            // rolled back.
                            string[] split = strLine.Split(delimiterChars);
                            paramIRGNIP.Value = numReg;

                            //Un numreg à 0 n'est pas accepté pour la jointure avec le STA - on le passe à 8000000001
                            if (split[1] == "0")
                            {
                                // The raw line, with its original 0, is copied to
                                // Moteur.FicRSSSuppr, which CreateResultFile later appends to the
                                // result file.
                                split[1] = "8000000001";
                                DoubleValoFileWriter.WriteLine(strLine);

                                //Une même AffI peut être à cheval sur 2 exports Valo différents. Il existe donc des RSS qui ont un num_reg à 0 en double, en triple...
                                //ce qui entraine une erreur de clé primaire
                                //Le NUMREG 8000000001 étant unique, il ne peut pas y avoir d'erreur à l'avenir
                                //Attention, les DOUBLES sont retournées dans le rapport HTML car il s'agit logiquement d'anomalies. Ils ne sont pas valorisés
                            }

                            // Read as Int64 because 8000000001 exceeds Int32.MaxValue; a field
                            // that is not a number throws FormatException.
                            paramNUMREG.Value = Convert.ToInt64(split[1]);

                            // This test also catches a line whose NUM_REG was already 8000000001
                            // in the file; such a line gets EPMSIP "0" but is not copied to
                            // Moteur.FicRSSSuppr.
                            if (split[1] == "8000000001")
                            {
                                paramEPMSIP.Value = "0";
                            }
                            else
                            {
                                paramEPMSIP.Value = split[2];
                            }
                            // A plain INSERT cannot clash on the unique index, because IRGNIP
                            // comes from the counter and never repeats within one call, and the
                            // table was emptied first.
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }

                // The three replaces strip '*', '-' and '+' anywhere in EPMSIP, so "*12-+" becomes
                // "12".
                l_sqlCommand.CommandText = string.Format("UPDATE {0} SET EPMSIP = replace(EPMSIP, '*', '');", nomTable);
                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = string.Format("UPDATE {0} SET EPMSIP = replace(EPMSIP, '-', '');", nomTable);
                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = string.Format("UPDATE {0} SET EPMSIP = replace(EPMSIP, '+', '');", nomTable);
                l_sqlCommand.ExecuteNonQuery();

                l_sqlConnection.Close();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (l_sqlCommand != null)
                    l_sqlCommand.Dispose();

                if (l_sqlConnection != null)
                    l_sqlConnection.Dispose();

                // The writer to Moteur.FicRSSSuppr is closed only here, so its lines are flushed
                // to disk when the method ends.
                if (DoubleValoFileWriter != null)
                    DoubleValoFileWriter.Close();

                if (l_streamReader != null)
                    l_streamReader.Dispose();

                if (orignalFileReader != null)
                    orignalFileReader.Dispose();
            }
        }

        // Remplissage de la table EPMSI : une ligne par ligne de VALO, complétée par le séjour (TRA)
        // et le statut (STA) de même IRGNIP
        private const string REMPLISSAGE_EPMSI = "INSERT INTO {0} (IRGNIP, REFERENCE, NIP, DATEENTREE, DATESORTIE, STA) " +
                                                 "SELECT VALO.IRGNIP, TRA.REFERENCE, TRA.DTDEB, TRA.DTENTRE, TRA.DTSORTIE, STA.STA FROM VALO " +
                                                 "LEFT JOIN TRA ON TRA.IRGNIP = VALO.IRGNIP LEFT JOIN STA ON STA.IRGNIP = VALO.IRGNIP";

        //Create le fichier EPMSI local
        //par défaut : nomTable = "TRAnomalieVisual"
        public static void CREATE_EPMSI_LOCAL(string nomTable)
        {
            // Fills the table from VALO, TRA and STA, then keeps only rows whose normalised STA
            // equals '060'. STA is trimmed and its spaces removed first so that padded values
            // still match.
            SQLiteConnection l_sqlConnection = null;
            SQLiteCommand l_sqlCommand = null;
            StreamReader l_streamReader = null;

            try
            {
                l_sqlConnection = new SQLiteConnection("Data source=" + paramSQLite.connectionSQLite);

                l_sqlConnection.Open();

                l_sqlCommand = l_sqlConnection.CreateCommand();

                //Script de requête
                l_sqlCommand.CommandText = "DELETE FROM " + nomTable;

                // Emptied first so that rows from a previous run do not mix with this join.
                l_sqlCommand.ExecuteNonQuery();

                // Each VALO row gives exactly one row when TRA and STA hold at most one row per
                // IRGNIP, as Import_TRA and Import_STA keep through their unique index. A VALO
                // IRGNIP with no match gets NULL in the TRA or STA columns, and NIP is filled from
                // TRA.DTDEB.
                l_sqlCommand.CommandText = string.Format(REMPLISSAGE_EPMSI, nomTable);

                l_sqlCommand.ExecuteNonQuery();

                // If the unique index already exists from an earlier call, a duplicate IRGNIP
                // makes the INSERT above fail as a whole; if it does not, this CREATE fails
                // instead and the inserted rows stay.
                l_sqlCommand.CommandText = "CREATE UNIQUE INDEX IF NOT EXISTS " + "UQ_" + nomTable + "_IRGNIP " + "ON " + nomTable + " (IRGNIP)";

                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = "UPDATE " + nomTable + " SET STA = TRIM(STA)";

                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = "UPDATE " + nomTable + " SET STA = replace(STA, ' ', '')";

                l_sqlCommand.ExecuteNonQuery();

                // A NULL STA makes STA != '060' evaluate to NULL, so rows without a STA match are
                // kept rather than deleted; a value such as "0 60" was turned into "060" above and
                // is kept too.
                l_sqlCommand.CommandText = string.Format("DELETE FROM  {0} WHERE STA != '060'", nomTable);

                l_sqlCommand.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (l_sqlCommand != null)
                    l_sqlCommand.Dispose();

                if (l_sqlConnection != null)
                    l_sqlConnection.Dispose();

                if (l_streamReader != null)
                    l_streamReader.Dispose();
            }
        }

        //Create le fichier EPMSI
        //par défaut : nomTable = "TRAnomalieVisual"
        public static void CREATE_EPMSI_PMSI(string nomTable)
        {
            // Same filling and normalisation of STA as CREATE_EPMSI_LOCAL, but with no filter
            // applied afterwards.
            SQLiteConnection l_sqlConnection = null;
            SQLiteCommand l_sqlCommand = null;
            StreamReader l_streamReader = null;

            try
            {
                l_sqlConnection = new SQLiteConnection("Data source=" + paramSQLite.connectionSQLite);

                l_sqlConnection.Open();

                l_sqlCommand = l_sqlConnection.CreateCommand();

                //Script de requête
                l_sqlCommand.CommandText = "DELETE FROM " + nomTable;

                l_sqlCommand.ExecuteNonQuery();

                // Rows keep every STA value, NULL included; CreateResultFile later counts only the
                // non-empty, non-NULL ones.
                l_sqlCommand.CommandText = string.Format(REMPLISSAGE_EPMSI, nomTable);

                l_sqlCommand.ExecuteNonQuery();

                // As in CREATE_EPMSI_LOCAL, this fails if the join produced two rows with the same
                // IRGNIP.
                l_sqlCommand.CommandText = "CREATE UNIQUE INDEX IF NOT EXISTS " + "UQ_" + nomTable + "_IRGNIP " + "ON " + nomTable + " (IRGNIP)";

                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = "UPDATE " + nomTable + " SET STA = TRIM(STA)";

                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = "UPDATE " + nomTable + " SET STA = replace(STA, ' ', '')";

                l_sqlCommand.ExecuteNonQuery();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (l_sqlCommand != null)
                    l_sqlCommand.Dispose();

                if (l_sqlConnection != null)
                    l_sqlConnection.Dispose();

                if (l_streamReader != null)
                    l_streamReader.Dispose();
            }
        }

        // Construit le résultat final du programme dans un fichier texte, prêt à être importé dans Casque par le champ d'application "Contrôle des valorisations"
        // FINESS, IRGNIP, Num Finess, Num Administratif, NUM_REG, Code d'anomalie, Date_Anomalie
        // par défaut : finess = Moteur.NoFinessPMSI
        // ValoFileName = Quatevia.Lets.Metier.Moteur.FicAnoTRAVALO
        // par défaut : ResultFileName = Quatevia.Lets.Metier.Moteur.FicResult
        public static void CreateResultFile(string finess, string ValoFileName, string ResultFileName)
        {
            SQLiteConnection l_sqlConnection = null;
            SQLiteCommand l_sqlCommand = null;
            SQLiteDataReader l_sqlReader = null;

            List<string> listNumReg = new List<string>();

            try
            {
                string l_finess;

                // When Moteur.boolPbFINESS is set, Moteur.NoFinessPMSI replaces the argument, but
                // only on the lines appended from Moteur.FicRSSSuppr; the first loop writes the
                // finess argument as given.
                if (Moteur.boolPbFINESS)
                {
                    l_finess = Moteur.NoFinessPMSI;
                }
                else
                {
                    l_finess = finess;
                }
                
                l_sqlConnection = new SQLiteConnection("Data source=" + paramSQLite.connectionSQLite);

                l_sqlConnection.Open();

                l_sqlCommand = l_sqlConnection.CreateCommand();

                // Deletes the rows whose reference contains "RSSU" at a fixed position. That
                // position is character 19 when REFERENCE is 22 long and character 18 otherwise;
                // each row is tested on its own reference, found again by its rowid.
                l_sqlCommand.CommandText = "DELETE FROM TRAnomalieVisual WHERE (SELECT SUBSTR(REFERENCE,bTrim,4) FROM " + 
                                           "(SELECT CASE WHEN LENGTH(REFERENCE) = 22 THEN 19 ELSE 18 END AS bTrim , REFERENCE, rowid AS LIGNE  " +
                                           "FROM TRAnomalieVisual WHERE REFERENCE IS NOT NULL ) " + 
                                           "WHERE LIGNE = TRAnomalieVisual.rowid) = 'RSSU'";

                // A NULL REFERENCE gives the subquery no row, so the comparison is NULL and the
                // row is kept. A 22-character reference is tested on characters 19 to 22 and a
                // 21-character one on 18 to 21, which is its last four in both cases.
                l_sqlCommand.ExecuteNonQuery();

                // Ordering by IRGNIP matters: the loop below pairs the k-th row with the k-th data
                // line of ValoFileName, which lines up when Import_VALO numbered IRGNIP from that
                // file's lines.
                l_sqlCommand.CommandText = "SELECT * FROM TRAnomalieVisual ORDER BY IRGNIP";

                l_sqlReader = l_sqlCommand.ExecuteReader();

                string strLineRead;

                using (StreamReader sr = new StreamReader(ValoFileName, Encoding.Default))
                {

                    // Mirrors the header line that Import_VALO skips before numbering IRGNIP from
                    // 1.
                    sr.ReadLine(); //Passe la premier ligne

                    using (StreamWriter sw = new StreamWriter(ResultFileName, false, Encoding.Default))
                    {
                        // The header names nine columns; each line below writes finess, IRGNIP,
                        // NIP, DATEENTREE and DATESORTIE, followed by the rest of the VALO line.
                        sw.WriteLine("FINESS;IRGNIP;NUM_FINESS;NUM_ADM;NUM_REG;CODE;DATE;CODE_ERR;CODE_STA");
                        while (l_sqlReader.Read() == true)
                        {
                            // One VALO line is consumed per database row. It must have at least 89
                            // characters, and the file must hold at least as many data lines as
                            // there are rows, or ReadLine returns null and the call throws.
                            strLineRead = sr.ReadLine().Remove(0, 89);

                            // Every ';' in the kept part becomes '0', so "A;B" is written as
                            // "A0B".
                            sw.WriteLine("{0};{1};{2};{3};{4};{5}", new object[] { finess, l_sqlReader["IRGNIP"],
                                                                                   l_sqlReader["NIP"],
                                                                                   l_sqlReader["DATEENTREE"],
                                                                                   l_sqlReader["DATESORTIE"],
                                                                                   strLineRead.Replace(";", "0") });
                        }
                        l_sqlReader.Close();
                    }
                }

                //*****************
                //traitement STA

                int countOfSTA = 0;

                // Only rows with a non-empty, non-NULL STA are counted, and the lines of
                // Moteur.FicRSSSuppr are appended only when at least one such row exists.
                l_sqlCommand.CommandText = "SELECT COUNT(*) FROM TRAnomalieVisual WHERE STA !='' AND STA IS NOT NULL";

                l_sqlReader = l_sqlCommand.ExecuteReader();

                if (l_sqlReader.Read() == true)
                {
                    countOfSTA = Convert.ToInt32(l_sqlReader[0]);
                }

                l_sqlReader.Close();

                //S'il existe au moins une anomalie de STA
                if (countOfSTA > 0)
                {
                    // This is the file that Import_VALO fills with the lines whose NUM_REG was 0.
                    StreamReader sr = new StreamReader(Moteur.FicRSSSuppr, Encoding.Default);
                    try
                    {
                        // Opened in append mode, so these lines follow the rows already written to
                        // the same result file.
                        StreamWriter sw = new StreamWriter(ResultFileName, true, Encoding.Default);
                        try
                        {
                            string strLine;
                            int ndx;
                            string chaine;

                            //On lit chaque ligne et on les ajoute au fichier Valo
                            while((strLine = sr.ReadLine()) != null)
                            {
                                //On ne valorise pas les anomalies normatives mais incohérentes
                                if (strLine.Substring(strLine.LastIndexOf(';')+1) != "0")
                                {
                                    // Only lines whose last ';' field is not exactly "0" get here.
                                    // ndx points six characters before the last '-', which must
                                    // sit at index 6 or later or Substring throws. The result
                                    // keeps characters 0, 2 and 4 of those six, each preceded by
                                    // '0', then a '0' and everything from that '-' on, so
                                    // "1;2;3;-05;1" becomes "0102030-05;1".
                                    ndx = strLine.LastIndexOf('-') - 6;
                                    chaine = strLine.Substring(ndx);

                                    chaine = "0" + chaine.Substring(0, 1) + "0" + chaine.Substring(2, 1) + "0" + chaine.Substring(4, 1) + "0" + chaine.Substring(chaine.LastIndexOf('-'));

                                    // Uses l_finess, so Moteur.NoFinessPMSI replaces the argument
                                    // here whenever Moteur.boolPbFINESS is set.
                                    sw.WriteLine(l_finess + ";" + chaine);
                                }
                            }
                        }
                        finally
                        {
                            if (sw != null) sw.Dispose();
                        }
                    }
                    finally
                    {
                        if (sr != null) sr.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (l_sqlCommand != null)
                    l_sqlCommand.Dispose();

                if (l_sqlConnection != null)
                    l_sqlConnection.Dispose();

                if (l_sqlReader != null)
                    l_sqlReader.Dispose();
            }
        }

        /// <summary>
        /// Empties TRAnomalieVisual, indexes it and compacts the database; the TRA, STA and VALO
        /// tables keep their rows.
        /// </summary>
        public static void CleanUpDB()
        {
            SQLiteConnection l_sqlConnection = null;
            SQLiteCommand l_sqlCommand = null;
            SQLiteDataReader l_sqlReader = null;

            try
            {
                l_sqlConnection = new SQLiteConnection("Data source=" + paramSQLite.connectionSQLite);
                l_sqlConnection.Open();

                l_sqlCommand = l_sqlConnection.CreateCommand();

                // Created before the DELETE, so duplicate IRGNIP rows still in the table make this
                // throw and nothing is deleted. Its name differs from the
                // UQ_TRAnomalieVisual_IRGNIP index built elsewhere, so the table can end up with
                // both.
                l_sqlCommand.CommandText = "CREATE UNIQUE INDEX IF NOT EXISTS UQ_TRA ON TRAnomalieVisual (IRGNIP);";

                l_sqlCommand.ExecuteNonQuery();

                l_sqlCommand.CommandText = "DELETE FROM TRAnomalieVisual";

                l_sqlCommand.ExecuteNonQuery();

                // A second, non-unique index on the same column.
                l_sqlCommand.CommandText = "CREATE INDEX IF NOT EXISTS IRG ON TRAnomalieVisual (IRGNIP)";

                l_sqlCommand.ExecuteNonQuery();

                // VACUUM rebuilds the database file to reclaim the space freed by deleted rows; it
                // cannot run inside a transaction, and none is open here.
                l_sqlCommand.CommandText = "VACUUM";

                l_sqlCommand.ExecuteNonQuery();

                // ANALYZE refreshes the statistics that SQLite's query planner uses to choose
                // among the indexes just created.
                l_sqlCommand.CommandText = "ANALYZE";

                l_sqlCommand.ExecuteNonQuery();

            }
            catch
            {
                throw;
            }
            finally
            {
                if (l_sqlCommand != null)
                    l_sqlCommand.Dispose();

                if (l_sqlConnection != null)
                    l_sqlConnection.Dispose();

                if (l_sqlReader != null)
                    l_sqlReader.Dispose();
            }
        }
    }
}
