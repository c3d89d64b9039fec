#pragma warning disable 1591

namespace Agilent.Analytical.Drivers.LanteNor {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", ConfigurationName="Agilent.Analytical.Drivers.LanteNor.LanteNor")]
    public interface LanteNor {
        
        // CODEGEN: The optional operation AppendSequenceElements has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#AppendSequenceElements", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsResponse AppendSequenceElements(Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsRequest request);
        
        // CODEGEN: The optional operation CalibrateSubsystem has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#CalibrateSubsystem", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.CalibrateSubsystemResponse CalibrateSubsystem(Agilent.Analytical.Drivers.LanteNor.CalibrateSubsystemRequest request);
        
        // CODEGEN: The optional operation ClearCounter has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ClearCounter", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ClearCounterResponse ClearCounter(Agilent.Analytical.Drivers.LanteNor.ClearCounterRequest request);
        
        // CODEGEN: The optional operation ClearSequence has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ClearSequence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ClearSequenceResponse ClearSequence(Agilent.Analytical.Drivers.LanteNor.ClearSequenceRequest request);
        
        // CODEGEN: The optional operation ConfirmLicense has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ConfirmLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ConfirmLicenseResponse ConfirmLicense(Agilent.Analytical.Drivers.LanteNor.ConfirmLicenseRequest request);
        
        // CODEGEN: The optional operation Diagnostics has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#Diagnostics", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.DiagnosticsResponse Diagnostics(Agilent.Analytical.Drivers.LanteNor.DiagnosticsRequest request);
        
        // CODEGEN: The optional operation Echo has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#Echo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.EchoResponse Echo(Agilent.Analytical.Drivers.LanteNor.EchoRequest request);
        
        // CODEGEN: The optional operation GetActiveSchedule has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetActiveSchedule", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleResponse GetActiveSchedule(Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleRequest request);
        
        // CODEGEN: The optional operation GetActiveScheduleEnd has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetActiveScheduleEnd", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleEndResponse GetActiveScheduleEnd(Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleEndRequest request);
        
        // CODEGEN: The optional operation GetAvailableTest has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetAvailableTest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetAvailableTestResponse GetAvailableTest(Agilent.Analytical.Drivers.LanteNor.GetAvailableTestRequest request);
        
        // CODEGEN: The optional operation GetClockDateTime has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetClockDateTime", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetClockDateTimeResponse GetClockDateTime(Agilent.Analytical.Drivers.LanteNor.GetClockDateTimeRequest request);
        
        // CODEGEN: The optional operation GetCounterStatus has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetCounterStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetCounterStatusResponse GetCounterStatus(Agilent.Analytical.Drivers.LanteNor.GetCounterStatusRequest request);
        
        // CODEGEN: The optional operation GetCounterThreshold has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetCounterThreshold", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetCounterThresholdResponse GetCounterThreshold(Agilent.Analytical.Drivers.LanteNor.GetCounterThresholdRequest request);
        
        // CODEGEN: The optional operation GetDisplayLines has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetDisplayLines", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetDisplayLinesResponse GetDisplayLines(Agilent.Analytical.Drivers.LanteNor.GetDisplayLinesRequest request);
        
        // CODEGEN: The optional operation GetDisplayMode has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetDisplayMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetDisplayModeResponse GetDisplayMode(Agilent.Analytical.Drivers.LanteNor.GetDisplayModeRequest request);
        
        // CODEGEN: The optional operation GetEffectiveConfiguration has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetEffectiveConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetEffectiveConfigurationResponse GetEffectiveConfiguration(Agilent.Analytical.Drivers.LanteNor.GetEffectiveConfigurationRequest request);
        
        // CODEGEN: The optional operation GetElectromechanicalState has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetElectromechanicalState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetElectromechanicalStateResponse GetElectromechanicalState(Agilent.Analytical.Drivers.LanteNor.GetElectromechanicalStateRequest request);
        
        // CODEGEN: The optional operation GetEventLog has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetEventLog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetEventLogResponse GetEventLog(Agilent.Analytical.Drivers.LanteNor.GetEventLogRequest request);
        
        // CODEGEN: The optional operation GetEventSubscribers has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetEventSubscribers", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetEventSubscribersResponse GetEventSubscribers(Agilent.Analytical.Drivers.LanteNor.GetEventSubscribersRequest request);
        
