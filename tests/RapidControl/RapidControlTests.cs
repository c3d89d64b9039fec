using System;
using System.Reflection;
using Agilent.RapidControl.AnnotatedLocations;
using Agilent.RapidControl.Consumables;
using Agilent.RapidControl.DatabaseViewRequest;
using Agilent.RapidControl.DriverBusInterfaces;
using Agilent.RapidControl.KeyValueIdentificationInterfaces;
using Agilent.RapidControl.KeyValueInterfaces;
using Agilent.RapidControl.Types;
using Agilent.RapidControl.Verification;
using Xunit;

namespace Tests.RapidControl
{
    public class RapidControlTests
    {
        /// <summary>
        /// Name and number both take part in equality: another number, or the same name in another
        /// case, is another type.
        /// </summary>
        static readonly RCBusMessageType StartRun = new RCBusMessageType("StartRun", 1);

        /// <summary>
        /// Consumers differ by instanceId; the serial decides whether two describe the same device.
        /// </summary>
        static RCBusConsumerDescriptor Consumer(string driver, string instanceId, string serial = "SN1") =>
            RCBusConsumerDescriptor.Create(driver, new RCBusRegistrationInfo(instanceId, "token", 1, true), true, "G7111B", serial);

        [Fact]
        public void RepliesGoBackToTheSenderWithTheRequestsCorrespondenceId()
        {
            RCBusMessage request = RCBusMessage.CreateRequest(StartRun, "vial 12");
            var pump = Consumer("Pump", "pump-1");
            var sampler = Consumer("Sampler", "sampler-1");
            request.AssignSender(pump);
            request.AssignReceiver(sampler);
            Assert.True(request.IsRequest);
            Assert.True(RCBusMessage.Create(StartRun).IsInformation);

            // Each reply swaps the ends of the request, its receiver becoming the sender, and
            // keeps the request's CorrespondenceId.
            var error = request.CreateError();
            var accept = request.CreateAccept();
            var reject = request.CreateReject("busy");
            Assert.True(error.IsError && accept.IsAccept && reject.IsReject && error.IsReply);
            foreach (var reply in new[] { error, accept, reject })
            {
                Assert.Equal(sampler, reply.Sender);
                Assert.Equal(pump, reply.Receiver);
                Assert.Equal(request.CorrespondenceId, reply.CorrespondenceId);
            }
            // An error reply wraps the request body in a fixed text; a reject carries its reason
            // as the body.
            Assert.Equal("Error during proceesing of message: 'vial 12'", error.Body);
            Assert.Equal("busy", reject.Body);
            Assert.Equal(pump, request.Sender);
        }

        [Fact]
        public void MessagesRefuseAMissingTypeAReassignedEndAndBusOnlyMembers()
        {
            // Create reaches the constructor by reflection, so the ArgumentNullException for a
            // null type comes wrapped in TargetInvocationException.
            var created = Assert.Throws<TargetInvocationException>(() => RCBusMessage.Create(null));
            Assert.IsType<ArgumentNullException>(created.InnerException);

            RCBusMessage message = RCBusMessage.Create(StartRun);
            message.AssignSender(Consumer("Pump", "pump-1"));
            // Assigning an equal sender again is accepted; only a different instance throws.
            message.AssignSender(Consumer("Pump", "pump-1"));
            Assert.Throws<InvalidOperationException>(() => message.AssignSender(Consumer("Pump", "pump-2")));
            Assert.Throws<NotImplementedException>(() => message.CreateResponse());
        }

        [Fact]
        public void ReplyStateFollowsTheReply()
        {
            RCBusMessage request = RCBusMessage.CreateRequest(StartRun);
            RCBusMessage info = RCBusMessage.Create(StartRun);

            // An error reply still leaves the response outstanding; a reject settles it.
            var failed = new RCBusMessageReplyState().DetermineState(request, request.CreateError());
            Assert.True(failed.IsError && failed.IsResponseOutstanding && !failed.IsException);
            var rejected = new RCBusMessageReplyState().DetermineState(request, request.CreateReject());
            Assert.True(rejected.IsRejected && !rejected.IsResponseOutstanding);
            Assert.True(new RCBusMessageReplyState().DetermineState(info, info.CreateAccept()).IsAccepted);
            // No reply to an information message is an error, but no reply to an accept is
            // NoReply.
            Assert.True(new RCBusMessageReplyState().DetermineState(info, null).IsError);

            var accept = info.CreateAccept();
            Assert.True(new RCBusMessageReplyState().DetermineState(accept, null).IsNoReply);
            Assert.True(new RCBusMessageReplyState().DetermineState(accept, accept.CreateError()).IsError);
        }

