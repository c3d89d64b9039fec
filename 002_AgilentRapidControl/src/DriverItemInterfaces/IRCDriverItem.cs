using System;
using System.Runtime.InteropServices;

/// <summary>
/// Declaration of Interfaces to inquire and modify Driver Items.
/// </summary>
namespace Agilent.RapidControl.DriverItemInterfaces
{
	#region Public Definitions

	/// <summary>
	/// EDriverItemResult
	/// Enumeration to describe a result.
	/// </summary>
	[ComVisible(true)]
	[Guid("3FA481CA-422E-4b0e-A18E-E387C76446C7")]
    [Obsolete("Use RCDriverItemException")]
	public enum EDriverItemResult
	{
		/// <summary>
		/// result = OK
		/// </summary>
		eOK,

		/// <summary>
		/// result = Driver Item is unavailable in the current device
		/// setup.
		/// </summary>
		eUnavailable,

		/// <summary>
		/// result = Driver Item type is not a valid for a particular
		/// operation (e.f. RCDriverItemDouble for a SetDriverItem
		/// method).
		/// </summary>
		eInvalidType,

		/// <summary>
		/// result = Driver Item ID not part of the device setup's current
		/// Driver Item collection. That is, a member of the driver item
		/// ID array was rejected due to it being invalid.
		/// </summary>
		eInvalidValue,

		/// <summary>
		/// result = Driver Item ID not part of the devices, asked for an unknown id.
		/// </summary>
		eUnknownID,

		/// <summary>
		/// result = request rejected to ensure synchronisation
		/// </summary>
		eAccessDenied,

		/// <summary>
		/// result = request rejected due invalid argument
		/// </summary>
		eInvalidArgument
	}

	#endregion
	#region Interfaces

	/// <summary>
	/// IRCDriverItem
	/// A single Driver Item Base Interface
	/// </summary>
	[ComVisible(true)]
	[Guid("131311AB-C009-4737-B5F4-08D3EC60B51A")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("Use IRCKeyValue")]
	public interface IRCDriverItem
	{
		/// <summary>
		/// ItemID
		///
		/// Contains or accepts the ID of a Driver-Item
		/// </summary>
		string ItemID
		{
			// The ID is the key used by GetDriverItem and SetDriverItem to find the item.
			get;
			set;
		}

		/// <summary>
		/// ItemName
		///
		/// Contains or accepts the name of a Driver-Item
		/// </summary>
		string ItemName
		{
			get;
			set;
		}

		/// <summary>
		/// ItemUnits
		///
		/// Contains or accepts the units string of a
		/// Driver-Item
		/// </summary>
		string ItemUnits
		{
			get;
			set;
		}
	}

	/// <summary>
	/// IRCDriverItemString
	/// A string type Driver Item
	/// </summary>
	[ComVisible(true)]
	[Guid("B2B2D5F7-6E98-4906-A9F9-50F8159F158F")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("Use IRCKeyValueString or IRCEditableKeyValueString")]
	public interface IRCDriverItemString : IRCDriverItem
	{
		/// <summary>
		/// Value
		///
		/// Contains or accepts a string type value
		/// </summary>
		string Value
		{
			// String items carry no range; only the double and int variants expose limits.
			get;
			set;
		}
	}

	/// <summary>
	/// IRCDriverItemDouble
	/// A double type Driver Item
	/// </summary>
	[ComVisible(true)]
	[Guid("B17F2B94-725B-430b-8BED-8D88E8AC39A2")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("Use IRCKeyValueDouble or IRCEditableKeyValueDouble")]
	public interface IRCDriverItemDouble : IRCDriverItem
	{
		/// <summary>
		/// Value
		///
		/// Contains or accepts a double type value
		/// </summary>
		double Value
		{
			// A value outside MinValue..MaxValue is rejected by SetDriverItem with eInvalidValue.
			get;
			set;
		}

		/// <summary>
		/// MaxValue
		///
		/// Contains the maximum possible value of the
		/// Driver Item
		/// </summary>
		double MaxValue
		{
			// Read-only: limits come from the driver and cannot be changed by the caller.
			get;
		}

		/// <summary>
		/// MinValue
		///
		/// Contains the minimum possible value of the
		/// Driver Item
		/// </summary>
		double MinValue
		{
			get;
		}
	}

