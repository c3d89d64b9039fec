/*
 * Three-state check mark, reported by IRCGenericItemAction.CheckState.
 */
namespace Agilent.RapidControl.GenericInterfaces
{
	public enum EItemCheckState
	{
		Checked,
		Unchecked,
		Indeterminate
	}
}
