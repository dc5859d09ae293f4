// Stand-in for SQL Server: a TDS 7.4 listener on 127.0.0.1 (no TLS, no MARS) that logs clients in
// and hands their SQL batches and RPC calls to the catalog queries and the report procedures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    public class TdsServer : IDisposable
    {
        private readonly Catalog _catalog;
        private readonly ReportStore _store;
        private TcpListener _listener;
        private int _nextSpid = 51;

        public TdsServer(string catalogPath, string storePath = null)
        {
            _catalog = new Catalog(catalogPath);
            _store = new ReportStore(storePath);
        }

        /// <summary>
        /// Starts listening; port 0 takes a free port. Returns the bound port.
        /// </summary>
        public int Start(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            _listener?.Stop();
            _listener = null;
        }

        public void Dispose() => Stop();

        private void AcceptLoop()
        {
            var listener = _listener;
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    var spid = Interlocked.Increment(ref _nextSpid);
                    new Thread(() => Serve(client, spid)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client, int spid)
        {
            using (client)
            {
                try
                {
                    new TdsSession(client.GetStream(), spid, _catalog, _store).Run();
                }
                catch (IOException)
                {
                }
            }
        }
    }

    /// <summary>
    /// One client connection: reads messages (packets up to EOM) and writes the token answers.
    /// </summary>
    internal class TdsSession
    {
        private const byte Prelogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, Reply = 0x04;
        private readonly Stream _stream;
        private readonly int _spid;
        private readonly Catalog _catalog;
        private readonly ReportStore _store;
        private int _packetSize = 4096;
        private string _database = "master";

        public TdsSession(Stream stream, int spid, Catalog catalog, ReportStore store)
        {
            _stream = stream;
            _spid = spid;
            _catalog = catalog;
            _store = store;
        }

        public void Run()
        {
            byte type;
            byte[] payload;
            while (ReadMessage(out type, out payload))
            {
                var tokens = new TokenWriter();
                switch (type)
                {
                    case Prelogin:
                        Send(PreloginAnswer());
                        continue;
                    case Login7:
                        if (!Login(payload, tokens))
                        {
                            Send(tokens.ToArray());
                            return;
                        }
                        break;
                    case SqlBatch:
                        var start = SkipHeaders(payload);
                        Execute(tokens, false, () => _catalog.Execute(Encoding.Unicode.GetString(payload, start, payload.Length - start), new List<Parameter>()));
                        break;
                    case Rpc:
                        ExecuteRpc(payload, tokens);
                        break;
                    case Attention:
                        tokens.WriteDone(TokenWriter.Done, TokenWriter.DoneAttention, 0, 0);
                        break;
                    default:
                        // A message of any other type, such as a transaction manager request
                        // (0x0E), ends the session without an answer, whereas SQL Server handles
                        // it.
                        return;
                }
                Send(tokens.ToArray());
            }
        }

        private static int SkipHeaders(byte[] payload) => (int)BitConverter.ToUInt32(payload, 0);

        private void ExecuteRpc(byte[] payload, TokenWriter tokens)
        {
            var reader = new TdsReader(payload, SkipHeaders(payload));
            var nameLength = reader.U16();
            // Of the well-known procedure IDs only 10 (sp_executesql) is recognised; any other ID
            // gives the name "?", which the report store rejects with error 2812, whereas SQL
            // Server runs them all, such as sp_prepexec and sp_execute.
            var name = nameLength == 0xFFFF ? (reader.U16() == 10 ? "sp_executesql" : "?") : reader.Unicode(nameLength);
            // The option flags are read and ignored, so a request for no metadata still gets a
            // full COLMETADATA, unlike SQL Server.
            reader.U16();
            var executeSql = name == "sp_executesql";
            Execute(tokens, !executeSql, () =>
            {
                var parameters = new List<Parameter>();
                while (!reader.AtEnd && reader.Peek() != 0x80 && reader.Peek() != 0xFF)
                {
                    var parameterName = reader.Unicode(reader.U8());
                    // Only the default-value bit of the status byte is looked at; an output
                    // parameter is passed in like any other and no RETURNVALUE token comes back,
                    // unlike SQL Server.
                    var isDefault = (reader.U8() & 0x02) != 0;
                    var value = reader.Value();
                    if (!isDefault)
                        parameters.Add(new Parameter(parameterName, value));
                }
                // The second sp_executesql parameter, the declaration list, is skipped unread, so
                // the parameters are not checked against it as SQL Server does.
                return executeSql
                    ? _catalog.Execute(parameters[0].Value as string, parameters.Skip(2).ToList())
                    : _store.Execute(name, parameters);
            });
        }

        /// <summary>
        /// Writes each statement's rows and DONE; procedures end with RETURNSTATUS and DONEPROC.
        /// Failures become an ERROR token and a DONE with the error flag.
        /// </summary>
        private void Execute(TokenWriter tokens, bool procedure, Func<IList<Statement>> run)
        {
            IList<Statement> statements;
            try
            {
                statements = run();
            }
            catch (Exception exception)
            {
                tokens.WriteError((exception as TdsException)?.Number ?? 50000, 16, exception.Message);
                tokens.WriteDone(procedure ? TokenWriter.DoneProc : TokenWriter.Done, TokenWriter.DoneError, 0, 0);
                return;
            }

            for (var i = 0; i < statements.Count; i++)
            {
                var statement = statements[i];
                if (statement.Result != null)
                {
                    tokens.WriteColumnMetadata(statement.Result.Columns);
                    foreach (var row in statement.Result.Rows)
                        tokens.WriteRow(statement.Result.Columns, row);
                }
                var more = procedure || i < statements.Count - 1 ? TokenWriter.DoneMore : (ushort)0;
                tokens.WriteDone(procedure ? TokenWriter.DoneInProc : TokenWriter.Done, (ushort)(more | TokenWriter.DoneCount), statement.Command, statement.Count);
            }

            if (!procedure)
                return;
            tokens.WriteReturnStatus(0);
            tokens.WriteDone(TokenWriter.DoneProc, 0, 0, 0);
        }

        private static byte[] PreloginAnswer()
        {
            // Options VERSION, ENCRYPTION (2 = not supported), INSTOPT (0 = instance ok), MARS (0 = off).
            var data = new[] { new byte[] { 14, 0, 0x0C, 0x1C, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            var options = new byte[] { 0, 1, 2, 4 };
            var answer = new List<byte>();
            var offset = options.Length * 5 + 1;
            for (var i = 0; i < options.Length; i++)
            {
                answer.AddRange(new[] { options[i], (byte)(offset >> 8), (byte)offset, (byte)0, (byte)data[i].Length });
                offset += data[i].Length;
            }
            answer.Add(0xFF);
            foreach (var item in data)
                answer.AddRange(item);
            return answer.ToArray();
        }

        /// <summary>
        /// Accepts any login to a database of the catalog (master when none is named).
        /// </summary>
        private bool Login(byte[] payload, TokenWriter tokens)
        {
            var requestedSize = (int)BitConverter.ToUInt32(payload, 8);
            var database = new TdsReader(payload, BitConverter.ToUInt16(payload, 68)).Unicode(BitConverter.ToUInt16(payload, 70));
            if (database.Length > 0)
            {
                if (!_catalog.HasDatabase(database))
                {
                    tokens.WriteError(4060, 11, $"Cannot open database \"{database}\" requested by the login. The login failed.");
                    tokens.WriteDone(TokenWriter.Done, TokenWriter.DoneError, 0, 0);
                    return false;
                }
                _database = database;
            }

            tokens.WriteEnvChange(1, _database, "master");
            tokens.WriteEnvChange(7, TokenWriter.Collation);
            tokens.WriteLoginAck();
            var packetSize = Math.Max(512, Math.Min(32767, requestedSize));
            tokens.WriteEnvChange(4, packetSize.ToString(), _packetSize.ToString());
            tokens.WriteDone(TokenWriter.Done, 0, 0, 0);
            Send(tokens.ToArray());
            _packetSize = packetSize;
            tokens.Clear();
            return true;
        }

        private bool ReadMessage(out byte type, out byte[] payload)
        {
            type = 0;
            payload = null;
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!ReadExactly(header, header.Length))
                    return false;
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(body, body.Length))
                    return false;
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 0x01) == 0);
            payload = message.ToArray();
            return true;
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            var read = 0;
            while (read < count)
            {
                var n = _stream.Read(buffer, read, count - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }

        private void Send(byte[] data)
        {
            if (data.Length == 0)
                return;
            var chunk = _packetSize - 8;
            byte packetId = 1;
            for (var offset = 0; offset < data.Length; offset += chunk)
            {
                var length = Math.Min(chunk, data.Length - offset);
                var last = offset + length >= data.Length;
                var packet = new byte[length + 8];
                packet[0] = Reply;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[4] = (byte)(_spid >> 8);
                packet[5] = (byte)_spid;
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
            }
            _stream.Flush();
        }
    }
}