        // CODEGEN: The optional operation GetFixedConfiguration has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetFixedConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetFixedConfigurationResponse GetFixedConfiguration(Agilent.Analytical.Drivers.LanteNor.GetFixedConfigurationRequest request);
        
        // CODEGEN: The optional operation GetGCCommunicationInfo has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetGCCommunicationInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetGCCommunicationInfoResponse GetGCCommunicationInfo(Agilent.Analytical.Drivers.LanteNor.GetGCCommunicationInfoRequest request);
        
        // CODEGEN: The optional operation GetGCInfo has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetGCInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetGCInfoResponse GetGCInfo(Agilent.Analytical.Drivers.LanteNor.GetGCInfoRequest request);
        
        // CODEGEN: The optional operation GetID has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetIDResponse GetID(Agilent.Analytical.Drivers.LanteNor.GetIDRequest request);
        
        // CODEGEN: The optional operation GetInterlock has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetInterlock", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetInterlockResponse GetInterlock(Agilent.Analytical.Drivers.LanteNor.GetInterlockRequest request);
        
        // CODEGEN: The optional operation GetIsEventSubscriber has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetIsEventSubscriber", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetIsEventSubscriberResponse GetIsEventSubscriber(Agilent.Analytical.Drivers.LanteNor.GetIsEventSubscriberRequest request);
        
        // CODEGEN: The optional operation GetKeyboardLock has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetKeyboardLock", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetKeyboardLockResponse GetKeyboardLock(Agilent.Analytical.Drivers.LanteNor.GetKeyboardLockRequest request);
        
        // CODEGEN: The optional operation GetLocalDisplayLines has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetLocalDisplayLines", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetLocalDisplayLinesResponse GetLocalDisplayLines(Agilent.Analytical.Drivers.LanteNor.GetLocalDisplayLinesRequest request);
        
        // CODEGEN: The optional operation GetMaintenanceLog has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetMaintenanceLog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetMaintenanceLogResponse GetMaintenanceLog(Agilent.Analytical.Drivers.LanteNor.GetMaintenanceLogRequest request);
        
        // CODEGEN: The optional operation GetManufacturingDate has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetManufacturingDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetManufacturingDateResponse GetManufacturingDate(Agilent.Analytical.Drivers.LanteNor.GetManufacturingDateRequest request);
        
        // CODEGEN: The optional operation GetMethod has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetMethod", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetMethodResponse GetMethod(Agilent.Analytical.Drivers.LanteNor.GetMethodRequest request);
        
        // CODEGEN: The optional operation GetMethodPlus has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetMethodPlus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetMethodPlusResponse GetMethodPlus(Agilent.Analytical.Drivers.LanteNor.GetMethodPlusRequest request);
        
        // CODEGEN: The optional operation SetMethodPlus has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetMethodPlus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetMethodPlusResponse SetMethodPlus(Agilent.Analytical.Drivers.LanteNor.SetMethodPlusRequest request);
        
        // CODEGEN: The optional operation GetMethodCatalog has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetMethodCatalog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetMethodCatalogResponse GetMethodCatalog(Agilent.Analytical.Drivers.LanteNor.GetMethodCatalogRequest request);
        
        // CODEGEN: The optional operation GetMethodName has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetMethodName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetMethodNameResponse GetMethodName(Agilent.Analytical.Drivers.LanteNor.GetMethodNameRequest request);
        
        // CODEGEN: The optional operation GetPowerUpStatus has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetPowerUpStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetPowerUpStatusResponse GetPowerUpStatus(Agilent.Analytical.Drivers.LanteNor.GetPowerUpStatusRequest request);
        
        // CODEGEN: The optional operation GetRemoteDisplayLines has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetRemoteDisplayLines", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetRemoteDisplayLinesResponse GetRemoteDisplayLines(Agilent.Analytical.Drivers.LanteNor.GetRemoteDisplayLinesRequest request);
        
        // CODEGEN: The optional operation GetSampleCatalog has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSampleCatalog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSampleCatalogResponse GetSampleCatalog(Agilent.Analytical.Drivers.LanteNor.GetSampleCatalogRequest request);
        
        // CODEGEN: The optional operation GetSampleStatus has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSampleStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSampleStatusResponse GetSampleStatus(Agilent.Analytical.Drivers.LanteNor.GetSampleStatusRequest request);
        
