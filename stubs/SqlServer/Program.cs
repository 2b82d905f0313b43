// Stand-in for SQL Server, which can't be had on these machines: a small TDS 7.4 server on 127.0.0.1
// that takes the SqlClient login and each stored procedure call (RPC) of this project and hands the call
// on to MariaDB as CALL name(?, ...) through MySqlConnector, so that MariaDB does the real work.
// Only what this project's client sends is handled: PRELOGIN without encryption, LOGIN7, and RPC with
// NVarChar parameters; every result column goes back as NVarChar.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MySqlConnector;

namespace SqlServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Listens only on the loopback address, on the port given as the first argument or
            // 1433; SQL Server listens on whatever addresses and port it is configured for.
            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 1433);
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => new Session(client).Run());
            }
        }
    }

    public class Session
    {
        // SQL_Latin1_General_CP1_CI_AS: the client copies it into every NVarChar parameter.
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly TcpClient _client;
        readonly NetworkStream _stream;
        MySqlConnection _db;

        public Session(TcpClient client)
        {
            _client = client;
            _stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                for (byte[] message; (message = ReadMessage(out byte type)) != null; )
                {
                    // Any other message type, such as a SQL batch or an attention, gets no reply
                    // at all here, whereas SQL Server answers those too.
                    if (type == 0x12) Send(PreLogin());
                    else if (type == 0x10) Send(Login(message));
                    else if (type == 0x03) Send(Call(message));
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                _db?.Dispose();
                _client.Dispose();
            }
        }

        // A message is one or more packets: 8-byte header (type, status, big-endian length, spid, id, window).
        byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadAll(header)) return null;
                type = header[0];
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadAll(body)) return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return message.ToArray();
            }
        }

        bool ReadAll(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = _stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
            }
            return true;
        }

        void Send(byte[] reply)
        {
            // Replies are always cut into 4096-byte packets; SQL Server uses the packet size the
            // client asked for in LOGIN7.
            const int Size = 4096 - 8;
            byte id = 1;
            for (int at = 0; at == 0 || at < reply.Length; at += Size, id++)
            {
                int length = Math.Min(Size, reply.Length - at);
                bool last = at + length >= reply.Length;
                byte[] header = { 0x04, (byte)(last ? 0x01 : 0x00), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id, 0 };
                _stream.Write(header, 0, 8);
                _stream.Write(reply, at, length);
            }
        }

        static byte[] PreLogin()
        {
            // VERSION, ENCRYPTION = not supported, INSTOPT, THREADID (empty), MARS: option headers, then their data.
            byte[][] data = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            MemoryStream reply = new MemoryStream();
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                reply.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)data[i].Length }, 0, 5);
                offset += data[i].Length;
            }
            reply.WriteByte(0xFF);
            foreach (byte[] d in data) reply.Write(d, 0, d.Length);
            return reply.ToArray();
        }

        byte[] Login(byte[] login)
        {
            byte[] password = Field(login, 44).Select(b => (byte)(((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4) & 0xFF)).ToArray();
            string database = Encoding.Unicode.GetString(Field(login, 68));
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder
            {
                Server = "/run/mysqld/mysqld.sock",
                UserID = Encoding.Unicode.GetString(Field(login, 40)),
                Password = Encoding.Unicode.GetString(password),
                Database = database
            };
            MemoryStream reply = new MemoryStream();
            BinaryWriter w = new BinaryWriter(reply);
            try
            {
                _db = new MySqlConnection(builder.ConnectionString);
                _db.Open();
            }
            catch (MySqlException ex)
            {
                // Any failure to open the MariaDB connection is reported as a login failure, so
                // the client sees error 18456 even when the credentials are right and MariaDB
                // itself is down.
                Error(w, 18456, 14, "Login failed for user '" + builder.UserID + "'. " + ex.Message);
                Done(w, 0xFD, 0x02, 0);
                return reply.ToArray();
            }
            const string ServerName = "SqlServer";
            w.Write((byte)0xE3); w.Write((ushort)(3 + database.Length * 2)); w.Write((byte)1); BVarChar(w, database); w.Write((byte)0);
            w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
            w.Write((byte)0xAD); w.Write((ushort)(10 + ServerName.Length * 2)); w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(w, ServerName);
            w.Write(new byte[] { 11, 0, 0, 0 });
            Done(w, 0xFD, 0, 0);
            return reply.ToArray();
        }

        // LOGIN7 keeps each string as an offset and a length in characters at a fixed place.
        static byte[] Field(byte[] login, int at)
        {
            return login.Skip(BitConverter.ToUInt16(login, at)).Take(BitConverter.ToUInt16(login, at + 2) * 2).ToArray();
        }

        byte[] Call(byte[] rpc)
        {
            int pos = BitConverter.ToInt32(rpc, 0);
            int length = BitConverter.ToUInt16(rpc, pos);
            string procedure = Encoding.Unicode.GetString(rpc, pos + 2, length * 2);
            pos += 2 + length * 2 + 2;
            List<object> values = new List<object>();
            while (pos < rpc.Length)
            {
                pos += 1 + rpc[pos] * 2 + 1 + 1;
                int max = BitConverter.ToUInt16(rpc, pos);
                pos += 2 + 5;
                if (max == 0xFFFF)
                {
                    ulong total = BitConverter.ToUInt64(rpc, pos);
                    pos += 8;
                    if (total == ulong.MaxValue)
                    {
                        values.Add(DBNull.Value);
                        continue;
                    }
                    MemoryStream plp = new MemoryStream();
                    for (int chunk; (chunk = BitConverter.ToInt32(rpc, pos)) > 0; pos += 4 + chunk) plp.Write(rpc, pos + 4, chunk);
                    pos += 4;
                    values.Add(Encoding.Unicode.GetString(plp.ToArray()));
                }
                else
                {
                    int size = BitConverter.ToUInt16(rpc, pos);
                    pos += 2;
                    if (size == 0xFFFF)
                    {
                        values.Add(DBNull.Value);
                        continue;
                    }
                    values.Add(Encoding.Unicode.GetString(rpc, pos, size));
                    pos += size;
                }
            }

            MemoryStream reply = new MemoryStream();
            BinaryWriter w = new BinaryWriter(reply);
            try
            {
                MySqlCommand command = new MySqlCommand("CALL " + procedure + "(" + string.Join(", ", values.Select(v => "?")) + ")", _db);
                foreach (object value in values) command.Parameters.Add(new MySqlParameter { Value = value });
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0) continue;
                        w.Write((byte)0x81); w.Write((ushort)reader.FieldCount);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            w.Write(0u); w.Write((ushort)0x0001); w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation);
                            BVarChar(w, reader.GetName(i));
                        }
                        int rows = 0;
                        for (; reader.Read(); rows++)
                        {
                            w.Write((byte)0xD1);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                object value = reader.GetValue(i);
                                if (value is DBNull)
                                {
                                    w.Write((ushort)0xFFFF);
                                    continue;
                                }
                                byte[] text = Encoding.Unicode.GetBytes(value is DateTime date ? date.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value, CultureInfo.InvariantCulture));
                                w.Write((ushort)text.Length); w.Write(text);
                            }
                        }
                        Done(w, 0xFF, 0x10, rows);
                    } while (reader.NextResult());
                }
                w.Write((byte)0x79); w.Write(0);
                Done(w, 0xFE, 0, 0);
            }
            catch (MySqlException ex)
            {
                // Every MariaDB error comes back as number 50000 with severity 16 and MariaDB's
                // own message text, not as the number SQL Server would give for the same failure.
                Error(w, 50000, 16, ex.Message);
                Done(w, 0xFE, 0x02, 0);
            }
            return reply.ToArray();
        }

        static void BVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        static void Done(BinaryWriter w, byte token, ushort status, long rows)
        {
            w.Write(token); w.Write(status); w.Write((ushort)0); w.Write(rows);
        }

        static void Error(BinaryWriter w, int number, byte severity, string message)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter b = new BinaryWriter(body);
            b.Write(number); b.Write((byte)1); b.Write(severity);
            b.Write((ushort)message.Length); b.Write(Encoding.Unicode.GetBytes(message));
            BVarChar(b, ""); BVarChar(b, ""); b.Write(0);
            w.Write((byte)0xAA); w.Write((ushort)body.Length); w.Write(body.ToArray());
        }
    }
}
