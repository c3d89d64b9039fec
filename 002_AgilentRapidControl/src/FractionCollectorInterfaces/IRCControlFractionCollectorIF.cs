/*
 * Contracts for handing fraction collection start information to a component. There is a setter
 * interface, and an info object with a start location and a flag saying whether one is specified.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.FractionCollectorInterfaces
{
	[ComVisible(true)]
	[Guid("C5DDF53F-BF4C-46bf-A51D-21917E3091E7")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCControlFractionCollectionInfo : IRCIFBase
	{
		void SetFractionCollectionInfo(IRCFractionCollectionInfo fractionCollectionInfo);
	}

	[ComVisible(true)]
	[Guid("944FF244-8773-460b-A8B9-6284980828BC")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCFractionCollectionInfo
	{
		bool StartLocationSpecified { get; }
		string StartLocation { get; }
	}

	[ComVisible(true)]
	[Guid("D1E98175-3988-4342-A596-4087C23137DB")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCFractionCollectionRecoveryInfo : IRCFractionCollectionInfo
	{
		/// <summary>
		/// The recovery variant inherits the ordinary start location, so one object carries both
		/// pairs.
		/// </summary>
		bool RecoveryStartLocationSpecified { get; }
		string RecoveryStartLocation { get; }
	}
}