        // CODEGEN: The optional operation GetSequenceCatalog has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSequenceCatalog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceCatalogResponse GetSequenceCatalog(Agilent.Analytical.Drivers.LanteNor.GetSequenceCatalogRequest request);
        
        // CODEGEN: The optional operation GetSequenceElements has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSequenceElements", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceElementsResponse GetSequenceElements(Agilent.Analytical.Drivers.LanteNor.GetSequenceElementsRequest request);
        
        // CODEGEN: The optional operation GetSequenceLog has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSequenceLog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceLogResponse GetSequenceLog(Agilent.Analytical.Drivers.LanteNor.GetSequenceLogRequest request);
        
        // CODEGEN: The optional operation GetSequenceSchedule has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSequenceSchedule", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleResponse GetSequenceSchedule(Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleRequest request);
        
        // CODEGEN: The optional operation GetSequenceScheduleDuration has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSequenceScheduleDuration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleDurationResponse GetSequenceScheduleDuration(Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleDurationRequest request);
        
        // CODEGEN: The optional operation GetSequenceSuccessor has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSequenceSuccessor", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceSuccessorResponse GetSequenceSuccessor(Agilent.Analytical.Drivers.LanteNor.GetSequenceSuccessorRequest request);
        
        // CODEGEN: The optional operation GetSequenceVialProcessingOrderPolicy has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSequenceVialProcessingOrderPolicy", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceVialProcessingOrderPolicyResponse GetSequenceVialProcessingOrderPolicy(Agilent.Analytical.Drivers.LanteNor.GetSequenceVialProcessingOrderPolicyRequest request);
        
        // CODEGEN: The optional operation GetSerialNumber has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSerialNumber", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSerialNumberResponse GetSerialNumber(Agilent.Analytical.Drivers.LanteNor.GetSerialNumberRequest request);
        
        // CODEGEN: The optional operation GetStatus has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetStatusResponse GetStatus(Agilent.Analytical.Drivers.LanteNor.GetStatusRequest request);
        
        // CODEGEN: The optional operation GetTestStatus has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetTestStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetTestStatusResponse GetTestStatus(Agilent.Analytical.Drivers.LanteNor.GetTestStatusRequest request);
        
        // CODEGEN: The optional operation GetTransferLineInfo has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetTransferLineInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetTransferLineInfoResponse GetTransferLineInfo(Agilent.Analytical.Drivers.LanteNor.GetTransferLineInfoRequest request);
        
        // CODEGEN: The optional operation GetUserConfiguration has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetUserConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetUserConfigurationResponse GetUserConfiguration(Agilent.Analytical.Drivers.LanteNor.GetUserConfigurationRequest request);
        
        // CODEGEN: The optional operation GetValveOnOff has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetValveOnOff", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetValveOnOffResponse GetValveOnOff(Agilent.Analytical.Drivers.LanteNor.GetValveOnOffRequest request);
        
        // CODEGEN: The optional operation GetValveState has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetValveState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetValveStateResponse GetValveState(Agilent.Analytical.Drivers.LanteNor.GetValveStateRequest request);
        
        // CODEGEN: The optional operation GetVialID has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetVialID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetVialIDResponse GetVialID(Agilent.Analytical.Drivers.LanteNor.GetVialIDRequest request);
        
        // CODEGEN: The optional operation GetVialInterlock has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetVialInterlock", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetVialInterlockResponse GetVialInterlock(Agilent.Analytical.Drivers.LanteNor.GetVialInterlockRequest request);
        
        // CODEGEN: The optional operation GetVialLeakTestStatus has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetVialLeakTestStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetVialLeakTestStatusResponse GetVialLeakTestStatus(Agilent.Analytical.Drivers.LanteNor.GetVialLeakTestStatusRequest request);
        
        // CODEGEN: The optional operation GetZoneTemperature has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetZoneTemperature", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetZoneTemperatureResponse GetZoneTemperature(Agilent.Analytical.Drivers.LanteNor.GetZoneTemperatureRequest request);
        
        // CODEGEN: The optional operation InsertSequenceElements has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#InsertSequenceElements", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.InsertSequenceElementsResponse InsertSequenceElements(Agilent.Analytical.Drivers.LanteNor.InsertSequenceElementsRequest request);
        
        // CODEGEN: The optional operation LoadMethod has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#LoadMethod", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.LoadMethodResponse LoadMethod(Agilent.Analytical.Drivers.LanteNor.LoadMethodRequest request);
        
