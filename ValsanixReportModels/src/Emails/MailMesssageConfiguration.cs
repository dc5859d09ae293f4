namespace Valsanix.Report.Models.Emails
{
    /// <summary>
    /// How a message body is sent: as HTML or plain text, in the named encoding.
    /// </summary>
    public class MailMesssageConfiguration
    {
        public bool HtmlBody { get; set; }
        public string EncodingName { get; set; }
    }
}
