/*
 * Parameterless delegate used for the Close event on generic items.
 */
namespace Agilent.RapidControl.GenericInterfaces
{
	public delegate void CloseEventHandler();
}