        // CODEGEN: The optional operation LoadSequence has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#LoadSequence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.LoadSequenceResponse LoadSequence(Agilent.Analytical.Drivers.LanteNor.LoadSequenceRequest request);
        
        // CODEGEN: The optional operation PassThroughCommand has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#PassThroughCommand", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.PassThroughCommandResponse PassThroughCommand(Agilent.Analytical.Drivers.LanteNor.PassThroughCommandRequest request);
        
        // CODEGEN: The optional operation PauseCurrentSequence has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#PauseCurrentSequence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.PauseCurrentSequenceResponse PauseCurrentSequence(Agilent.Analytical.Drivers.LanteNor.PauseCurrentSequenceRequest request);
        
        // CODEGEN: The optional operation PlayKeystrokes has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#PlayKeystrokes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.PlayKeystrokesResponse PlayKeystrokes(Agilent.Analytical.Drivers.LanteNor.PlayKeystrokesRequest request);
        
        // CODEGEN: The optional operation ReadBarcode has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ReadBarcode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ReadBarcodeResponse ReadBarcode(Agilent.Analytical.Drivers.LanteNor.ReadBarcodeRequest request);
        
        // CODEGEN: Operation 'Reboot' is a one-way operation.
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="urn:#Reboot")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        void Reboot(Agilent.Analytical.Drivers.LanteNor.Reboot request);
        
        // CODEGEN: The optional operation ReleaseLicense has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ReleaseLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ReleaseLicenseResponse ReleaseLicense(Agilent.Analytical.Drivers.LanteNor.ReleaseLicenseRequest request);
        
        // CODEGEN: The optional operation RemoveSequenceElements has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#RemoveSequenceElements", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsResponse RemoveSequenceElements(Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsRequest request);
        
        // CODEGEN: The optional operation RenewLicense has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#RenewLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.RenewLicenseResponse RenewLicense(Agilent.Analytical.Drivers.LanteNor.RenewLicenseRequest request);
        
        // CODEGEN: The optional operation RequestLicense has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#RequestLicense", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.RequestLicenseResponse1 RequestLicense(Agilent.Analytical.Drivers.LanteNor.RequestLicenseRequest request);
        
        // CODEGEN: The optional operation ResetCounterThreshold has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ResetCounterThreshold", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ResetCounterThresholdResponse ResetCounterThreshold(Agilent.Analytical.Drivers.LanteNor.ResetCounterThresholdRequest request);
        
        // CODEGEN: The optional operation ResetCounterValue has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ResetCounterValue", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ResetCounterValueResponse ResetCounterValue(Agilent.Analytical.Drivers.LanteNor.ResetCounterValueRequest request);
        
        // CODEGEN: The optional operation ResetPersistentDomain has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ResetPersistentDomain", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ResetPersistentDomainResponse ResetPersistentDomain(Agilent.Analytical.Drivers.LanteNor.ResetPersistentDomainRequest request);
        
        // CODEGEN: The optional operation ResetSampleCatalog has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ResetSampleCatalog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ResetSampleCatalogResponse ResetSampleCatalog(Agilent.Analytical.Drivers.LanteNor.ResetSampleCatalogRequest request);
        
        // CODEGEN: The optional operation ResetUserConfiguration has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ResetUserConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ResetUserConfigurationResponse ResetUserConfiguration(Agilent.Analytical.Drivers.LanteNor.ResetUserConfigurationRequest request);
        
        // CODEGEN: The optional operation ResumeCurrentSequence has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#ResumeCurrentSequence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.ResumeCurrentSequenceResponse ResumeCurrentSequence(Agilent.Analytical.Drivers.LanteNor.ResumeCurrentSequenceRequest request);
        
        // CODEGEN: The optional operation SaveMethod has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SaveMethod", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SaveMethodResponse SaveMethod(Agilent.Analytical.Drivers.LanteNor.SaveMethodRequest request);
        
        // CODEGEN: The optional operation SaveSequence has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SaveSequence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SaveSequenceResponse SaveSequence(Agilent.Analytical.Drivers.LanteNor.SaveSequenceRequest request);
        
        // CODEGEN: The optional operation SetClockDateTime has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetClockDateTime", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetClockDateTimeResponse SetClockDateTime(Agilent.Analytical.Drivers.LanteNor.SetClockDateTimeRequest request);
        
