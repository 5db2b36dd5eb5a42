/*
 * Blink state a widget manager exposes through its BlinkState property.
 */
namespace RENNONEX.Core.Interfaces
{
	public interface IBlinkState
	{
		bool Enabled { get; set; }
		bool State { get; }
		float StatePosition { get; }
	}
}
