// Stand-in for SQL Server: a small TDS listener on 127.0.0.1 that hands every request of the
// project's SqlClient calls on to MariaDB through MySqlConnector. It answers PRELOGIN (no
// encryption), accepts any LOGIN7, runs SQL batches, sp_executesql and stored-procedure RPCs, and
// translates the few T-SQL forms the project's SQL uses that MariaDB lacks.
// Usage: SqlServer <port> <MariaDB connection string>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;

class Program
{
    static void Main(string[] args)
    {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(client, args[1]).Run()) { IsBackground = true }.Start();
        }
    }
}

class TdsSession
{
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly NetworkStream stream;
    readonly string target;
    MySqlConnection db;

    public TdsSession(TcpClient client, string target)
    {
        stream = client.GetStream();
        this.target = target;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                int type;
                byte[] message = ReadMessage(out type);
                if (message == null) break;
                var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                int start = type == 0x01 || type == 0x03 ? SkipHeaders(message) : 0;
                switch (type)
                {
                    case 0x12: PreLogin(reply); break;
                    case 0x10: Login(reply); break;
                    case 0x01: Execute(reply, Encoding.Unicode.GetString(message, start, message.Length - start), new List<MySqlParameter>(), false); break;
                    case 0x03: Rpc(reply, new BinaryReader(new MemoryStream(message, start, message.Length - start), Encoding.Unicode)); break;
                    // An attention gets only a DONE with its attention bit set. Each request has
                    // already run to its end before the next message is read, so nothing is
                    // cancelled, whereas SQL Server stops the batch that is running.
                    case 0x06: Done(reply, 0xFD, 0x20, 0); break;
                    default: Done(reply, 0xFD, 0, 0); break;
                }
                Send(((MemoryStream)reply.BaseStream).ToArray());
            }
        }
        catch (Exception e)
        {
            if (!(e is IOException)) Console.Error.WriteLine(e);
        }
        finally
        {
            db?.Dispose();
            stream.Dispose();
        }
    }

    byte[] ReadMessage(out int type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadExactly(header)) return null;
            type = header[0];
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadExactly(body)) return null;
            message.Write(body);
            if ((header[1] & 0x01) != 0) return message.ToArray();
        }
    }

    bool ReadExactly(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
        return true;
    }

    void Send(byte[] data)
    {
        int offset = 0;
        byte packetId = 1;
        do
        {
            int size = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + size == data.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, packetId++, 0 });
            stream.Write(data, offset, size);
            offset += size;
        } while (offset < data.Length);
    }

    static int SkipHeaders(byte[] message)
    {
        return BitConverter.ToInt32(message, 0);
    }

    void PreLogin(BinaryWriter w)
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off), then the terminator.
        byte[][] options = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (byte[] option in options) w.Write(option);
    }

    void Login(BinaryWriter w)
    {
        db = new MySqlConnection(target);
        db.Open();
        new MySqlCommand("SET sql_mode = 'MSSQL'", db).ExecuteNonQuery();
        string name = "Microsoft SQL Server";
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
        w.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 });
        WriteBVarChar(w, name);
        w.Write(new byte[] { 11, 0, 0, 0 });
        EnvChange(w, 1, db.Database, "master");
        // The packet size is fixed at 4096 bytes and is reported as both the new and the old
        // value, whatever the client asked for in its LOGIN7.
        EnvChange(w, 4, PacketSize.ToString(), PacketSize.ToString());
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + 1 + Collation.Length + 1));
        w.Write(new byte[] { 7, (byte)Collation.Length });
        w.Write(Collation);
        w.Write((byte)0);
        Done(w, 0xFD, 0, 0);
    }

    static void EnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + 2 + (newValue.Length + oldValue.Length) * 2));
        w.Write(type);
        WriteBVarChar(w, newValue);
        WriteBVarChar(w, oldValue);
    }

    static void WriteBVarChar(BinaryWriter w, string value)
    {
        w.Write((byte)value.Length);
        w.Write(Encoding.Unicode.GetBytes(value));
    }

    static void Done(BinaryWriter w, byte token, ushort status, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(rows);
    }

    void Rpc(BinaryWriter w, BinaryReader r)
    {
        ushort nameLength = r.ReadUInt16();
        // Procedure 10 is sp_executesql: its statement and declarations come first.
        string procedure = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? null : "") : new string(r.ReadChars(nameLength));
        r.ReadUInt16();
        var values = new List<object>();
        var parameters = new List<MySqlParameter>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = new string(r.ReadChars(r.ReadByte()));
            r.ReadByte();
            object value = ReadValue(r);
            values.Add(value);
            if (name.Length > 0) parameters.Add(new MySqlParameter(name, value));
        }
        string sql = procedure == null ? (string)values[0]
            : "CALL " + procedure + "(" + string.Join(", ", parameters.ConvertAll(p => p.ParameterName)) + ")";
        if (Execute(w, sql, parameters, true))
        {
            // The return status is always 0 here, whereas SQL Server sends the value the procedure
            // returned.
            w.Write((byte)0x79);
            w.Write(0);
            Done(w, 0xFE, 0, 0);
        }
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: // INTN
            {
                r.ReadByte();
                int length = r.ReadByte();
                return length == 0 ? DBNull.Value : length == 8 ? r.ReadInt64() : length == 4 ? r.ReadInt32() : length == 2 ? r.ReadInt16() : (object)r.ReadByte();
            }
            case 0x6F: // DATETIMN
            {
                r.ReadByte();
                if (r.ReadByte() == 0) return DBNull.Value;
                int days = r.ReadInt32();
                return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(r.ReadUInt32() * 10.0 / 3);
            }
            case 0xE7: // NVARCHAR
            {
                r.ReadUInt16();
                r.ReadBytes(5);
                ushort length = r.ReadUInt16();
                return length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            default:
                // Parameters of any other TDS type raise this exception, which Run catches and
                // prints before closing the connection; SQL Server accepts many more parameter
                // types.
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
        }
    }

    // Translates the T-SQL forms that MariaDB lacks; sql_mode=MSSQL takes the [name] quoting.
    public static string Translate(string sql)
    {
        sql = Regex.Replace(sql, @"\bdbo\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        return Regex.Replace(sql, @"(?:'[^']*'|@\w+)(?:\s*\+\s*(?:'[^']*'|@\w+))+",
            m => m.Value.Contains('\'') ? "CONCAT(" + Regex.Replace(m.Value, @"\s*\+\s*", ", ") + ")" : m.Value);
    }

    // Runs each statement of the batch; returns false when MariaDB reported an error.
    bool Execute(BinaryWriter w, string sql, List<MySqlParameter> parameters, bool inProcedure)
    {
        string[] statements = Array.FindAll(Regex.Split(Translate(sql), @";(?=(?:[^']*'[^']*')*[^']*$)"), s => s.Trim().Length > 0);
        for (int i = 0; i < statements.Length; i++)
        {
            bool more = inProcedure || i < statements.Length - 1;
            byte token = inProcedure ? (byte)0xFF : (byte)0xFD;
            try
            {
                var command = new MySqlCommand(statements[i], db);
                foreach (MySqlParameter p in parameters) command.Parameters.Add(p.Clone());
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    bool result = false;
                    do
                    {
                        if (reader.FieldCount == 0) continue;
                        Done(w, token, (ushort)(0x10 | (more ? 1 : 0)), WriteResult(w, reader));
                        result = true;
                    } while (reader.NextResult());
                    if (!result)
                        Done(w, token, (ushort)(0x10 | (more ? 1 : 0)), Math.Max(reader.RecordsAffected, 0));
                }
            }
            catch (MySqlException e)
            {
                w.Write((byte)0xAA);
                string server = "SqlServer";
                w.Write((ushort)(4 + 1 + 1 + 2 + e.Message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
                // The error number is 50000 plus MariaDB's own error number, and the state and
                // severity are fixed at 1 and 16, unlike SQL Server, which reports its own numbers
                // and severities.
                w.Write(50000 + e.Number);
                w.Write(new byte[] { 1, 16 });
                w.Write((ushort)e.Message.Length);
                w.Write(Encoding.Unicode.GetBytes(e.Message));
                WriteBVarChar(w, server);
                w.Write((byte)0);
                w.Write(1);
                Done(w, 0xFD, 0x02, 0);
                return false;
            }
        }
        return true;
    }

    static long WriteResult(BinaryWriter w, MySqlDataReader reader)
    {
        w.Write((byte)0x81);
        w.Write((ushort)reader.FieldCount);
        var kinds = new char[reader.FieldCount];
        for (int i = 0; i < reader.FieldCount; i++)
        {
            w.Write(0);
            w.Write((ushort)0x0001);
            switch (Type.GetTypeCode(reader.GetFieldType(i)))
            {
                case TypeCode.Boolean: case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
                    kinds[i] = 'i'; w.Write(new byte[] { 0x26, 4 }); break;
                case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                    kinds[i] = 'l'; w.Write(new byte[] { 0x26, 8 }); break;
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    // Single, double and decimal columns all go out as 8-byte floats, so a decimal
                    // reaches the client as a double; SQL Server would send it as a decimal type.
                    kinds[i] = 'f'; w.Write(new byte[] { 0x6D, 8 }); break;
                case TypeCode.DateTime:
                    kinds[i] = 'd'; w.Write(new byte[] { 0x6F, 8 }); break;
                default:
                    kinds[i] = 's'; w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation); break;
            }
            WriteBVarChar(w, reader.GetName(i));
        }
        long rows = 0;
        for (; reader.Read(); rows++)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                object value = reader.GetValue(i);
                bool isNull = value is DBNull;
                switch (kinds[i])
                {
                    case 'i': w.Write((byte)(isNull ? 0 : 4)); if (!isNull) w.Write(Convert.ToInt32(value)); break;
                    case 'l': w.Write((byte)(isNull ? 0 : 8)); if (!isNull) w.Write(Convert.ToInt64(value)); break;
                    case 'f': w.Write((byte)(isNull ? 0 : 8)); if (!isNull) w.Write(Convert.ToDouble(value)); break;
                    case 'd':
                        w.Write((byte)(isNull ? 0 : 8));
                        if (isNull) break;
                        var time = (DateTime)value;
                        w.Write((int)(time.Date - new DateTime(1900, 1, 1)).TotalDays);
                        w.Write((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    default:
                        string text = isNull ? null : Convert.ToString(value);
                        // Text longer than 4000 characters is cut to 4000 here; SQL Server returns
                        // longer values in full.
                        if (text != null && text.Length > 4000) text = text.Substring(0, 4000);
                        w.Write(text == null ? (ushort)0xFFFF : (ushort)(text.Length * 2));
                        if (text != null) w.Write(Encoding.Unicode.GetBytes(text));
                        break;
                }
            }
        }
        return rows;
    }
}
