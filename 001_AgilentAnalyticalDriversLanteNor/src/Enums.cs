namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum BarcodeSymbology {
        
        UNKNOWN
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum ConfigurationSelector {
        
        USER,
        
        FIXED
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum CounterSelector {
        
        UNKNOWN,
        
        INJECTIONS
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum DisplayMode {
        
        LOCAL,
        
        REMOTE
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum ErrorSeverity {
        
        ERROR
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum EventSelector {
        
        EndTestEvent,
        
        OvenTestEvent,
        
        PneumaticsTestEvent,
        
        StartTestEvent,
        
        TestZoneEvent
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum EventSelector2 {
        
        AsynchronousErrorEvent,
        
        BarcodeReadEvent,
        
        ChallengeLicenseEvent,
        
        ConfigurationChangeEvent,
        
        MethodChangeEvent,
        
        ParameterIncrementedEvent,
        
        ReleaseLicenseEvent,
        
        SequenceChangeEvent,
        
        SequencePauseEvent,
        
        SequenceResumeEvent,
        
        SequenceStartEvent,
        
        SequenceStopEvent,
        
        SleepWakeEvent,
        
        StatusChangeEvent,
        
        TestEvent,
        
        TestZoneEvent,
        
        TickEvent,
        
        VialNotFoundEvent,
        
        VialProcessEvent,
        
        VialSkippedEvent,
        
        VialTransferEvent
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum KeystrokeSelector {
        
        UNKNOWN
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum MethodIncrementSelector {
        
        NONE
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum MoveDataAxis {
        
        UNKNOWN
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum OnOffState {
        
        OFF,
        
        ON
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum PrivilegeLevel {
        
        NONE,
        
        USER,
        
        OWNER
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum ReadyState {
        
        NOT_READY,
        
        READY
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum ScheduleElementAction {
        
        UNKNOWN,
        
        VIAL_BEGIN,
        
        TRAY_TO_SHUTTER,
        
        TRAY_TO_BCR,
        
        READ_BARCODE,
        
        BCR_TO_SHUTTER,
        
        SHUTTER_TO_OVEN,
        
        TRIGGER,
        
        BEGIN_REPETITION,
        
        EQUILIBRATE_IN_OVEN,
        
        EQUILIBRATE_ON_PROBE,
        
        WAIT_READY,
        
        BEGIN_EXTRACTION,
        
        PRESSURIZE,
        
        EXTRACT,
        
        INJECT,
        
        DESORB,
        
        PURGE,
        
        OVEN_TO_SHUTTER,
        
        SHUTTER_TO_TRAY,
        
        SHUTTER_TO_COOL,
        
        COOL,
        
        COOL_TO_TRAY,
        
        SHUTTER_TO_BCR,
        
        COOL_TO_BCR,
        
        BCR_TO_TRAY,
        
        VIAL_END,
        
        WAITING,
        
        WAITING_FOR_EXTERNAL,
        
        WAITING_FOR_DATA_SYSTEM,
        
        WAITING_FOR_TRAY
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum SequenceStopMode {
        
        IMMEDIATE,
        
        END_OF_VIAL
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum SequenceStopReason {
        
        UNKNOWN,
        
        USER_REQUEST
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum SleepWakeState {
        
        SWS_AWAKE,
        
        SWS_ASLEEP
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum StorageDomainSelector {
        
        UNKNOWN,
        
        ACTIVE,
        
        VOLATILE,
        
        PERSISTENT,
        
        FIXED,
        
        SLEEP,
        
        WAKEUP,
        
        PRIORITY
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum Subsystem {
        
        UNKNOWN
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum VialLocationDomainSelector {
        
        BAR_CODE_READER
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public enum VialProcessingOrderPolicySelector {
        
        UNKNOWN
    }
}
