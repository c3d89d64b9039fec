/*
 * Combines the common events (driver requests and log entries) with the control events (direct
 * control and request/response) on one COM-visible interface. ReturnedRequestResponse passes an
 * XML reply back to the implementer.
 */
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.GenericInterfaces
{
	[ComVisible(false)]
	public interface IRCGenericIFCommonEvents
	{
		event DriverRequestEventHandler DriverRequest;
		event LogEntryEventHandler LogEntry;
	}

	[ComVisible(false)]
	public interface IRCGenericIFCommonControlEvents
	{
		event DirectControlEventHandler DirectControl;
		event RequestResponseEventHandler RequestResponse;
	}

	[ComVisible(true)]
	[Guid("D7299068-D08C-4ee2-822E-713DC7C66667")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCGenericIFCommonControl : IRCIFBase, IRCGenericIFCommonEvents, IRCGenericIFCommonControlEvents
	{
		void ReturnedRequestResponse(string xmlResponse);
	}
}
