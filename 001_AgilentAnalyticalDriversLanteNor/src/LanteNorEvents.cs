namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class EventSimpleNotificationArgs {
        
        private EventSelector2 eventField;
        
        private uint eventTimeField;
        
        private int iParm1Field;

        private bool iParm1FieldSpecified;
        
        private int iParm2Field;

        private bool iParm2FieldSpecified;
        
        private double dParm1Field;

        private bool dParm1FieldSpecified;
        
        private double dParm2Field;

        private bool dParm2FieldSpecified;
        
        private string sParm1Field;
        
        private string sParm2Field;
        
        private ConfigurationSelector configurationSelectionField;

        private bool configurationSelectionFieldSpecified;
        
        private StorageDomainSelector storageDomainField;

        private bool storageDomainFieldSpecified;
        
        private VialLocationDomainSelector fromVialDomainField;

        private bool fromVialDomainFieldSpecified;
        
        private VialLocationDomainSelector toVialDomainField;

        private bool toVialDomainFieldSpecified;
        
        private SequenceStopReason stopReasonField;

        private bool stopReasonFieldSpecified;
        
        private ErrorSeverity errorSeverityField;

        private bool errorSeverityFieldSpecified;
        
        private Subsystem subsystemField;

        private bool subsystemFieldSpecified;
        
        private SleepWakeState oldStateField;

        private bool oldStateFieldSpecified;
        
        private SleepWakeState newStateField;

        private bool newStateFieldSpecified;
        
        private BarcodeSymbology barcodeSymbologyField;

        private bool barcodeSymbologyFieldSpecified;
        
        private ReadyState readyStateField;

        private bool readyStateFieldSpecified;
        
        private MethodIncrementSelector methodIncrementSelectorField;

        private bool methodIncrementSelectorFieldSpecified;
        
        private uint fixedConfigurationRevisionField;

        private bool fixedConfigurationRevisionFieldSpecified;
        
        private uint userConfigurationRevisionField;

        private bool userConfigurationRevisionFieldSpecified;
        
        private int methodIDField;

        private bool methodIDFieldSpecified;
        
        private uint methodRevisionField;

        private bool methodRevisionFieldSpecified;
        
        private byte fromLocationField;

        private bool fromLocationFieldSpecified;
        
        private byte toLocationField;

        private bool toLocationFieldSpecified;
        
        private int errorCodeField;

        private bool errorCodeFieldSpecified;
        
        private byte ovenPositionField;

        private bool ovenPositionFieldSpecified;
        
        private byte vialIDField;

        private bool vialIDFieldSpecified;
        
        private bool priorityVialField;

        private bool priorityVialFieldSpecified;
        
        private bool usePreviousActiveMethodField;

        private bool usePreviousActiveMethodFieldSpecified;
        
        private uint oldLoopValueField;

        private bool oldLoopValueFieldSpecified;
        
        private uint newLoopValueField;

        private bool newLoopValueFieldSpecified;
        
        private uint oldTransferLineValueField;

        private bool oldTransferLineValueFieldSpecified;
        
        private uint newTransferLineValueField;

        private bool newTransferLineValueFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public EventSelector2 @event {
            get {
                return this.eventField;
            }
            set {
                this.eventField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint eventTime {
            get {
                return this.eventTimeField;
            }
            set {
                this.eventTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int iParm1 {
            get {
                return this.iParm1Field;
            }
            set {
                this.iParm1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool iParm1Specified {
            get {
                return this.iParm1FieldSpecified;
            }
            set {
                this.iParm1FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int iParm2 {
            get {
                return this.iParm2Field;
            }
            set {
                this.iParm2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool iParm2Specified {
            get {
                return this.iParm2FieldSpecified;
            }
            set {
                this.iParm2FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double dParm1 {
            get {
                return this.dParm1Field;
            }
            set {
                this.dParm1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dParm1Specified {
            get {
                return this.dParm1FieldSpecified;
            }
            set {
                this.dParm1FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double dParm2 {
            get {
                return this.dParm2Field;
            }
            set {
                this.dParm2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dParm2Specified {
            get {
                return this.dParm2FieldSpecified;
            }
            set {
                this.dParm2FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sParm1 {
            get {
                return this.sParm1Field;
            }
            set {
                this.sParm1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sParm2 {
            get {
                return this.sParm2Field;
            }
            set {
                this.sParm2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ConfigurationSelector configurationSelection {
            get {
                return this.configurationSelectionField;
            }
            set {
                this.configurationSelectionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool configurationSelectionSpecified {
            get {
                return this.configurationSelectionFieldSpecified;
            }
            set {
                this.configurationSelectionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public StorageDomainSelector storageDomain {
            get {
                return this.storageDomainField;
            }
            set {
                this.storageDomainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool storageDomainSpecified {
            get {
                return this.storageDomainFieldSpecified;
            }
            set {
                this.storageDomainFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public VialLocationDomainSelector fromVialDomain {
            get {
                return this.fromVialDomainField;
            }
            set {
                this.fromVialDomainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fromVialDomainSpecified {
            get {
                return this.fromVialDomainFieldSpecified;
            }
            set {
                this.fromVialDomainFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public VialLocationDomainSelector toVialDomain {
            get {
                return this.toVialDomainField;
            }
            set {
                this.toVialDomainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool toVialDomainSpecified {
            get {
                return this.toVialDomainFieldSpecified;
            }
            set {
                this.toVialDomainFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SequenceStopReason stopReason {
            get {
                return this.stopReasonField;
            }
            set {
                this.stopReasonField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool stopReasonSpecified {
            get {
                return this.stopReasonFieldSpecified;
            }
            set {
                this.stopReasonFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ErrorSeverity errorSeverity {
            get {
                return this.errorSeverityField;
            }
            set {
                this.errorSeverityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool errorSeveritySpecified {
            get {
                return this.errorSeverityFieldSpecified;
            }
            set {
                this.errorSeverityFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Subsystem subsystem {
            get {
                return this.subsystemField;
            }
            set {
                this.subsystemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool subsystemSpecified {
            get {
                return this.subsystemFieldSpecified;
            }
            set {
                this.subsystemFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SleepWakeState oldState {
            get {
                return this.oldStateField;
            }
            set {
                this.oldStateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool oldStateSpecified {
            get {
                return this.oldStateFieldSpecified;
            }
            set {
                this.oldStateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public SleepWakeState newState {
            get {
                return this.newStateField;
            }
            set {
                this.newStateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool newStateSpecified {
            get {
                return this.newStateFieldSpecified;
            }
            set {
                this.newStateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BarcodeSymbology barcodeSymbology {
            get {
                return this.barcodeSymbologyField;
            }
            set {
                this.barcodeSymbologyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool barcodeSymbologySpecified {
            get {
                return this.barcodeSymbologyFieldSpecified;
            }
            set {
                this.barcodeSymbologyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ReadyState readyState {
            get {
                return this.readyStateField;
            }
            set {
                this.readyStateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool readyStateSpecified {
            get {
                return this.readyStateFieldSpecified;
            }
            set {
                this.readyStateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MethodIncrementSelector methodIncrementSelector {
            get {
                return this.methodIncrementSelectorField;
            }
            set {
                this.methodIncrementSelectorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool methodIncrementSelectorSpecified {
            get {
                return this.methodIncrementSelectorFieldSpecified;
            }
            set {
                this.methodIncrementSelectorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint fixedConfigurationRevision {
            get {
                return this.fixedConfigurationRevisionField;
            }
            set {
                this.fixedConfigurationRevisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fixedConfigurationRevisionSpecified {
            get {
                return this.fixedConfigurationRevisionFieldSpecified;
            }
            set {
                this.fixedConfigurationRevisionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint userConfigurationRevision {
            get {
                return this.userConfigurationRevisionField;
            }
            set {
                this.userConfigurationRevisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool userConfigurationRevisionSpecified {
            get {
                return this.userConfigurationRevisionFieldSpecified;
            }
            set {
                this.userConfigurationRevisionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int methodID {
            get {
                return this.methodIDField;
            }
            set {
                this.methodIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool methodIDSpecified {
            get {
                return this.methodIDFieldSpecified;
            }
            set {
                this.methodIDFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint methodRevision {
            get {
                return this.methodRevisionField;
            }
            set {
                this.methodRevisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool methodRevisionSpecified {
            get {
                return this.methodRevisionFieldSpecified;
            }
            set {
                this.methodRevisionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte fromLocation {
            get {
                return this.fromLocationField;
            }
            set {
                this.fromLocationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fromLocationSpecified {
            get {
                return this.fromLocationFieldSpecified;
            }
            set {
                this.fromLocationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte toLocation {
            get {
                return this.toLocationField;
            }
            set {
                this.toLocationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool toLocationSpecified {
            get {
                return this.toLocationFieldSpecified;
            }
            set {
                this.toLocationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int errorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool errorCodeSpecified {
            get {
                return this.errorCodeFieldSpecified;
            }
            set {
                this.errorCodeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte ovenPosition {
            get {
                return this.ovenPositionField;
            }
            set {
                this.ovenPositionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ovenPositionSpecified {
            get {
                return this.ovenPositionFieldSpecified;
            }
            set {
                this.ovenPositionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte vialID {
            get {
                return this.vialIDField;
            }
            set {
                this.vialIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool vialIDSpecified {
            get {
                return this.vialIDFieldSpecified;
            }
            set {
                this.vialIDFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool priorityVial {
            get {
                return this.priorityVialField;
            }
            set {
                this.priorityVialField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool priorityVialSpecified {
            get {
                return this.priorityVialFieldSpecified;
            }
            set {
                this.priorityVialFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool usePreviousActiveMethod {
            get {
                return this.usePreviousActiveMethodField;
            }
            set {
                this.usePreviousActiveMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool usePreviousActiveMethodSpecified {
            get {
                return this.usePreviousActiveMethodFieldSpecified;
            }
            set {
                this.usePreviousActiveMethodFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint oldLoopValue {
            get {
                return this.oldLoopValueField;
            }
            set {
                this.oldLoopValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool oldLoopValueSpecified {
            get {
                return this.oldLoopValueFieldSpecified;
            }
            set {
                this.oldLoopValueFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint newLoopValue {
            get {
                return this.newLoopValueField;
            }
            set {
                this.newLoopValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool newLoopValueSpecified {
            get {
                return this.newLoopValueFieldSpecified;
            }
            set {
                this.newLoopValueFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint oldTransferLineValue {
            get {
                return this.oldTransferLineValueField;
            }
            set {
                this.oldTransferLineValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool oldTransferLineValueSpecified {
            get {
                return this.oldTransferLineValueFieldSpecified;
            }
            set {
                this.oldTransferLineValueFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint newTransferLineValue {
            get {
                return this.newTransferLineValueField;
            }
            set {
                this.newTransferLineValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool newTransferLineValueSpecified {
            get {
                return this.newTransferLineValueFieldSpecified;
            }
            set {
                this.newTransferLineValueFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class EPCStatus {
        
        private EPCStatusCarrier carrierField;
        
        private EPCStatusVial vialField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EPCStatusCarrier Carrier {
            get {
                return this.carrierField;
            }
            set {
                this.carrierField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EPCStatusVial Vial {
            get {
                return this.vialField;
            }
            set {
                this.vialField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class EPCStatusCarrier {
        
        private EPCStatusCarrierPressure pressureField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EPCStatusCarrierPressure Pressure {
            get {
                return this.pressureField;
            }
            set {
                this.pressureField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class EPCStatusCarrierPressure {
        
        private float actualField;
        
        private float setpointField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Actual {
            get {
                return this.actualField;
            }
            set {
                this.actualField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Setpoint {
            get {
                return this.setpointField;
            }
            set {
                this.setpointField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class EPCStatusVial {
        
        private EPCStatusVialFlowRate flowRateField;
        
        private EPCStatusVialPressure pressureField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EPCStatusVialFlowRate FlowRate {
            get {
                return this.flowRateField;
            }
            set {
                this.flowRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EPCStatusVialPressure Pressure {
            get {
                return this.pressureField;
            }
            set {
                this.pressureField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class EPCStatusVialFlowRate {
        
        private float actualField;
        
        private float setpointField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Actual {
            get {
                return this.actualField;
            }
            set {
                this.actualField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Setpoint {
            get {
                return this.setpointField;
            }
            set {
                this.setpointField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class EPCStatusVialPressure {
        
        private float actualField;
        
        private float setpointField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Actual {
            get {
                return this.actualField;
            }
            set {
                this.actualField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Setpoint {
            get {
                return this.setpointField;
            }
            set {
                this.setpointField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class ZoneTemperatureValue {
        
        private uint zoneNumberField;
        
        private float temperatureField;
        
        private bool temperatureOnField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint ZoneNumber {
            get {
                return this.zoneNumberField;
            }
            set {
                this.zoneNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Temperature {
            get {
                return this.temperatureField;
            }
            set {
                this.temperatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool TemperatureOn {
            get {
                return this.temperatureOnField;
            }
            set {
                this.temperatureOnField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class ZoneTestDataVariables {
        
        private ZoneTemperatureValue zoneTemperatureField;
        
        private uint zoneWattageField;
        
        private uint dutyCycleField;

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public ZoneTemperatureValue ZoneTemperature {
            get {
                return this.zoneTemperatureField;
            }
            set {
                this.zoneTemperatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint ZoneWattage {
            get {
                return this.zoneWattageField;
            }
            set {
                this.zoneWattageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint DutyCycle {
            get {
                return this.dutyCycleField;
            }
            set {
                this.dutyCycleField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class TimeValueTriple {
        
        private float timeField;
        
        private int valueField;
        
        private int sensor1Field;
        
        private int sensor2Field;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sensor1 {
            get {
                return this.sensor1Field;
            }
            set {
                this.sensor1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Sensor2 {
            get {
                return this.sensor2Field;
            }
            set {
                this.sensor2Field = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class MoveDataTriple {
        
        private TimeValueTriple[] timeValueTripleField;
        
        private MoveDataAxis axisLocationField;
        
        private bool doneField;

        [System.Xml.Serialization.XmlElementAttribute("TimeValueTriple", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public TimeValueTriple[] TimeValueTriple {
            get {
                return this.timeValueTripleField;
            }
            set {
                this.timeValueTripleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MoveDataAxis AxisLocation {
            get {
                return this.axisLocationField;
            }
            set {
                this.axisLocationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Done {
            get {
                return this.doneField;
            }
            set {
                this.doneField = value;
            }
        }
    }
}
