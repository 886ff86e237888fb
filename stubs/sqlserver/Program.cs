// 替身（stand-in）：SQL Server 在此无法获得。
// 一个小型 TDS 服务器（默认 127.0.0.1:1433，参数：[地址] [端口]），每个客户端连接一个线程；
// 以 LOGIN7 中的用户、密码、数据库打开 PostgreSQL（127.0.0.1:5432）连接，
// 把 SQL 批处理与 sp_executesql 的 @stmt 原样交给 PostgreSQL，再把结果以 TDS 返回。
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Npgsql;

static class TdsServer
{
    static void Main(string[] args)
    {
        IPAddress address = IPAddress.Parse(args.Length > 0 ? args[0] : "127.0.0.1");
        int port = args.Length > 1 ? int.Parse(args[1]) : 1433;
        TcpListener listener = new TcpListener(address, port);
        listener.Start();
        Console.WriteLine("TDS stand-in listening on " + address + ":" + port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        NpgsqlConnection pg = null;
        try
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                byte type;
                // Only PRELOGIN, LOGIN7, SQL batch and RPC messages are acted on; any other type,
                // such as an attention, gets an empty response here, whereas SQL Server handles
                // it.
                while (ReadMessage(stream, out type) is byte[] msg)
                {
                    TokenWriter reply = new TokenWriter();
                    if (type == 0x12)
                    {
                        // PRELOGIN：VERSION + ENCRYPTION = 不支持
                        reply.Bytes(0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF,
                            0x0C, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02);
                    }
                    else if (type == 0x10)
                    {
                        pg = Login(msg, reply);
                        if (pg == null)
                        {
                            Send(stream, 0x04, reply.ToArray());
                            return;
                        }
                    }
                    else if (type == 0x01)
                    {
                        int skip = BitConverter.ToInt32(msg, 0);
                        // The T-SQL text goes to PostgreSQL unchanged, so syntax that PostgreSQL
                        // does not accept fails here though SQL Server would run it.
                        Execute(pg, Encoding.Unicode.GetString(msg, skip, msg.Length - skip), reply);
                    }
                    else if (type == 0x03)
                    {
                        Execute(pg, ReadRpcStatement(msg), reply);
                    }
                    Send(stream, 0x04, reply.ToArray());
                }
            }
        }
        catch (IOException)
        {
        }
        finally
        {
            pg?.Dispose();
        }
    }

    // 读取一个完整请求（可能跨多个包），返回去掉包头的内容；连接关闭时返回 null
    static byte[] ReadMessage(Stream stream, out byte type)
    {
        MemoryStream body = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadExactly(stream, header, 8))
                return null;
            type = header[0];
            int length = (header[2] << 8) | header[3];
            byte[] data = new byte[length - 8];
            if (!ReadExactly(stream, data, data.Length))
                return null;
            body.Write(data, 0, data.Length);
            if ((header[1] & 0x01) != 0)
                return body.ToArray();
        }
    }

    static bool ReadExactly(Stream stream, byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n <= 0) return false;
            read += n;
        }
        return true;
    }

    static void Send(Stream stream, byte type, byte[] data)
    {
        const int size = 4096;
        int offset = 0;
        byte id = 1;
        do
        {
            int chunk = Math.Min(size - 8, data.Length - offset);
            bool last = offset + chunk >= data.Length;
            byte[] packet = new byte[chunk + 8];
            packet[0] = type;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[6] = id++;
            Array.Copy(data, offset, packet, 8, chunk);
            stream.Write(packet, 0, packet.Length);
            offset += chunk;
        } while (offset < data.Length);
        stream.Flush();
    }

    static NpgsqlConnection Login(byte[] msg, TokenWriter reply)
    {
        string user = LoginString(msg, 40, false);
        string password = LoginString(msg, 44, true);
        string database = LoginString(msg, 68, false);
        NpgsqlConnection pg = new NpgsqlConnection(new NpgsqlConnectionStringBuilder
        {
            Host = "127.0.0.1",
            Port = 5432,
            Username = user,
            Password = password,
            Database = database,
            Pooling = false
        }.ConnectionString);
        try
        {
            // Credentials are checked only by PostgreSQL, and any failure to open, whatever its
            // cause, is reported as number 18456 before the connection is closed.
            pg.Open();
        }
        catch (Exception e)
        {
            pg.Dispose();
            reply.Error(18456, Message(e));
            reply.Done(0x02, 0);
            return null;
        }
        // ENVCHANGE 7：SQL 排序规则（Chinese_PRC_CI_AS）
        reply.Bytes(0xE3, 0x08, 0x00, 0x07, 0x05, 0x04, 0x08, 0xD0, 0x00, 0x00, 0x00);
        // LOGINACK
        string program = "Microsoft SQL Server";
        reply.Byte(0xAD);
        reply.UShort(1 + 4 + 1 + program.Length * 2 + 4);
        reply.Bytes(0x01, 0x74, 0x00, 0x00, 0x04);
        reply.BVarChar(program);
        reply.Bytes(0x0C, 0x00, 0x07, 0xD0);
        reply.Done(0x00, 0);
        return pg;
    }

    // LOGIN7 中 offset/length 对所指的 UCS-2 字符串；密码需先异或 0xA5 再交换高低半字节
    static string LoginString(byte[] msg, int at, bool password)
    {
        int offset = BitConverter.ToUInt16(msg, at);
        int length = BitConverter.ToUInt16(msg, at + 2) * 2;
        byte[] data = new byte[length];
        Array.Copy(msg, offset, data, 0, length);
        if (password)
        {
            for (int i = 0; i < length; i++)
            {
                int b = data[i] ^ 0xA5;
                data[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
        }
        return Encoding.Unicode.GetString(data);
    }

    // sp_executesql 的第一个参数 @stmt（NVARCHAR，或超过 4000 字符时的 NTEXT）
    static string ReadRpcStatement(byte[] msg)
    {
        int p = BitConverter.ToInt32(msg, 0);
        int nameLength = BitConverter.ToUInt16(msg, p);
        // The procedure name or id is skipped without checking, so any RPC runs as if it were
        // sp_executesql; later parameters are never read, so placeholders such as @p0 stay
        // unbound, unlike SQL Server.
        p += nameLength == 0xFFFF ? 4 : 2 + nameLength * 2;
        p += 2;                      // 选项标志
        p += 1 + msg[p] * 2;         // 参数名
        p += 1;                      // 状态
        byte tdsType = msg[p++];
        if (tdsType == 0x63)
        {
            p += 4 + 5;
            int length = BitConverter.ToInt32(msg, p);
            return Encoding.Unicode.GetString(msg, p + 4, length);
        }
        int maxLength = BitConverter.ToUInt16(msg, p);
        p += 2 + 5;
        if (maxLength != 0xFFFF)
            return Encoding.Unicode.GetString(msg, p + 2, BitConverter.ToUInt16(msg, p));
        // PLP：8 字节总长，随后各块（4 字节长度），以长度 0 结束
        p += 8;
        MemoryStream text = new MemoryStream();
        for (int chunk = BitConverter.ToInt32(msg, p); chunk != 0; chunk = BitConverter.ToInt32(msg, p))
        {
            text.Write(msg, p + 4, chunk);
            p += 4 + chunk;
        }
        return Encoding.Unicode.GetString(text.ToArray());
    }

    static void Execute(NpgsqlConnection pg, string sql, TokenWriter reply)
    {
        try
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, pg))
            using (NpgsqlDataReader reader = cmd.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount > 0)
                        WriteResult(reader, reply);
                    else
                        reply.Done(0x01 | 0x10, Math.Max(reader.RecordsAffected, 0));
                } while (reader.NextResult());
            }
            reply.Done(0x00, 0);
        }
        catch (Exception e)
        {
            // Every execution error is reported as number 50000 with PostgreSQL's message text,
            // not with SQL Server's own error numbers.
            reply.Error(50000, Message(e));
            reply.Done(0x02, 0);
        }
    }

    static string Message(Exception e)
    {
        return e is PostgresException pe ? pe.MessageText : e.Message;
    }

    static void WriteResult(NpgsqlDataReader reader, TokenWriter reply)
    {
        int count = reader.FieldCount;
        char[] kinds = new char[count];
        reply.Byte(0x81);
        reply.UShort(count);
        for (int i = 0; i < count; i++)
        {
            Type t = reader.GetFieldType(i);
            reply.Bytes(0, 0, 0, 0, 0x01, 0x00);
            // Column types are cut down to integer, bigint, float, datetime and Unicode text.
            // Decimal values lose exact precision as float, and booleans, binary and other types
            // are sent as text, where SQL Server keeps bit, decimal and binary types.
            if (t == typeof(short) || t == typeof(int)) { kinds[i] = 'i'; reply.Bytes(0x26, 0x04); }
            else if (t == typeof(long)) { kinds[i] = 'l'; reply.Bytes(0x26, 0x08); }
            else if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) { kinds[i] = 'f'; reply.Bytes(0x6D, 0x08); }
            else if (t == typeof(DateTime)) { kinds[i] = 'd'; reply.Bytes(0x6F, 0x08); }
            else { kinds[i] = 's'; reply.Bytes(0xE7, 0x40, 0x1F, 0x04, 0x08, 0xD0, 0x00, 0x00); }
            reply.BVarChar(reader.GetName(i));
        }
        long rows = 0;
        while (reader.Read())
        {
            reply.Byte(0xD1);
            for (int i = 0; i < count; i++)
            {
                if (reader.IsDBNull(i))
                {
                    if (kinds[i] == 's') reply.UShort(0xFFFF); else reply.Byte(0);
                    continue;
                }
                switch (kinds[i])
                {
                    case 'i': reply.Byte(4); reply.Raw(BitConverter.GetBytes(Convert.ToInt32(reader.GetValue(i)))); break;
                    case 'l': reply.Byte(8); reply.Raw(BitConverter.GetBytes(reader.GetInt64(i))); break;
                    case 'f': reply.Byte(8); reply.Raw(BitConverter.GetBytes(Convert.ToDouble(reader.GetValue(i)))); break;
                    case 'd':
                        DateTime d = reader.GetDateTime(i);
                        reply.Byte(8);
                        reply.Raw(BitConverter.GetBytes((int)(d.Date - new DateTime(1900, 1, 1)).TotalDays));
                        reply.Raw(BitConverter.GetBytes((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)));
                        break;
                    default:
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i)));
                        reply.UShort(text.Length);
                        reply.Raw(text);
                        break;
                }
            }
            rows++;
        }
        reply.Done(0x01 | 0x10, rows);
    }

    class TokenWriter
    {
        private readonly MemoryStream _data = new MemoryStream();
        public void Byte(int b) { _data.WriteByte((byte)b); }
        public void Bytes(params int[] bytes) { foreach (int b in bytes) Byte(b); }
        public void Raw(byte[] bytes) { _data.Write(bytes, 0, bytes.Length); }
        public void UShort(int v) { Raw(BitConverter.GetBytes((ushort)v)); }
        public void BVarChar(string s) { Byte(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        public byte[] ToArray() { return _data.ToArray(); }

        public void Done(int status, long rowCount)
        {
            Byte(0xFD);
            UShort(status);
            UShort(0);
            Raw(BitConverter.GetBytes(rowCount));
        }

        public void Error(int number, string message)
        {
            string server = "sqlserver-stand-in";
            Byte(0xAA);
            UShort(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            Raw(BitConverter.GetBytes(number));
            Bytes(1, 16);
            UShort(message.Length);
            Raw(Encoding.Unicode.GetBytes(message));
            BVarChar(server);
            Byte(0);
            Raw(BitConverter.GetBytes(0));
        }
    }
}
