namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
    /// <summary>
    /// Value-typed key identifications, named by ProvidesIdentification attributes.
    /// </summary>
    public interface IRCKeyIdentificationString : IRCKeyIdentification
    {
    }

    public interface IRCKeyIdentificationDouble : IRCKeyIdentification
    {
    }

    public interface IRCKeyIdentificationInt : IRCKeyIdentification
    {
    }

    public interface IRCKeyIdentificationBool : IRCKeyIdentification
    {
    }

    /// <summary>
    /// Bases of the typed limit, formatting and possible-value sub objects.
    /// </summary>
    public interface IRCKeyIdentificationLimit
    {
    }

    public interface IRCKeyIdentificationFormatting
    {
    }

    public interface IRCKeyIdentificationPossibleValues
    {
    }
}
