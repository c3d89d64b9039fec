namespace Agilent.Analytical.Drivers.LanteNor {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class LanteNorEventClient : System.ServiceModel.ClientBase<LanteNorEvent>, LanteNorEvent {
        
        public LanteNorEventClient() {
        }
        
        public LanteNorEventClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LanteNorEventClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LanteNorEventClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LanteNorEventClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.ActiveScheduleChangeEvent(ActiveScheduleChangeEvent request) {
            base.Channel.ActiveScheduleChangeEvent(request);
        }
        
        public void ActiveScheduleChangeEvent(ActiveScheduleChangeEventArgs ActiveScheduleChangeEventNotification) {
            ActiveScheduleChangeEvent inValue = new ActiveScheduleChangeEvent();
            inValue.ActiveScheduleChangeEventNotification = ActiveScheduleChangeEventNotification;
            ((LanteNorEvent)(this)).ActiveScheduleChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.AsynchronousErrorEvent(AsynchronousErrorEvent request) {
            base.Channel.AsynchronousErrorEvent(request);
        }
        
        public void AsynchronousErrorEvent(AsynchronousErrorEventArgs AsynchronousErrorEventNotification) {
            AsynchronousErrorEvent inValue = new AsynchronousErrorEvent();
            inValue.AsynchronousErrorEventNotification = AsynchronousErrorEventNotification;
            ((LanteNorEvent)(this)).AsynchronousErrorEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.AsynchronousTraceEvent(AsynchronousTraceEvent request) {
            base.Channel.AsynchronousTraceEvent(request);
        }
        
        public void AsynchronousTraceEvent(AsynchronousTraceEventArgs AsynchronousTraceEventNotification) {
            AsynchronousTraceEvent inValue = new AsynchronousTraceEvent();
            inValue.AsynchronousTraceEventNotification = AsynchronousTraceEventNotification;
            ((LanteNorEvent)(this)).AsynchronousTraceEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.BarcodeErrorEvent(BarcodeErrorEvent request) {
            base.Channel.BarcodeErrorEvent(request);
        }
        
        public void BarcodeErrorEvent(BarcodeErrorEventArgs BarcodeErrorEventNotification) {
            BarcodeErrorEvent inValue = new BarcodeErrorEvent();
            inValue.BarcodeErrorEventNotification = BarcodeErrorEventNotification;
            ((LanteNorEvent)(this)).BarcodeErrorEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.BarcodeMismatchEvent(BarcodeMismatchEvent request) {
            base.Channel.BarcodeMismatchEvent(request);
        }
        
        public void BarcodeMismatchEvent(BarcodeMismatchEventArgs BarcodeMismatchEventNotification) {
            BarcodeMismatchEvent inValue = new BarcodeMismatchEvent();
            inValue.BarcodeMismatchEventNotification = BarcodeMismatchEventNotification;
            ((LanteNorEvent)(this)).BarcodeMismatchEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.BarcodeReadEvent(BarcodeReadEvent request) {
            base.Channel.BarcodeReadEvent(request);
        }
        
        public void BarcodeReadEvent(BarcodeReadEventArgs BarcodeReadEventNotification) {
            BarcodeReadEvent inValue = new BarcodeReadEvent();
            inValue.BarcodeReadEventNotification = BarcodeReadEventNotification;
            ((LanteNorEvent)(this)).BarcodeReadEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.ChallengeLicenseEvent(ChallengeLicenseEvent request) {
            base.Channel.ChallengeLicenseEvent(request);
        }
        
        public void ChallengeLicenseEvent(ChallengeLicenseEventArgs ChallengeLicenseEventNotification) {
            ChallengeLicenseEvent inValue = new ChallengeLicenseEvent();
            inValue.ChallengeLicenseEventNotification = ChallengeLicenseEventNotification;
            ((LanteNorEvent)(this)).ChallengeLicenseEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.ConfigurationChangeEvent(ConfigurationChangeEvent request) {
            base.Channel.ConfigurationChangeEvent(request);
        }
        
        public void ConfigurationChangeEvent(ConfigurationChangeEventArgs ConfigurationChangeEventNotification) {
            ConfigurationChangeEvent inValue = new ConfigurationChangeEvent();
            inValue.ConfigurationChangeEventNotification = ConfigurationChangeEventNotification;
            ((LanteNorEvent)(this)).ConfigurationChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.DisplayChangeEvent(DisplayChangeEvent request) {
            base.Channel.DisplayChangeEvent(request);
        }
        
        public void DisplayChangeEvent(DisplayChangeEventArgs DisplayChangeEventNotification) {
            DisplayChangeEvent inValue = new DisplayChangeEvent();
            inValue.DisplayChangeEventNotification = DisplayChangeEventNotification;
            ((LanteNorEvent)(this)).DisplayChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.EndTestEvent(EndTestEvent request) {
            base.Channel.EndTestEvent(request);
        }
        
        public void EndTestEvent(EndTestEventArgs EndTestEventNotification) {
            EndTestEvent inValue = new EndTestEvent();
            inValue.EndTestEventNotification = EndTestEventNotification;
            ((LanteNorEvent)(this)).EndTestEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.IDChangeEvent(IDChangeEvent request) {
            base.Channel.IDChangeEvent(request);
        }
        
        public void IDChangeEvent(IDChangeEventArgs IDChangeEventNotification) {
            IDChangeEvent inValue = new IDChangeEvent();
            inValue.IDChangeEventNotification = IDChangeEventNotification;
            ((LanteNorEvent)(this)).IDChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.KeyPressEvent(KeyPressEvent request) {
            base.Channel.KeyPressEvent(request);
        }
        
        public void KeyPressEvent(KeyPressEventArgs KeyPressEventNotification) {
            KeyPressEvent inValue = new KeyPressEvent();
            inValue.KeyPressEventNotification = KeyPressEventNotification;
            ((LanteNorEvent)(this)).KeyPressEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.MethodChangeEvent(MethodChangeEvent request) {
            base.Channel.MethodChangeEvent(request);
        }
        
        public void MethodChangeEvent(MethodChangeEventArgs MethodChangeEventNotification) {
            MethodChangeEvent inValue = new MethodChangeEvent();
            inValue.MethodChangeEventNotification = MethodChangeEventNotification;
            ((LanteNorEvent)(this)).MethodChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.MethodNameChangeEvent(MethodNameChangeEvent request) {
            base.Channel.MethodNameChangeEvent(request);
        }
        
        public void MethodNameChangeEvent(MethodNameChangeEventArgs MethodNameChangeEventNotification) {
            MethodNameChangeEvent inValue = new MethodNameChangeEvent();
            inValue.MethodNameChangeEventNotification = MethodNameChangeEventNotification;
            ((LanteNorEvent)(this)).MethodNameChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.MoveDataEvent(MoveDataEvent request) {
            base.Channel.MoveDataEvent(request);
        }
        
        public void MoveDataEvent(MoveDataEventArgs MoveDataEventNotification) {
            MoveDataEvent inValue = new MoveDataEvent();
            inValue.MoveDataEventNotification = MoveDataEventNotification;
            ((LanteNorEvent)(this)).MoveDataEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.OvenTestEvent(OvenTestEvent request) {
            base.Channel.OvenTestEvent(request);
        }
        
        public void OvenTestEvent(OvenTestEventArgs OvenTestEventNotification) {
            OvenTestEvent inValue = new OvenTestEvent();
            inValue.OvenTestEventNotification = OvenTestEventNotification;
            ((LanteNorEvent)(this)).OvenTestEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.ParameterIncrementedEvent(ParameterIncrementedEvent request) {
            base.Channel.ParameterIncrementedEvent(request);
        }
        
        public void ParameterIncrementedEvent(ParameterIncrementedEventArgs ParameterIncrementedEventNotification) {
            ParameterIncrementedEvent inValue = new ParameterIncrementedEvent();
            inValue.ParameterIncrementedEventNotification = ParameterIncrementedEventNotification;
            ((LanteNorEvent)(this)).ParameterIncrementedEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.PneumaticsTestEvent(PneumaticsTestEvent request) {
            base.Channel.PneumaticsTestEvent(request);
        }
        
        public void PneumaticsTestEvent(PneumaticTestResultEventArgs PneumaticsTestEventNotification) {
            PneumaticsTestEvent inValue = new PneumaticsTestEvent();
            inValue.PneumaticsTestEventNotification = PneumaticsTestEventNotification;
            ((LanteNorEvent)(this)).PneumaticsTestEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.RackInsertEvent(RackInsertEvent request) {
            base.Channel.RackInsertEvent(request);
        }
        
        public void RackInsertEvent(RackInsertEventArgs RackInsertEventNotification) {
            RackInsertEvent inValue = new RackInsertEvent();
            inValue.RackInsertEventNotification = RackInsertEventNotification;
            ((LanteNorEvent)(this)).RackInsertEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.RackRemoveEvent(RackRemoveEvent request) {
            base.Channel.RackRemoveEvent(request);
        }
        
        public void RackRemoveEvent(RackRemoveEventArgs RackRemoveEventNotification) {
            RackRemoveEvent inValue = new RackRemoveEvent();
            inValue.RackRemoveEventNotification = RackRemoveEventNotification;
            ((LanteNorEvent)(this)).RackRemoveEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.ReleaseLicenseEvent(ReleaseLicenseEvent request) {
            base.Channel.ReleaseLicenseEvent(request);
        }
        
        public void ReleaseLicenseEvent(ReleaseLicenseEventArgs ReleaseLicenseEventNotification) {
            ReleaseLicenseEvent inValue = new ReleaseLicenseEvent();
            inValue.ReleaseLicenseEventNotification = ReleaseLicenseEventNotification;
            ((LanteNorEvent)(this)).ReleaseLicenseEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.SampleStatusChangeEvent(SampleStatusChangeEvent request) {
            base.Channel.SampleStatusChangeEvent(request);
        }
        
        public void SampleStatusChangeEvent(SampleStatusChangeEventArgs SampleStatusChangeEventNotification) {
            SampleStatusChangeEvent inValue = new SampleStatusChangeEvent();
            inValue.SampleStatusChangeEventNotification = SampleStatusChangeEventNotification;
            ((LanteNorEvent)(this)).SampleStatusChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.SequenceChangeEvent(SequenceChangeEvent request) {
            base.Channel.SequenceChangeEvent(request);
        }
        
        public void SequenceChangeEvent(SequenceChangeEventArgs SequenceChangeEventNotification) {
            SequenceChangeEvent inValue = new SequenceChangeEvent();
            inValue.SequenceChangeEventNotification = SequenceChangeEventNotification;
            ((LanteNorEvent)(this)).SequenceChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.SequencePauseEvent(SequencePauseEvent request) {
            base.Channel.SequencePauseEvent(request);
        }
        
        public void SequencePauseEvent(EventArgs SequencePauseEventNotification) {
            SequencePauseEvent inValue = new SequencePauseEvent();
            inValue.SequencePauseEventNotification = SequencePauseEventNotification;
            ((LanteNorEvent)(this)).SequencePauseEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.SequenceResumeEvent(SequenceResumeEvent request) {
            base.Channel.SequenceResumeEvent(request);
        }
        
        public void SequenceResumeEvent(EventArgs SequenceResumeEventNotification) {
            SequenceResumeEvent inValue = new SequenceResumeEvent();
            inValue.SequenceResumeEventNotification = SequenceResumeEventNotification;
            ((LanteNorEvent)(this)).SequenceResumeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.SequenceStartEvent(SequenceStartEvent request) {
            base.Channel.SequenceStartEvent(request);
        }
        
        public void SequenceStartEvent(EventArgs SequenceStartEventNotification) {
            SequenceStartEvent inValue = new SequenceStartEvent();
            inValue.SequenceStartEventNotification = SequenceStartEventNotification;
            ((LanteNorEvent)(this)).SequenceStartEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.SequenceStopEvent(SequenceStopEvent request) {
            base.Channel.SequenceStopEvent(request);
        }
        
        public void SequenceStopEvent(SequenceStopEventArgs SequenceStopEventNotification) {
            SequenceStopEvent inValue = new SequenceStopEvent();
            inValue.SequenceStopEventNotification = SequenceStopEventNotification;
            ((LanteNorEvent)(this)).SequenceStopEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.SetClockDateTimeEvent(SetClockDateTimeEvent request) {
            base.Channel.SetClockDateTimeEvent(request);
        }
        
        public void SetClockDateTimeEvent(SetClockDateTimeEventArgs SetClockDateTimeEventNotification) {
            SetClockDateTimeEvent inValue = new SetClockDateTimeEvent();
            inValue.SetClockDateTimeEventNotification = SetClockDateTimeEventNotification;
            ((LanteNorEvent)(this)).SetClockDateTimeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.SimpleEvent(SimpleEvent request) {
            base.Channel.SimpleEvent(request);
        }
        
        public void SimpleEvent(EventSimpleNotificationArgs EventSimpleNotification) {
            SimpleEvent inValue = new SimpleEvent();
            inValue.EventSimpleNotification = EventSimpleNotification;
            ((LanteNorEvent)(this)).SimpleEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.SleepWakeEvent(SleepWakeEvent request) {
            base.Channel.SleepWakeEvent(request);
        }
        
        public void SleepWakeEvent(SleepWakeEventArgs SleepWakeEventNotification) {
            SleepWakeEvent inValue = new SleepWakeEvent();
            inValue.SleepWakeEventNotification = SleepWakeEventNotification;
            ((LanteNorEvent)(this)).SleepWakeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.StartTestEvent(StartTestEvent request) {
            base.Channel.StartTestEvent(request);
        }
        
        public void StartTestEvent(StartTestEventArgs StartTestEventNotification) {
            StartTestEvent inValue = new StartTestEvent();
            inValue.StartTestEventNotification = StartTestEventNotification;
            ((LanteNorEvent)(this)).StartTestEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.StatusChangeEvent(StatusChangeEvent request) {
            base.Channel.StatusChangeEvent(request);
        }
        
        public void StatusChangeEvent(StatusChangeEventArgs StatusChangeEventNotification) {
            StatusChangeEvent inValue = new StatusChangeEvent();
            inValue.StatusChangeEventNotification = StatusChangeEventNotification;
            ((LanteNorEvent)(this)).StatusChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.TestEvent(TestEvent request) {
            base.Channel.TestEvent(request);
        }
        
        public void TestEvent(TestEventArgs TestEventNotification) {
            TestEvent inValue = new TestEvent();
            inValue.TestEventNotification = TestEventNotification;
            ((LanteNorEvent)(this)).TestEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.TestZoneEvent(TestZoneEvent request) {
            base.Channel.TestZoneEvent(request);
        }
        
        public void TestZoneEvent(ZoneTestResultEventArgs TestZoneEventNotification) {
            TestZoneEvent inValue = new TestZoneEvent();
            inValue.TestZoneEventNotification = TestZoneEventNotification;
            ((LanteNorEvent)(this)).TestZoneEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.TickEvent(TickEvent request) {
            base.Channel.TickEvent(request);
        }
        
        public void TickEvent(EventArgs TickEventNotification) {
            TickEvent inValue = new TickEvent();
            inValue.TickEventNotification = TickEventNotification;
            ((LanteNorEvent)(this)).TickEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.VialDelayEvent(VialDelayEvent request) {
            base.Channel.VialDelayEvent(request);
        }
        
        public void VialDelayEvent(VialDelayEventArgs VialDelayEventNotification) {
            VialDelayEvent inValue = new VialDelayEvent();
            inValue.VialDelayEventNotification = VialDelayEventNotification;
            ((LanteNorEvent)(this)).VialDelayEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.VialLeakTestStatusChangeEvent(VialLeakTestStatusChangeEvent request) {
            base.Channel.VialLeakTestStatusChangeEvent(request);
        }
        
        public void VialLeakTestStatusChangeEvent(VialLeakTestStatusChangeEventArgs VialLeakTestStatusChangeEventNotification) {
            VialLeakTestStatusChangeEvent inValue = new VialLeakTestStatusChangeEvent();
            inValue.VialLeakTestStatusChangeEventNotification = VialLeakTestStatusChangeEventNotification;
            ((LanteNorEvent)(this)).VialLeakTestStatusChangeEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.VialNotFoundEvent(VialNotFoundEvent request) {
            base.Channel.VialNotFoundEvent(request);
        }
        
        public void VialNotFoundEvent(VialNotFoundEventArgs VialNotFoundEventNotification) {
            VialNotFoundEvent inValue = new VialNotFoundEvent();
            inValue.VialNotFoundEventNotification = VialNotFoundEventNotification;
            ((LanteNorEvent)(this)).VialNotFoundEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.VialProcessEvent(VialProcessEvent request) {
            base.Channel.VialProcessEvent(request);
        }
        
        public void VialProcessEvent(VialProcessEventArgs VialProcessEventNotification) {
            VialProcessEvent inValue = new VialProcessEvent();
            inValue.VialProcessEventNotification = VialProcessEventNotification;
            ((LanteNorEvent)(this)).VialProcessEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.VialSkippedEvent(VialSkippedEvent request) {
            base.Channel.VialSkippedEvent(request);
        }
        
        public void VialSkippedEvent(VialSkippedEventArgs VialSkippedEventNotification) {
            VialSkippedEvent inValue = new VialSkippedEvent();
            inValue.VialSkippedEventNotification = VialSkippedEventNotification;
            ((LanteNorEvent)(this)).VialSkippedEvent(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void LanteNorEvent.VialTransferEvent(VialTransferEvent request) {
            base.Channel.VialTransferEvent(request);
        }
        
        public void VialTransferEvent(VialTransferEventArgs VialTransferEventNotification) {
            VialTransferEvent inValue = new VialTransferEvent();
            inValue.VialTransferEventNotification = VialTransferEventNotification;
            ((LanteNorEvent)(this)).VialTransferEvent(inValue);
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AppendSequenceElementsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AppendSequenceElementsRequest", Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsRequestArgs AppendSequenceElementsRequest1;
        
        public AppendSequenceElementsRequest() {
        }
        
        public AppendSequenceElementsRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsRequestArgs AppendSequenceElementsRequest1) {
            this.RequestHeader = RequestHeader;
            this.AppendSequenceElementsRequest1 = AppendSequenceElementsRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class AppendSequenceElementsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="AppendSequenceElementsResponse", Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsResponseArgs AppendSequenceElementsResponse1;
        
        public AppendSequenceElementsResponse() {
        }
        
        public AppendSequenceElementsResponse(Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsResponseArgs AppendSequenceElementsResponse1) {
            this.AppendSequenceElementsResponse1 = AppendSequenceElementsResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CalibrateSubsystemRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CalibrateSubsystemRequest", Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.Subsystem CalibrateSubsystemRequest1;
        
        public CalibrateSubsystemRequest() {
        }
        
        public CalibrateSubsystemRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.Subsystem CalibrateSubsystemRequest1) {
            this.RequestHeader = RequestHeader;
            this.CalibrateSubsystemRequest1 = CalibrateSubsystemRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class CalibrateSubsystemResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CalibrateSubsystemResponse", Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object CalibrateSubsystemResponse1;
        
        public CalibrateSubsystemResponse() {
        }
        
        public CalibrateSubsystemResponse(object CalibrateSubsystemResponse1) {
            this.CalibrateSubsystemResponse1 = CalibrateSubsystemResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ClearCounterRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ClearCounterRequest", Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.CounterSelector ClearCounterRequest1;
        
        public ClearCounterRequest() {
        }
        
        public ClearCounterRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.CounterSelector ClearCounterRequest1) {
            this.RequestHeader = RequestHeader;
            this.ClearCounterRequest1 = ClearCounterRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ClearCounterResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ClearCounterResponse", Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ClearCounterResponse1;
        
        public ClearCounterResponse() {
        }
        
        public ClearCounterResponse(object ClearCounterResponse1) {
            this.ClearCounterResponse1 = ClearCounterResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ClearSequenceRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ClearSequenceRequest", Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.ClearSequenceRequestArgs ClearSequenceRequest1;
        
        public ClearSequenceRequest() {
        }
        
        public ClearSequenceRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ClearSequenceRequestArgs ClearSequenceRequest1) {
            this.RequestHeader = RequestHeader;
            this.ClearSequenceRequest1 = ClearSequenceRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ClearSequenceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ClearSequenceResponse", Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.ClearSequenceResponseArgs ClearSequenceResponse1;
        
        public ClearSequenceResponse() {
        }
        
        public ClearSequenceResponse(Agilent.Analytical.Drivers.LanteNor.ClearSequenceResponseArgs ClearSequenceResponse1) {
            this.ClearSequenceResponse1 = ClearSequenceResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ConfirmLicenseRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ConfirmLicenseRequest", Namespace="http://www.instruments.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ConfirmLicenseRequest1;
        
        public ConfirmLicenseRequest() {
        }
        
        public ConfirmLicenseRequest(string RequestHeader, object ConfirmLicenseRequest1) {
            this.RequestHeader = RequestHeader;
            this.ConfirmLicenseRequest1 = ConfirmLicenseRequest1;
        }
    }
}
