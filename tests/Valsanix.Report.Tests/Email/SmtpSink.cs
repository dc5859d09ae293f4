/*
 * Plays the server side of a small SMTP dialogue over loopback: the constructor starts the
 * listener and a background accept loop, each accepted client is served on its own task, and each
 * finished DATA block is added to Messages. EHLO advertises the size given to the constructor, so
 * clients can read it back. Dispose stops the listener, which makes the pending accept throw and
 * ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Valsanix.Report.Tests.Email
{
    /// <summary>
    /// A small SMTP server on 127.0.0.1 at a free port that records every message it is given.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly long _maxSize;

        public SmtpSink(long maxSize)
        {
            _maxSize = maxSize;
            _listener.Start();
            // Not awaited: the accept loop runs in the background until the listener stops.
            Task.Run(AcceptAsync);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public List<SinkMessage> Messages { get; } = new List<SinkMessage>();

        /// <summary>
        /// Only the listener is stopped; a client that is still being served keeps its task until
        /// its dialogue ends.
        /// </summary>
        public void Dispose() => _listener.Stop();

        /// <summary>
        /// A port on 127.0.0.1 that nobody listens on.
        /// </summary>
        public static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                // Any failure to accept, such as the listener being stopped, ends the loop
                // quietly.
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                // Each client is served on a separate task, so the loop goes straight back to
                // accepting.
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                // AutoFlush sends each reply before the next command is read, and SMTP requires
                // the \r\n line ends.
                var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                var message = new SinkMessage();
                writer.WriteLine("220 sink ESMTP");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // The first word, in upper case, picks the reply, so "ehlo" and "EHLO" are
                    // handled alike; MAIL starts a fresh message and drops any earlier recipients.
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    // A multi-line reply: each "250-" line is followed by more, and the final "250
                    // " line ends it.
                    if (verb == "EHLO") writer.WriteLine("250-sink\r\n250-SIZE " + _maxSize + "\r\n250 8BITMIME");
                    else if (verb == "MAIL") { message = new SinkMessage { From = line }; writer.WriteLine("250 OK"); }
                    else if (verb == "RCPT") { message.Recipients.Add(line); writer.WriteLine("250 OK"); }
                    else if (verb == "DATA")
                    {
                        writer.WriteLine("354 go on");
                        var data = new StringBuilder();
                        // A line holding only "." ends the data; a leading dot is removed from any
                        // other line, so "..x" is stored as ".x".
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append('\n');
                        message.Data = data.ToString();
                        // Several clients may finish DATA at once, so additions to the shared list
                        // are locked.
                        lock (Messages) Messages.Add(message);
                        writer.WriteLine("250 OK");
                    }
                    else if (verb == "QUIT") { writer.WriteLine("221 bye"); return; }
                    else writer.WriteLine(verb == "RSET" || verb == "NOOP" ? "250 OK" : "502 not here");
                }
            }
        }
    }

    /// <summary>
    /// From and each recipient hold the whole command line, such as "MAIL FROM:&lt;...&gt;", not a
    /// bare address, which is why the tests use Contains.
    /// </summary>
    public class SinkMessage
    {
        public string From { get; set; }
        public List<string> Recipients { get; } = new List<string>();
        public string Data { get; set; }
    }
}
