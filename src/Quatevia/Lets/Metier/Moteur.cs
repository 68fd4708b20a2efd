/*
 * Keeps shared settings in static fields behind plain properties, and loads a lookup from a
 * fixed-width text file. CalculeFiness needs FicFINESS set first: it rebuilds FinessPMSI from the
 * file, then sets NoFinessPMSI to its argument and IPE to the value mapped to it. If the file is
 * missing, the call changes nothing. Any exception after that leaves fin in both NoFinessPMSI and
 * IPE and shows a warning box.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Quatevia.Lets.Metier
{
  public class Moteur
  {
    private static string chaine;
    private static bool pbFiness;
    private static bool mode;
    private static string ipe;
    private static string noFinessPmsi;
    private static string ficFiness;
    private static string ficRssSuppr;
    private static string ficChaine;
    /// <summary>
    /// Stays null until CalculeFiness finds the file, and each such call replaces it with a new
    /// table.
    /// </summary>
    private static Hashtable finessPmsi;

    public static string Chaine
    {
      get
      {
        return chaine;
      }
      set
      {
        chaine = value;
      }
    }

    public static bool boolPbFINESS
    {
      get
      {
        return pbFiness;
      }
      set
      {
        pbFiness = value;
      }
    }

    public static bool Mode
    {
      get
      {
        return mode;
      }
      set
      {
        mode = value;
      }
    }

    public static string IPE
    {
      get
      {
        return ipe;
      }
      set
      {
        ipe = value;
      }
    }

    public static string NoFinessPMSI
    {
      get
      {
        return noFinessPmsi;
      }
      set
      {
        noFinessPmsi = value;
      }
    }

    public static string FicFINESS
    {
      get
      {
        return ficFiness;
      }
      set
      {
        ficFiness = value;
      }
    }

    public static string FicRSSSuppr
    {
      get
      {
        return ficRssSuppr;
      }
      set
      {
        ficRssSuppr = value;
      }
    }

    public static string FicChaine
    {
      get
      {
        return ficChaine;
      }
      set
      {
        ficChaine = value;
      }
    }

    public static Hashtable FinessPMSI
    {
      get
      {
        return finessPmsi;
      }
      set
      {
        finessPmsi = value;
      }
    }

    public static void CalculeFiness(string fin)
    {
      try
      {
        if (File.Exists(Moteur.FicFINESS))
        {
          Moteur.FinessPMSI = new Hashtable();
          string ligne;
          using (StreamReader streamReader = new StreamReader(Moteur.FicFINESS, System.Text.Encoding.Default))
          {
            while ((ligne = streamReader.ReadLine()) != null)
            {
              // Each line must hold at least 19 characters. The key is characters 0-8 and the
              // value is 10-18, with the one at 9 skipped, so 123456789;987654321 maps 123456789
              // to 987654321. A shorter line throws into the catch and leaves the table partly
              // filled.
              string key = ligne.Substring(0, 9);
              string valeur = ligne.Substring(10, 9);
              // A repeated key keeps its first value.
              if (!Moteur.FinessPMSI.ContainsKey(key))
                Moteur.FinessPMSI.Add(key, valeur);
            }
          }
          Moteur.NoFinessPMSI = fin;
          // An unknown fin gets null from the table, so ToString throws and the catch takes over.
          // NoFinessPMSI is already set either way.
          Moteur.IPE = Moteur.FinessPMSI[fin].ToString();
        }
      }
      catch
      {
        // Every failure reaches this message, including a bad line or an unknown fin, even though
        // the text says the file is not installed. As the message says, the run goes on without
        // the map: fin itself is used.
        Moteur.NoFinessPMSI = fin;
        Moteur.IPE = fin;
        MessageBox.Show("Le fichier " + Moteur.FicFINESS + " n'est pas installé" + 
          "\r\nL'application va poursuivre le codage, sans contrôle d'FinessPmsi" + 
          "\r\nContactez votre administrateur  !", "ValidSejour", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
    }

    public Moteur()
    {
    }
  }
}
