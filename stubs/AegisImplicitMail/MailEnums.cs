// Stand-in for the AegisImplicitMail library's enums (SMTP security mode and login method),
// written from what this project's callers need.
namespace AegisImplicitMail
{
    /// <summary>
    /// How the SMTP connection is secured: not at all, TLS from the first byte (implicit),
    /// STARTTLS after connecting (explicit), or chosen from the port.
    /// </summary>
    public enum SslMode
    {
        None,
        Ssl,
        Tls,
        Auto
    }

    /// <summary>
    /// How the client logs in to the SMTP server.
    /// </summary>
    public enum AuthenticationType
    {
        Base,
        PlainText,
        UseDefaultCredentials
    }
}
