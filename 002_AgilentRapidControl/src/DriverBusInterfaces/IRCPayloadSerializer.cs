/*
 * A payload serializer named by an identifier and a version. It converts objects of a given Type
 * to and from strings and can validate serialized text. The schema setter returns whether it took
 * the schema, which tells callers whether validation is supported.
 */
namespace Agilent.RapidControl.DriverBusInterfaces
{
    public interface IRCPayloadSerializer
    {
        string Identifier { get; }
        System.Version Version { get; }

        string SerializePayload(object payload, System.Type payloadType);
        object DeserializePayload(string serializedPayload, System.Type payloadType);

        bool Validate(string serializedPayload);

        bool SetJsonSchemaIfValidationIsSupported(string jsonSchema);
    }
}
