/*
 * Declares interface contracts and delegates, with no implementations, for components that
 * configure, control and report on laboratory devices. Configuration interfaces pass XML setting
 * strings in and out. Control interfaces drive injections and trace collection. Event-only
 * interfaces carry driver requests, log entries, state changes and location updates back to the
 * host. Most COM-facing interfaces are dual with a fixed Guid, which serves as the interface id
 * COM clients bind to. Event interfaces, generic types and the location and consumable types are
 * hidden from COM. Several contracts come in a per-device form and a Unified form that adds a
 * deviceNum argument, and nothing declared here enforces any call order between methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Agilent.RapidControl.ControlInterfaces;
using Agilent.RapidControl.KeyValueInterfaces;
using Agilent.RapidControl.Types;
using Agilent.RapidControl.UnifiedControlInterfaces;

namespace Agilent.RapidControl.ComponentProvider
{
	/// <summary>
	/// Dual means COM clients can call through the vtable or late-bound through IDispatch. The Guid
	/// is the interface id, so changing it breaks clients already bound to it. Its events come from
	/// IRCComponentProviderBaseEvents, which is marked not visible to COM.
	/// </summary>
	[ComVisible(true)]
	[Guid("0D1B6EB3-8718-451c-A43B-88438F2563B5")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCComponentProviderBase : IRCComponentProviderBaseEvents, IRCIFBase
	{
		void BeginConfiguration();

		void EndConfiguration();

		/// <summary>
		/// Unlike IRCConfigIFBase.SetConfigSettings, this takes a deviceId, so one provider
		/// instance can receive settings for several devices.
		/// </summary>
		void SetConfigSettings(int deviceId, string xmlConfigSettings);


		/// <summary>
		/// Takes exactly the same arguments as SetConfigSettings; the difference between the two
		/// lies only in implementations.
		/// </summary>
		void UpdateConfigSettings(int deviceId, string xmlConfigSettings);
	}

	/// <summary>
	/// Hidden from COM, so only .NET code can subscribe to these events. The Unified handler types
	/// match the deviceId-based methods of the provider.
	/// </summary>
	[ComVisible(false)]
	public interface IRCComponentProviderBaseEvents : IRCIFBase
	{
		event UnifiedDriverRequestEventHandler DriverRequest;

		event UnifiedLogEntryEventHandler LogEntry;
	}
}

namespace Agilent.RapidControl.AutoConfigControlInterfaces
{
	/// <summary>
	/// The event here is spelled driverRequest, while IRCConfigIFBaseEvents spells it
	/// DriverRequest. A class implementing both interfaces therefore ends up with two distinct
	/// events.
	/// </summary>
	[ComVisible(false)]
	public interface IRCAutoConfigControlIFBaseEvents : IRCIFBase
	{
		event Agilent.RapidControl.Types.DriverRequestEventHandler driverRequest;
	}

	[ComVisible(true)]
	[Guid("F9C5EF3F-07CE-4137-8971-98095EE52738")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCAutoConfigControlIF : IRCIFBase, IRCAutoConfigControlIFBaseEvents
	{
		void SetAutoConfigInfo(string xmlAutoConfigInfo);

		/// <summary>
		/// Both out arrays are marshalled as COM SAFEARRAYs of strings.
		/// IRCPostAutoConfigIF.IsAutoConfigResolutionNeeded takes two arrays of the same types, so
		/// this method's results can be passed straight into it.
		/// </summary>
		void GetDeviceInformation([MarshalAs(UnmanagedType.SafeArray)] out string[] deviceID, [MarshalAs(UnmanagedType.SafeArray)] out string[] autoConfigSettings);
	}

	[ComVisible(true)]
	[Guid("1A479201-F77C-4e9c-BF1E-24F1476C5A96")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCSilentAutoConfig : IRCAutoConfigControlIF, IRCIFBase, IRCAutoConfigControlIFBaseEvents
	{
		void SetConnectionInfo(Agilent.RapidControl.DataInterfaces.IRCConnectionInfo connectionInfo);
	}

	[ComVisible(true)]
	[Guid("6004473D-D86A-416b-8425-E48B9E601AAC")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCPostAutoConfigIF : IRCIFBase
	{
		/// <summary>
		/// Declares a boolean result over the same pair of string arrays that GetDeviceInformation
		/// produces.
		/// </summary>
		bool IsAutoConfigResolutionNeeded([MarshalAs(UnmanagedType.SafeArray)] string[] deviceID, [MarshalAs(UnmanagedType.SafeArray)] string[] autoConfigSettings);
	}
}

namespace Agilent.RapidControl.ConfigInterfaces
{
	/// <summary>
	/// Every method reports its result through an out parameter and returns nothing, so callers
	/// read results from the out arguments.
	/// </summary>
	[ComVisible(true)]
	[Guid("8885DCD0-3E65-4232-BC45-28FEF548F940")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFBase : IRCIFBase, IRCConfigIFBaseEvents
	{
		/// <summary>
		/// GetDefaultConfigSettings produces an XML string in the same string form that
		/// SetConfigSettings accepts.
		/// </summary>
		void GetDefaultConfigSettings(out string xmlConfigSettings);

		void SetConfigSettings(string xmlConfigSettings);

		void GetConnectionInfo(out Agilent.RapidControl.DataInterfaces.IRCConnectionInfo connectionInfo);

		/// <summary>
		/// Slots come back as a SAFEARRAY of ints.
		/// </summary>
		void GetKeySlots([MarshalAs(UnmanagedType.SafeArray)] out int[] slots);

		/// <summary>
		/// Returns the base IRCConfigOptions type. Richer options, such as
		/// IRCConfigAnnotatedLocationsOption, can only be reached by type-testing the returned
		/// object.
		/// </summary>
		void GetConfigOptions(out Agilent.RapidControl.DataInterfaces.IRCConfigOptions configOptions);
	}

	[ComVisible(false)]
	public interface IRCConfigIFBaseEvents : IRCIFBase
	{
		event Agilent.RapidControl.Types.DriverRequestEventHandler DriverRequest;

		event Agilent.RapidControl.Types.LogEntryEventHandler LogEntry;
	}

	[ComVisible(true)]
	[Guid("B0D72755-416D-4f7a-AF9C-6952653CC271")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFAutoCFGBase : IRCIFBase
	{
		void SetAutoConfigSettings(string xmlAutoConfigSettings);

		void GetConfigSettings(out string xmlConfigSettings);
	}

	[ComVisible(true)]
	[Guid("F584F720-BB75-4c2a-B9E3-5F42BCDF47DB")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFAuxTrace : IRCConfigIFBase, IRCIFBase, IRCConfigIFBaseEvents
	{
		/// <summary>
		/// The returned count goes together with the traceNumber argument of GetAuxTraceInfo.
		/// </summary>
		int GetTotalNumberOfAuxTraces();

		void GetAuxTraceInfo(int traceNumber, out Agilent.RapidControl.DataInterfaces.IRCAuxTraceInfo traceConfig);
	}

	/// <summary>
	/// The values are the plain sequence 0, 1, 2, and the enum carries no Flags attribute.
	/// </summary>
	public enum ESequenceProcessModes
	{
		eNormalSequence,
		eFullSequenceDownload,
		eNextSampleOverlap
	}

	[ComVisible(true)]
	[Guid("4C5C32CC-85B3-42f5-91A8-EBF86B373575")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFSequenceProcessModes : IRCConfigIFBase, IRCIFBase, IRCConfigIFBaseEvents
	{
		/// <summary>
		/// Three outputs are reported: the supported mode value, the default mode, and a separate
		/// flag for support of the normal mode.
		/// </summary>
		void GetSequenceProcessingMode(out ESequenceProcessModes eSupportedModes, out ESequenceProcessModes eDefaultMode, out bool bSupportNormalMode);
	}
}

namespace Agilent.RapidControl.CommnicationInterfaces
{
	/// <summary>
	/// Unlike the ControlInterfaces delegates below, this delegate is visible to COM and carries
	/// its own Guid.
	/// </summary>
	[ComVisible(true)]
	[Guid("713E3CA6-AFCF-4efd-BDD8-E49C43EE434F")]
	public delegate void DirectDeviceCommunicationEventHandler(string eventData);

	[ComVisible(true)]
	[Guid("4BB44B64-CBDE-4e68-935A-6871CC20D63E")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCDirectDeviceCommunication
	{
		event DirectDeviceCommunicationEventHandler Callback;

		string Execute(string settings);
	}
}

namespace Agilent.RapidControl.ControlInterfaces
{
	/// <summary>
	/// This delegate and the two after it are hidden from COM, so their handlers are attached only
	/// from .NET.
	/// </summary>
	[ComVisible(false)]
	public delegate void DeviceNotificationEventHandler(Agilent.RapidControl.Types.EDeviceNotification notifyID, string xmlNotify);

	[ComVisible(false)]
	public delegate void ErrorStateEventHandler(Agilent.RapidControl.Types.EDeviceErrorStates state);

	[ComVisible(false)]
	public delegate void ConnectionStateEventHandler(Agilent.RapidControl.Types.EDeviceConnectionStates state);

	/// <summary>
	/// Only the method is marked Obsolete, not the interface. Code that calls ThisIsABaselineCheck
	/// gets a build warning that points to the run-initialization method named in the message.
	/// </summary>
	[ComVisible(true)]
	[Guid("32CF9BAC-6793-40f0-B58A-3189727F4FCA")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCControlBaselineCheck : IRCControlIFBase, IRCIFBase, IRCControlIFBaseEvents
	{
		[System.Obsolete("This method is obsolete/redundant. Please use/support IRCControlRun.InitializeDeviceForRun(IRCInitializeDeviceFlags flags) instead.")]
		void ThisIsABaselineCheck();
	}

	/// <summary>
	/// Current state is read through the two getters, and changes are signalled through
	/// StateInfoChanged, which is inherited from IRCControlBasicStateInfoEvents.
	/// </summary>
	[ComVisible(true)]
	[Guid("316EF029-6AC8-4b51-84A6-7377917C89B4")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCControlBasicStates : IRCControlBasicStateInfoEvents, IRCIFBase
	{
		Agilent.RapidControl.DataInterfaces.IRCBasicStates GetBasicStates();

		Agilent.RapidControl.DataInterfaces.IRCBasicStateInfos GetBasicStateInfos();
	}

	/// <summary>
	/// Ready, error, connection and run states each have their own event. This interface is hidden
	/// from COM.
	/// </summary>
	[ComVisible(false)]
	public interface IRCControlBasicRunStatesEvents : IRCIFBase
	{
		event ReadyStateEventHandler SetDeviceReadyState;

		event ErrorStateEventHandler SetDeviceErrorState;

		event ConnectionStateEventHandler SetDeviceConnectionState;

		event RunStateEventHandler SetDeviceRunState;
	}

	/// <summary>
	/// Unlike the other *Events interfaces, this event interface is COM-visible and dual.
	/// </summary>
	[ComVisible(true)]
	[Guid("E12082F7-9725-4cfe-BF59-7F0DD37FE5EF")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCControlBasicStateInfoEvents : IRCIFBase
	{
		event StateInfoChangedEventHandler StateInfoChanged;
	}

	[ComVisible(true)]
	[Guid("A3DB2E16-DD49-4e44-9E0C-C0F6F7596C18")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCControlAutosampler : IRCControlIFBase, IRCIFBase, IRCControlIFBaseEvents
	{
		/// <summary>
		/// PerformInjection and PerformPretreatInjection take the same IRCInjectionInfo parameter
		/// type.
		/// </summary>
		void PerformInjection(Agilent.RapidControl.DataInterfaces.IRCInjectionInfo injectInfo);

		void PerformPretreatInjection(Agilent.RapidControl.DataInterfaces.IRCInjectionInfo injectInfo);

		/// <summary>
		/// Pretreat settings are passed as an XML string, like the configuration settings
		/// elsewhere.
		/// </summary>
		void DownloadPretreatSettings(string xmlPretreat);
	}

	[ComVisible(true)]
	[Guid("5BEB07E6-43FD-4c5a-8293-F0B2E67A9702")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCControlAuxTraces : IRCControlIFBase, IRCIFBase, IRCControlIFBaseEvents
	{
		/// <summary>
		/// auxRunTime is a double given per trace number. traceNum is the same int trace index used
		/// by GetAuxTraceData.
		/// </summary>
		void SetCollectAuxTraceInfo(int traceNum, double auxRunTime);

		/// <summary>
		/// Results come back as two separate SAFEARRAYs of doubles, one for time values and one for
		/// data values, plus an info object describing the trace data.
		/// </summary>
		void GetAuxTraceData(int traceNumber, [MarshalAs(UnmanagedType.SafeArray)] out double[] time, [MarshalAs(UnmanagedType.SafeArray)] out double[] data, out Agilent.RapidControl.DataInterfaces.IRCAuxTraceDataInfo traceDataInfo);
	}
}

namespace Agilent.RapidControl.AnalyticalResults
{
	/// <summary>
	/// Neither analytical-results interface derives from IRCIFBase, unlike most interfaces here.
	/// </summary>
	[ComVisible(true)]
	[Guid("68727F34-8DDA-4cda-9127-31A262297043")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCProcessIFAnalyticalResults
	{
		void GetAnalyticalResultsRunInfo(int resultNumber, out IRCAnalyticalResultRunInfo resultRunInfo);
	}

	[ComVisible(true)]
	[Guid("011848C0-27D1-4066-841B-0E4A9112F9BA")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCUnifiedControlAnalyticalResults
	{
		/// <summary>
		/// deviceNum selects the device, as in the other Unified contracts. The resultData array
		/// has no SafeArray marshalling attribute, unlike the array parameters elsewhere.
		/// </summary>
		void GetAnalyticalResultData(int deviceNum, int resultNumber, out IRCAnalyticalResultData[] resultData, out IRCAnalyticalResultDataInfo resultDataInfo);
	}
}

namespace Agilent.RapidControl.AnnotatedLocations
{
	/// <summary>
	/// Extends IRCConfigOptions. Because GetConfigOptions returns the base type, callers must
	/// type-test the result to read these flags.
	/// </summary>
	[ComVisible(false)]
	public interface IRCConfigAnnotatedLocationsOption : Agilent.RapidControl.DataInterfaces.IRCConfigOptions
	{
		bool EnableAnnotations { get; }

		bool BulkBarcodeReadingSupport { get; }

		IEnumerable<Agilent.RapidControl.KeyValueIdentificationInterfaces.IRCKeyIdentification> SupportedAnnotationTypes { get; }
	}

	/// <summary>
	/// Also extends a base type, IRCInjectLocationType. It is reached only by type-testing an
	/// IRCInjectLocationType instance.
	/// </summary>
	[ComVisible(false)]
	public interface IRCInjectLocationTypeBulkBarcodeReadingOption : Agilent.RapidControl.DataInterfaces.IRCInjectLocationType
	{
		bool SampleIdDrivenInjectionSupport { get; }
	}

	public delegate void LocationsUpdatesEventHandler(object sender, IRCLocationsUpdatesEventArgs eventArgs);

	/// <summary>
	/// Identical to LocationsUpdatesEventHandler except for the added deviceNum, which says which
	/// device's locations changed.
	/// </summary>
	public delegate void UnifiedLocationsUpdatesEventHandler(object sender, int deviceNum, IRCLocationsUpdatesEventArgs eventArgs);

	/// <summary>
	/// Trace of the values: Unknown is 0, TrackingId is 1, Annotations is 2, and All is 1 | 2,
	/// which equals 3. A bitwise AND of All with either member therefore yields that member.
	/// </summary>
	public enum EAttributeChanges
	{
		Unknown = 0,
		TrackingId,
		Annotations,
		All = EAttributeChanges.TrackingId | EAttributeChanges.Annotations
	}

	[ComVisible(false)]
	public interface IRCLocation
	{
		IEnumerable<RCLocationAttribute> Attributes { get; }
	}

	public interface IRCAnnotation : IRCLocationAttribute
	{
		Agilent.RapidControl.KeyValueInterfaces.IRCKeyValue KeyValue { get; }
	}

	/// <summary>
	/// Base of both annotations and trackable entities. IsPending is the one flag common to both.
	/// </summary>
	public interface IRCLocationAttribute
	{
		bool IsPending { get; }
	}

	public interface IRCTrackableEntity : IRCLocationAttribute
	{
		string TrackingId { get; }
	}

	/// <summary>
	/// A sample location is identified by a single Address string, while IRCSampleContainerLocation
	/// below uses AddressBlockId.
	/// </summary>
	public interface IRCSampleLocation : IRCLocation
	{
		string Address { get; }
	}

	public interface IRCSampleContainerLocation : IRCLocation
	{
		string AddressBlockId { get; }
	}

	/// <summary>
	/// ChangeType says which attribute kinds changed, using the EAttributeChanges values.
	/// ChangedAnnotations lists strings describing the annotations involved.
	/// </summary>
	[ComVisible(false)]
	public interface IRCLocationChange
	{
		EAttributeChanges ChangeType { get; }

		IRCLocation Location { get; }

		IEnumerable<string> ChangedAnnotations { get; }
	}

	/// <summary>
	/// Gives a snapshot of all locations. LocationUpdateCounter has the same ulong type as the
	/// counter on IRCLocationsUpdatesEventArgs.
	/// </summary>
	[ComVisible(false)]
	public interface IRCLocationCollection
	{
		IEnumerable<IRCLocation> Locations { get; }

		ulong LocationUpdateCounter { get; }
	}

	/// <summary>
	/// Updates are split into added, removed and modified locations. Only the modified entries
	/// carry an IRCLocationChange, which records what changed.
	/// </summary>
	[ComVisible(false)]
	public interface IRCLocationsUpdatesEventArgs
	{
		IEnumerable<IRCLocation> AddedLocations { get; }

		IEnumerable<IRCLocation> RemovedLocations { get; }

		IEnumerable<IRCLocationChange> ModifiedLocations { get; }

		ulong LocationUpdateCounter { get; }
	}

	/// <summary>
	/// Extends the autosampler control interface, so an implementer must also provide the injection
	/// methods.
	/// </summary>
	public interface IRCControlReadRuntimeSampleLocation : ControlInterfaces.IRCControlAutosampler, ControlInterfaces.IRCControlIFBase, IRCIFBase, ControlInterfaces.IRCControlIFBaseEvents
	{
		/// <summary>
		/// Returns a bool alongside the location in an out string, keyed by injectorId.
		/// </summary>
		bool GetRuntimeSampleLocation(string injectorId, out string sampleLocation);
	}

	/// <summary>
	/// Offers both a pull snapshot through GetLocations and push notifications through
	/// LocationsUpdatesEvent.
	/// </summary>
	public interface IRCControlLocationsStatus : ControlInterfaces.IRCControlIFBase, IRCIFBase, ControlInterfaces.IRCControlIFBaseEvents
	{
		IRCLocationCollection GetLocations();

		event LocationsUpdatesEventHandler LocationsUpdatesEvent;
	}

	public interface IRCUnifiedControlLocationsStatus : UnifiedControlInterfaces.IRCUnifiedControlIFBase, IRCIFBase, UnifiedControlInterfaces.IRCUnifiedControlIFBaseEvents
	{
		/// <summary>
		/// Same as IRCControlLocationsStatus.GetLocations, but deviceNum selects the device.
		/// </summary>
		IRCLocationCollection GetLocations(int deviceNum);

		event UnifiedLocationsUpdatesEventHandler LocationsUpdatesEvent;
	}

	public interface IRCUnifiedControlReadRuntimeSampleLocation : UnifiedControlInterfaces.IRCUnifiedControlAutosampler, UnifiedControlInterfaces.IRCUnifiedControlIFBase, IRCIFBase, UnifiedControlInterfaces.IRCUnifiedControlIFBaseEvents
	{
		/// <summary>
		/// The Unified counterpart of IRCControlReadRuntimeSampleLocation, with deviceNum as the
		/// first argument.
		/// </summary>
		bool GetRuntimeSampleLocation(int deviceNum, string injectorId, out string sampleLocation);
	}
}

namespace Agilent.RapidControl.Consumables
{
	/// <summary>
	/// Describes one consumable through its id, its category, a property set, tags and the
	/// injectors it is tied to.
	/// </summary>
	[ComVisible(false)]
	public interface IRCConsumable
	{
		string Id { get; }

		/// <summary>
		/// The StaticValueRange attribute names CategoryId as the type that governs the allowed
		/// values of Category.
		/// </summary>
		[Verification.StaticValueRange(new System.Type[]
		{
			typeof(CategoryId)
		})]
		string Category { get; }

		IEnumerable<IRCConsumableProperty> PropertySet { get; }

		IEnumerable<string> Tags { get; }

		bool UsedInAnalysis { get; }

		/// <summary>
		/// A boolean paired with UsedInAnalysis. Both are read-only, so both are set by the
		/// implementing type.
		/// </summary>
		bool UsedInAnalysisSpecified { get; }

		IEnumerable<string> InjectorIDs { get; }
	}

	/// <summary>
	/// Each property pairs a value with its identification.
	/// </summary>
	public interface IRCConsumableProperty
	{
		Agilent.RapidControl.KeyValueInterfaces.IRCKeyValue PropertyValue { get; }

		Agilent.RapidControl.KeyValueIdentificationInterfaces.IRCKeyIdentification PropertyIdentification { get; }
	}

	/// <summary>
	/// A generic interface that is hidden from COM, because COM cannot expose generic types. Value
	/// is settable, unlike the read-only members around it.
	/// </summary>
	[ComVisible(false)]
	public interface IRCPropertyValue<T> : Agilent.RapidControl.KeyValueInterfaces.IRCKeyValue
	{
		T Value { get; set; }
	}
}

namespace Agilent.RapidControl.ContainerConfig
{
	/// <summary>
	/// Has no base interface. The containers and the container device are passed as plain strings
	/// between BeginConfiguration and EndConfiguration.
	/// </summary>
	[ComVisible(true)]
	[Guid("B355B3C0-069E-4866-87C9-D111A07F29F3")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCSampleContainerDeviceConsumer
	{
		void BeginConfiguration();

		void SetSampleContainers(string[] containerDefinitions);

		void SetSampleContainerDevice(string containerDevice);

		void EndConfiguration();
	}

	/// <summary>
	/// Has the same member set as IRCSampleContainerDeviceConsumer but a separate interface id. In
	/// C#, one set of public methods satisfies both interfaces.
	/// </summary>
	[ComVisible(true)]
	[Guid("F16EDEB0-B966-4BC7-8746-B3BFB7FA85D5")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCFractionCollectorSampleContainerDeviceConsumer
	{
		void BeginConfiguration();

		void SetSampleContainers(string[] containerDefinitions);

		void SetSampleContainerDevice(string containerDevice);

		void EndConfiguration();
	}
}

namespace Agilent.RapidControl.ConfigInterfaces
{
	/// <summary>
	/// The setter counterpart to IRCConfigIFCombinedConfig.GetModuleConfigurations. It takes the
	/// device ids and module configurations as two string arrays.
	/// </summary>
	[ComVisible(true)]
	[Guid("A437A646-1509-4ac3-AE58-0B97A6BFFD48")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFSetCombinedConfig : ConfigInterfaces.IRCConfigIFCombinedConfig, ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		void SetModuleConfigurations(string[] deviceIDs, string[] moduleConfigurations);
	}

	[ComVisible(true)]
	[Guid("415D60BD-4047-4cc9-ACF6-9DD717D35074")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFMonitorTrace : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		int GetTotalNumberOfMonitorTraces();

		void GetMonitorTraceInfo(int traceNumber, out Agilent.RapidControl.DataInterfaces.IRCMonitorTraceInfo traceConfig);
	}

	/// <summary>
	/// Obsolete: any use gives a build warning that points to IRCConfigIFConfigAuditTrailXML.
	/// </summary>
	[ComVisible(true)]
	[Guid("BDF1E3CA-2EE2-4269-84C8-B8C153EEBD23")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[System.Obsolete("This interface is obsolete; Use IRCConfigIFConfigAuditTrailXML instead.")]
	public interface IRCConfigIFConfigAuditTrail : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		string GetConfigAuditTrail(string oldSettings, string newSettings);
	}

	[ComVisible(true)]
	[Guid("C9C2A98D-BC9B-4206-B74F-11A0AF15ED08")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFConfigAuditTrailXML : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		/// <summary>
		/// Builds an audit-trail string from the old and new XML settings.
		/// </summary>
		string GetConfigAuditTrailXML(string xmlOldSettings, string xmlNewSettings);
	}

	[ComVisible(true)]
	[Guid("1C655A75-B339-41ab-AC1D-DF65FED035C0")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFExpectedTrace : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		int GetTotalNumberOfExpectedTraces();

		void GetExpectedTraceInfo(int traceNumber, out Agilent.RapidControl.DataInterfaces.IRCExpectedTraceInfo traceConfig);
	}

	/// <summary>
	/// Obsolete in favour of IRCConfigIFFormatConfigSettingsXML, which has the same parameterless
	/// shape.
	/// </summary>
	[ComVisible(true)]
	[Guid("7E402056-1722-4e01-ACB5-F3EFCDBCD302")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[System.Obsolete("This interface is obsolete; use IRCConfigIFFormatConfigSettingsXML instead.")]
	public interface IRCConfigIFFormatConfigSettings : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		string FormatConfigSettings();
	}

	[ComVisible(true)]
	[Guid("A7C73463-A86E-4a25-AD2F-1F8753BED333")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFFormatConfigSettingsXML : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		string FormatConfigSettingsXML();
	}

	/// <summary>
	/// Has the same member set as IRCConfigIFSampleContainerDevice but its own interface id.
	/// </summary>
	[ComVisible(true)]
	[Guid("FB7B0678-984A-4ACF-BBFE-D55054239B4C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFFractionCollectorSampleContainerDevice : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		string[] GetDefaultSampleContainer();

		string[] GetPossibleSampleContainerDevices();
	}

	[ComVisible(true)]
	[Guid("A36BE030-4EAD-4515-9F16-02C1A2E70C48")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFChromTrace : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		int GetTotalNumberOfChromTraces();

		void GetChromTraceInfo(int traceNumber, out Agilent.RapidControl.DataInterfaces.IRCChromTraceInfo traceConfig);
	}

	[ComVisible(true)]
	[Guid("FE7619F9-4394-4a5e-BC00-6AF6CF1C428F")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFUVSpectrumTrace : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		int GetTotalNumberOfUVSpectrumTraces();

		void GetUVSpectrumTraceInfo(int traceNumber, out Agilent.RapidControl.DataInterfaces.IRCUVSpectrumTraceInfo traceConfig);
	}

	[ComVisible(true)]
	[Guid("A27D2966-465E-42F2-802F-4E39188D90B2")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFMSSpectrumTrace : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		int GetTotalNumberOfMSSpectrumTraces();

		void GetMSSpectrumTraceInfo(int traceNumber, out Agilent.RapidControl.DataInterfaces.IRCMSSpectrumTraceInfo traceConfig);
	}

	[ComVisible(true)]
	[Guid("B17D090B-965E-407c-AD29-77CB800C5E4E")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFSpectraMonitorTrace : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		/// <summary>
		/// The out parameter is the base IRCTraceInfoBase rather than a dedicated trace-info type.
		/// </summary>
		int GetTotalNumberOfSpectraMonitorTraces();

		void GetSpectraMonitorTraceInfo(int traceNumber, out Agilent.RapidControl.DataInterfaces.IRCTraceInfoBase traceConfig);
	}

	[ComVisible(true)]
	[Guid("0B86B22E-A7BA-4d4b-866B-BE09663FD82D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFCombinedConfig : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		/// <summary>
		/// ref makes the array both input and output, so an implementation may replace the caller's
		/// array with a new one.
		/// </summary>
		void GetModuleConfigurations([MarshalAs(UnmanagedType.SafeArray)] ref Agilent.RapidControl.DataInterfaces.IRCCombinedConfigModuleInfo[] moduleInfos);
	}

	[ComVisible(true)]
	[Guid("1DEB009D-7FF4-48FD-A28B-EA4DF492CD59")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFSampleContainerDevice : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		string[] GetDefaultSampleContainer();

		string[] GetPossibleSampleContainerDevices();
	}

	[ComVisible(true)]
	[Guid("80B97F8F-603F-40a8-AD43-D9C29A115274")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFInjector : ConfigInterfaces.IRCConfigIFBase, IRCIFBase, ConfigInterfaces.IRCConfigIFBaseEvents
	{
		void GetInjectorInfo(out Agilent.RapidControl.DataInterfaces.IRCInjectorInfo injectorInfo);
	}

	/// <summary>
	/// Has no base interface. It exposes the module's own description and an array of sub-module
	/// descriptions.
	/// </summary>
	[ComVisible(true)]
	[Guid("A8999701-EC1E-4868-9B99-57731925D27C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigIFModuleDescription
	{
		IRCConfigModuleDescription ModuleDescription { get; }

		IRCConfigModuleDescription[] SubModuleDescriptions { get; }
	}

	[ComVisible(true)]
	[Guid("34983B94-82C0-4116-A8FD-91E12B557665")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigModuleDescription
	{
		string Vendor { get; }

		string SerialNumber { get; }

		string FirmwareRevision { get; }

		string ModuleID { get; }

		string ModuleDisplayName { get; }

		/// <summary>
		/// Exposes the same IRCConnectionInfo type that IRCConfigIFBase.GetConnectionInfo returns.
		/// </summary>
		Agilent.RapidControl.DataInterfaces.IRCConnectionInfo ConnectionInfo { get; }

		Agilent.RapidControl.KeyValueInterfaces.IRCKeyValueString[] AdditionalDescriptions { get; }
	}

	/// <summary>
	/// Adds DriverVersion. Consumers holding an IRCConfigModuleDescription must type-test to read
	/// it.
	/// </summary>
	[ComVisible(true)]
	[Guid("1317A3ED-CD7A-4c30-A7C8-F9EA0ED123B4")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigModuleDescriptionDriverVersion : IRCConfigModuleDescription
	{
		string DriverVersion { get; }
	}

	/// <summary>
	/// Returns an array of recoverable errors. Each one lists its possible reactions and a default
	/// reaction.
	/// </summary>
	[ComVisible(true)]
	[Guid("7D190E49-1FF2-41AF-AE66-9B494A4CCE98")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCConfigRecoverableErrors
	{
		IRCRecoverableError[] GetRecoverableErrors();
	}

	[ComVisible(true)]
	[Guid("23C2CFF7-CC01-4239-98CD-7A79140900A3")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCRecoverableError
	{
		string ID { get; }

		string Name { get; }

		string Description { get; }

		Agilent.RapidControl.Types.ConfigurableErrorReaction[] PossibleReactions { get; }

		Agilent.RapidControl.Types.ConfigurableErrorReaction DefaultReaction { get; }
	}
}
