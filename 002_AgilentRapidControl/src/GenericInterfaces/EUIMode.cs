/*
 * Whether a generic UI item is shown modally or non-modally.
 */
namespace Agilent.RapidControl.GenericInterfaces
{
	public enum EUIMode
	{
		Modal,
		NonModal
	}
}
