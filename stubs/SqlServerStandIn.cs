// A stand-in for SQL Server, for running and testing the service on a machine without one.
// It speaks as much TDS on loopback as System.Data.SqlClient needs to call stored procedures,
// and holds the BILET procedures that the service calls, working on tables kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// A parameter, or a field of a row: its name as it came, its TDS type info and its value
    /// </summary>
    public class Field
    {
        public string Name;
        public byte[] Type;
        public object Value;
        public bool Output;
    }

    public class SqlServerStandIn
    {
        static readonly byte[] IntType = { 0x26, 4 };
        static readonly Encoding Turkish = Encoding.GetEncoding(1254);
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);

        public readonly List<Dictionary<string, Field>> Tickets = new List<Dictionary<string, Field>>();
        public readonly List<Dictionary<string, Field>> Flights = new List<Dictionary<string, Field>>();
        public readonly List<Dictionary<string, Field>> Refunds = new List<Dictionary<string, Field>>();
        public readonly List<Dictionary<string, Field>> Log = new List<Dictionary<string, Field>>();
        public readonly List<Dictionary<string, Field>> Rates = new List<Dictionary<string, Field>>();

        public void Start(int port)
        {
            Listen(port, Serve);
        }

        // Listens on 127.0.0.1 and serves each connection on its own thread
        public static void Listen(int port, Action<TcpClient> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();

            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message;

                    while ((message = Read(stream, out type)) != null)
                    {
                        // Only prelogin, login and RPC messages are answered in this stub. Any
                        // other message type, such as a plain SQL batch, ends the connection,
                        // whereas SQL Server runs batches.
                        if (type == 0x12)
                            Send(stream, PreLogin());
                        else if (type == 0x10)
                            Send(stream, Login());
                        else if (type == 0x03)
                            Send(stream, Rpc(message));
                        else
                            return;
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        // Joins the packets of one message; null when the client has gone
        private static byte[] Read(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];

            type = 0;

            do
            {
                if (!Fill(stream, header))
                    return null;

                type = header[0];
                byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];

                if (!Fill(stream, payload))
                    return null;

                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);

            return message.ToArray();
        }

        private static bool Fill(Stream stream, byte[] buffer)
        {
            for (int got = 0, n; got < buffer.Length; got += n)
            {
                if ((n = stream.Read(buffer, got, buffer.Length - got)) == 0)
                    return false;
            }

            return true;
        }

        private static void Send(Stream stream, byte[] answer)
        {
            byte id = 1;

            for (int pos = 0; pos < answer.Length; id++)
            {
                int n = Math.Min(4096 - 8, answer.Length - pos);
                byte[] packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(pos + n == answer.Length ? 0x01 : 0x00);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = id;
                Buffer.BlockCopy(answer, pos, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                pos += n;
            }
        }

        private static byte[] PreLogin()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then their data
            return new byte[]
            {
                0x00, 0, 26, 0, 6,
                0x01, 0, 32, 0, 1,
                0x02, 0, 33, 0, 1,
                0x03, 0, 34, 0, 0,
                0x04, 0, 34, 0, 1,
                0xFF,
                15, 0, 0x07, 0xD0, 0, 0,
                0x02,
                0x00,
                0x00
            };
        }

        private static byte[] Login()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);

            // SQL collation: Turkish (LCID 0x041F, code page 1254)
            w.Write((byte)0xE3);
            w.Write((ushort)8);
            w.Write(new byte[] { 7, 5, 0x1F, 0x04, 0, 0, 0, 0 });

            w.Write((byte)0xE3);
            w.Write((ushort)19);
            w.Write((byte)4);
            VarChar(w, "4096");
            VarChar(w, "4096");

            byte[] program = Encoding.Unicode.GetBytes("BILET");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + program.Length + 4));
            w.Write(new byte[] { 1, 0x74, 0, 0, 0x04 });
            w.Write((byte)(program.Length / 2));
            w.Write(program);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });

            Done(w, 0xFD, 0, 0);

            return ms.ToArray();
        }

        private byte[] Rpc(byte[] msg)
        {
            int pos = BitConverter.ToInt32(msg, 0);
            int length = BitConverter.ToUInt16(msg, pos);
            string proc = Encoding.Unicode.GetString(msg, pos + 2, length * 2);
            pos += 2 + length * 2 + 2;

            List<Field> parameters = new List<Field>();

            while (pos < msg.Length)
            {
                Field p = new Field();
                p.Name = Encoding.Unicode.GetString(msg, pos + 1, msg[pos] * 2);
                pos += 1 + msg[pos] * 2;
                p.Output = (msg[pos++] & 0x01) != 0;

                bool text = IsText(msg[pos]);
                p.Type = msg.Skip(pos).Take(text ? 8 : 2).ToArray();
                pos += p.Type.Length;

                int valueLength = text ? BitConverter.ToUInt16(msg, pos) : msg[pos];
                pos += text ? 2 : 1;

                if (text ? valueLength == 0xFFFF : valueLength == 0)
                    valueLength = 0;
                else
                    p.Value = Decode(p.Type, msg, pos, valueLength);

                pos += valueLength;
                parameters.Add(p);
            }

            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            List<Field> outputs = parameters.Where(p => p.Output).ToList();

            try
            {
                lock (Tickets)
                {
                    List<Dictionary<string, Field>> rows = Call(proc, parameters.Where(p => !p.Output).ToDictionary(p => Key(p.Name)), outputs.ToDictionary(p => Key(p.Name)));

                    if (rows != null)
                        ResultSet(w, Tickets, rows);
                }
            }
            catch (MissingMethodException)
            {
                Console.WriteLine(proc + ": not found");
                byte[] text = Encoding.Unicode.GetBytes("Could not find stored procedure '" + proc + "'.");
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4));
                w.Write(2812);
                w.Write((byte)62);
                w.Write((byte)16);
                w.Write((ushort)(text.Length / 2));
                w.Write(text);
                w.Write((ushort)0);
                w.Write(0);
                Done(w, 0xFE, 0x0002, 0);

                return ms.ToArray();
            }

            foreach (Field p in outputs)
            {
                w.Write((byte)0xAC);
                w.Write((ushort)parameters.IndexOf(p));
                VarChar(w, p.Name);
                w.Write((byte)0x01);
                w.Write(0);
                w.Write((ushort)0);
                w.Write(p.Type);
                w.Write(Encode(p.Type, p.Value));
            }

            w.Write((byte)0x79);
            w.Write(0);
            Done(w, 0xFE, 0, 0);

            Console.WriteLine(proc + string.Concat(outputs.Select(p => " " + p.Name + "=" + Text(p.Value))));

            return ms.ToArray();
        }

        // A result set of the rows, with a column for each field that the table holds
        private static void ResultSet(BinaryWriter w, List<Dictionary<string, Field>> table, List<Dictionary<string, Field>> rows)
        {
            Dictionary<string, Field> columns = new Dictionary<string, Field>();

            foreach (KeyValuePair<string, Field> f in table.SelectMany(r => r))
            {
                if (!columns.ContainsKey(f.Key))
                    columns[f.Key] = f.Value;
            }

            w.Write((byte)0x81);
            w.Write((ushort)columns.Count);

            foreach (Field c in columns.Values)
            {
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write(c.Type);
                VarChar(w, c.Name.TrimStart('@').Trim());
            }

            foreach (Dictionary<string, Field> row in rows)
            {
                w.Write((byte)0xD1);

                foreach (KeyValuePair<string, Field> c in columns)
                {
                    Field f;
                    w.Write(Encode(c.Value.Type, row.TryGetValue(c.Key, out f) ? f.Value : null));
                }
            }

            Done(w, 0xFF, 0x0010, rows.Count);
        }

        private static void Done(BinaryWriter w, byte token, ushort status, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }

        private static void VarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        private static object Decode(byte[] type, byte[] b, int pos, int length)
        {
            switch (type[0])
            {
                case 0xE7:
                    return Encoding.Unicode.GetString(b, pos, length);
                case 0xA7:
                    return Turkish.GetString(b, pos, length);
                case 0x6D:
                    return BitConverter.ToDouble(b, pos);
                case 0x6E:
                    return ((long)BitConverter.ToInt32(b, pos) << 32 | BitConverter.ToUInt32(b, pos + 4)) / 10000m;
                case 0x6F:
                    return Epoch.AddDays(BitConverter.ToInt32(b, pos)).AddMilliseconds(BitConverter.ToUInt32(b, pos + 4) * 10 / 3.0);
                default:
                    return length == 4 ? (object)BitConverter.ToInt32(b, pos) : BitConverter.ToInt64(b, pos);
            }
        }

        private static byte[] Encode(byte[] type, object value)
        {
            if (value == null)
                return IsText(type[0]) ? new byte[] { 0xFF, 0xFF } : new byte[] { 0 };

            byte[] b;

            switch (type[0])
            {
                case 0xE7:
                case 0xA7:
                    b = (type[0] == 0xE7 ? Encoding.Unicode : Turkish).GetBytes(Text(value));
                    return BitConverter.GetBytes((ushort)b.Length).Concat(b).ToArray();
                case 0x6D:
                    b = BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case 0x6E:
                    long money = (long)Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture) * 10000m);
                    b = BitConverter.GetBytes((int)(money >> 32)).Concat(BitConverter.GetBytes((uint)money)).ToArray();
                    break;
                case 0x6F:
                    DateTime d = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    b = BitConverter.GetBytes((d.Date - Epoch).Days)
                        .Concat(BitConverter.GetBytes((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3))).ToArray();
                    break;
                default:
                    b = BitConverter.GetBytes(Convert.ToInt64(value, CultureInfo.InvariantCulture)).Take(type[1]).ToArray();
                    break;
            }

            return new[] { (byte)b.Length }.Concat(b).ToArray();
        }

        // NVarChar and VarChar: a USHORT length and a collation in the type info, a USHORT length before the value
        private static bool IsText(byte type)
        {
            return type == 0xE7 || type == 0xA7;
        }

        private static string Text(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString("s") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // Parameter names match without regard to case, '@', '_' and trailing spaces
        private static string Key(string name)
        {
            return name.Replace("@", "").Replace("_", "").Trim().ToLowerInvariant();
        }

        // Whether the row holds the input's values of these keys, compared by their text
        private static bool Same(Dictionary<string, Field> row, Dictionary<string, Field> input, params string[] keys)
        {
            Field f;
            return keys.All(k => row.TryGetValue(k, out f) && input.ContainsKey(k) && Text(f.Value) == Text(input[k].Value));
        }

        // Writes the input parameters into the row; a field it has keeps its type
        private static Dictionary<string, Field> Write(Dictionary<string, Field> row, Dictionary<string, Field> input)
        {
            foreach (KeyValuePair<string, Field> p in input)
            {
                if (row.ContainsKey(p.Key))
                    row[p.Key].Value = p.Value.Value;
                else
                    row[p.Key] = new Field { Name = p.Value.Name, Type = p.Value.Type, Value = p.Value.Value };
            }

            return row;
        }

        private static void Set(Dictionary<string, Field> outputs, string key, object value)
        {
            if (outputs.ContainsKey(key))
                outputs[key].Value = value;
        }

        /// <summary>
        /// Each procedure in this stub accepts any set of parameter names and reads only the keys
        /// it uses. SQL Server instead rejects a call that passes a parameter the procedure does
        /// not declare.
        /// </summary>
        private List<Dictionary<string, Field>> Call(string proc, Dictionary<string, Field> input, Dictionary<string, Field> outputs)
        {
            Dictionary<string, Field> ticket = Tickets.Find(t => Same(t, input, "companycode", "ticketnumber"));
            int found = ticket == null ? 0 : 1;

            switch (proc.ToLowerInvariant())
            {
                case "sp_ticket_import":
                    if (ticket == null)
                        Tickets.Add(Write(new Dictionary<string, Field>(), input));

                    Set(outputs, "return", 1 - found);
                    break;

                case "sp_ticket_update":
                case "sp_ticket_update_spec":
                case "sp_ticket_update_mini":
                case "sp_ticket_update_open":
                case "sp_void_import":
                    if (ticket != null)
                        Write(ticket, input);

                    Set(outputs, "return", found);
                    break;

                case "sp_ticket_delete":
                    Tickets.Remove(ticket);
                    Flights.RemoveAll(f => Same(f, input, "companycode", "ticketnumber"));
                    Set(outputs, "return", found);
                    break;

                case "sp_flightimport":
                    if (ticket != null)
                    {
                        Flights.RemoveAll(f => Same(f, input, "companycode", "ticketnumber", "number"));
                        Flights.Add(Write(new Dictionary<string, Field>(), input));
                    }

                    Set(outputs, "return", found);
                    break;

                case "sp_ticketupdate_control":
                    return Tickets.FindAll(t => Same(t, input, "companycode") && t.ContainsKey("salesdate")
                        && (DateTime)t["salesdate"].Value >= (DateTime)input["startdate"].Value
                        && (DateTime)t["salesdate"].Value <= (DateTime)input["enddate"].Value);

                case "sp_refund_import":
                    int number = 0;

                    if (ticket != null)
                    {
                        number = Refunds.Where(r => Same(r, input, "companycode", "ticketnumber"))
                            .Select(r => Convert.ToInt32(r["recordnumber"].Value)).DefaultIfEmpty(0).Max() + 1;
                        Dictionary<string, Field> refund = Write(new Dictionary<string, Field>(), input);
                        refund["recordnumber"] = new Field { Name = "recordnumber", Type = IntType, Value = number };
                        Refunds.Add(refund);
                    }

                    Set(outputs, "return", found);
                    Set(outputs, "recordnumber", number);
                    break;

                case "sp_refund_update":
                case "sp_refund_serviceprice_update":
                    Dictionary<string, Field> exrefund = Refunds.Find(r => Same(r, input, "companycode", "ticketnumber")
                        && Text(r["recordnumber"].Value) == Text(input["exrecordnumber"].Value));

                    if (exrefund != null)
                        Write(exrefund, input);

                    Set(outputs, "return", exrefund == null ? 0 : 1);
                    Set(outputs, "recordnumber", exrefund == null ? 0 : exrefund["recordnumber"].Value);
                    break;

                case "sp_refund_delete":
                    Set(outputs, "return", Refunds.RemoveAll(r => Same(r, input, "companycode", "ticketnumber", "recordnumber")));
                    break;

                case "sp_log_ticket_import":
                    Log.Add(Write(new Dictionary<string, Field>(), input));
                    break;

                case "sp_getcarikur":
                    Dictionary<string, Field> rate = Rate(input);
                    Set(outputs, "tutar", rate == null ? null : rate["tutar"].Value);
                    break;

                case "sp_setcarikur":
                    Rates.Remove(Rate(input));
                    Rates.Add(Write(new Dictionary<string, Field>(), input));
                    break;

                default:
                    throw new MissingMethodException(proc);
            }

            return null;
        }

        // The rate of the day of @Tarih for the currency @ParaBirimi
        private Dictionary<string, Field> Rate(Dictionary<string, Field> input)
        {
            return Rates.Find(r => Same(r, input, "parabirimi") && ((DateTime)r["tarih"].Value).Date == ((DateTime)input["tarih"].Value).Date);
        }
    }
}
