/*
 * Like IRCControlFractionCollectionInfo, but the setter also takes a device number to select which
 * device the info is for.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.FractionCollectorInterfaces
{
	[ComVisible(true)]
	[Guid("84B1938D-25A4-4a10-91A5-62A66E4AA948")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCUnifiedControlFractionCollectionInfo : IRCIFBase
	{
		void SetFractionCollectionInfo(Int32 deviceNum, IRCFractionCollectionInfo fractionCollectionInfo);
	}
}
