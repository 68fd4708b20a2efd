using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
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
    private static Hashtable finessPmsi;

    public static string Chaine
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return chaine;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        chaine = value;
      }
    }

    public static bool boolPbFINESS
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return pbFiness;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        pbFiness = value;
      }
    }

    public static bool Mode
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return mode;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        mode = value;
      }
    }

    public static string IPE
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return ipe;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        ipe = value;
      }
    }

    public static string NoFinessPMSI
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return noFinessPmsi;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        noFinessPmsi = value;
      }
    }

    public static string FicFINESS
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return ficFiness;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        ficFiness = value;
      }
    }

    public static string FicRSSSuppr
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return ficRssSuppr;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        ficRssSuppr = value;
      }
    }

    public static string FicChaine
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return ficChaine;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        ficChaine = value;
      }
    }

    public static Hashtable FinessPMSI
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return finessPmsi;
      }
      [MethodImpl(MethodImplOptions.NoInlining)] set
      {
        finessPmsi = value;
      }
    }

    /// <summary>
    /// Loads the facility map from FicFINESS and sets NoFinessPMSI and IPE for fin; if the file is
    /// missing it does nothing and shows no message.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] public static void CalculeFiness(string fin)
    {
      try
      {
        if (File.Exists(Moteur.FicFINESS))
        {
          // The map is rebuilt on each call, so older entries are dropped.
          Moteur.FinessPMSI = new Hashtable();
          string contents;
          using (StreamReader streamReader = new StreamReader(Moteur.FicFINESS, System.Text.Encoding.Default))
          {
            while ((contents = streamReader.ReadLine()) != null)
            {
              // Each line needs at least 19 characters: a 9-character key at 0 and a 9-character
              // value at 10, with character 9 skipped. A shorter line throws and ends the load.
              string key = contents.Substring(0, 9);
              string str2 = contents.Substring(10, 9);
              // On a duplicate key the first line wins.
              if (!Moteur.FinessPMSI.ContainsKey(key))
                Moteur.FinessPMSI.Add(key, str2);
            }
          }
          Moteur.NoFinessPMSI = fin;
          // If fin is not in the map, the lookup yields null and ToString throws, after
          // NoFinessPMSI has already been set.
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

    [MethodImpl(MethodImplOptions.NoInlining)] public Moteur()
    {
    }
  }
}
