namespace RENNONEX.Objects
{
	/// <summary>
	/// Karten-Typen, fuer die Zeichnungen
	/// </summary>
	public enum CardColor
	{
		/// <summary>
		/// Red or black, the choice made in the card gamble.
		/// </summary>
		Rot = 0,
		Schwarz = 1,
	}


	/// <summary>
	/// Karten-Typen
	/// </summary>
	public enum CardType
	{
		/// <summary>
		/// Values match the suit entries of CardFrame, so a CardType can be cast to a CardFrame.
		/// </summary>
		Kreuz = 2,
		Pick = 3,
		Herz = 4,
		Karo = 5,
	}


	/// <summary>
	/// Frame-Typen
	/// </summary>
	public enum CardFrame
	{
		/// <summary>
		/// 0 and 1 are card backs; 2 to 5 are the suit faces.
		/// </summary>
		DeckRot = 0,
		DeckBlau = 1,
		Kreuz = 2,
		Pick = 3,
		Herz = 4,
		Karo = 5
	}


	/// <summary>
	/// Spielstatus
	/// </summary>
	public enum CardGameState
	{
		Normal,
		Won,
		Lost,
	}


	/// <summary>
	/// ausgewählter Button
	/// </summary>
	public enum SelectedButton
	{
		/// <summary>
		/// None means no colour has been picked yet; the other values follow CardColor.
		/// </summary>
		None,
		Rot,
		Schwarz
	}
}
