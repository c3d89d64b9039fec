// Stand-in for the gas chromatograph's SOAP service: the operations that no job of the driver
// reaches. Each checks the license like the others and answers with an empty response.
using Agilent.Analytical.Drivers.LanteNor;

namespace LanteNorStandIn
{
    public partial class LanteNorService
    {
        public CalibrateSubsystemResponse CalibrateSubsystem(CalibrateSubsystemRequest request)
        {
            Check();
            return new CalibrateSubsystemResponse();
        }

        public ConfirmLicenseResponse ConfirmLicense(ConfirmLicenseRequest request)
        {
            Check();
            return new ConfirmLicenseResponse();
        }

        public DiagnosticsResponse Diagnostics(DiagnosticsRequest request)
        {
            Check();
            return new DiagnosticsResponse();
        }

        public GetActiveScheduleEndResponse GetActiveScheduleEnd(GetActiveScheduleEndRequest request)
        {
            Check();
            return new GetActiveScheduleEndResponse();
        }

        public GetAvailableTestResponse GetAvailableTest(GetAvailableTestRequest request)
        {
            Check();
            return new GetAvailableTestResponse();
        }

        public GetCounterThresholdResponse GetCounterThreshold(GetCounterThresholdRequest request)
        {
            Check();
            return new GetCounterThresholdResponse();
        }

        public GetDisplayLinesResponse GetDisplayLines(GetDisplayLinesRequest request)
        {
            Check();
            return new GetDisplayLinesResponse();
        }

        public GetEffectiveConfigurationResponse GetEffectiveConfiguration(GetEffectiveConfigurationRequest request)
        {
            Check();
            return new GetEffectiveConfigurationResponse();
        }

        public GetElectromechanicalStateResponse GetElectromechanicalState(GetElectromechanicalStateRequest request)
        {
            Check();
            return new GetElectromechanicalStateResponse();
        }

        public GetEventLogResponse GetEventLog(GetEventLogRequest request)
        {
            Check();
            return new GetEventLogResponse();
        }

        public GetFixedConfigurationResponse GetFixedConfiguration(GetFixedConfigurationRequest request)
        {
            Check();
            return new GetFixedConfigurationResponse();
        }

        public GetGCCommunicationInfoResponse GetGCCommunicationInfo(GetGCCommunicationInfoRequest request)
        {
            Check();
            return new GetGCCommunicationInfoResponse();
        }

        public GetGCInfoResponse GetGCInfo(GetGCInfoRequest request)
        {
            Check();
            return new GetGCInfoResponse();
        }

        public GetInterlockResponse GetInterlock(GetInterlockRequest request)
        {
            Check();
            return new GetInterlockResponse();
        }

        public GetMaintenanceLogResponse GetMaintenanceLog(GetMaintenanceLogRequest request)
        {
            Check();
            return new GetMaintenanceLogResponse();
        }

        public GetManufacturingDateResponse GetManufacturingDate(GetManufacturingDateRequest request)
        {
            Check();
            return new GetManufacturingDateResponse();
        }

        public GetMethodPlusResponse GetMethodPlus(GetMethodPlusRequest request)
        {
            Check();
            return new GetMethodPlusResponse();
        }

        public SetMethodPlusResponse SetMethodPlus(SetMethodPlusRequest request)
        {
            Check();
            return new SetMethodPlusResponse();
        }

        public GetPowerUpStatusResponse GetPowerUpStatus(GetPowerUpStatusRequest request)
        {
            Check();
            return new GetPowerUpStatusResponse();
        }

        public GetSampleCatalogResponse GetSampleCatalog(GetSampleCatalogRequest request)
        {
            Check();
            return new GetSampleCatalogResponse();
        }

        public GetSequenceLogResponse GetSequenceLog(GetSequenceLogRequest request)
        {
            Check();
            return new GetSequenceLogResponse();
        }

        public GetSequenceScheduleDurationResponse GetSequenceScheduleDuration(GetSequenceScheduleDurationRequest request)
        {
            Check();
            return new GetSequenceScheduleDurationResponse();
        }

        public GetSequenceSuccessorResponse GetSequenceSuccessor(GetSequenceSuccessorRequest request)
        {
            Check();
            return new GetSequenceSuccessorResponse();
        }

        public GetSequenceVialProcessingOrderPolicyResponse GetSequenceVialProcessingOrderPolicy(GetSequenceVialProcessingOrderPolicyRequest request)
        {
            Check();
            return new GetSequenceVialProcessingOrderPolicyResponse();
        }

        public GetTestStatusResponse GetTestStatus(GetTestStatusRequest request)
        {
            Check();
            return new GetTestStatusResponse();
        }

        public GetTransferLineInfoResponse GetTransferLineInfo(GetTransferLineInfoRequest request)
        {
            Check();
            return new GetTransferLineInfoResponse();
        }

        public GetValveOnOffResponse GetValveOnOff(GetValveOnOffRequest request)
        {
            Check();
            return new GetValveOnOffResponse();
        }

        public GetValveStateResponse GetValveState(GetValveStateRequest request)
        {
            Check();
            return new GetValveStateResponse();
        }

        public GetVialIDResponse GetVialID(GetVialIDRequest request)
        {
            Check();
            return new GetVialIDResponse();
        }

