// Stand-in for the gas chromatograph's SOAP service: the operations of the contract that no public
// call of LanteNorConnection reaches (the driver's client can send them, but nothing in the
// connection does). Each checks the license like the others and answers with an empty response.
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

        public GetElectromechanicalStateResponse GetElectromechanicalState(GetElectromechanicalStateRequest request)
        {
            Check();
            return new GetElectromechanicalStateResponse();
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

        /// <summary>
        /// SetZoneTemperature, SetValveState and SetValveOnOff keep nothing here, so the matching
        /// getters answer empty, unlike an instrument, which reports its zones and valves.
        /// </summary>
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

        public ResetPersistentDomainResponse ResetPersistentDomain(ResetPersistentDomainRequest request)
        {
            Check();
            return new ResetPersistentDomainResponse();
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

        public SetMainframeOutputValuesResponse SetMainframeOutputValues(SetMainframeOutputValuesRequest request)
        {
            Check();
            return new SetMainframeOutputValuesResponse();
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
    }
}