        // CODEGEN: The optional operation SetCounterThreshold has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetCounterThreshold", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetCounterThresholdResponse SetCounterThreshold(Agilent.Analytical.Drivers.LanteNor.SetCounterThresholdRequest request);
        
        // CODEGEN: The optional operation SetDisplayMode has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetDisplayMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetDisplayModeResponse SetDisplayMode(Agilent.Analytical.Drivers.LanteNor.SetDisplayModeRequest request);
        
        // CODEGEN: The optional operation SetGCCommunicationInfo has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetGCCommunicationInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetGCCommunicationInfoResponse SetGCCommunicationInfo(Agilent.Analytical.Drivers.LanteNor.SetGCCommunicationInfoRequest request);
        
        // CODEGEN: The optional operation SetGCInfo has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetGCInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetGCInfoResponse SetGCInfo(Agilent.Analytical.Drivers.LanteNor.SetGCInfoRequest request);
        
        // CODEGEN: The optional operation SetInterlock has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetInterlock", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetInterlockResponse SetInterlock(Agilent.Analytical.Drivers.LanteNor.SetInterlockRequest request);
        
        // CODEGEN: The optional operation SetKeyboardLock has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetKeyboardLock", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetKeyboardLockResponse SetKeyboardLock(Agilent.Analytical.Drivers.LanteNor.SetKeyboardLockRequest request);
        
        // CODEGEN: The optional operation SetMainframeOutputValues has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetMainframeOutputValues", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetMainframeOutputValuesResponse SetMainframeOutputValues(Agilent.Analytical.Drivers.LanteNor.SetMainframeOutputValuesRequest request);
        
        // CODEGEN: The optional operation SetManufacturingDate has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetManufacturingDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetManufacturingDateResponse SetManufacturingDate(Agilent.Analytical.Drivers.LanteNor.SetManufacturingDateRequest request);
        
        // CODEGEN: The optional operation SetMethod has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetMethod", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetMethodResponse SetMethod(Agilent.Analytical.Drivers.LanteNor.SetMethodRequest request);
        
        // CODEGEN: The optional operation SetMethodName has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetMethodName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetMethodNameResponse SetMethodName(Agilent.Analytical.Drivers.LanteNor.SetMethodNameRequest request);
        
        // CODEGEN: The optional operation SetMoveDataAcquisition has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetMoveDataAcquisition", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetMoveDataAcquisitionResponse SetMoveDataAcquisition(Agilent.Analytical.Drivers.LanteNor.SetMoveDataAcquisitionRequest request);
        
        // CODEGEN: The optional operation SetRemoteDisplayLines has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetRemoteDisplayLines", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetRemoteDisplayLinesResponse SetRemoteDisplayLines(Agilent.Analytical.Drivers.LanteNor.SetRemoteDisplayLinesRequest request);
        
        // CODEGEN: The optional operation SetSampleInfo has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetSampleInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetSampleInfoResponse SetSampleInfo(Agilent.Analytical.Drivers.LanteNor.SetSampleInfoRequest request);
        
        // CODEGEN: The optional operation SetSequenceSuccessor has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetSequenceSuccessor", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetSequenceSuccessorResponse SetSequenceSuccessor(Agilent.Analytical.Drivers.LanteNor.SetSequenceSuccessorRequest request);
        
        // CODEGEN: The optional operation SetSequenceVialProcessingOrderPolicy has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetSequenceVialProcessingOrderPolicy", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetSequenceVialProcessingOrderPolicyResponse SetSequenceVialProcessingOrderPolicy(Agilent.Analytical.Drivers.LanteNor.SetSequenceVialProcessingOrderPolicyRequest request);
        
        // CODEGEN: The optional operation SetSerialNumber has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetSerialNumber", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetSerialNumberResponse SetSerialNumber(Agilent.Analytical.Drivers.LanteNor.SetSerialNumberRequest request);
        
        // CODEGEN: The optional operation SetSleepWakeState has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetSleepWakeState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetSleepWakeStateResponse SetSleepWakeState(Agilent.Analytical.Drivers.LanteNor.SetSleepWakeStateRequest request);
        
        // CODEGEN: The optional operation SetTransferLineInfo has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetTransferLineInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetTransferLineInfoResponse SetTransferLineInfo(Agilent.Analytical.Drivers.LanteNor.SetTransferLineInfoRequest request);
        
