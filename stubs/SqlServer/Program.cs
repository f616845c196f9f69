// Stands in for SQL Server, which can't be had on these machines. It speaks the part of TDS that the
// application's SqlClient uses (PRELOGIN, LOGIN7, RPC) on 127.0.0.1, accepts the one SQL login given to it
// and refuses any other, and runs the procedure CrudOperationUsers as src/App_Data/CrudOperationUsers.sql
// defines it, on a Users table held in memory.
// Usage: SqlServer port login password
using System.Net;
using System.Net.Sockets;
using System.Text;

string[] columns = ["Userid", "Name", "Email", "MobileNo", "RoleType", "Status"];
byte[] collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
// Rows live only in this process and are lost when it stops, unlike a SQL Server table.
var users = new SortedDictionary<int, object?[]>();

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on {listener.LocalEndpoint}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

void Serve(TcpClient client)
{
    using var stream = client.GetStream();
    try
    {
        while (true)
        {
            var (type, message) = Receive(stream);
            var reply = new BinaryWriter(new MemoryStream());
            // Any packet type other than these three, a plain SQL batch for one, ends the
            // connection here, where SQL Server would run the batch or send back an error.
            if (type == 0x12)
                reply.Write([0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02]);
            else if (type == 0x10)
                Login(message, reply);
            else if (type == 0x03)
                Rpc(new BinaryReader(new MemoryStream(message)), reply);
            else
                throw new NotSupportedException($"TDS packet type {type}");
            Send(stream, ((MemoryStream)reply.BaseStream).ToArray());
        }
    }
    catch (EndOfStreamException)
    {
    }
    catch (Exception e)
    {
        Console.WriteLine(e.Message);
    }
}

(byte, byte[]) Receive(Stream stream)
{
    var message = new MemoryStream();
    var header = new byte[8];
    do
    {
        stream.ReadExactly(header);
        var body = new byte[(header[2] << 8 | header[3]) - 8];
        stream.ReadExactly(body);
        message.Write(body);
    } while ((header[1] & 1) == 0);
    return (header[0], message.ToArray());
}

void Send(Stream stream, byte[] data)
{
    for (int i = 0; i < data.Length; i += 4088)
    {
        int n = Math.Min(4088, data.Length - i);
        stream.Write([0x04, (byte)(i + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0]);
        stream.Write(data, i, n);
    }
}

void Login(byte[] message, BinaryWriter w)
{
    // LOGIN7 gives each field's offset and length in characters; the password's bytes are XORed with 0xA5 after a nibble swap.
    byte[] Field(int at) => message.AsSpan(BitConverter.ToUInt16(message, at), BitConverter.ToUInt16(message, at + 2) * 2).ToArray();
    var user = Encoding.Unicode.GetString(Field(40));
    var password = Encoding.Unicode.GetString(Field(44).Select(b => (byte)((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4)).ToArray());
    if (!user.Equals(args[1], StringComparison.OrdinalIgnoreCase) || password != args[2])
    {
        Token(w, 0xAA, t =>
        {
            t.Write(18456);
            t.Write([1, 14]);
            var text = Encoding.Unicode.GetBytes($"Login failed for user '{user}'.");
            t.Write((ushort)(text.Length / 2));
            t.Write(text);
            BVarChar(t, "SQL Server stand-in");
            BVarChar(t, "");
            t.Write(1);
        });
        Done(w, 0xFD, 2, 0);
        return;
    }
    Token(w, 0xAD, t => { t.Write((byte)1); t.Write([0x74, 0, 0, 4]); BVarChar(t, "SQL Server stand-in"); t.Write([15, 0, 0, 0]); });
    // The packet size is reported as 4096 whatever the client asked for, and Send splits replies
    // to fit that size, whereas SQL Server grants the size the client requests within its limits.
    Token(w, 0xE3, t => { t.Write((byte)4); BVarChar(t, "4096"); BVarChar(t, "4096"); });
    Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(collation); t.Write((byte)0); });
    Done(w, 0xFD, 0, 0);
}

