/*
 * Builds the path of one SQLite database file from a working folder and a fixed file name, and
 * keeps table names and numeric field settings as constants. The static constructor runs before
 * RepTravail can be set, so at first the path is just the file name. Callers must set RepTravail
 * and then call RecalculeCheminBase to put the full path into baseSQLite and both connection
 * strings.
 */
namespace Quatevia.Pmsi.Lamda.Donnees
{
  public class paramSQLite
  {
    private static string repTravail;
    public const string nomBaseSQLite = "visu.s3db";
    public const string repBaseSQLite = "";
    public const string actesArchive = "actesArchive";
    public const string actesNouveaux = "actesNouveaux";
    public const string actesModifies = "actesModifies";
    public const string actesComplet = "actesComplet";
    public static string baseSQLite;
    public static string connectionSQLite;
    public static string connectionSQLiteNew;

    public static string RepTravail
    {
      get
      {
        return repTravail;
      }
      set
      {
        paramSQLite.repTravail = value;
      }
    }

    public paramSQLite()
    {
    }

    public static string RecalculeCheminBase()
    {
      // The parts are joined with no separator, so RepTravail must end with one: a RepTravail of
      // C:\Travail\ gives C:\Travail\visu.s3db.
      paramSQLite.baseSQLite = paramSQLite.RepTravail + paramSQLite.repBaseSQLite + paramSQLite.nomBaseSQLite;
      // Both connection strings name the database file.
      paramSQLite.connectionSQLite = paramSQLite.baseSQLite;
      paramSQLite.connectionSQLiteNew = paramSQLite.baseSQLite;
      // The same path is returned, so a caller can use it without reading the field.
      return paramSQLite.baseSQLite;
    }

    static paramSQLite()
    {
      // RepTravail is still null here, and concatenation treats null as empty, which gives
      // visu.s3db alone.
      paramSQLite.baseSQLite = paramSQLite.RepTravail + paramSQLite.nomBaseSQLite;
      paramSQLite.connectionSQLite = paramSQLite.baseSQLite;
      paramSQLite.connectionSQLiteNew = paramSQLite.baseSQLite;
    }

    public class Tables
    {
      public const string TraArchive = "TraArchive";
      public const string NoRssNoLigne = "NoRssNoLigne";
      public const string FichierUM = "FichierUM";
      public const string NoAdminSejNoLigne = "NoAdminSejNoLigne ";
      public const string AnoHospModifies = "AnoHospModifies";
      public const string HospPmsiInterface = "HospPmsiInterface";
      public const string HospPmsi = "HospPmsi";
      public const string AnoModifies = "AnoModifies";
      public const string AnoArchiveComp = "AnoArchiveComp";
      public const string AnoModifiesComp = "AnoModifiesComp";
      public const string NoEntreeNoLigneMontantsArchive = "NoEntreeNoLigneMontantsArchive";
      public const string NoEntreeNoLigneMontantsComplet = "NoEntreeNoLigneMontantsComplet";
      public const string NoEntreeNoLigneMontantsNouveaux = "NoEntreeNoLigneMontantsNouveaux";
      public const string NoEntreeNoLigneMontantsModifies = "NoEntreeNoLigneMontantsModifies";

      public Tables()
      {
      }
    }

    public class Champs
    {
      public const int champRSAComp = 115;
      public const int champAnoComp = 29;
      public const int indexRsa = 10;
      public const int noSeqPmsi = 10;
      public const int longueurHospPmsi = 40;

      public Champs()
      {
      }
    }
  }
}
