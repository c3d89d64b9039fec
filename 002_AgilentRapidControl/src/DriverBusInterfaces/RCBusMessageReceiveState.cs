/*
 * Bit flags for how a sent message ended. The combined values pair an outcome with Timeout.
 */
using System;

namespace Agilent.RapidControl.DriverBusInterfaces
{
	[Flags]
	public enum RCBusMessageReceiveState
	{
		Unknown = 0,
		Received = 1,
		Timeout = 2,
		Cancelled = 4,
		Processing = 8,
		Exception = 16,

		/// <summary>
		/// Received | Timeout = 1 | 2 = 3. Likewise ProcessingAfterTimeout is 10 and
		/// CancelledDueToTimeout is 6.
		/// </summary>
		ReceivedAfterTimeout = Received | Timeout,
		ProcessingAfterTimeout = Processing | Timeout,
		CancelledDueToTimeout = Cancelled | Timeout
	}
}
