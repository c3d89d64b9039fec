using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.GenericInterfaces;
using Agilent.RapidControl.Types;
using Agilent.RapidControl.KeyValueInterfaces;
using Agilent.RapidControl.KeyValueIdentificationInterfaces;
using Agilent.RapidControl.Verification;
using Agilent.RapidControl.Types.UnitSystems;
using Agilent.RapidControl.NetworkAccessProxies;
using System.Resources;
using Agilent.RapidControl.ResourceInterfaces;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
    /// <summary>
    /// The enum IRCKeyIdentificationAccessMode defines the key access.
    /// </summary>
    public enum eKeyIdentificationAccessModeTypes
    {
        /// <summary>
        /// These members have explicit values because the access mode crosses the COM boundary as a
        /// plain integer. Renumbering a member changes what existing clients read, so keep each
        /// value fixed and give any new mode the next free number.
        /// </summary>
        eReadOnly = 0,
        /// <summary>
        /// Value 1 must stay distinct from 0 and 2. A client that compares the raw integer would
        /// otherwise mistake a write-only key for a read-only or read-write one.
        /// </summary>
        eWriteOnly = 1,
        /// <summary>
        /// Read-write is its own value, not a bitwise combination of read-only and write-only.
        /// Compare it by equality rather than by testing flags.
        /// </summary>
        eReadWrite = 2,
        /// <summary>
        /// Execute marks a key that triggers an action rather than holding a value. Like the other
        /// members, its number is part of the contract and must not change.
        /// </summary>
        eExecute = 3
    };

    /// <summary>
    /// The interface IRCKeyIdentificationLimitInt is used to describe intern limits for key values.
    /// The object is used as sub object of IRCKeyIdentification.
    /// </summary>
    [ComVisible(true)]
    [Guid("BC1916D8-337A-47c4-89DD-743CA9F94581")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]    
    public interface IRCKeyIdentificationLimitInt : IRCKeyIdentificationLimit
    {
        /// <summary>
        /// This method gets the max value of the key.
        /// </summary>
        int MaxValue { get; }

        /// <summary>
        /// This method gets the min value of the key.
        /// </summary>
        int MinValue { get; }
    }

    /// <summary>
    /// The interface IRCKeyIdentificationPossibleValuesDouble is used to describe caption for each
    /// supported key value.
    /// The object is used as sub object of IRCKeyIdentification.
    /// </summary>
    [ComVisible(true)]
    [Guid("673A363F-01C2-481c-847E-B72109FB5DC5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]      
    public interface IRCKeyIdentificationPossibleValuesDouble : IRCKeyIdentificationPossibleValues
    {
        /// <summary>
        /// This method gets the possible values of the key.
        /// </summary>
        double[] PossibleValues { get; }
    }    

    /// <summary>
    /// The interface IRCKeyIdentificationPossibleValuesInt is used to describe caption for each
    /// supported key value.
    /// The object is used as sub object of IRCKeyIdentification.
    /// </summary>
    [ComVisible(true)]
    [Guid("149171DF-FDC4-4b9b-BB00-4796125C226B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]      
    public interface IRCKeyIdentificationPossibleValuesInt : IRCKeyIdentificationPossibleValues
    {
        /// <summary>
        /// This method gets the possible values of the key.
        /// </summary>
        int[] PossibleValues { get; }
    }

    /// <summary>
    /// The interface IRCKeyIdentificationPossibleValuesNamedInt is used to describe caption for each
    /// supported named key value.
    /// The object is used as sub object of IRCKeyIdentification.
    /// </summary>
    [ComVisible(true)]
    [Guid("FA153000-29A1-41EF-B859-75816DDBCF5D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]      
    public interface IRCKeyIdentificationPossibleValuesNamedInt : IRCKeyIdentificationPossibleValuesInt
    {
        /// <summary>
        /// This method gets the names of the VALID key values.
        /// </summary>
        string[] Names { get; }

        /// <summary>
        /// This method gets the display names of the VALID key values.
        /// </summary>
        string[] DisplayValues { get; }
    }

    /// <summary>
    /// The interface IRCKeyIdentificationPossibleValuesNamedString is used to describe caption for each
    /// supported named key value.
    /// The object is used as sub object of IRCKeyIdentification.
    /// </summary>
    [ComVisible(true)]
    [Guid("0734B717-056D-427b-A531-137597025B2C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCKeyIdentificationPossibleValuesNamedString : IRCKeyIdentificationPossibleValues
    {
        /// <summary>
        /// This method gets a VALID key value.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// This method gets the display name of the key value.
        /// </summary>
        string DisplayValue { get; }
    }

    /// <summary>
    /// The interface IRCKeyIdentificationPossibleValuesString is used to describe caption for each
    /// supported string key value.
    /// The object is used as sub object of IRCKeyIdentification.
    /// </summary>
    [ComVisible(true)]
    [Guid("686D1609-72A1-4339-A722-3B141CF81F9C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    public interface IRCKeyIdentificationPossibleValuesString : IRCKeyIdentificationPossibleValues
    {
        /// <summary>
        /// This method gets the possible values of the key.
        /// </summary>
        IRCKeyIdentificationPossibleValuesNamedString[] PossibleValues { get; }  
    }

    /// <summary>
    /// The interface IRCKeyIdentificationSubItem is used to describe optional flag for sub items.
    /// The object is used as sub object of IRCKeyIdentificationArray or IRCKeyIdentificationCollection.
    /// </summary>
    [ComVisible(true)]
    [Guid("53014A0E-7BCC-429c-AA6A-CE1D070BFEB0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]      
    public interface IRCKeyIdentificationSubItem
    {
        /// <summary>
        /// This optional flag indicates if the sub item is an optional element.
        /// </summary>
        bool Optional { get; }

        /// <summary>
        /// This unique flag indicates if the sub item is an unique element.
        /// </summary>
        bool Unique { get; }
    }

    /// <summary>
    /// The interface IRCKeyIdentificationUnit is used to describe unit captions for key values.
    /// The object is used as sub object of IRCKeyIdentification.
    /// </summary>
    [ComVisible(true)]
    [Guid("0744004A-ADC4-41df-B3F7-F59626D80406")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]      
    public interface IRCKeyIdentificationUnit
    {
        /// <summary>
        /// This method gets the unit of the key.
        /// </summary>
        string Unit { get; }
    }    

    /// <summary>
    /// The interface IRCKeyIdentificationUnitEx extends IRCKeyIdentificationUnit for providing unit system information for key values.
    /// The object is used as sub object of IRCKeyIdentification.
    /// </summary>
    public interface IRCKeyIdentificationUnitEx : IRCKeyIdentificationUnit
    {
        ///<summary>
        /// The unit symbol. Usually a short name shortcut.
        ///</summary>
        [StaticValueRange(typeof(SISymbol), typeof(USCSymbol), typeof(NumbersSymbol))]
        string UnitSymbol { get; }

        ///<summary>
        /// The unit system id. 
        ///</summary>
        [StaticValueRange(typeof(UnitSystemId))]
        string UnitSystemId { get; }

        ///<summary>
        /// The unit prefix id. 
        ///</summary>
        [StaticValueRange(typeof(PrefixId))]
        string UnitPrefixId { get; }
    }        
}

namespace Agilent.RapidControl.KeyValueInterfaces
{
    /// <summary>
    /// The interface IRCKeyValue is the abstract interface for different valid impementations
    /// of Key / value pairs. These value pairs are used to describe device status and
    /// packageing data.
    /// </summary>
    [ComVisible(true)]
    [Guid("2FA52DA5-8594-4a8f-A115-AAF85C643B3A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]    
    public interface IRCKeyValue
    {
        /// <summary>
        /// This method gets/sets the ID of the key.
        /// </summary>
        string ID { get; set; }
    }

    /// <summary>
    /// The interface IRCKeyValueBool is used to describe key/values with boolean type values.
    /// </summary>
    [ComVisible(true)]
    [Guid("C569713D-2631-4137-98C8-D1FA5CAF834D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCKeyValueBool : IRCKeyValue
    {
        /// <summary>
        /// This method gets/sets the value of the key.
        /// </summary>
        bool Value { get; set; }
    }

    /// <summary>
    /// The interface IRCKeyValueCollection is used to describe key/values with colection values.
    /// </summary>
    [ComVisible(true)]
    [Guid("30457B81-0E97-40f5-8398-C71F969B9756")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCKeyValueCollection : IRCKeyValue
    {
        /// <summary>
        /// This method gets the key of the object. It will never be null.
        /// </summary>
        IRCKeyValue[] Entries { get; set; }
        
        /// <summary>
        /// This method clears a collection.
        /// </summary>
        void Clear(); 

        /// <summary>
        /// This method gets/add an entry at the end of the collection.
        /// </summary>
        void Add(IRCKeyValue entry); 

        /// <summary>
        /// This method gets/inserts an entry to the collection at the given index.
        /// </summary>
        void InsertAt(int entryIndex, IRCKeyValue entry); 

        /// <summary>
        /// This method gets/removes the key and value at the given index.
        /// </summary> 
        void RemoveAt(int entryIndex);

        /// <summary>
        /// This method gets/removes the key and value for the specified key.
        /// </summary>
        void RemoveID(string ID); 

        /// <summary>
        /// This method adds a new key and value at the end of the sequence.
        /// </summary>
        IRCKeyValue AddNewEntry(string ID); 

        /// <summary>
        /// This method inserts a new key and value to the sequence.
        /// </summary>
        IRCKeyValue InsertNewEntry(int entryIndex, string ID); 
        
    }

    /// <summary>
    /// The interface IRCKeyValueDouble is used to describe key/values with double type values.
    /// </summary>
    [ComVisible(true)]
    [Guid("A2EE1FDF-B7BB-47b7-9029-9E7837B15121")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]     
    public interface IRCKeyValueDouble : IRCKeyValue
    {
        /// <summary>
        /// This method gets/sets the value of the key in DoubleType.
        /// </summary>
        double Value { get; set; }
    }

    /// <summary>
    /// The interface IRCKeyValueInt is used to describe key/values with int type values.
    /// </summary>
    [ComVisible(true)]
    [Guid("0A790D60-9E02-4da3-9D28-CE75087F7198")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCKeyValueInt : IRCKeyValue
    {
        /// <summary>
        /// This method gets/sets the value of the key.
        /// </summary>
        int Value { get; set; }
    }

    /// <summary>
    /// The interface IRCKeyValueString is used to describe key/values with string type values.
    /// </summary>
    [ComVisible(true)]
    [Guid("F8B086E0-DCBD-43ba-B876-2EBA51E36EFE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCKeyValueString : IRCKeyValue
    {
        /// <summary>
        /// This method gets/sets the value of the key.
        /// </summary>
        string Value { get; set; }
    }
}

namespace Agilent.RapidControl.NetworkAccessProxies
{
    /// <summary>
    /// Provides a list of suppported network access schemes.
    /// </summary>
    public static class NetworkAccessUrlScheme
    {
        /// <summary>
        /// Everytime HTTP is used as sceheme.
        /// </summary>
        public const string Http = "http";

        /// <summary>
        /// Bidirectional encrypted HTTP connection.
        /// </summary>
        public const string Https = "https";
    }

    /// <summary>
    /// The ETargetAccessDirection specifies the direction of target access.   
    /// </summary>
    public enum ETargetAccessDirection
    {
        /// <summary>
        /// This value is used to describe invalid or errorneous access direction.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// This value is used to describe communication started from a client.
        /// Inbound is used to describe an access from the outside going to the RapidControl environment.
        /// </summary>
        Inbound = 1,

        /// <summary>
        /// This value is used to describe communication started from an client.
        /// From inside the RapidControl environment to outside.
        /// This value is used if an component needs to communicate to a server 
        /// that is outside of the RapidControl environment.
        /// </summary>
        Outbound = 2,
    }

    /// <summary>
    /// The IRCNetworkAccessProvider interface provides information about network 
    /// access schemes (and their capabilities) that are available for the RapidControl environment.
    /// </summary>
    [ComVisible(false)]
    public interface IRCNetworkAccessProvider : Agilent.RapidControl.InterfaceAccess.IRCInterfaceAccessProvider
    {
        /// <summary>
        /// The IsTargetUrlSchemeSupported method checks wheter a specified target URL scheme is 
        /// supported in the given target access direction.
        /// </summary>
        /// <param name="targetScheme">
        /// A target URL scheme (e.g. HTTP or HTTPS)
        /// </param>
        /// <param name="targetAccessDirection">
        /// The acquired target URL scheme is checked whether it is available to be used
        /// for target URL access in the specified target access direction.
        /// </param>
        /// <returns>
        /// True if the given target URL scheme is supported in the given target access direction, false otherwise.
        /// </returns>
        bool IsTargetUrlSchemeSupported(string targetScheme, ETargetAccessDirection targetAccessDirection);

        /// <summary>
        /// The GetProxyUrlSchemeForTargetUrlScheme method resolves the URL scheme of the RapidControl network proxy 
        /// used for proxying the target access for the given target URL scheme.
        /// </summary>
        /// <param name="targetScheme">
        /// A target URL scheme (e.g. HTTP or HTTPS)
        /// </param>
        /// <param name="targetAccessDirection">
        /// The acquired target URL scheme is checked whether it is available to be used
        /// for target URL access in the specified target access direction.
        /// </param>
        /// <returns>
        /// The URL scheme of the proxy used for proxying the network access for the 
        /// given target URL scheme in the given target access direction. An empty string if no proxy could be 
        /// found that proxies the given URL scheme in the given access direction.
        /// </returns>
        string GetProxyUrlSchemeForTargetUrlScheme(string targetScheme, ETargetAccessDirection targetAccessDirection);
    }

    /// <summary>
    /// The IRCInboundNetworkAccessProvider interface provides information about network 
    /// access schemes (and their capabilities) that are available for inbound access
    /// for the RapidControl environment.
    /// </summary>
    [ComVisible(false)]
    public interface IRCInboundNetworkAccessProvider : IRCNetworkAccessProvider
    {
        /// <summary>
        /// The RequestInboundNetworkAccessProvider method is used to request a URL for inbound access to the RapidControl environment.
        /// The indicated target URL must not be accessible to the outside.
        /// An URL scheme provider may either forward the request directly to the outside
        /// or translate the URL scheme (e.g. to encrypt the communication).
        /// </summary>
        /// <param name="request">
        /// An Agilent.RapidControl.NetworkAccessProxies.RCInboundAccessRequest that defines the RapidControl target URL.
        /// </param>        
        /// <returns>
        /// An IRCInboundAccessResponse that specifies the new (proxy) URL to the requested RapidControl target URL.
        /// </returns>
        IRCInboundAccessResponse RequestInboundNetworkAccess(RCInboundAccessRequest request);

        /// <summary>
        /// If an inbound network access was closed by the IRCInboundAccessResponse interface 
        /// in a proxified environment (i.e. from the proxy), this event is sent to notify the host
        /// (if implemented by the host).
        /// </summary>
        event EventHandler<InboundAccessWasClosedEventArgs> NetworkAccessWasClosed;

        /// <summary>
        /// The DisposeNetworkAccess method closes an inbound network access.
        /// This method is used in non proxified execution environments.
        /// </summary>
        /// <param name="grantedAccess">
        /// The handled network access that shall be closed.
        /// </param>
        void DisposeNetworkAccess(IRCInboundAccessResponse grantedAccess);
    }

    /// <summary>
    /// This is the object returned by RequestInboundNetworkAccess and handed back to
    /// DisposeNetworkAccess. The same instance is the handle for the granted access, so a caller
    /// should keep it and pass that instance when closing. It carries no COM attributes, so it is
    /// meant for managed callers of the inbound provider.
    /// </summary>
    public interface IRCInboundAccessResponse
    {
        /// <summary>
        /// True if an access could be granted, false otherwise.
        /// </summary>
        bool IsAccessGranted { get; }

        /// <summary>
        /// The URL that is usable outside of the system but who 
        /// is actually proxying to obtain access to the RapidControl URL.
        /// </summary>
        Uri ProxyUrl { get; }

        /// <summary>
        /// The URL in the RapidControl domain that was requested.
        /// </summary>
        Uri TargetUrl { get; }
    }
}

namespace Agilent.RapidControl.PackageDefinition
{
    /// <summary>
    /// The IRCNetPackageDefinition interface is used to extract the XML package
    /// definition from a .NET assembly.
    /// </summary>
    [ComVisible(true)]
    [Guid("3C9B8F23-B156-4DC1-8A57-59FD2128F7E4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]    
    public interface IRCNetPackageDefinition
    {
        /// <summary>
        /// This method get the package definition XML file as a string.
        /// </summary>
        string GetPackageDefinitionXML();

        /// <summary>
        /// This method gets the string table of this package.
        /// </summary>
        ResourceManager GetResourceManager();      
    }
}

namespace Agilent.RapidControl.ProcessInterfaces
{
    /// <summary>
    /// The enum EConsistentMethod defines method consistency.
    /// </summary>
    public enum EConsistentMethod
    {
        /// <summary>
        /// The members have no explicit values, so they are numbered 0 to 4 in declaration order
        /// and travel across COM as those integers. Inserting or reordering a member shifts every
        /// later value and changes what existing callers decode. Zero is eConsistent, so a
        /// default-initialised result reads as consistent.
        /// </summary>
        eConsistent,                    //The method is consistent
        /// <summary>
        /// Value 1 means IsConsistentMethod found differences that AutomaticallyResolveMethod can
        /// fix without losing data. This is the state in which calling that method is expected.
        /// </summary>
        eAutomaticallyResolveable,      //Method can be automatically resolved without data loss, but there are differences from the current hardware set up (recommended)
        /// <summary>
        /// Value 2 means the method cannot run until a user changes it. Automatic resolution is not
        /// the path for this state.
        /// </summary>
        eManualResolutionRequired,      //Method needs manual input from user before running
        /// <summary>
        /// Value 3 sits after the "required" value even though it is milder. Code must not treat a
        /// larger value as a more severe state; compare against the named members instead.
        /// </summary>
        eManualResolutionRecommended,   //The method could be resolved, otherwise you may encouter unexpected results
        /// <summary>
        /// Value 4 is the last member and means the method cannot run at all. Any new member
        /// appended after it gets 5 and must be handled by every caller that switches on this enum.
        /// </summary>
        eNotResolvable                  //Method cannot be resolved and can not be ran
    };

    /// <summary>
    /// The enum EConsistentPretreat defines pretreatment consistency.
    /// </summary>
    public enum EConsistentPretreat
    {
        /// <summary>
        /// This enum repeats the layout of EConsistentMethod member for member, numbered 0 to 4 in
        /// declaration order. Code that casts between the two relies on both keeping the same
        /// order. A change to one must be mirrored in the other, or such casts silently map to the
        /// wrong state.
        /// </summary>
        eConsistent,                    //The method is consistent
        /// <summary>
        /// Value 1 means IsConsistentPretreat found differences that AutomaticallyResolvePretreat
        /// can fix without losing data.
        /// </summary>
        eAutomaticallyResolveable,      //Method can be automatically resolved without data loss, but there are differences from the current hardware set up (recommended)
        /// <summary>
        /// Value 2 means the pretreatment needs user input before it can run, so automatic
        /// resolution does not apply.
        /// </summary>
        eManualResolutionRequired,      //Method needs manual input from user before running
        /// <summary>
        /// Value 3 is placed after "required", so numeric order does not follow severity. Compare
        /// by name, not by magnitude.
        /// </summary>
        eManualResolutionRecommended,   //The method could be resolved, otherwise you may encouter unexpected results
        /// <summary>
        /// Value 4 is the last member and means the pretreatment cannot run. An appended member
        /// would take 5 and would also be needed in EConsistentMethod to keep the two aligned.
        /// </summary>
        eNotResolvable                  //Method cannot be resolved and can not be ran
    };

    /// <summary>
    /// The interface IRCProcessIFBase is used to represent the base functionality of every
    /// RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("74D87DC5-24E5-4c0b-8115-9A4A13C1F04D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCProcessIFBase : IRCIFBase, IRCProcessIFBaseEvents
    {
        /// <summary>
        /// This method sets the configuration settings.
        /// </summary>
        /// <param name="xmlConfigSettings">
        /// a string that contains the XML formatted configuration settings
        /// </param>
        void SetConfigSettings(string xmlConfigSettings);

        /// <summary>
        /// This method checks whether the device may be exited.
        /// </summary>
        /// <param name="status">
        /// a string that contains the status
        /// </param>
        /// <param name="whyNot">
        /// a string that contains the reason why exiting is not possible
        /// </param>
        [Obsolete("This method is obsolete.")]
        bool IsOKToExit(string status, out string whyNot);

        /// <summary>
        /// This method gets the maximum run time of the device.
        /// </summary>
        double GetDeviceMaximumRunTime();
    }

    /// <summary>
    /// The interface IRCProcessDeviceGroupRuntime is used to represent the device group runtime
    /// functionality of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("FEC7C6BB-AE42-43ee-BC1E-37D7644C21AF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCProcessDeviceGroupRuntime : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the runtime of the device.
        /// </summary>
        /// <param name="deviceRuntime">
        /// The runtime of the device.
        /// </param>
        /// <param name="manufacturerDeviceGroupID">
        /// The ID of the device group of the manufacturer.
        /// </param>
        void GetDeviceRuntime(out double deviceRuntime, out string manufacturerDeviceGroupID);

        /// <summary>
        /// This method sets the runtime of the device.
        /// </summary>
        /// <param name="deviceRuntime">
        /// The runtime of the device.
        /// </param>
        void SetDeviceRuntime(double deviceRuntime);
    }

    /// <summary>
    /// The interface IRCProcessIFUVSpectrumTrace is used to represent the uv detector spectrum trace functionality of a
    /// RapidControl ready IProcess object.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [Guid("12145557-7FAF-4ae4-AAE6-8F2492E24F28")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]     
    public interface IRCProcessIFUVSpectrumTrace : IRCProcessIFMethod
    {
        /// <summary>
        /// The traceNumber argument selects which UV spectrum trace to describe, and the result is
        /// delivered through the out parameter rather than a return value. The COM dual interface
        /// marshals the call that way, so keep the out shape when changing the signature.
        /// </summary>
        void GetUVSpectrumTraceRunInfo(int traceNumber, out IRCUVSpectrumTraceRunInfo traceRunInfo);
    }

    /// <summary>
    /// The interface IRCProcessIFControl is used to represent the control functionality of a
    /// RapidControl ready IProcess object. 
    /// This interface does not have to implement an method! All device knows how to run
    /// a method, control adds additional functionality to a device that wants to be more interactive 
    /// with the user. If you need this functionality please refer to the 
    /// Agilent RapidControl Distribution Files.chm file (detailed interface descriptions) included 
    /// in the Software Development Kit download for further information of the IRCProcessIFControl 
    /// interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("68F1CF80-21E3-415b-A013-C448257DD342")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]     
    public interface IRCProcessIFControl : IRCProcessIFBase, IRCProcessIFControlEvents
    {
        /// <summary>
        /// This method is called to return the value of the last request made in this device.
        /// </summary>
        /// <param name="xmlResponse">
        /// a string that contains the XML formatted data from the last request
        /// </param> 
        void ReturnedRequestResponse(string xmlResponse);        

        /// <summary>
        /// This method is called to set the status displayed on the control panel.
        /// </summary>
        /// <param name="xmlStatus">
        /// a string that contains the XML formatted status
        /// </param> 
        void SetDeviceStatus(string xmlStatus);
    }    

    /// <summary>
    /// The interface IRCProcessIFFormatMethodSettings is used to describe a configured method in a 
    /// human readable format.
    /// </summary>
    [ComVisible(true)]
    [Guid("A031E31D-C7C4-4a5f-BBF7-AB55D89B2D98")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("This interface has been depreciated. Use IRCProcessIFFormatMethodSettingsXML instead.")]
    public interface IRCProcessIFFormatMethodSettings : IRCProcessIFMethod
    {
        /// <summary>
        /// This returns the configured method as one human-readable string. The type is marked
        /// obsolete in favour of the XML variant, so new implementers should provide
        /// FormatMethodSettingsXML instead.
        /// </summary>
        string FormatMethodSettings();
    }

    /// <summary>
    /// The interface IRCProcessIFFormatMethodSettingsXML is used to describe a configured method in a 
    /// human readable format.
    /// </summary>
    [ComVisible(true)]
    [Guid("524B06BD-B709-42f7-868B-702D42F7ABF7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCProcessIFFormatMethodSettingsXML : IRCProcessIFMethod
    {
        /// <summary>
        /// This returns the human-readable description of the current method as an XML string. It
        /// is the replacement for FormatMethodSettings.
        /// </summary>
        string FormatMethodSettingsXML();
    }

    /// <summary>
    /// The interface IRCProcessIFFormatPretreatSettings is used to describe pretreatment
    /// settings in a human readable format.
    /// </summary>
    [ComVisible(true)]
    [Guid("8F9FDAAE-5401-40a8-9DAF-508FD486E430")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("This interface is depreciated. Use IRCProcessIFFormatPretreatSettingsXML instead.")]
    public interface IRCProcessIFFormatPretreatSettings : IRCProcessIFPretreat
    {
        /// <summary>
        /// This returns the pretreatment settings as one human-readable string. The type is marked
        /// obsolete in favour of the XML variant.
        /// </summary>
        string FormatPretreatSettings();
    }

    /// <summary>
    /// The interface IRCProcessIFFormatPretreatSettingsXMLis used to describe pretreatment
    /// settings in a human readable format.
    /// </summary>
    [ComVisible(true)]
    [Guid("192397C8-8CF1-4e7e-9231-C7A64AFA485A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]     
    public interface IRCProcessIFFormatPretreatSettingsXML :  IRCProcessIFPretreat
    {
        /// <summary>
        /// This returns the human-readable description of the pretreatment settings as an XML
        /// string. It is the replacement for FormatPretreatSettings.
        /// </summary>
        string FormatPretreatSettingsXML();
    }

    /// <summary>
    /// The interface IRCInjector is used to represent the injector functionality of a
    /// RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("B03ACB83-C794-4399-8EE7-C80CB6A632DF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]     
    public interface IRCProcessIFInjector : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the information for the injector.
        /// </summary>
        /// <param name="injectorInfo">
        /// a IRCInjector containing the information about the injector.
        /// </param>    
        void GetInjectorInfo(out IRCInjectorInfo injectorInfo);
    }

    /// <summary>
    /// The interface IRCProcessIFMethod is used to represent the method functionality of a
    /// RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("8E921CC9-B389-47e5-9EC1-4CDC87187D2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCProcessIFMethod : IRCProcessIFBase
    {
        /// <summary>
        /// This method sets the method settings.
        /// </summary>
        /// <param name="xmlMethodSettings">
        /// a string that contains the method settings
        /// </param>
        void SetMethodSettings(string xmlMethodSettings);  
    
        /// <summary>
        /// This method gets the method settings.
        /// </summary>
        /// <param name="xmlMethodSettings">
        /// a string that contains the current method
        /// </param>
        void GetMethodSettings(out string xmlMethodSettings);

        /// <summary>
        /// This method gets the default method settings.
        /// </summary> 
        /// <param name="xmlMethodSettings">
        /// a string that contains the default method        
        /// </param>
        void GetDefaultMethodSettings(out string xmlMethodSettings);

        /// <summary>
        /// This method validates the entire method.
        /// </summary> 
        /// <remarks>
        /// This method checks the internal consistency of the method 
        /// (for example, does it have a stop time and a method time) and
        /// is called prior to a method run. It is NOT used to check the 
        /// method against hardware/system configuration issues: for example,
        /// changes in the device configuration since the method was written.
        /// </remarks>
        /// <returns>
        /// true if entire method is valid, false if entire method is invalid
        /// </returns>        
        [Obsolete("ValidateEntireMethod() is obsolete. For method resolution see interface IRCProcessIFMethodResolution.")]
        bool ValidateEntireMethod();   
    }  

    /// <summary>
    /// The interface IRCProcessIFPretreat is used to represent the pretreatment functionality of a
    /// RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("A5DDC2AC-2BB4-4c4b-BC5B-66C16AFB6B6C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    public interface IRCProcessIFPretreat : IRCProcessIFBase
    {
        /// <summary>
        /// This method sets the pretreatment settings.
        /// </summary>
        /// <param name="xmlPretreatSettings">
        /// the pretreatment settings
        /// </param>
        void SetPretreatSettings(string xmlPretreatSettings);

        /// <summary>
        /// This method gets the pretreatment settings.
        /// </summary>
        /// <param name="pretreatSettings">
        /// the current pretreatment settings
        /// </param>
        void GetPretreatSettings(out string pretreatSettings);  

        /// <summary>
        /// This method gets the default pretreatment settings.
        /// </summary>
        /// <param name="pretreatSettings">
        /// the default pretreatment settings
        /// </param>
        void GetDefaultPretreatSettings(out string pretreatSettings);
    }


    /// <summary>
    /// The interface IRCProcessIFAuxTrace is used to represent the aux trace 
    /// functionality of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("613B0A7C-4B77-4a96-B4DE-D1A3A6126BE3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]     
    public interface IRCProcessIFAuxTrace : IRCProcessIFMethod
    {
        /// <summary>
        /// This method gets the run information for the specified auxiliary trace
        /// </summary>
        /// <param name="traceNumber">
        /// The number of the aux trace.
        /// </param>
        /// <param name="traceRunInfo">
        /// The run information of aux trace for run 
        /// </param>
        void GetAuxTraceRunInfo(int traceNumber, out IRCAuxTraceRunInfo traceRunInfo);     
    } 

    /// <summary>
    /// The interface IRCProcessIFChromTrace is used to represent the chrom trace 
    /// functionality of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("E733DB87-7EBA-4e66-ACA6-5E6016BE13E2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]     
    public interface IRCProcessIFChromTrace : IRCProcessIFMethod
    {
        /// <summary>
        /// This method gets the run information for the specified chrom trace
        /// </summary>
        /// <param name="traceNumber">
        /// The number of the chrom trace
        /// </param>
        /// <param name="traceRunInfo">
        /// The run information of chrom trace for run 
        /// </param>
        void GetChromTraceRunInfo(int traceNumber, out IRCChromTraceRunInfo traceRunInfo);     
    }

    /// <summary>
    /// The interface IRCProcessIFExpectedTrace is used to represent the expected trace 
    /// functionality of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("3834F919-AA69-4777-B496-DC182681F3EB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]     
    public interface IRCProcessIFExpectedTrace : IRCProcessIFMethod
    {
        /// <summary>
        /// This method gets the run information for the specificed trace.
        /// </summary>
        /// <param name="traceNumber">
        /// The number of the expected trace.
        /// </param>
        /// <returns>
        /// True if the information is valid, false otherwise.
        /// </returns>
        bool GetExpectedTraceData(int traceNumber, [MarshalAs(UnmanagedType.SafeArray)] out double[] time,  [MarshalAs(UnmanagedType.SafeArray)] out double[] data);

        /// <summary>
        /// This method gets the run information for the specificed trace.
        /// </summary>
        /// <param name="traceNumber">
        /// The number of the expected trace.
        /// </param>
        /// <param name="scaleType">
        /// Indicator if the minimum and maximum are at a set positions or not
        /// (1=linear scaling, 2=full scaling).
        /// </param>
        /// <param name="minScaleRange">
        /// The minimum data value to be plotted.
        /// </param>
        /// <param name="maxScaleRange">
        /// Maximum data value to be plotted.
        /// </param>
        void GetExpectedTraceScaling (int traceNumber, out int scaleType, out double minScaleRange, out double maxScaleRange);     
    }

    /// <summary>
    /// The interface IRCProcessMethodVolume is used to represent the method volume
    /// functionality of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("0C2CC076-8EC3-41b8-84C1-314B59D5FD0E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCProcessMethodVolume : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the method volume of the proccess object.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="volume">
        /// A double that contains the numeric value of the injection volume (e.g., 3)
        /// </param>     
        void GetMethodVolume(string injectorID, out double volume);
    }

    /// <summary>
    /// This interface is used to represent the specific functionality of a
    ///  RapidControl ready IProcess object that has a MSSpectrumTrace detector module.
    /// </summary>
    [ComVisible(true)]
    [Guid("13317F65-C75B-447F-B01E-1D292712D59C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]     
    public interface IRCProcessIFMSSpectrumTrace : IRCProcessIFMethod
    {
        /// <summary>
        /// The traceNumber argument selects which MS spectrum trace to describe, and the run
        /// information comes back through the out parameter. It follows the same shape as the UV,
        /// aux and chrom trace accessors so hosts can treat them alike.
        /// </summary>
        void GetMSSpectrumTraceRunInfo(int traceNumber, out IRCMSSpectrumTraceRunInfo traceRunInfo);
    }

    /// <summary>
    /// This interface is used to represent the specific functionality of a
    /// RapidControl ready IProcess object that needs to do method resolution.
    /// </summary>
    [ComVisible(true)]
    [Guid("7E6DF4E6-B4BB-4b8b-B267-480C2DCFD807")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    public interface IRCProcessIFMethodResolution : IRCProcessIFMethod
    {
        //Determines the consistency of the passed in method
        EConsistentMethod IsConsistentMethod(string methodSettings, out string inconsistencies);
        //Returns a resolved method. Called when there is a valid change that can be made to the method
        void AutomaticallyResolveMethod(string oldMethod, out string resolvedMethod);
    }

    /// <summary>
    /// The interface IRCProcessIFPretreatResolution is used to represent the specific functionality of a
    /// RapidControl ready IProcess object that needs to do pretreatment method resolution.
    /// </summary>
    [ComVisible(true)]
    [Guid("1CF5ECDB-5505-4cb5-BD9D-4387F70D36E3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    public interface IRCProcessIFPretreatResolution : IRCProcessIFBase
    {
        //Determines the consistency of the passed in pretreatment
        EConsistentPretreat IsConsistentPretreat(string xmlPretreatSettings, out string inconsistencies);

        //Returns a resolved pretreat. Called when there is a valid change that can be made to the pretreatment
        void AutomaticallyResolvePretreat(string xmlOldPretreat, out string xmlResolvedPretreat);
    }

    /// <summary>
    /// The interface IRCProcessIFMethodSettingsAuditTrail is used to represent the specific functionality of a
    /// RapidControl ready IProcess object that gets the method settings name and value strings of
    /// two given method setting strings.
    /// </summary>
    [ComVisible(true)]
    [Guid("A90E6F34-8486-4e28-B2A4-FA28EE93BAC0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("This interface has been depreciated. Use IRCProcessIFMethodSettingsAuditTrailXML instead.")]
    public interface IRCProcessIFMethodSettingsAuditTrail : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the method audit trail string.
        /// </summary>
        /// <param name="oldSettings">
        /// a string that contains the old method settings name and value strings.
        /// </param>     
        /// <param name="newSettings">
        /// a string that contains the new method settings name and value strings.
        /// </param> 
        /// <returns>
        /// The string that contains the Audit Trail string
        /// </returns>
        string GetMethodSettingsAuditTrail(string oldSettings, string newSettings);
    }
    
    /// <summary>
    /// The interface IRCProcessIFMethodSettingsAuditTrailXML is used to represent the specific functionality of a
    /// RapidControl ready IProcess object that gets the method settings name and value strings of
    /// two given method setting strings.
    /// </summary>
    [ComVisible(true)]
    [Guid("1F453C0E-7EAC-4028-B496-88BF16A6B6F9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    public interface IRCProcessIFMethodSettingsAuditTrailXML : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the method audit trail string.
        /// </summary>
        /// <param name="xmlOldSettings">
        /// An XML string that contains the old method settings.
        /// </param>     
        /// <param name="xmlNewSettings">
        /// An XML string that contains the new method settings.
        /// </param> 
        /// <returns>
        /// An XML string that contains the Audit Trail string.
        /// </returns>
        string GetMethodSettingsAuditTrailXML(string xmlOldSettings, string xmlNewSettings);
    }

    /// <summary>
    /// The interface IRCProcessIFPretreatSettingsAuditTrail is used to represent the specific functionality of a
    /// RapidControl ready IProcess object that gets the pretreatment settings name and value strings of
    /// two given pretreatment setting strings.
    /// </summary>
    [ComVisible(true)]
    [Guid("1848CBF3-7331-4eea-9608-9A1099F9E39E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    [Obsolete("This interface is depreciated. Use IRCProcessIFPretreatSettingsAuditTrailXML instead.")]
    public interface IRCProcessIFPretreatSettingsAuditTrail : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the pretreatment audit trail string.
        /// </summary>
        /// <param name="oldPretreatSettings">
        /// a string that contains the old pretreatment settings name and value strings.
        /// </param>     
        /// <param name="newPretreatSettings">
        /// a string that contains the new pretreatment settings name and value strings.
        /// </param> 
        /// <returns>
        /// The string that contains the Audit Trail string
        /// </returns>
        string GetPretreatSettingsAuditTrail(string oldPretreatSettings, string newPretreatSettings);
    }

    /// <summary>
    /// The interface IRCProcessIFPretreatSettingsAuditTrailXML is used to represent the specific functionality of a
    /// RapidControl ready IProcess object that gets the pretreatment settings name and value strings of
    /// two given pretreatment setting strings.
    /// </summary>
    [ComVisible(true)]
    [Guid("67786924-9112-463b-91B4-E0A7BDD74A8A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    public interface IRCProcessIFPretreatSettingsAuditTrailXML : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the pretreatment audit trail string.
        /// </summary>
        /// <param name="xmlOldPretreatSettings">
        /// An XML string that contains the old pretreatment settings.
        /// </param>     
        /// <param name="xmlNewPretreatSettings">
        /// An XML string that contains the new pretreatment settings.
        /// </param> 
        /// <returns>
        /// An XML string that contains the Audit Trail string.
        /// </returns>
        string GetPretreatSettingsAuditTrailXML(string xmlOldPretreatSettings, string xmlNewPretreatSettings);
    }

    /// <summary>
    /// The interface IRCProcessDriverItem is depreciated. Use the interface IRCResources
    /// to implement the resources of a RapidControl module.
    /// </summary>
    [Obsolete("This interface has been depreciated. Use IRCResources instead.")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("254F6FE8-CEB9-45b9-89B1-DA1D59248718")]
    public interface IRCProcessDriverItem: IRCProcessIFBase
    {
        /// <summary>
        /// Gets a driver item for a given identifier
        /// </summary>
        void GetDriverItem(string Identifier, out string DriverItem);

        /// <summary>
        /// Gets a driver item for a given identifier
        /// </summary>
        void GetDriverItemInt(string Identifier, out int DriverItem);
        
        /// <summary>
        /// Gets a driver item for a given identifier
        /// </summary>
        void GetDriverItemDouble(string Identifier, out double DriverItem);
        
        /// <summary>
        /// Sets a driver item for a given identifier
        /// </summary>
        void SetDriverItem(string Identifier, string DriverItem);
        
        /// <summary>
        /// Sets a driver item for a given identifier
        /// </summary>
        void SetDriverItemInt(string Identifier, int DriverItem);

        /// <summary>
        /// Sets a driver item for a given identifier
        /// </summary> 
        void SetDriverItemDouble(string Identifier, double DriverItem);
    }

    /// <summary>
    /// The interface IRCProcessIFBaseEvents is used to represent events every RapidControl enabled IProcess module.
    /// </summary>
    /// <remarks>        
    /// Interfaces with events can only be used with pointers.
    /// </remarks>
    [ComVisible(false)]
    public interface IRCProcessIFBaseEvents : IRCIFBase
    {
        /// <summary>
        /// This interface is not COM-visible, so these events are reachable only from managed code
        /// and not through the dual COM interface. IRCProcessIFBase inherits it, so every process
        /// object must declare both events even if it never raises them.
        /// </summary>
        event LogEntryEventHandler LogEntry;
        /// <summary>
        /// DriverRequest is the driver's channel for asking the host for something. Like LogEntry,
        /// it is delivered only to managed subscribers.
        /// </summary>
        event DriverRequestEventHandler DriverRequest;
    }

    /// <summary>
    /// The interface IRCProcessIFControlEvents is used to represent the control events of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(false)]
    public interface IRCProcessIFControlEvents : IRCIFBase
    {
        /// <summary>
        /// This event is called when the control interface in the client is closed.
        /// </summary>
        event DirectControlEventHandler DirectControl;

        /// <summary>
        /// This event is called to request a response from the device.
        /// </summary>
        event RequestResponseEventHandler RequestResponse;
    }

    /// <summary>
    /// The interface IRCProcessIFAutosamplerVialPositions is used to represent the autosampler vial positions
    /// functionality of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("2A4A819B-B244-444a-ADCD-A03E107CA94A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    public interface IRCProcessIFAutosamplerVialPositions : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the valid vial positions.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="vialPositions">
        /// An array with the possible vial positions and their respective indentifier.
        /// </param>
        /// <remarks>
        /// injectorID example: autosampler(1)
        /// </remarks>
        void GetValidVialPositions(string injectorID, out IRCVialPositionEntry[] vialPositions);
    }

    /// <summary>
    /// The interface IRCProcessIFAutosamplerInjectionVolumes is used to represent the autosampler injection volumes
    /// functionality of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("73398256-2360-4dc1-BDB1-BBA08BAD9E83")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCProcessIFAutosamplerInjectionVolumes : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the valid injection volumes.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="injectionVolumes">
        /// An array with the possible injection volumes and their respective indentifier.
        /// </param>
        /// <remarks>
        /// injectorID example: autosampler(1)
        /// </remarks>
        void GetValidInjectionVolumes(string injectorID, out IRCInjectionVolumeEntry[] injectionVolumes);
    }

    /// <summary>
    /// The interface IRCProcessIFAutosampler is used to represent the autosampler functionality of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("CCBEED1A-93FB-4a58-B799-AC2F2D3FF925")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCProcessIFAutosampler : IRCProcessIFBase
    {
        /// <summary>
        /// This method gets the default injection volume.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="volume">
        /// A double that contains the default injection volume.
        /// </param>
        /// <param name="volumeUnits">
        /// A string that contains the units of the default injection volume.
        /// </param>
        /// <remarks>
        /// injectorID example: autosampler(1)
        /// </remarks>
        void GetDefaultVolume(string injectorID, out double volume, out string volumeUnits);

        /// <summary>
        /// This method checks if the injection volume is valid for the set of vials.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="vialVolume">
        /// A double that contains the volume, in ml, of the vial that the injection is based on.
        /// </param>
        /// <param name="vial">
        /// A string that contains the vial that the injection will be based on.
        /// </param>
        /// <param name="error">
        /// A string that contains the error message in the case that the injection volume is not valid for this device.
        /// </param>
        /// <remarks>
        /// injectorID example: autosampler(1)
        /// </remarks>
        /// <returns>
        /// True if the injection volume is valid for the device, false if the injection volume is not valid for the device.
        /// </returns>
        bool ValidateInjectionVolume(string injectorID, double vialVolume, string vial, out string error);

        /// <summary>
        /// This method gets the description of the validation of the injection volume.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="shortLabel">
        /// A string that contains the short label that is used for the column header in the sample set table.
        /// </param>
        /// <param name="completeMessage">
        /// A string that contains the long description of the validation process for the injection volume.
        /// </param>
        /// <remarks>
        /// injectorID example: autosampler(1)
        /// </remarks>
        void GetValidVolumeDescription(string injectorID, out string shortLabel, out string completeMessage);

        /// <summary>
        /// This method gets the default vial.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="vial">
        /// A string that contains the default vial.
        /// </param>
        /// <remarks>
        /// injectorID example: autosampler(1)
        /// </remarks>
        void GetDefaultVial(string injectorID, out string vial);

        /// <summary>
        /// This method checks if the vial is valid for the set of vials.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="vial">
        /// A string that contains the vial that you want to validate.
        /// </param>
        /// <param name="error">
        /// A string that contains the error message in the case that the vial is invalid.
        /// </param>
        /// <remarks>
        /// injectorID example: autosampler(1)
        /// </remarks>
        /// <returns>
        /// True if the vial is valid for the device, false if the vial is not valid for the device.
        /// </returns>
        bool ValidateVial(string injectorID, string vial, out string error);

        /// <summary>
        /// This method increments the vial by a given amount.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="currentVial">
        /// A string that contains current vial number.
        /// </param>
        /// <param name="incrementBy">
        /// An int that contains the amount to increment by.
        /// </param>
        /// <param name="nextVial">
        /// A string that contains the incremented vial number.
        /// </param>
        /// <remarks>
        /// injectorID example: autosampler(1)
        /// </remarks>
        /// <returns>
        /// True if the vial contains a number, false if the vial contains text.
        /// </returns>
        bool IncrementVial(string injectorID, string currentVial, int incrementBy, out string nextVial);

        /// <summary>
        /// This method gets the description of the validation of the vial.
        /// </summary>
        /// <param name="injectorID">
        /// A string that contains the injector ID from the named injector that has info.
        /// </param>
        /// <param name="shortLabel">
        /// A string that contains the short label that is used for the column header in the sample set table.
        /// </param>
        /// <param name="completeMessage">
        /// A string that contains the long description of the validation process for the vial.
        /// </param>
        /// <remarks>
        /// injectorID example: autosampler(1)
        /// </remarks>
        void GetValidVialDescription(string injectorID, out string shortLabel, out string completeMessage);
    }

    /// <summary>
    /// The interface IRCProcessIFOverlap is used to represent the overlap
    /// functionality of a RapidControl ready IProcess object.
    /// </summary>
    [ComVisible(true)]
    [Guid("6C667669-16D2-4449-AA6D-D3009AA63858")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCProcessIFOverlap : IRCProcessIFAutosampler
    {
        /// <summary>
        /// Reports if the current method, pretreatment and hardware settings support run overlap.
        /// </summary>
        /// <returns>
        /// true if run overlap is supported, false if not supported.
        /// </returns>
        bool CurrentSettingsSupportOverlap();
    }
}

namespace Agilent.RapidControl.ResourceInterfaces
{
    #region Interfaces

    /// <summary>
    /// The IRCResources interface is used to implement a common key/value based 
    /// resource interface for Agilent RapidControl modules.
    /// </summary>
    /// <remarks>
    /// NOTE: For security reasons you need to provide a concrete sub class of
    /// Agilent.RapidControl.ResourceInterfaces.RCResources with an obligatory
    /// file version decoration in its assembly!
    /// </remarks>
    [ComVisible(true)]
    [Guid("04CFA8F6-BDEE-40b5-BCC1-A7E31C3C08C2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]      
    public interface IRCResources
    {
        /// <summary>
        /// This methods gets the value of the key with the specified id.
        /// </summary>
        /// <param name="id">
        /// The ids of the properties.  
        /// Valid identifier strings start with the address of the resource, 
        /// followed by the "=" sign and the property key.
        /// Examples for identifiers:
        /// /method/solventa/flow
        /// /method/stoptime
        /// /readbackvariables/currentflow
        /// </param>       
        /// <param name="value">
        /// The value of the key .  
        /// </param>   
        IRCResourceResult GetResourceProperty(string id, out IRCKeyValue value);

        /// <summary>
        /// This methods gets the values of the keys specified by the given ids.
        /// </summary>
        /// <param name="ids">
        /// The ids of the properties.  
        /// Valid identifier strings start with the address of the resource, 
        /// followed by the "=" sign and the property key.
        /// Examples for identifiers:
        /// /method/solventa/flow
        /// /method/stoptime
        /// /readbackvariables/currentflow
        /// </param>       
        /// <param name="values">
        /// he values of the key in the same order as the ids were given.  
        /// </param> 
        /// <param name="results">
        /// An IRCResourceResult object indicating the result of the operation on the specified key in the same
        /// order as the ids were given.  
        /// </param> 
        /// <returns>
        /// Returns true if all properties could be read.
        /// </returns>
        bool GetResourceProperties(string[] ids, out IRCKeyValue[] values, out IRCResourceResult[] results);

        /// <summary>
        /// Sets the value of the key specified by the id of the passed in IRCKeyValue data structure.
        /// </summary>
        /// <param name="value">
        /// The value of the property with the value of the interface set to value.
        /// </param>       
        IRCResourceResult SetResourceProperty(IRCKeyValue value);

        /// <summary>
        /// Sets the values of the keys specified by the id of the passed in IRCKeyValues.
        /// </summary>
        /// <param name="values">
        /// The property with the values of the interface set to value.
        /// </param>       
        /// <param name="rollbackOnUnavailableProperties">
        /// Specify here wether the algorithm should stop in case an not-available error is risen
        /// or not.
        /// </param>
        /// <param name="results">
        /// An IRCResourceResult object indicating the result of the operation on the specified key in the same
        /// order as the ids were given.  
        /// </param> 
        /// <returns>
        /// Returns true if all properties could be set.
        /// </returns>       
        bool SetResourceProperties(IRCKeyValue[] values, bool rollbackOnUnavailableProperties, out IRCResourceResult[] results);

        /// <summary>
        /// Checks if the specified resource is available and works normal.
        /// </summary>
        /// <param name="id">
        /// The identification string of the resource/module.
        /// </param>       
        IRCResourceResult CheckResource(string id);

        /// <summary>
        /// Checks the availability of a set of resources.
        /// </summary>
        /// <param name="ids">
        /// An array of resource ids that indicates the resources of the RapidControl module to be checked.
        /// </param> 
        /// <param name="results">
        /// An array of resource results indicating the results in the same order as the resource ids were given.
        /// ASSUMPTION: A module that has only one resource may ignore array handling.       
        /// </param> 
        /// <returns>
        /// Returns true if all resources a available and working normally.
        /// </returns>   
        bool CheckResources(string[] ids, out IRCResourceResult[] results);

        /// <summary>
        /// Executes an resource action implemented by a module.
        /// </summary>
        /// <param name="id">
        /// The id of the given action.
        /// </param>
        /// <param name="inParameters">
        /// The input parameters in the form of a key and/or a collection of keys.
        /// </param>
        /// <param name="outParameters">
        /// The output parameters in the form of keys.
        /// </param>
        IRCResourceResult ExecuteResourceAction(string id, IRCKeyValueCollection inParameters, out IRCKeyValueCollection outParameters);
    }

    /// <summary>
    /// The IRCResourceDescriptions interface is used to provide descriptions for resources
    /// a RapidControl resource provider could provide.
    /// </summary>
    [ComVisible(true)]
    [Guid("82DB52AA-3FEA-4cb2-BED7-85D0932C9D6D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCResourceDescriptions : IRCResources
    {
        /// <summary>
        /// This method trys to retrieve a array of IRCKeyIdentification objects that describe the
        /// resources as given by the id array. If a resource is unknown, null is returned
        /// for that resource. In addition, if available, exact ranges of the possible
        /// values are returned as well. This method obsoletes quering the resources themselves via 
        /// GetResourceResultCode and IRCResources.GetResource (which uses IRCResultCode.GetValueTypeStruct).
        /// </summary>            
        /// <param name="ids">
        /// The ids of the resources whose descriptions are requested.
        /// Valid identifier strings start with the address of the resource, 
        /// followed by the "=" sign and the property key.
        /// Examples for identifiers:
        /// /method/solventa/flow
        /// /method/stoptime
        /// /readbackvariables/currentflow
        /// </param>       
        IRCKeyIdentification[] GetResourceDescriptions(string[] ids);

        /// <summary>
        /// This method trys to retrieve the IRCKeyIdentification object that describes the
        /// resource as given by the id. If the resource is unknown, null is returned.
        /// Valid identifier strings start with the address of the resource, 
        /// followed by the "=" sign and the property key.
        /// Examples for identifiers:
        /// /method/solventa/flow
        /// /method/stoptime
        /// /readbackvariables/currentflow
        /// </summary>
        /// <param name="id">
        /// The id of the resource whose description is requested.
        /// Valid identifier strings start with the address of the resource, 
        /// followed by the "=" sign and the property key.
        /// Examples for identifiers:
        /// /method/solventa/flow
        /// /method/stoptime
        /// /readbackvariables/currentflow
        /// </param>       
        IRCKeyIdentification GetResourceDescription(string id);

        /// <summary>
        /// This method trys to retrieve a array of IRCKeyIdentification objects that describe the ALL
        /// resources of the requested category. If a category is unknown, null is returned
        /// for that category. In addition, if available, exact ranges of the possible
        /// values are returned as well. This method obsoletes quering the resources themselves via 
        /// GetResourceResultCode and IRCResources.GetResource (which uses IRCResultCode.GetValueTypeStruct).
        /// This method is an extended interface for auto generating, hence for non mandadory code.
        /// The individual resources are only addressable via the verbose resource desciption
        /// method.
        /// </summary>
        /// <param name="strCategory">
        /// The category of the requested resources. Example: "method".
        /// </param>

        IRCKeyIdentification[] GetResourceDescriptions(string strCategory);
    }

    /// <summary>
    /// The IRCResourceDescriptionsChangedEvent is an event that indicates that 
    /// the resource descriptions changed, and that they must be reloaded. Clients
    /// such as the RCB need to reload the descriptions for those resources, since e.g.
    /// a new valid range, possible values, etc. might have been set.
    /// This event can only implemented by direct instances of a RCPackages class instance.
    /// </summary>
    [ComVisible(false)]
    public interface IRCResourceDescriptionsChangedEvent
    {
        /// <summary>
        /// The string that identfies the category that has changed.
        /// </summary>
        event ObjectChangedEventHandler Changed;
    }

    /// <summary>
    /// The IRCResourceResult interface is used to describe the result of operations
    /// on resources via IRCResource.
    /// </summary>
    [ComVisible(true)]
    [Guid("DA8EA0BE-3565-4687-B9CA-FD8CB3572F21")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]  
    public interface IRCResourceResult
    {
        /// <summary>
        /// Gets the resource result code.
        /// </summary>
        EResourceResult ResourceResult { get; }

        /// <summary>
        /// Gets a string representation of the result code; not the result of a Get() operation on a resource!
        /// </summary>
        string ResultString { get; }
    }

    #endregion

    /// <summary>
    /// Result code for IRCReource methods
    /// </summary>
    [ComVisible(true)]
    [Guid("CCD26458-FD03-4848-B700-EE06CF06B812")]
    public enum EResourceResult
    {
        /// <summary>
        /// No problems occurred
        /// </summary>
        eOK,

        /// <summary>
        /// The resource is unavailable, temporarily or permanently.
        /// </summary>
        eUnavailable,

        /// <summary>
        /// The resource has a type that is different from the requested/to be set type.
        /// </summary>
        eInvalidType,

        /// <summary>
        /// The value to be set has an invalid value (not in range).
        /// </summary>
        eInvalidValue,

        /// <summary>
        /// The id requested is unknown by the resource manager.
        /// </summary>
        eUnknownID,

        /// <summary>
        /// Access to the resource is denied to this client.
        /// </summary>
        eAccessDenied,

        /// <summary>
        /// The use of this resource ID has been denied because it is invalid.
        /// </summary>
        eInvalidArgument,
    }    
}