	/// <summary>
	/// IRCDriverItemInt
	/// An Int type driver item interface
	/// </summary>
	[ComVisible(true)]
	[Guid("E10256B3-6DF1-4844-87F6-FEDD578E586D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("Use IRCKeyValueInt or IRCEditableKeyValueInt")]
	public interface IRCDriverItemInt : IRCDriverItem
	{
		/// <summary>
		/// Value
		///
		/// Contains or accepts a Int type value
		/// </summary>
		int Value
		{
			// Same range rule as the double item: 12 with bounds 0..10 yields eInvalidValue.
			get;
			set;
		}

		/// <summary>
		/// MaxValue
		///
		/// Contains the maximum possible value of the
		/// Driver Item
		/// </summary>
		int MaxValue
		{
			get;
		}

		/// <summary>
		/// MinValue
		///
		/// Contains the minimum possible value of the
		/// Driver Item
		/// </summary>
		int MinValue
		{
			get;
		}
	}

	/// <summary>
	/// IRCDriverItemProgram
	///
	/// A driver item that is organized as a table
	/// </summary>
	[ComVisible(true)]
	[Guid("280A0E83-DC0E-48ec-A32F-D418E494C09C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("Use IRCKeyValueTable or IRCEditableKeyValueTable")]
	public interface IRCDriverItemProgram : IRCDriverItem
	{
		/// <summary>
		/// ClearMethodProgram
		///
		/// Clears programmatically created ClearMethodProgram
		/// entries.
		/// </summary>
		void ClearMethodProgram();

		/// <summary>
		/// Program
		///
		/// Contains or accepts an array of program member entries
		/// (table rows)
		/// </summary>
		IRCDriverItemProgramEntry[] Program
		{
			// Each entry is one table row; the time column is separate from the value columns.
			get;
			set;
		}
	}

	/// <summary>
	/// IRCDriverItemProgramEntry
	///
	/// A RapidControl driver item program entry (table
	/// row)
	/// </summary>
	[ComVisible(true)]
	[Guid("7AD39669-2B29-4697-9EA8-3755DEE4A856")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("Use IRCKeyValueTableEntry or IRCEditableKeyValueTableEntry")]
	public interface IRCDriverItemProgramEntry : IRCDriverItem
	{
		/// <summary>
		/// Time
		///
		/// The program entry's time (E.g. the table's first column)
		/// </summary>
		double Time
		{
			// Time must stay within MinTime..MaxTime for the row to be valid.
			get;
			set;
		}

		/// <summary>
		/// MaxTime
		///
		/// The program entry's maximum time bound
		/// </summary>
		double MaxTime
		{
			get;
		}

		/// <summary>
		/// MinTime
		///
		/// The program entry's minimum time bound
		/// </summary>
		double MinTime
		{
			get;
		}

		/// <summary>
		/// Values
		///
		/// The program entry's value array (I.e.
		/// the table's remaining columns)
		/// </summary>
		IRCDriverItem[] Values
		{
			// Each remaining column is itself a driver item, so per-column types and limits apply.
			get;
			set;
		}
	}

	/// <summary>
	/// IRCDriverItems Interface
	/// Driver Items describe configuration settings for drivers (a.k.a Driver configuration
	/// settings) that are generically used between controls and drivers. This interface is
	/// intended to provide pre/post run-time access to inquire and modify the configuration
	/// settings of a particular device (i.e. pump or autosampler) type. This functionality is
	/// meant for initialisation and open collection of a normalized set of device configurations
	/// settings (until closing of the chemserver link).
	/// A control shall request the collection of a supported device driver based on the selected
	/// device(s) type (provided by v1.1 and above drivers), the collection of Driver Item shall be
	/// inquired and their value shall be subsequently set in compliance with the AIO (All In One)
	/// approach. This function is available only while Chemserver is in its 'open' state. From a
	/// device (Driver) point of view, During run-time it's recommended (albeit not a rule) to access
	/// the Driver Items collection in a read-only manner. Should in future the need exist to allow
	/// run-time adjustment of driver items, modification should only be possible particular categories
	/// (of driver items(s), not around run-time) and after a guaranteed device at rest state is
	/// reached (best example of such a category of drier items: real-time pump flow rate).
	/// </summary>
	[ComVisible(true)]
	[Guid("EC8AB303-EE95-49da-A5D1-BA756EB3DE9F")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("Use IRCResources")]
    public interface IRCDriverItems
	{
		/// <summary>
		/// GetAvailableDriverItems
		///
		/// Retrieves an array of strings, that contains the IDs of the RCDriverItems, that are supported in
		/// the current device configuration (hardware/software).
		///
		/// @param driverItems consists of a one dimensional array, which contains the IDs of the supported
		///							   RCDriverItems.
		/// </summary>
		void GetAvailableDriverItems(out string[] driverItemIDs);

		/// <summary>
		/// getDriverItems
		///
		/// This method retrieves an array of RCDriverItems, from the given ID-array.
		/// If the result is eOK then all requested RCDriverItems are available within the current device configuration and
		/// the array driverItems contains all requested IRCDriverItems.
		/// If the result is eUnavailable then at least one of the requested RCDriverItems is unavailable in the current device
		/// configuration. In that case the driverItems array is empty. Because eOK or eUnavailable are the only possible
		/// results of this method, at least the first argument of getDriverItems can be ignored.
		///
		/// @param driverItemIDs consits of a one dimensional array, which contains the IDs, of the wanted RCDriverItems.
		/// @param driverItems consists of a one dimensional array, which contains the requested RCDriverItems.
		/// </summary>
		void GetDriverItems(string[] driverItemIDs, out IRCDriverItem[] driverItems);

		/// <summary>
		/// setDriverItem
		///
		/// Sets the given driverItem, only possible if device in the open state.
		///
		/// @param driverItem consists of an object, which implements the RCDriverItem Interface.
		/// @param result returns the result of the operation:
		///	eOK, is returned, if the VD supports the RCDriverItem and the attributes of the RCDriverItem are valid,
		///
		///	eUnavailable, if the VD doesn't support the RCDriverItem.
		///
		///	eInvalidType, if the VD supports the RCDriverItem, but the type of the RCDriverItem passed to the API is
		///	not suitable. E.g. A RCDriverItemDouble is expected but a RCDriverItemString is passed to the method.
		///
		///	eInvalidValue, if the VD supports the RCDriverItem and the type of the RCDriverItem is suitable, but the
		///	given value of the RCDriverItem is out of range. E.g. A RCDriverItemDouble has the value 12, the MaxValue is
		///	10 and the MinValue is 0.
		///
		/// @return If the result is eOK the driver item has correctly been transferred
		/// </summary>
		void SetDriverItem(IRCDriverItem driverItem, out EDriverItemResult result);

		/// <summary>
		/// getDriverItem
		///
		/// Gets the driver item with a given ID.
		///
		/// @param driverItemID asks for a driver item with this ID
		/// @param driverItem returns a driver item
		/// @return If driver item doesn't exist the driver items is a null object.
		/// </summary>
		void GetDriverItem(string driverItemID, out IRCDriverItem driverItem);
	}
	#endregion
}
