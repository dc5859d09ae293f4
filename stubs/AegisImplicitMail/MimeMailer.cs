// Stand-in for AegisImplicitMail's MimeMailer (an SMTP client with implicit TLS), written from
// what Valsanix.Report.EmailManager calls. Mail goes out through System.Net.Mail.SmtpClient; for
// implicit TLS it goes through a loopback relay that holds the TLS connection to the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AegisImplicitMail
{
    public class MimeMailer
    {
        private const int TimeoutMilliseconds = 30000;

        public string Host { get; set; }
        public int Port { get; set; }
        public SslMode SslType { get; set; }
        public AuthenticationType AuthenticationMode { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Auto takes implicit TLS on port 465, STARTTLS on 587 and a plain connection elsewhere.
        /// </summary>
        private SslMode Mode => SslType != SslMode.Auto ? SslType : Port == 465 ? SslMode.Ssl : Port == 587 ? SslMode.Tls : SslMode.None;

        public async Task SendMailAsync(MailMessage message)
        {
            using (var client = new SmtpClient(Host, Port) { EnableSsl = Mode == SslMode.Tls })
            {
                if (AuthenticationMode == AuthenticationType.UseDefaultCredentials)
                    client.UseDefaultCredentials = true;
                else if (!string.IsNullOrEmpty(User))
                    client.Credentials = new NetworkCredential(User, Password);

                if (Mode != SslMode.Ssl)
                {
                    await client.SendMailAsync(message);
                    return;
                }

                using (var server = await Task.Run(() => Connect()))
                {
                    var listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    try
                    {
                        var accepted = listener.AcceptTcpClientAsync();
                        client.Host = IPAddress.Loopback.ToString();
                        client.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                        var sent = client.SendMailAsync(message);

                        if (await Task.WhenAny(accepted, sent) == accepted)
                        {
                            using (var local = await accepted)
                            {
                                var stream = local.GetStream();
                                _ = stream.CopyToAsync(server);
                                _ = server.CopyToAsync(stream);
                                await sent;
                                // The client says QUIT while the relay still stands.
                                client.Dispose();
                            }
                        }

                        await sent;
                    }
                    finally
                    {
                        listener.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Throws when the server cannot be reached or does not greet and answer EHLO.
        /// </summary>
        public Task TestConnectionAsync()
        {
            return Task.Run(() => Greet());
        }

        /// <summary>
        /// The SIZE the server announces in its EHLO reply; 0 when it names none.
        /// </summary>
        public async Task<long> GetMaxMessageSizeAsync()
        {
            var size = (await Task.Run(() => Greet()))
                .Where(l => l.Length > 4)
                .Select(l => l.Substring(4).Split(' '))
                .FirstOrDefault(w => w[0].Equals("SIZE", StringComparison.OrdinalIgnoreCase));

            long value;
            return size != null && size.Length > 1 && long.TryParse(size[1], out value) ? value : 0;
        }

        private Stream Connect()
        {
            var client = new TcpClient { ReceiveTimeout = TimeoutMilliseconds, SendTimeout = TimeoutMilliseconds };
            client.Connect(Host, Port);
            if (Mode != SslMode.Ssl) return client.GetStream();

            var tls = new SslStream(client.GetStream());
            tls.AuthenticateAsClient(Host);
            return tls;
        }

        private List<string> Greet()
        {
            using (var stream = Connect())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };

                ReadReply(reader, "220");
                writer.WriteLine("EHLO " + Dns.GetHostName());
                var lines = ReadReply(reader, "250");
                writer.WriteLine("QUIT");
                return lines;
            }
        }

        /// <summary>
        /// Reads one reply (all its continuation lines) and throws unless it carries the code.
        /// </summary>
        private static List<string> ReadReply(TextReader reader, string code)
        {
            var lines = new List<string>();
            string line;
            do
            {
                line = reader.ReadLine();
                if (line == null || !line.StartsWith(code))
                    throw new IOException(string.Format("The SMTP server answered '{0}' where {1} was expected.", line, code));
                lines.Add(line);
            } while (line.Length > 3 && line[3] == '-');

            return lines;
        }
    }
}
