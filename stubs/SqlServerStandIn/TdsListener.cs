// Stand-in for the SCCM site database server (SQL Server can't be had here): a TDS listener on
// 127.0.0.1 that answers PRELOGIN (no encryption), accepts a LOGIN7 with SQL authentication (login
// with Windows authentication is refused), reports the database of the login and its own version,
// and answers an SQL batch or sp_executesql call with the rows SiteDatabase gives for it, every other
// one with an empty result (DONE).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Runs one background thread that accepts connections and one thread per session, each reading
    /// whole messages and answering them in order by packet type; Stop closes the listener, waits
    /// for the accept thread and closes every client still open.
    /// </summary>
    public class TdsListener : IDisposable
    {
        private const byte PacketSqlBatch = 0x01;
        private const byte PacketRpc = 0x03;
        private const byte PacketReply = 0x04;
        private const byte PacketAttention = 0x06;
        private const byte PacketLogin7 = 0x10;
        private const byte PacketPreLogin = 0x12;

        private readonly int requestedPort;
        private readonly Version serverVersion;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private Thread acceptThread;

        /// <param name="port">Port on 127.0.0.1; 0 takes a free one (see Port after Start).</param>
        /// <param name="serverVersion">major.minor.build, e.g. 13.0.5026.</param>
        public TdsListener(int port, string serverVersion)
        {
            this.requestedPort = port;
            this.serverVersion = new Version(serverVersion);
        }

        public int Port { get; private set; }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(Accept) { IsBackground = true, Name = "TdsListener" };
            acceptThread.Start();
        }

        public void Stop()
        {
            if (listener == null)
                return;

            listener.Stop();
            acceptThread.Join();
            lock (clients)
            {
                foreach (var client in clients)
                    client.Close();
                clients.Clear();
            }
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                lock (clients)
                    clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true, Name = "TdsSession" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (var stream = client.GetStream())
                {
                    byte type;
                    byte status;
                    byte[] message;
                    while (ReadMessage(stream, out type, out status, out message))
                    {
                        switch (type)
                        {
                            case PacketPreLogin:
                                WriteMessage(stream, PreLoginResponse());
                                break;
                            case PacketLogin7:
                                WriteMessage(stream, LoginResponse(message));
                                break;
                            case PacketSqlBatch:
                            case PacketRpc:
                                var reply = new MemoryStream();
                                // Status 0x08/0x10: the client reset a pooled connection and waits for the acknowledgement.
                                if ((status & 0x18) != 0)
                                    WriteEnvChange(reply, 18, new byte[0], new byte[0]);
                                var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                                var result = SiteDatabase.Answer(ReadRequest(type, message, parameters), parameters);
                                if (result != null)
                                    WriteRows(reply, result);
                                WriteDone(reply, type == PacketRpc ? (byte)0xFE : (byte)0xFD, result == null ? (ushort)0 : (ushort)0x10, result == null ? 0 : result.Rows.Count);
                                WriteMessage(stream, reply.ToArray());
                                break;
                            case PacketAttention:
                                var attention = new MemoryStream();
                                WriteDone(attention, 0xFD, 0x0020);
                                WriteMessage(stream, attention.ToArray());
                                break;
                            default:
                                return;
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (clients)
                    clients.Remove(client);
                client.Close();
            }
        }

        /// <summary>
        /// Options VERSION, ENCRYPTION (not supported), INSTOPT (ok), THREADID, MARS (off).
        /// </summary>
        private byte[] PreLoginResponse()
        {
            var data = new List<byte[]>
            {
                new[] { (byte)serverVersion.Major, (byte)serverVersion.Minor, (byte)(serverVersion.Build >> 8), (byte)serverVersion.Build, (byte)0, (byte)0 },
                new byte[] { 2 },
                new byte[] { 0 },
                new byte[0],
                new byte[] { 0 },
            };
            var result = new MemoryStream();
            var offset = data.Count * 5 + 1;
            for (var option = 0; option < data.Count; option++)
            {
                result.WriteByte((byte)option);
                result.WriteByte((byte)(offset >> 8));
                result.WriteByte((byte)offset);
                result.WriteByte((byte)(data[option].Length >> 8));
                result.WriteByte((byte)data[option].Length);
                offset += data[option].Length;
            }
            result.WriteByte(0xFF);
            foreach (var item in data)
                result.Write(item, 0, item.Length);
            return result.ToArray();
        }

        private byte[] LoginResponse(byte[] login)
        {
            var result = new MemoryStream();
            // OptionFlags2 bit 0x80: Windows authentication, which the stand-in does not do.
            if ((login[25] & 0x80) != 0)
            {
                WriteError(result, 18456, "Login failed: only SQL Server authentication is supported.");
                WriteDone(result, 0xFD, 0x0002);
                return result.ToArray();
            }

            // Neither the user name nor the password is checked, and neither is whether the
            // database exists, so every SQL login succeeds. SQL Server fails a bad login with
            // error 18456 and refuses a database it cannot open.
            var database = ReadLoginString(login, 68);
            if (string.IsNullOrEmpty(database))
                database = "master";

            WriteEnvChange(result, 1, Unicode(database), Unicode("master"));
            // Collation Latin1_General_CI_AS (LCID 1033), used by the client for character parameters.
            WriteEnvChange(result, 7, new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[0]);

            var programName = Encoding.Unicode.GetBytes("SQL Server stand-in");
            var loginAck = new MemoryStream();
            loginAck.WriteByte(1);
            // TDS version 7.4 is always acknowledged, whatever version the client's LOGIN7 asks
            // for, while SQL Server answers with a version the client supports.
            loginAck.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }, 0, 4);
            loginAck.WriteByte((byte)(programName.Length / 2));
            loginAck.Write(programName, 0, programName.Length);
            loginAck.Write(new[] { (byte)serverVersion.Major, (byte)serverVersion.Minor, (byte)(serverVersion.Build >> 8), (byte)serverVersion.Build }, 0, 4);
            WriteToken(result, 0xAD, loginAck.ToArray());

            WriteDone(result, 0xFD, 0);
            return result.ToArray();
        }

        /// <summary>
        /// The SQL text of a batch, or of an RPC (sp_executesql) with its int and character parameters.
        /// </summary>
        private static string ReadRequest(byte type, byte[] message, IDictionary<string, object> parameters)
        {
            // ALL_HEADERS first, its length included.
            var position = BitConverter.ToInt32(message, 0);
            if (type == PacketSqlBatch)
                return Encoding.Unicode.GetString(message, position, message.Length - position);

            // The procedure name or ID and the option flags are skipped unread, so any RPC is
            // taken as sp_executesql with its first parameter as the SQL text. SQL Server runs the
            // procedure the request names.
            var procNameLength = BitConverter.ToUInt16(message, position);
            position += 2 + (procNameLength == 0xFFFF ? 2 : procNameLength * 2) + 2;
            string text = null;
            while (position < message.Length)
            {
                var name = Encoding.Unicode.GetString(message, position + 1, message[position] * 2).TrimStart('@');
                position += 1 + message[position] * 2 + 1;
                object value;
                var dataType = message[position++];
                if (dataType == 0x26)
                {
                    // INTN: maximum length, then length and value.
                    var length = message[position + 1];
                    value = length == 4 ? (object)BitConverter.ToInt32(message, position + 2) : null;
                    position += 2 + length;
                }
                else if (dataType == 0xE7 || dataType == 0xEF)
                {
                    // NVARCHAR/NCHAR: maximum length, collation, then the value (in chunks for nvarchar(max)).
                    var maxLength = BitConverter.ToUInt16(message, position);
                    position += 7;
                    var bytes = new MemoryStream();
                    if (maxLength == 0xFFFF)
                    {
                        var isNull = BitConverter.ToUInt64(message, position) == ulong.MaxValue;
                        position += 8;
                        for (var chunk = isNull ? 0 : BitConverter.ToInt32(message, position); chunk > 0; chunk = BitConverter.ToInt32(message, position))
                        {
                            bytes.Write(message, position + 4, chunk);
                            position += 4 + chunk;
                        }
                        position += isNull ? 0 : 4;
                        value = isNull ? null : Encoding.Unicode.GetString(bytes.ToArray());
                    }
                    else
                    {
                        var length = BitConverter.ToUInt16(message, position);
                        value = length == 0xFFFF ? null : Encoding.Unicode.GetString(message, position + 2, length);
                        position += 2 + (length == 0xFFFF ? 0 : length);
                    }
                }
                else
                {
                    // A parameter of any type other than INTN, NVARCHAR or NCHAR ends the reading,
                    // so it and every later parameter are dropped. SQL Server accepts every TDS
                    // type.
                    break;
                }

                if (text == null)
                    text = (string)value ?? string.Empty;
                else
                    parameters[name] = value;
            }
            return text ?? string.Empty;
        }

        /// <summary>
        /// COLMETADATA and ROW tokens: int columns as INTN, byte columns as INTN of one byte (tinyint), the
        /// others as NVARCHAR.
        /// </summary>
        private static void WriteRows(Stream stream, SiteDatabaseResult result)
        {
            var intSizes = result.Columns.Select((x, i) => result.Rows.Select(row => row[i] is int ? 4 : row[i] is byte ? 1 : 0).DefaultIfEmpty().Max()).ToArray();
            stream.WriteByte(0x81);
            stream.Write(BitConverter.GetBytes((ushort)result.Columns.Length), 0, 2);
            for (var i = 0; i < result.Columns.Length; i++)
            {
                stream.Write(new byte[] { 0, 0, 0, 0, 1, 0 }, 0, 6);
                var typeInfo = intSizes[i] > 0 ? new byte[] { 0x26, (byte)intSizes[i] } : new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 };
                stream.Write(typeInfo, 0, typeInfo.Length);
                var name = Unicode(result.Columns[i]);
                stream.Write(name, 0, name.Length);
            }
            foreach (var row in result.Rows)
            {
                stream.WriteByte(0xD1);
                for (var i = 0; i < row.Length; i++)
                {
                    var value = intSizes[i] > 0 ? (row[i] == null ? new byte[] { 0 } : new[] { (byte)intSizes[i] }.Concat(row[i] is byte ? new[] { (byte)row[i] } : BitConverter.GetBytes((int)row[i])).ToArray())
                        : row[i] == null ? new byte[] { 0xFF, 0xFF } : BitConverter.GetBytes((ushort)Encoding.Unicode.GetByteCount((string)row[i])).Concat(Encoding.Unicode.GetBytes((string)row[i])).ToArray();
                    stream.Write(value, 0, value.Length);
                }
            }
        }

        private static string ReadLoginString(byte[] login, int position)
        {
            var offset = BitConverter.ToUInt16(login, position);
            var length = BitConverter.ToUInt16(login, position + 2);
            return Encoding.Unicode.GetString(login, offset, length * 2);
        }

        /// <summary>
        /// A B_VARCHAR value: length in characters, then UTF-16.
        /// </summary>
        private static byte[] Unicode(string value)
        {
            var bytes = Encoding.Unicode.GetBytes(value);
            var result = new byte[bytes.Length + 1];
            result[0] = (byte)value.Length;
            Buffer.BlockCopy(bytes, 0, result, 1, bytes.Length);
            return result;
        }

        private static void WriteEnvChange(Stream stream, byte type, byte[] newValue, byte[] oldValue)
        {
            var body = new MemoryStream();
            body.WriteByte(type);
            if (type == 1)
            {
                body.Write(newValue, 0, newValue.Length);
                body.Write(oldValue, 0, oldValue.Length);
            }
            else
            {
                body.WriteByte((byte)newValue.Length);
                body.Write(newValue, 0, newValue.Length);
                body.WriteByte((byte)oldValue.Length);
                body.Write(oldValue, 0, oldValue.Length);
            }
            WriteToken(stream, 0xE3, body.ToArray());
        }

        private static void WriteError(Stream stream, int number, string message)
        {
            var body = new MemoryStream();
            body.Write(BitConverter.GetBytes(number), 0, 4);
            body.WriteByte(1);
            body.WriteByte(14);
            var text = Encoding.Unicode.GetBytes(message);
            body.Write(BitConverter.GetBytes((ushort)message.Length), 0, 2);
            body.Write(text, 0, text.Length);
            body.WriteByte(0);
            body.WriteByte(0);
            body.Write(BitConverter.GetBytes(1), 0, 4);
            WriteToken(stream, 0xAA, body.ToArray());
        }

        private static void WriteToken(Stream stream, byte token, byte[] body)
        {
            stream.WriteByte(token);
            stream.Write(BitConverter.GetBytes((ushort)body.Length), 0, 2);
            stream.Write(body, 0, body.Length);
        }

        private static void WriteDone(Stream stream, byte token, ushort status, long count = 0)
        {
            stream.WriteByte(token);
            stream.Write(BitConverter.GetBytes(status), 0, 2);
            stream.Write(new byte[2], 0, 2);
            stream.Write(BitConverter.GetBytes(count), 0, 8);
        }

        /// <summary>
        /// Reads packets up to the end of the message. False when the client closed the connection.
        /// </summary>
        private static bool ReadMessage(Stream stream, out byte type, out byte status, out byte[] message)
        {
            var result = new MemoryStream();
            type = 0;
            status = 0;
            while (true)
            {
                var header = new byte[8];
                if (!ReadExactly(stream, header))
                {
                    message = null;
                    return false;
                }
                if (result.Length == 0)
                {
                    type = header[0];
                    status = header[1];
                }
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(stream, body))
                {
                    message = null;
                    return false;
                }
                result.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                {
                    message = result.ToArray();
                    return true;
                }
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                    return false;
                read += count;
            }
            return true;
        }

        private static void WriteMessage(Stream stream, byte[] message)
        {
            // Replies always go out in packets of at most 4096 bytes, and no packet-size ENVCHANGE
            // is sent, whatever size the client's LOGIN7 asks for. SQL Server uses the requested
            // size and reports it.
            const int maxBody = 4096 - 8;
            var packetID = 1;
            var offset = 0;
            do
            {
                var length = Math.Min(maxBody, message.Length - offset);
                var last = offset + length >= message.Length;
                var header = new byte[] { PacketReply, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0x34, (byte)packetID++, 0 };
                stream.Write(header, 0, header.Length);
                stream.Write(message, offset, length);
                offset += length;
            } while (offset < message.Length);
            stream.Flush();
        }
    }
}
