/*
 * Outcome of a panel: cancelled, accepted or declined.
 */
namespace BelnoRo.UI.Measurements
{
	public enum PanelResult
	{
		Cancel,
		Accept,
		Decline,
	}
}
