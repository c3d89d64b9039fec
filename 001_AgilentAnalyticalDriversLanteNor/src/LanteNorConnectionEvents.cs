using System;

namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// The events a connection and its event receiver raise: one per instrument event, plus
    /// Connected and Disconnected. Each On... method raises its event with the given sender.
    /// </summary>
    public class LanteNorConnectionEvents
    {
        /// <summary>
        /// These are field-like events, so adding and removing handlers is atomic and may happen on
        /// any thread.
        /// </summary>
        public event EventHandler<LanteNorConnectionEventArgs<EventArgs>> Connected;
        public event EventHandler<LanteNorConnectionEventArgs<EventArgs>> Disconnected;
        public event EventHandler<LanteNorConnectionEventArgs<ActiveScheduleChangeEventArgs>> ActiveScheduleChangeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<AsynchronousErrorEventArgs>> AsynchronousErrorEvent;
        public event EventHandler<LanteNorConnectionEventArgs<AsynchronousTraceEventArgs>> AsynchronousTraceEvent;
        public event EventHandler<LanteNorConnectionEventArgs<BarcodeErrorEventArgs>> BarcodeErrorEvent;
        public event EventHandler<LanteNorConnectionEventArgs<BarcodeMismatchEventArgs>> BarcodeMismatchEvent;
        public event EventHandler<LanteNorConnectionEventArgs<BarcodeReadEventArgs>> BarcodeReadEvent;
        public event EventHandler<LanteNorConnectionEventArgs<ChallengeLicenseEventArgs>> ChallengeLicenseEvent;
        public event EventHandler<LanteNorConnectionEventArgs<ConfigurationChangeEventArgs>> ConfigurationChangeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<DisplayChangeEventArgs>> DisplayChangeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<EndTestEventArgs>> EndTestEvent;
        public event EventHandler<LanteNorConnectionEventArgs<IDChangeEventArgs>> IDChangeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<KeyPressEventArgs>> KeyPressEvent;
        public event EventHandler<LanteNorConnectionEventArgs<VialLeakTestStatusChangeEventArgs>> VialLeakTestStatusChangeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<MethodChangeEventArgs>> MethodChangeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<MethodNameChangeEventArgs>> MethodNameChangeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<MoveDataEventArgs>> MoveDataEvent;
        public event EventHandler<LanteNorConnectionEventArgs<OvenTestEventArgs>> OvenTestEvent;
        /// <summary>
        /// The event name differs from its payload type name; both are public, so renaming either
        /// breaks subscribers.
        /// </summary>
        public event EventHandler<LanteNorConnectionEventArgs<PneumaticTestResultEventArgs>> PneumaticsTestEvent;
        public event EventHandler<LanteNorConnectionEventArgs<RackInsertEventArgs>> RackInsertEvent;
        public event EventHandler<LanteNorConnectionEventArgs<RackRemoveEventArgs>> RackRemoveEvent;
        public event EventHandler<LanteNorConnectionEventArgs<ReleaseLicenseEventArgs>> ReleaseLicenseEvent;
        public event EventHandler<LanteNorConnectionEventArgs<SampleStatusChangeEventArgs>> SampleStatusChangeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<SequenceChangeEventArgs>> SequenceChangeEvent;
        /// <summary>
        /// Sequence pause, resume and start, like Tick, Connected and Disconnected, carry no
        /// instrument data in Args.
        /// </summary>
        public event EventHandler<LanteNorConnectionEventArgs<EventArgs>> SequencePauseEvent;
        public event EventHandler<LanteNorConnectionEventArgs<EventArgs>> SequenceResumeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<EventArgs>> SequenceStartEvent;
        public event EventHandler<LanteNorConnectionEventArgs<SequenceStopEventArgs>> SequenceStopEvent;
        public event EventHandler<LanteNorConnectionEventArgs<SetClockDateTimeEventArgs>> SetClockDateTimeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<StartTestEventArgs>> StartTestEvent;
        public event EventHandler<LanteNorConnectionEventArgs<StatusChangeEventArgs>> StatusChangeEvent;
        public event EventHandler<LanteNorConnectionEventArgs<TestEventArgs>> TestEvent;
        /// <summary>
        /// As with PneumaticsTestEvent, the event name and its payload type name differ.
        /// </summary>
        public event EventHandler<LanteNorConnectionEventArgs<ZoneTestResultEventArgs>> TestZoneEvent;
        public event EventHandler<LanteNorConnectionEventArgs<EventArgs>> TickEvent;
        public event EventHandler<LanteNorConnectionEventArgs<VialDelayEventArgs>> VialDelayEvent;
        public event EventHandler<LanteNorConnectionEventArgs<VialNotFoundEventArgs>> VialNotFoundEvent;
        public event EventHandler<LanteNorConnectionEventArgs<VialProcessEventArgs>> VialProcessEvent;
        public event EventHandler<LanteNorConnectionEventArgs<VialSkippedEventArgs>> VialSkippedEvent;
        public event EventHandler<LanteNorConnectionEventArgs<VialTransferEventArgs>> VialTransferEvent;
        public event EventHandler<LanteNorConnectionEventArgs<ParameterIncrementedEventArgs>> ParameterIncrementedEvent;
        public event EventHandler<LanteNorConnectionEventArgs<SleepWakeEventArgs>> SleepWakeEvent;

        /// <summary>
        /// The handler is copied to a local first: if the last subscriber leaves on another thread
        /// after the null check, the copy still holds the old list, so no NullReferenceException is
        /// thrown.
        /// </summary>
        protected void OnConnectedEvent(object sender, LanteNorConnectionEventArgs<EventArgs> e)
        {
            // With no subscribers nothing happens; handlers run in order on the calling thread,
            // and one that throws stops the rest and passes the exception to the caller.
            EventHandler<LanteNorConnectionEventArgs<EventArgs>> handler = Connected;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same pattern as OnConnectedEvent; e is passed on unchecked, so a null e reaches handlers
        /// as null.
        /// </summary>
        protected void OnDisconnectedEvent(object sender, LanteNorConnectionEventArgs<EventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<EventArgs>> handler = Disconnected;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Protected, so only a derived connection or receiver can raise this event.
        /// </summary>
        protected void OnActiveScheduleChangeEvent(object sender, LanteNorConnectionEventArgs<ActiveScheduleChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<ActiveScheduleChangeEventArgs>> handler = ActiveScheduleChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Handlers run synchronously, so a slow handler holds up the caller that delivers the
        /// event.
        /// </summary>
        protected void OnAsynchronousErrorEvent(object sender, LanteNorConnectionEventArgs<AsynchronousErrorEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<AsynchronousErrorEventArgs>> handler = AsynchronousErrorEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// The sender is whatever the caller passes; it is not forced to be this object.
        /// </summary>
        protected void OnAsynchronousTraceEvent(object sender, LanteNorConnectionEventArgs<AsynchronousTraceEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<AsynchronousTraceEventArgs>> handler = AsynchronousTraceEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same local-copy pattern; no subscribers means the call returns at once.
        /// </summary>
        protected void OnBarcodeErrorEvent(object sender, LanteNorConnectionEventArgs<BarcodeErrorEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<BarcodeErrorEventArgs>> handler = BarcodeErrorEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// The payload reaches every handler as one shared instance.
        /// </summary>
        protected void OnBarcodeMismatchEvent(object sender, LanteNorConnectionEventArgs<BarcodeMismatchEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<BarcodeMismatchEventArgs>> handler = BarcodeMismatchEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// A handler that unsubscribes while running still completes this call, because the copied
        /// list is used.
        /// </summary>
        protected void OnBarcodeReadEvent(object sender, LanteNorConnectionEventArgs<BarcodeReadEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<BarcodeReadEventArgs>> handler = BarcodeReadEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same pattern; an exception from a handler propagates to the raiser.
        /// </summary>
        protected void OnChallengeLicenseEvent(object sender, LanteNorConnectionEventArgs<ChallengeLicenseEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<ChallengeLicenseEventArgs>> handler = ChallengeLicenseEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same local-copy pattern as OnConnectedEvent.
        /// </summary>
        protected void OnConfigurationChangeEvent(object sender, LanteNorConnectionEventArgs<ConfigurationChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<ConfigurationChangeEventArgs>> handler = ConfigurationChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same pattern; the event field is read once, so a handler added during the call is not
        /// invoked this time.
        /// </summary>
        protected void OnDisplayChangeEvent(object sender, LanteNorConnectionEventArgs<DisplayChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<DisplayChangeEventArgs>> handler = DisplayChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same local-copy pattern; no subscribers, no effect.
        /// </summary>
        protected void OnEndTestEvent(object sender, LanteNorConnectionEventArgs<EndTestEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<EndTestEventArgs>> handler = EndTestEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same pattern; IDChangeEvent here is this class's event, not the message type of the same
        /// name.
        /// </summary>
        protected void OnIDChangeEvent(object sender, LanteNorConnectionEventArgs<IDChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<IDChangeEventArgs>> handler = IDChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same pattern; KeyPressEvent here is this class's event, not the message type of the same
        /// name.
        /// </summary>
        protected void OnKeyPressEvent(object sender, LanteNorConnectionEventArgs<KeyPressEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<KeyPressEventArgs>> handler = KeyPressEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same local-copy pattern as OnConnectedEvent.
        /// </summary>
        protected void OnVialLeakTestStatusChangeEvent(object sender, LanteNorConnectionEventArgs<VialLeakTestStatusChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<VialLeakTestStatusChangeEventArgs>> handler = VialLeakTestStatusChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnMethodChangeEvent(object sender, LanteNorConnectionEventArgs<MethodChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<MethodChangeEventArgs>> handler = MethodChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same local-copy pattern; e is not checked.
        /// </summary>
        protected void OnMethodNameChangeEvent(object sender, LanteNorConnectionEventArgs<MethodNameChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<MethodNameChangeEventArgs>> handler = MethodNameChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnMoveDataEvent(object sender, LanteNorConnectionEventArgs<MoveDataEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<MoveDataEventArgs>> handler = MoveDataEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnOvenTestEvent(object sender, LanteNorConnectionEventArgs<OvenTestEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<OvenTestEventArgs>> handler = OvenTestEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Raises PneumaticsTestEvent; the method name follows the event, not the payload type.
        /// </summary>
        protected void OnPneumaticsTestEvent(object sender, LanteNorConnectionEventArgs<PneumaticTestResultEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<PneumaticTestResultEventArgs>> handler = PneumaticsTestEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnRackInsertEvent(object sender, LanteNorConnectionEventArgs<RackInsertEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<RackInsertEventArgs>> handler = RackInsertEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnRackRemoveEvent(object sender, LanteNorConnectionEventArgs<RackRemoveEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<RackRemoveEventArgs>> handler = RackRemoveEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same local-copy pattern as OnConnectedEvent.
        /// </summary>
        protected void OnReleaseLicenseEvent(object sender, LanteNorConnectionEventArgs<ReleaseLicenseEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<ReleaseLicenseEventArgs>> handler = ReleaseLicenseEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnSampleStatusChangeEvent(object sender, LanteNorConnectionEventArgs<SampleStatusChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<SampleStatusChangeEventArgs>> handler = SampleStatusChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnSequenceChangeEvent(object sender, LanteNorConnectionEventArgs<SequenceChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<SequenceChangeEventArgs>> handler = SequenceChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Payload is plain EventArgs; handlers get only what the raiser wraps.
        /// </summary>
        protected void OnSequencePauseEvent(object sender, LanteNorConnectionEventArgs<EventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<EventArgs>> handler = SequencePauseEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same as OnSequencePauseEvent, for the resume notification.
        /// </summary>
        protected void OnSequenceResumeEvent(object sender, LanteNorConnectionEventArgs<EventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<EventArgs>> handler = SequenceResumeEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same as OnSequencePauseEvent, for the start notification.
        /// </summary>
        protected void OnSequenceStartEvent(object sender, LanteNorConnectionEventArgs<EventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<EventArgs>> handler = SequenceStartEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Unlike pause, resume and start, the stop notification carries a typed payload.
        /// </summary>
        protected void OnSequenceStopEvent(object sender, LanteNorConnectionEventArgs<SequenceStopEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<SequenceStopEventArgs>> handler = SequenceStopEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnSetClockDateTimeEvent(object sender, LanteNorConnectionEventArgs<SetClockDateTimeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<SetClockDateTimeEventArgs>> handler = SetClockDateTimeEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnStartTestEvent(object sender, LanteNorConnectionEventArgs<StartTestEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<StartTestEventArgs>> handler = StartTestEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnStatusChangeEvent(object sender, LanteNorConnectionEventArgs<StatusChangeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<StatusChangeEventArgs>> handler = StatusChangeEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnTestEvent(object sender, LanteNorConnectionEventArgs<TestEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<TestEventArgs>> handler = TestEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Raises TestZoneEvent with a ZoneTestResultEventArgs payload.
        /// </summary>
        protected void OnTestZoneEvent(object sender, LanteNorConnectionEventArgs<ZoneTestResultEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<ZoneTestResultEventArgs>> handler = TestZoneEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Payload is plain EventArgs; the same local-copy pattern applies.
        /// </summary>
        protected void OnTickEvent(object sender, LanteNorConnectionEventArgs<EventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<EventArgs>> handler = TickEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnVialDelayEvent(object sender, LanteNorConnectionEventArgs<VialDelayEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<VialDelayEventArgs>> handler = VialDelayEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnVialNotFoundEvent(object sender, LanteNorConnectionEventArgs<VialNotFoundEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<VialNotFoundEventArgs>> handler = VialNotFoundEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnVialProcessEvent(object sender, LanteNorConnectionEventArgs<VialProcessEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<VialProcessEventArgs>> handler = VialProcessEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnVialSkippedEvent(object sender, LanteNorConnectionEventArgs<VialSkippedEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<VialSkippedEventArgs>> handler = VialSkippedEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnVialTransferEvent(object sender, LanteNorConnectionEventArgs<VialTransferEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<VialTransferEventArgs>> handler = VialTransferEvent;
            if (handler != null)
                handler(sender, e);
        }

        protected void OnParameterIncrementedEvent(object sender, LanteNorConnectionEventArgs<ParameterIncrementedEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<ParameterIncrementedEventArgs>> handler = ParameterIncrementedEvent;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Same local-copy pattern; the last raiser in this class.
        /// </summary>
        protected void OnSleepWakeEvent(object sender, LanteNorConnectionEventArgs<SleepWakeEventArgs> e)
        {
            EventHandler<LanteNorConnectionEventArgs<SleepWakeEventArgs>> handler = SleepWakeEvent;
            if (handler != null)
                handler(sender, e);
        }
    }
}