        public GetVialInterlockResponse GetVialInterlock(GetVialInterlockRequest request)
        {
            Check();
            return new GetVialInterlockResponse();
        }

        public GetVialLeakTestStatusResponse GetVialLeakTestStatus(GetVialLeakTestStatusRequest request)
        {
            Check();
            return new GetVialLeakTestStatusResponse();
        }

        public GetZoneTemperatureResponse GetZoneTemperature(GetZoneTemperatureRequest request)
        {
            Check();
            return new GetZoneTemperatureResponse();
        }

        public LoadMethodResponse LoadMethod(LoadMethodRequest request)
        {
            Check();
            return new LoadMethodResponse();
        }

        public LoadSequenceResponse LoadSequence(LoadSequenceRequest request)
        {
            Check();
            return new LoadSequenceResponse();
        }

        public PlayKeystrokesResponse PlayKeystrokes(PlayKeystrokesRequest request)
        {
            Check();
            return new PlayKeystrokesResponse();
        }

        public ReadBarcodeResponse ReadBarcode(ReadBarcodeRequest request)
        {
            Check();
            return new ReadBarcodeResponse();
        }

        public ResetPersistentDomainResponse ResetPersistentDomain(ResetPersistentDomainRequest request)
        {
            Check();
            return new ResetPersistentDomainResponse();
        }

        public ResetSampleCatalogResponse ResetSampleCatalog(ResetSampleCatalogRequest request)
        {
            Check();
            return new ResetSampleCatalogResponse();
        }

        public ResetUserConfigurationResponse ResetUserConfiguration(ResetUserConfigurationRequest request)
        {
            Check();
            return new ResetUserConfigurationResponse();
        }

        public SaveMethodResponse SaveMethod(SaveMethodRequest request)
        {
            Check();
            return new SaveMethodResponse();
        }

        public SaveSequenceResponse SaveSequence(SaveSequenceRequest request)
        {
            Check();
            return new SaveSequenceResponse();
        }

        public SetGCCommunicationInfoResponse SetGCCommunicationInfo(SetGCCommunicationInfoRequest request)
        {
            Check();
            return new SetGCCommunicationInfoResponse();
        }

        public SetGCInfoResponse SetGCInfo(SetGCInfoRequest request)
        {
            Check();
            return new SetGCInfoResponse();
        }

        public SetInterlockResponse SetInterlock(SetInterlockRequest request)
        {
            Check();
            return new SetInterlockResponse();
        }

        public SetMainframeOutputValuesResponse SetMainframeOutputValues(SetMainframeOutputValuesRequest request)
        {
            Check();
            return new SetMainframeOutputValuesResponse();
        }

        public SetManufacturingDateResponse SetManufacturingDate(SetManufacturingDateRequest request)
        {
            Check();
            return new SetManufacturingDateResponse();
        }

        public SetMoveDataAcquisitionResponse SetMoveDataAcquisition(SetMoveDataAcquisitionRequest request)
        {
            Check();
            return new SetMoveDataAcquisitionResponse();
        }

        public SetSequenceSuccessorResponse SetSequenceSuccessor(SetSequenceSuccessorRequest request)
        {
            Check();
            return new SetSequenceSuccessorResponse();
        }

        public SetSequenceVialProcessingOrderPolicyResponse SetSequenceVialProcessingOrderPolicy(SetSequenceVialProcessingOrderPolicyRequest request)
        {
            Check();
            return new SetSequenceVialProcessingOrderPolicyResponse();
        }

        public SetTransferLineInfoResponse SetTransferLineInfo(SetTransferLineInfoRequest request)
        {
            Check();
            return new SetTransferLineInfoResponse();
        }

        public SetValveOnOffResponse SetValveOnOff(SetValveOnOffRequest request)
        {
            Check();
            return new SetValveOnOffResponse();
        }

        public SetValveStateResponse SetValveState(SetValveStateRequest request)
        {
            Check();
            return new SetValveStateResponse();
        }

        public SetVialInterlockResponse SetVialInterlock(SetVialInterlockRequest request)
        {
            Check();
            return new SetVialInterlockResponse();
        }

        public SetZoneTemperatureResponse SetZoneTemperature(SetZoneTemperatureRequest request)
        {
            Check();
            return new SetZoneTemperatureResponse();
        }

        public StartGCBlankRunResponse StartGCBlankRun(StartGCBlankRunRequest request)
        {
            Check();
            return new StartGCBlankRunResponse();
        }

        public StartOvenTestResponse StartOvenTest(StartOvenTestRequest request)
        {
            Check();
            return new StartOvenTestResponse();
        }

        public StartPneumaticsTestResponse StartPneumaticsTest(StartPneumaticsTestRequest request)
        {
            Check();
            return new StartPneumaticsTestResponse();
        }

        public StartVialLeakTestResponse StartVialLeakTest(StartVialLeakTestRequest request)
        {
            Check();
            return new StartVialLeakTestResponse();
        }

        public StartZoneTestResponse StartZoneTest(StartZoneTestRequest request)
        {
            Check();
            return new StartZoneTestResponse();
        }

        public TestEventResponse TestEvent(TestEventRequest request)
        {
            Check();
            return new TestEventResponse();
        }

        public GetSequenceVialStatusResponse GetSequenceVialStatus(GetSequenceVialStatusRequest request)
        {
            Check();
            return new GetSequenceVialStatusResponse();
        }
    }
}
