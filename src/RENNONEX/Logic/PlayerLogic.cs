namespace RENNONEX.Logic
{
	/// <summary>
	/// The player's account: credits (Punkte), the bet (Einsatz) and the win of the last game
	/// (PunkteGewinn).
	/// </summary>
	public class PlayerLogic
	{
		public int Punkte;
		public int Einsatz;
		public int PunkteGewinn;
	}
}
