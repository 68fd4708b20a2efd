/*
 * Holds the year and period as fixed string constants, and the class keeps no state.
 */
namespace VisualValoLamdaSej
{
  public class Cst
	{
		public const string anneeLamda = "2017";
		public const string periodeLamda = "12";

    public Cst()
    {
    }
  }
}