void Rpc(BinaryReader r, BinaryWriter w)
{
    r.ReadBytes(r.ReadInt32() - 4);
    var nameLength = r.ReadUInt16();
    var procedure = nameLength == 0xFFFF ? "#" + r.ReadUInt16() : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
    // Any procedure other than CrudOperationUsers, and below any parameter of a type other than
    // these two, ends the connection instead of sending an error back to the client as SQL Server
    // would.
    if (!procedure.Equals("CrudOperationUsers", StringComparison.OrdinalIgnoreCase))
        throw new NotSupportedException($"procedure {procedure}");
    r.ReadUInt16();
    var parameters = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
    while (r.BaseStream.Position < r.BaseStream.Length)
    {
        var name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
        r.ReadByte();
        var type = r.ReadByte();
        if (type == 0x26)
        {
            r.ReadByte();
            parameters[name] = r.ReadByte() == 0 ? null : r.ReadInt32();
        }
        else if (type == 0xE7)
        {
            r.ReadBytes(7);
            var length = r.ReadUInt16();
            parameters[name] = length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
        }
        else
            throw new NotSupportedException($"parameter {name} of TDS type {type}");
    }

    var id = parameters.GetValueOrDefault("@UserId") as int?;
    var row = columns.Select(c => parameters.GetValueOrDefault("@" + c)).ToArray();
    int count;
    List<object?[]>? rows = null;
    lock (users)
    {
        switch (parameters.GetValueOrDefault("@Query"))
        {
            case 1:
                count = id is int added && users.TryAdd(added, row) ? 1 : 0;
                break;
            case 2:
                count = 0;
                if (id is int updated && users.ContainsKey(updated))
                {
                    users[updated] = row;
                    count = 1;
                }
                break;
            case 3:
                count = id is int deleted && users.Remove(deleted) ? 1 : 0;
                break;
            case 4:
                rows = users.Values.ToList();
                count = rows.Count;
                break;
            case 5:
                rows = users.Where(u => u.Key == id).Select(u => u.Value).ToList();
                count = rows.Count;
                break;
            default:
                throw new NotSupportedException($"@Query {parameters.GetValueOrDefault("@Query")}");
        }
    }

    if (rows != null)
    {
        w.Write((byte)0x81);
        w.Write((ushort)columns.Length);
        w.Write(0u);
        w.Write((ushort)0);
        w.Write((byte)0x38);
        BVarChar(w, columns[0]);
        foreach (var column in columns.Skip(1))
        {
            w.Write(0u);
            w.Write((ushort)1);
            w.Write((byte)0xE7);
            w.Write((ushort)200);
            w.Write(collation);
            BVarChar(w, column);
        }
        foreach (var user in rows)
        {
            w.Write((byte)0xD1);
            w.Write((int)user[0]!);
            foreach (var value in user.Skip(1).Cast<string?>())
            {
                var bytes = value == null ? null : Encoding.Unicode.GetBytes(value);
                w.Write((ushort)(bytes?.Length ?? 0xFFFF));
                w.Write(bytes ?? []);
            }
        }
    }
    Done(w, 0xFF, 0x10, count);
    w.Write((byte)0x79);
    w.Write(0);
    Done(w, 0xFE, 0, 0);
}

void Done(BinaryWriter w, byte token, ushort status, long count)
{
    w.Write(token);
    w.Write(status);
    w.Write((ushort)0);
    w.Write(count);
}

void Token(BinaryWriter w, byte token, Action<BinaryWriter> write)
{
    var body = new MemoryStream();
    write(new BinaryWriter(body));
    w.Write(token);
    w.Write((ushort)body.Length);
    w.Write(body.ToArray());
}

void BVarChar(BinaryWriter w, string text)
{
    w.Write((byte)text.Length);
    w.Write(Encoding.Unicode.GetBytes(text));
}
