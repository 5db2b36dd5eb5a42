/*
 * Holds a player's PlayerLogic, and through ActionUpdateFreispiele tells listeners that the
 * free-games count changed.
 */
using System;

using RENNONEX.Logic;




namespace RENNONEX.Objects
{
	public class Player
	{
		public PlayerLogic Logic { get; private set; }

		/// <summary>
		/// Raised when the free-games count changed.
		/// </summary>
		public event EventHandler OnUpdateFreispiele;


		public Player(PlayerLogic logic)
		{
			Logic = logic;
		}


		public void ActionUpdateFreispiele()
		{
			if (OnUpdateFreispiele != null)
				OnUpdateFreispiele(this, EventArgs.Empty);
		}
	}
}