        [Fact]
        public void ConsumerDescriptorsCompareByInstanceAndDeviceByIdentity()
        {
            var pump = Consumer("Pump", "pump-1");
            // A clone is a new object that is equal by == and Equals and has the same hash code.
            var clone = pump.CreateClone();
            Assert.NotSame(pump, clone);
            Assert.True(pump == clone && pump.Equals((object)clone) && pump.GetHashCode() == clone.GetHashCode());

            var secondRegistration = Consumer("Pump", "pump-2");
            Assert.NotEqual(pump, secondRegistration);
            // Another registration with the same driver and serial is a different consumer but the
            // same device; serial SN2 is another device.
            Assert.True(pump.DescribesSameDeviceAs(secondRegistration));
            Assert.False(pump.DescribesSameDeviceAs(Consumer("Pump", "pump-3", "SN2")));
            Assert.True(RCBusConsumerDescriptor.Null.IsNull && !pump.IsNull && RCBusConsumerDescriptor.DriverBus.CreateClone().IsDriverBus);

            // An empty driver name and an empty instance id both throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Consumer("", "pump-1"));
            Assert.Throws<ArgumentNullException>(() => new RCBusRegistrationInfo("", "token", 0, false));
        }

        [Fact]
        public void MessageTypesAndDescriptorsValidateAndCompare()
        {
            Assert.Equal(StartRun, new RCBusMessageType(StartRun));
            Assert.True(StartRun == new RCBusMessageType("StartRun", 1));
            Assert.True(StartRun != new RCBusMessageType("StartRun", 2) && StartRun != new RCBusMessageType("startrun", 1));
            // A whitespace-only name counts as missing; a negative number is out of range.
            Assert.Throws<ArgumentNullException>(() => new RCBusMessageType(" ", 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => new RCBusMessageType("StartRun", -1));
            Assert.Throws<ArgumentNullException>(() => new RCBusMessageType(null));

            // Equality covers name, number and both payload types; with both types it is a
            // request, with none information.
            var request = new RCBusMessageDescriptor("StartRun", 1, typeof(string), typeof(bool));
            Assert.Equal(request, new RCBusMessageDescriptor(StartRun, typeof(string), typeof(bool)));
            Assert.Equal(request.GetHashCode(), new RCBusMessageDescriptor(StartRun, typeof(string), typeof(bool)).GetHashCode());
            Assert.NotEqual(request, new RCBusMessageDescriptor("StartRun", 1, typeof(string)));
            Assert.True(request.IsRequest && new RCBusMessageDescriptor("StartRun", 1).IsInformation);
            Assert.Throws<ArgumentNullException>(() => new RCBusMessageDescriptor(null, 1));
        }

        [Fact]
        public void UnitsAreCreatedDerivedPrefixedAndComparedForCalculation()
        {
            // Repeated symbols form powers: s, s becomes s², giving m·kg/s²; a null numerator
            // gives 1/s.
            var newton = UnitIdentifications.CreateDerivedNotLocalized(new[] { "m", "kg" }, new[] { "s", "s" }, "SI");
            Assert.Equal("m·kg/s²", newton.UnitSymbol);
            Assert.Equal("1/s", UnitIdentifications.CreateDerivedNotLocalized(null, new[] { "s" }, "SI").UnitSymbol);

            // The prefix goes before the unit name (mLiter) and is also kept as its own id, so
            // calculation equality needs the same prefix while EqualExceptPrefix ignores it.
            var milliLiter = UnitIdentifications.Create("Liter", "L", "SI").AddPrefix("m");
            Assert.Equal("mLiter", milliLiter.Unit);
            Assert.Equal("m", milliLiter.UnitPrefixId);
            Assert.True(milliLiter.EqualForCalculation(UnitIdentifications.CreateNotLocalized("L", "SI", "m")));
            Assert.False(milliLiter.EqualForCalculation(UnitIdentifications.CreateNotLocalized("L", "SI")));
            Assert.True(milliLiter.EqualExceptPrefix(UnitIdentifications.CreateNotLocalized("L", "SI")));
            Assert.Equal(UnitIdentifications.SiMicroVolt, UnitIdentifications.CreateNotLocalized("V", "SI", "µ"));

            // Four equal symbols would be a power of 4, above the limit of 3; a null denominator
            // list throws as well.
            var tooHigh = Assert.Throws<RCFatalException>(() => UnitIdentifications.CreateDerivedNotLocalized(new[] { "s", "s", "s", "s" }, "SI"));
            Assert.Equal("Symbol exponents greater than 3 are not supported.", tooHigh.Message);
            Assert.Throws<RCFatalException>(() => UnitIdentifications.CreateDerivedNotLocalized(new[] { "m" }, (string[])null, "SI"));
            Assert.Throws<ArgumentNullException>(() => UnitIdentifications.EqualForCalculation(null, newton));
        }

        [Fact]
        public void ExceptionsCarryTheirHResultsAndRequirements()
        {
            var inner = new InvalidOperationException("door open");
            var control = new RCControlException(RCControlException.RCActions.LogWarningMessage, "stop", inner);
            // Each exception type has its own HResult; the message is the given text and the inner
            // message joined by a newline.
            Assert.Equal(unchecked((int)0x8A001004), control.HResult);
            Assert.Equal("stop\ndoor open", control.Message);
            Assert.Equal(unchecked((int)0x8A002001), new RCFatalException(inner).HResult);

            // Requirement names follow the message inside brackets, joined by " ; ", e.g. Failed [
            // A ; B ].
            Assert.Equal("Failed [ A ; B ]", new RCRequirementNotMetException("Failed", new[] { "A", "B" }).Message);
            Assert.Equal("Requirements are not met.", new RCRequirementNotMetException().Message);
            Assert.Same(inner, new RCRequirementNotMetException("Failed", inner).InnerException);
        }

        [Fact]
        public void PropertyIdsAreRequiredOnlyInTheirContext()
        {
            // Reads the IsRequired attribute off the PropertyId field; null where the field has
            // none.
            IsRequiredAttribute Required(string field) =>
                (IsRequiredAttribute)Attribute.GetCustomAttribute(typeof(PropertyId).GetField(field), typeof(IsRequiredAttribute));

            var batch = Required(nameof(PropertyId.Generic_BatchNumber));
            // The context is a flag combination: a batch number is required for an LC column
            // consumable but not for a GC one.
            Assert.True(batch.IsRequiredInContext(VerificationContext.Consumable | VerificationContext.Column | VerificationContext.LC));
            Assert.False(batch.IsRequiredInContext(VerificationContext.Consumable | VerificationContext.Column | VerificationContext.GC));
            Assert.True(Required(nameof(PropertyId.Generic_SerialNumber)).IsRequiredInContext(VerificationContext.Consumable));
            Assert.Null(Required(nameof(PropertyId.Generic_Comment)));
        }

        [Fact]
        public void DatabaseViewFieldsAreNamedAfterTheirFieldsUnlessSet()
        {
            // An identifier is its field's name unless set otherwise, as CompoundFormula gives
            // Formula.
            Assert.Equal("CompoundName", DatabaseViewFieldIdentifiers.CompoundTransitions.CompoundName);
            Assert.Equal("Polarity", DatabaseViewFieldIdentifiers.CompoundTransitions.Polarity);
            Assert.Equal("Formula", DatabaseViewFieldIdentifiers.CompoundTransitions.CompoundFormula);
        }

        class KeyValueString : IRCKeyValueString
        {
            public string ID { get; set; }
            public string Value { get; set; }
        }

        [Fact]
        public void AnnotationsAndTrackableEntitiesExposeWhatTheyWrap()
        {
            var keyValue = new KeyValueString { ID = "Comment", Value = "check cap" };
            var annotation = new RCAnnotation(keyValue, isPending: true);
            Assert.Same(keyValue, annotation.KeyValue);
            Assert.True(annotation.IsPending);
            // Copying an annotation keeps the very same KeyValue instance.
            Assert.Same(keyValue, new RCAnnotation(annotation).KeyValue);

            // Copying an entity keeps its tracking id and pending flag; pending is false when not
            // given.
            var tracked = new RCTrackableEntity(new RCTrackableEntity("TRAY-0042", true));
            Assert.Equal("TRAY-0042", tracked.TrackingId);
            Assert.True(tracked.IsPending);
            Assert.False(new RCTrackableEntity("TRAY-0043").IsPending);
        }
    }
}
