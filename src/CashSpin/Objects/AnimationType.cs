namespace CashSpin.Objects
{
	/// <summary>
	/// Animationtypen fuer die GameplayScreen Hintergrundanimation in fix-Schlaufen
	/// </summary>
	public enum AnimationType
	{
		/// <summary>
		/// RunOnce plays a single pass; Loop repeats.
		/// </summary>
		RunOnce,
		Loop
	}
}