        // CODEGEN: The optional operation SetUserConfiguration has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetUserConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationResponse SetUserConfiguration(Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationRequest request);
        
        // CODEGEN: The optional operation SetValveOnOff has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetValveOnOff", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetValveOnOffResponse SetValveOnOff(Agilent.Analytical.Drivers.LanteNor.SetValveOnOffRequest request);
        
        // CODEGEN: The optional operation SetValveState has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetValveState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetValveStateResponse SetValveState(Agilent.Analytical.Drivers.LanteNor.SetValveStateRequest request);
        
        // CODEGEN: The optional operation SetVialInterlock has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetVialInterlock", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetVialInterlockResponse SetVialInterlock(Agilent.Analytical.Drivers.LanteNor.SetVialInterlockRequest request);
        
        // CODEGEN: The optional operation SetZoneTemperature has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SetZoneTemperature", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SetZoneTemperatureResponse SetZoneTemperature(Agilent.Analytical.Drivers.LanteNor.SetZoneTemperatureRequest request);
        
        // CODEGEN: The optional operation StartGCBlankRun has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#StartGCBlankRun", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.StartGCBlankRunResponse StartGCBlankRun(Agilent.Analytical.Drivers.LanteNor.StartGCBlankRunRequest request);
        
        // CODEGEN: The optional operation StartOvenTest has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#StartOvenTest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.StartOvenTestResponse StartOvenTest(Agilent.Analytical.Drivers.LanteNor.StartOvenTestRequest request);
        
        // CODEGEN: The optional operation StartPneumaticsTest has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#StartPneumaticsTest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.StartPneumaticsTestResponse StartPneumaticsTest(Agilent.Analytical.Drivers.LanteNor.StartPneumaticsTestRequest request);
        
        // CODEGEN: The optional operation StartSequence has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#StartSequence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.StartSequenceResponse StartSequence(Agilent.Analytical.Drivers.LanteNor.StartSequenceRequest request);
        
        // CODEGEN: The optional operation StartVialLeakTest has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#StartVialLeakTest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.StartVialLeakTestResponse StartVialLeakTest(Agilent.Analytical.Drivers.LanteNor.StartVialLeakTestRequest request);
        
        // CODEGEN: The optional operation StartZoneTest has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#StartZoneTest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.StartZoneTestResponse StartZoneTest(Agilent.Analytical.Drivers.LanteNor.StartZoneTestRequest request);
        
        // CODEGEN: The optional operation StopCurrentSequence has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#StopCurrentSequence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.StopCurrentSequenceResponse StopCurrentSequence(Agilent.Analytical.Drivers.LanteNor.StopCurrentSequenceRequest request);
        
        // CODEGEN: The optional operation SubscribeToEvents has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SubscribeToEvents", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsResponse SubscribeToEvents(Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsRequest request);
        
        // CODEGEN: The optional operation SubscribeToEvents2 has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SubscribeToEvents2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2Response SubscribeToEvents2(Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2Request request);
        
        // CODEGEN: The optional operation SubscribeToEvents3 has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#SubscribeToEvents3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3Response SubscribeToEvents3(Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3Request request);
        
        // CODEGEN: The optional operation TestEvent has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#TestEvent", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.TestEventResponse TestEvent(Agilent.Analytical.Drivers.LanteNor.TestEventRequest request);
        
        // CODEGEN: The optional operation UnsubscribeFromEvents has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#UnsubscribeFromEvents", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsResponse UnsubscribeFromEvents(Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsRequest request);
        
        // CODEGEN: The optional operation UnsubscribeFromEvents2 has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#UnsubscribeFromEvents2", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2Response UnsubscribeFromEvents2(Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2Request request);
        
        // CODEGEN: The optional operation UnsubscribeFromEvents3 has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#UnsubscribeFromEvents3", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3Response UnsubscribeFromEvents3(Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3Request request);
        
        // CODEGEN: The optional operation GetSequenceVialStatus has multiple return values.
        [System.ServiceModel.OperationContractAttribute(Action="urn:#GetSequenceVialStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VialSelector))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(TimeValuePair))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(StepperMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PCMChannel1_2))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LogEntry))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DCMotorStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(APCStatus))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ScheduleElement))]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceVialStatusResponse GetSequenceVialStatus(Agilent.Analytical.Drivers.LanteNor.GetSequenceVialStatusRequest request);
    }
}
#pragma warning restore 1591
