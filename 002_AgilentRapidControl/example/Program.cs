// Example for 002 (Agilent.RapidControl): bus messages without a bus, consumer descriptors,
// unit identities, errors and location annotations.
using System;
using System.Linq;
using Agilent.RapidControl.AnnotatedLocations;
using Agilent.RapidControl.Consumables;
using Agilent.RapidControl.DatabaseViewRequest;
using Agilent.RapidControl.DriverBusInterfaces;
using Agilent.RapidControl.KeyValueIdentificationInterfaces;
using Agilent.RapidControl.KeyValueInterfaces;
using Agilent.RapidControl.Types;
using Agilent.RapidControl.Verification;

class Program
{
    // The host framework supplies key values; this is the smallest one.
    class KeyValueString : IRCKeyValueString
    {
        public string ID { get; set; }
        public string Value { get; set; }
    }

    static void Main()
    {
        // Consumer descriptors: two registrations of one device.
        var pump = RCBusConsumerDescriptor.Create("PumpDriver", new RCBusRegistrationInfo("pump-1", "token", 1, true), true, "G7111B", "DEAB001");
        var sampler = RCBusConsumerDescriptor.Create("SamplerDriver", new RCBusRegistrationInfo("sampler-1", null, 0, false), true, "G7129A", "DEAC002");
        var pumpAgain = RCBusConsumerDescriptor.Create("PumpDriver", new RCBusRegistrationInfo("pump-2", null, 0, false), true, "G7111B", "DEAB001");
        // pump and pumpAgain differ only in their registration info, so the printout shows how ==
        // and DescribesSameDeviceAs each treat that difference.
        Console.WriteLine($"clone equals original: {pump.CreateClone() == pump}; pump-2 equals pump-1: {pump == pumpAgain}; same device: {pump.DescribesSameDeviceAs(pumpAgain)}");

        // Message types and descriptors.
        var startRun = new RCBusMessageType("StartRun", 1);
        Console.WriteLine($"type {startRun} equals a copy: {startRun == new RCBusMessageType(startRun)}; descriptor: {new RCBusMessageDescriptor("StartRun", 1, typeof(string), typeof(bool))}");

        // A request and its replies; each reply goes back from the receiver to the sender.
        RCBusMessage request = RCBusMessage.CreateRequest(startRun, "vial 12");
        // Both ends are assigned before any reply is made, because the loop reads Sender and
        // Receiver from every reply.
        request.AssignSender(pump);
        request.AssignReceiver(sampler);
        foreach (var reply in new[] { request.CreateError(), request.CreateAccept(), request.CreateReject("busy") })
            Console.WriteLine($"reply error={reply.IsError} accept={reply.IsAccept} reject={reply.IsReject} from {reply.Sender.DriverIdentifier} to {reply.Receiver.DriverIdentifier}, same correspondence id: {reply.CorrespondenceId == request.CorrespondenceId}, body '{reply.Body}'");

        // Reply states (matching an accept to a request needs the real bus, so an information is accepted here).
        var failed = new RCBusMessageReplyState().DetermineState(request, request.CreateError());
        var rejected = new RCBusMessageReplyState().DetermineState(request, request.CreateReject());
        RCBusMessage info = RCBusMessage.Create(startRun, "ready");
        var accepted = new RCBusMessageReplyState().DetermineState(info, info.CreateAccept());
        Console.WriteLine($"state after error: error={failed.IsError} response outstanding={failed.IsResponseOutstanding}; after reject: rejected={rejected.IsRejected}; information accepted: {accepted.IsAccepted}");

        // Unit identities.
        var newton = UnitIdentifications.CreateDerivedNotLocalized(new[] { "m", "kg" }, new[] { "s", "s" }, "SI");
        var milliLiter = UnitIdentifications.CreateNotLocalized("L", "SI").AddPrefix("m");
        // Compares a prefix added after creation with one passed to CreateNotLocalized.
        Console.WriteLine($"derived: {newton.UnitSymbol}; prefixed: {milliLiter.Unit}; mL equal for calculation to mL: {milliLiter.EqualForCalculation(UnitIdentifications.CreateNotLocalized("L", "SI", "m"))}");
        // A fourth power of s is refused with RCFatalException; catching it lets the rest of Main
        // run.
        try { UnitIdentifications.CreateDerivedNotLocalized(new[] { "s", "s", "s", "s" }, "SI"); }
        catch (RCFatalException e) { Console.WriteLine($"s^4 refused: {e.Message} (HResult 0x{e.HResult:X8})"); }

        // Errors.
        var abort = new RCControlException(RCControlException.RCActions.LogAndAbortSequence, "door open");
        // The unmet requirements are passed as an array; only the resulting Message is printed.
        Console.WriteLine($"control exception HResult 0x{abort.HResult:X8}; requirement: {new RCRequirementNotMetException("Pump unsupported", new[] { "flow > 5 mL/min", "pressure > 600 bar" }).Message}");

        // Required consumable properties and database view fields.
        var lcColumn = VerificationContext.Consumable | VerificationContext.Column | VerificationContext.LC;
        // GetFields() lists public fields only, and a field counts when any IsRequired attribute
        // on it accepts the combined LC column flags.
        var required = typeof(PropertyId).GetFields().Where(f => f.GetCustomAttributes(typeof(IsRequiredAttribute), false).Cast<IsRequiredAttribute>().Any(a => a.IsRequiredInContext(lcColumn)));
        Console.WriteLine($"required for an LC column: {string.Join(", ", required.Select(f => f.Name))}");
        Console.WriteLine($"compound fields: {DatabaseViewFieldIdentifiers.CompoundTransitions.CompoundName}, {DatabaseViewFieldIdentifiers.CompoundTransitions.CompoundFormula}");

        // Location annotations.
        var annotation = new RCAnnotation(new KeyValueString { ID = "Comment", Value = "check cap" }, isPending: true);
        // A trackable entity built from another; the printout shows which TrackingId and IsPending
        // the copy ends up with.
        var tracked = new RCTrackableEntity(new RCTrackableEntity("TRAY-0042"));
        Console.WriteLine($"annotation {annotation.KeyValue.ID} pending={annotation.IsPending}; trackable {tracked.TrackingId} pending={tracked.IsPending}");
    }
}
