namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class AppendSequenceElementsRequestArgs {
        
        private StorageDomainSelector domainField;
        
        private ushort iDField;
        
        private string sequenceNameField;
        
        private SequenceElement[] itemsField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public StorageDomainSelector Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort ID {
            get {
                return this.iDField;
            }
            set {
                this.iDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string SequenceName {
            get {
                return this.sequenceNameField;
            }
            set {
                this.sequenceNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Items", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SequenceElement[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class AppendSequenceElementsResponseArgs {
        
        private uint revisionField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class ClearSequenceRequestArgs {
        
        private StorageDomainSelector domainField;
        
        private ushort iDField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public StorageDomainSelector Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort ID {
            get {
                return this.iDField;
            }
            set {
                this.iDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class ClearSequenceResponseArgs {
        
        private uint revisionField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetActiveScheduleRequestArgs {
        
        private byte historyElementsField;
        
        private byte projectedElementsField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte HistoryElements {
            get {
                return this.historyElementsField;
            }
            set {
                this.historyElementsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte ProjectedElements {
            get {
                return this.projectedElementsField;
            }
            set {
                this.projectedElementsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetActiveScheduleResponseArgs {
        
        private AbsoluteScheduleElement[] scheduleField;
        
        private RelativeSequenceSystemState projectedStateField;
        
        [System.Xml.Serialization.XmlElementAttribute("Schedule", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public AbsoluteScheduleElement[] Schedule {
            get {
                return this.scheduleField;
            }
            set {
                this.scheduleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RelativeSequenceSystemState ProjectedState {
            get {
                return this.projectedStateField;
            }
            set {
                this.projectedStateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetCounterStatusRequestArgs {
        
        private CounterSelector[] countersField;
        
        [System.Xml.Serialization.XmlElementAttribute("Counters", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CounterSelector[] Counters {
            get {
                return this.countersField;
            }
            set {
                this.countersField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetEffectiveConfigurationResponseArgs {
        
        private uint fixedRevisionField;
        
        private uint userRevisionField;
        
        private EffectiveConfiguration effectiveConfigurationField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint FixedRevision {
            get {
                return this.fixedRevisionField;
            }
            set {
                this.fixedRevisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint UserRevision {
            get {
                return this.userRevisionField;
            }
            set {
                this.userRevisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EffectiveConfiguration EffectiveConfiguration {
            get {
                return this.effectiveConfigurationField;
            }
            set {
                this.effectiveConfigurationField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetFixedConfigurationResponseArgs {
        
        private uint revisionField;
        
        private FixedConfiguration fixedConfigurationField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public FixedConfiguration FixedConfiguration {
            get {
                return this.fixedConfigurationField;
            }
            set {
                this.fixedConfigurationField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetManufacturingDateResponseArgs {
        
        private System.DateTime manufacturingDateField;
        
        private bool manufacturingDateSpecifiedField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime ManufacturingDate {
            get {
                return this.manufacturingDateField;
            }
            set {
                this.manufacturingDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ManufacturingDateSpecified {
            get {
                return this.manufacturingDateSpecifiedField;
            }
            set {
                this.manufacturingDateSpecifiedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetMethodPlusRequestArgs {
        
        private string pathField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetMethodResponseArgs {
        
        private uint revisionField;
        
        private MethodSetpoints methodSetpointsField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MethodSetpoints MethodSetpoints {
            get {
                return this.methodSetpointsField;
            }
            set {
                this.methodSetpointsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetSampleCatalogResponseArgs {
        
        private uint revisionField;
        
        private SampleCatalog sampleCatalogField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SampleCatalog SampleCatalog {
            get {
                return this.sampleCatalogField;
            }
            set {
                this.sampleCatalogField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetSequenceElementsRequestArgs {
        
        private StorageDomainSelector domainField;
        
        private ushort iDField;
        
        private ushort firstField;
        
        private ushort maxItemsField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public StorageDomainSelector Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort ID {
            get {
                return this.iDField;
            }
            set {
                this.iDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort First {
            get {
                return this.firstField;
            }
            set {
                this.firstField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort MaxItems {
            get {
                return this.maxItemsField;
            }
            set {
                this.maxItemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetSequenceElementsResponseArgs {
        
        private uint revisionField;
        
        private SequenceElement[] elementField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Element", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SequenceElement[] Element {
            get {
                return this.elementField;
            }
            set {
                this.elementField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetSequenceScheduleRequestArgs {
        
        private byte projectedElementsField;
        
        private RelativeSequenceSystemState initialStateField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte ProjectedElements {
            get {
                return this.projectedElementsField;
            }
            set {
                this.projectedElementsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RelativeSequenceSystemState InitialState {
            get {
                return this.initialStateField;
            }
            set {
                this.initialStateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetSequenceScheduleResponseArgs {
        
        private ScheduleElement[] scheduleField;
        
        private RelativeSequenceSystemState projectedStateField;
        
        [System.Xml.Serialization.XmlElementAttribute("Schedule", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ScheduleElement[] Schedule {
            get {
                return this.scheduleField;
            }
            set {
                this.scheduleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RelativeSequenceSystemState ProjectedState {
            get {
                return this.projectedStateField;
            }
            set {
                this.projectedStateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetUserConfigurationResponseArgs {
        
        private uint revisionField;
        
        private UserConfiguration userConfigurationField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UserConfiguration UserConfiguration {
            get {
                return this.userConfigurationField;
            }
            set {
                this.userConfigurationField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class GetVialIDRequestArgs {
        
        private VialLocationDomainSelector domainField;
        
        private byte locationField;
        
        private bool allocateNewIfNoneField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public VialLocationDomainSelector Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AllocateNewIfNone {
            get {
                return this.allocateNewIfNoneField;
            }
            set {
                this.allocateNewIfNoneField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class InsertSequenceElementsRequestArgs {
        
        private StorageDomainSelector domainField;
        
        private ushort iDField;
        
        private ushort beforeField;
        
        private SequenceElement[] itemsField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public StorageDomainSelector Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort ID {
            get {
                return this.iDField;
            }
            set {
                this.iDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort Before {
            get {
                return this.beforeField;
            }
            set {
                this.beforeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Items", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SequenceElement[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class InsertSequenceElementsResponseArgs {
        
        private uint revisionField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class LicenseRequestArgs {
        
        private PrivilegeLevel privilegeLevelField;
        
        private uint durationField;
        
        private bool challengeField;
        
        private bool synchronousField;
        
        private string requestorNameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PrivilegeLevel PrivilegeLevel {
            get {
                return this.privilegeLevelField;
            }
            set {
                this.privilegeLevelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Challenge {
            get {
                return this.challengeField;
            }
            set {
                this.challengeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Synchronous {
            get {
                return this.synchronousField;
            }
            set {
                this.synchronousField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RequestorName {
            get {
                return this.requestorNameField;
            }
            set {
                this.requestorNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class LoadMethodResponseArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class LoadSequenceResponseArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class PassThroughCommandRequestArgs {
        
        private string targetField;
        
        private string transactionIDField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Target {
            get {
                return this.targetField;
            }
            set {
                this.targetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TransactionID {
            get {
                return this.transactionIDField;
            }
            set {
                this.transactionIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class PassThroughCommandResponseArgs {
        
        private string transactionIDField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TransactionID {
            get {
                return this.transactionIDField;
            }
            set {
                this.transactionIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class PauseCurrentSequenceRequestArgs {
        
        private bool unlockKeyboardField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool UnlockKeyboard {
            get {
                return this.unlockKeyboardField;
            }
            set {
                this.unlockKeyboardField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class PlayKeystrokesRequestArgs {
        
        private KeystrokeSelector[] keysField;
        
        [System.Xml.Serialization.XmlElementAttribute("Keys", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public KeystrokeSelector[] Keys {
            get {
                return this.keysField;
            }
            set {
                this.keysField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class ReadBarcodeRequestArgs {
        
        private VialLocationDomainSelector domainField;
        
        private byte locationField;
        
        private BarcodeSymbology symbologyField;
        
        private bool useChecksumField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public VialLocationDomainSelector Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BarcodeSymbology Symbology {
            get {
                return this.symbologyField;
            }
            set {
                this.symbologyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool UseChecksum {
            get {
                return this.useChecksumField;
            }
            set {
                this.useChecksumField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class ReadBarcodeResponseArgs {
        
        private string barcodeField;
        
        private BarcodeSymbology symbologyField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Barcode {
            get {
                return this.barcodeField;
            }
            set {
                this.barcodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BarcodeSymbology Symbology {
            get {
                return this.symbologyField;
            }
            set {
                this.symbologyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class RebootRequestArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class RemoveSequenceElementsRequestArgs {
        
        private StorageDomainSelector domainField;
        
        private ushort iDField;
        
        private ushort firstField;
        
        private ushort maxItemsField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public StorageDomainSelector Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort ID {
            get {
                return this.iDField;
            }
            set {
                this.iDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort First {
            get {
                return this.firstField;
            }
            set {
                this.firstField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort MaxItems {
            get {
                return this.maxItemsField;
            }
            set {
                this.maxItemsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class RemoveSequenceElementsResponseArgs {
        
        private uint revisionField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class RequestLicenseResponse {
        
        private string licenseKeyField;
        
        private string ownerNameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LicenseKey {
            get {
                return this.licenseKeyField;
            }
            set {
                this.licenseKeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string OwnerName {
            get {
                return this.ownerNameField;
            }
            set {
                this.ownerNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SaveMethodResponseArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SaveSequenceResponseArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetCounterThresholdRequestArgs {
        
        private uint countField;
        
        private bool countSpecifiedField;
        
        private uint durationField;
        
        private bool durationSpecifiedField;
        
        private System.DateTime timeField;
        
        private bool timeSpecifiedField;
        
        private CounterSelector[] counterField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Count {
            get {
                return this.countField;
            }
            set {
                this.countField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CountSpecified {
            get {
                return this.countSpecifiedField;
            }
            set {
                this.countSpecifiedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DurationSpecified {
            get {
                return this.durationSpecifiedField;
            }
            set {
                this.durationSpecifiedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime Time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeSpecified {
            get {
                return this.timeSpecifiedField;
            }
            set {
                this.timeSpecifiedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Counter", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CounterSelector[] Counter {
            get {
                return this.counterField;
            }
            set {
                this.counterField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetMethodNameRequestArgs {
        
        private string nameField;
        
        private StorageObjectSelector selectorField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StorageObjectSelector Selector {
            get {
                return this.selectorField;
            }
            set {
                this.selectorField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetMethodPlusRequestArgs {
        
        private string pathField;
        
        private MethodPlus methodPlusField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MethodPlus MethodPlus {
            get {
                return this.methodPlusField;
            }
            set {
                this.methodPlusField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetMethodPlusResponseArgs {
        
        private uint revisionField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetMethodRequestArgs {
        
        private StorageObjectSelector selectorField;
        
        private MethodSetpoints methodField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public StorageObjectSelector Selector {
            get {
                return this.selectorField;
            }
            set {
                this.selectorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public MethodSetpoints Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetMethodResponseArgs {
        
        private uint revisionField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetMoveDataAcquisitionRequestArgs {
        
        private MoveDataAxis axisField;
        
        private int dataRateField;
        
        private int sizeField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public MoveDataAxis Axis {
            get {
                return this.axisField;
            }
            set {
                this.axisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int DataRate {
            get {
                return this.dataRateField;
            }
            set {
                this.dataRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetSampleInfoRequestArgs {
        
        private byte vialIDField;
        
        private SampleInfo infoField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte VialID {
            get {
                return this.vialIDField;
            }
            set {
                this.vialIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SampleInfo Info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetSequenceSuccessorRequestArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetSequenceVialProcessingOrderPolicyRequestArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetUserConfigurationResponseArgs {
        
        private uint revisionField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Revision {
            get {
                return this.revisionField;
            }
            set {
                this.revisionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetValveStateRequestArgs {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SetVialInterlockRequestArgs {
        
        private VialLocationDomainSelector domainField;
        
        private byte minField;
        
        private byte maxField;
        
        private bool interlockField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public VialLocationDomainSelector Domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Min {
            get {
                return this.minField;
            }
            set {
                this.minField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Max {
            get {
                return this.maxField;
            }
            set {
                this.maxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Interlock {
            get {
                return this.interlockField;
            }
            set {
                this.interlockField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SubscribeToEventsRequestArgs {
        
        private string targetURIField;
        
        private EventSelector[] selectField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetURI {
            get {
                return this.targetURIField;
            }
            set {
                this.targetURIField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Select", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EventSelector[] Select {
            get {
                return this.selectField;
            }
            set {
                this.selectField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SubscribeToEvents2RequestArgs {
        
        private string targetURIField;
        
        private EventSelector2[] selectField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetURI {
            get {
                return this.targetURIField;
            }
            set {
                this.targetURIField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Select", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EventSelector2[] Select {
            get {
                return this.selectField;
            }
            set {
                this.selectField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class SubscribeToEvents3RequestArgs {
        
        private string targetURIField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetURI {
            get {
                return this.targetURIField;
            }
            set {
                this.targetURIField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class UnsubscribeFromEventsRequestArgs {
        
        private string targetURIField;
        
        private EventSelector[] selectField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetURI {
            get {
                return this.targetURIField;
            }
            set {
                this.targetURIField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Select", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EventSelector[] Select {
            get {
                return this.selectField;
            }
            set {
                this.selectField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class UnsubscribeFromEvents2RequestArgs {
        
        private string targetURIField;
        
        private EventSelector2[] selectField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetURI {
            get {
                return this.targetURIField;
            }
            set {
                this.targetURIField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Select", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public EventSelector2[] Select {
            get {
                return this.selectField;
            }
            set {
                this.selectField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "3.0.4506.2152")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
    public partial class UnsubscribeFromEvents3RequestArgs {
        
        private string targetURIField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetURI {
            get {
                return this.targetURIField;
            }
            set {
                this.targetURIField = value;
            }
        }
    }
}
