#pragma warning disable 1591

using System.Xml.Serialization;

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class InstrumentTypes {
        
        private InstrumentTypesInstrumentType[] instrumentTypeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("InstrumentType")]
        public InstrumentTypesInstrumentType[] InstrumentType {
            get {
                return this.instrumentTypeField;
            }
            set {
                this.instrumentTypeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class InstrumentTypesInstrumentType {
        
        private string categoryField;
        
        private string nameField;
        
        private string imageField;
        
        private InstrumentTypesInstrumentTypeDisplayname[] displaynamesField;
        
        private string featuresUIAqnField;
        
        private string firmwareUIAqnField;
        
        private string fritUIAqnField;
        
        private string pidUIAqnField;
        
        private string serialNumUIAqnField;

        private string networkConfigUIAqnField;

        private string ovenConfigUIAqnField;

        private string deviceSettingsUIAqnField;

        /// <remarks/>
        public string category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        /// <remarks/>
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string image {
            get {
                return this.imageField;
            }
            set {
                this.imageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("displayname", IsNullable=false)]
        public InstrumentTypesInstrumentTypeDisplayname[] displaynames {
            get {
                return this.displaynamesField;
            }
            set {
                this.displaynamesField = value;
            }
        }
        
        /// <remarks/>
        public string featuresUIAqn {
            get {
                return this.featuresUIAqnField;
            }
            set {
                this.featuresUIAqnField = value;
            }
        }
        
        /// <remarks/>
        public string firmwareUIAqn {
            get {
                return this.firmwareUIAqnField;
            }
            set {
                this.firmwareUIAqnField = value;
            }
        }
        
        /// <remarks/>
        public string fritUIAqn {
            get {
                return this.fritUIAqnField;
            }
            set {
                this.fritUIAqnField = value;
            }
        }
        
        /// <remarks/>
        public string pidUIAqn {
            get {
                return this.pidUIAqnField;
            }
            set {
                this.pidUIAqnField = value;
            }
        }
        
        /// <remarks/>
        public string serialNumUIAqn {
            get {
                return this.serialNumUIAqnField;
            }
            set {
                this.serialNumUIAqnField = value;
            }
        }

        /// <remarks/>
        public string networkConfigUIAqn {
            get {
                return this.networkConfigUIAqnField;
            }
            set {
                this.networkConfigUIAqnField = value;
            }
        }

        /// <remarks/>
        public string ovenConfigUIAqn {
            get {
                return this.ovenConfigUIAqnField;
            }
            set {
                this.ovenConfigUIAqnField = value;
            }
        }

        /// <remarks/>
        public string deviceSettingsUIAqn {
            get {
                return this.deviceSettingsUIAqnField;
            }
            set {
                this.deviceSettingsUIAqnField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class InstrumentTypesInstrumentTypeDisplayname {
        
        private string languageField;
        
        private string valueField;
        
        /// <remarks/>
        public string language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }
        
        /// <remarks/>
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

#pragma warning restore 1591
