// Stand-in for SQL Server, which can't be had here. A small server that listens on 127.0.0.1,
// speaks the TDS protocol that System.Data.SqlClient sends (pre-login without encryption, login,
// SQL batches, RPC calls, transaction requests and bulk load) and runs the T-SQL on SQLite.
// Each database is one SQLite file in the data folder; NAME=script.sql creates database NAME from
// a T-SQL script when its file does not exist yet.
//
// Arguments: <port> <data folder> <user> <password> [NAME=script.sql ...]
// Port 0 takes a free port. It prints "Listening on 127.0.0.1:<port>" once it listens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        public static string DataFolder, User, Password;
        public static readonly Dictionary<string, string> Scripts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly object CreateLock = new object();

        static void Main(string[] args)
        {
            DataFolder = Path.GetFullPath(args[1]);
            User = args[2];
            Password = args[3];
            foreach (string pair in args.Skip(4))
            {
                int eq = pair.IndexOf('=');
                Scripts[pair.Substring(0, eq)] = Path.GetFullPath(pair.Substring(eq + 1));
            }
            Directory.CreateDirectory(DataFolder);
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                Session session = new Session(listener.AcceptTcpClient());
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        /// <summary>Opens a database, creating it from its script the first time. Null if there is no such database.</summary>
        public static SqliteConnection Open(string name)
        {
            string file = Path.Combine(DataFolder, name.ToLowerInvariant() + ".db");
            lock (CreateLock)
            {
                if (!File.Exists(file))
                {
                    string script;
                    if (!Scripts.TryGetValue(name, out script)) return null;
                    using (SqliteConnection create = Connect(file))
                    {
                        Engine.CreateCatalog(create);
                        new Engine(create).Run(File.ReadAllText(script), new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase), null, false);
                    }
                }
            }
            return Connect(file);
        }

        private static SqliteConnection Connect(string file)
        {
            SqliteConnection db = new SqliteConnection("Data Source=" + file + ";Default Timeout=30;Pooling=False");
            db.Open();
            return db;
        }
    }

    /// <summary>One client connection.</summary>
    sealed class Session
    {
        private readonly TcpClient client;
        private readonly TdsStream tds;
        private SqliteConnection db;
        private Engine engine;
        private long transactionId;
        /// <summary>The table that "insert bulk" named, for the bulk load that follows it.</summary>
        private string bulkTable;
        private const byte Reply = 0x04;

        public Session(TcpClient client)
        {
            this.client = client;
            tds = new TdsStream(client.GetStream());
        }

        public void Run()
        {
            try
            {
                TdsMessage message;
                while ((message = tds.Read()) != null)
                {
                    if ((message.Status & 0x18) != 0 && engine != null) engine.Reset();
                    TokenWriter reply = new TokenWriter();
                    try
                    {
                        switch (message.Type)
                        {
                            case 0x12:
                                tds.Write(Reply, PreLogin());
                                continue;
                            case 0x10:
                                if (!Login(message.Data, reply))
                                {
                                    tds.Write(Reply, reply.ToArray());
                                    return;
                                }
                                break;
                            case 0x01:
                                Batch(message.Data, reply);
                                break;
                            case 0x03:
                                Rpc(message.Data, reply);
                                break;
                            case 0x0E:
                                Transaction(message.Data, reply);
                                break;
                            case 0x07:
                                BulkLoad(message.Data, reply);
                                break;
                            case 0x06:
                                // An attention is answered with a DONE that carries the attention
                                // bit, but nothing is cancelled. A message is only read after the
                                // previous one has been fully answered, so any work it meant to
                                // stop is already done. SQL Server stops the running request
                                // instead.
                                reply.Done(TokenWriter.DoneToken, TokenWriter.DoneAttention, 0, 0);
                                break;
                            default:
                                return;
                        }
                    }
                    catch (Exception ex)
                    {
                        SqlError error = ex as SqlError ?? new SqlError(50000, ex.Message);
                        reply.Error(error.Number, 1, error.Severity, error.Message);
                        reply.Done(message.Type == 0x03 ? TokenWriter.DoneProc : TokenWriter.DoneToken, TokenWriter.DoneError, 0, 0);
                    }
                    tds.Write(Reply, reply.ToArray());
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (db != null) db.Dispose();
                client.Close();
            }
        }

        /// <summary>Answers that encryption is not supported, so nothing after it is encrypted.</summary>
        private static byte[] PreLogin()
        {
            byte[][] options = { new byte[] { 11, 0, 0x08, 0x34, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] ids = { 0, 1, 2, 4 };
            MemoryStream ms = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                ms.Write(new byte[] { ids[i], (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length }, 0, 5);
                offset += options[i].Length;
            }
            ms.WriteByte(0xFF);
            foreach (byte[] o in options) ms.Write(o, 0, o.Length);
            return ms.ToArray();
        }

        private static string LoginString(byte[] data, int at)
        {
            int offset = BitConverter.ToUInt16(data, at), length = BitConverter.ToUInt16(data, at + 2);
            return Encoding.Unicode.GetString(data, offset, length * 2);
        }

        private bool Login(byte[] data, TokenWriter reply)
        {
            string user = LoginString(data, 40), database = LoginString(data, 68);
            int pwOffset = BitConverter.ToUInt16(data, 44), pwLength = BitConverter.ToUInt16(data, 46) * 2;
            byte[] pw = new byte[pwLength];
            for (int i = 0; i < pwLength; i++)
            {
                byte b = (byte)(data[pwOffset + i] ^ 0xA5);
                pw[i] = (byte)((b << 4) | (b >> 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            // A login that asks for integrated (Windows) authentication is always refused here,
            // whereas SQL Server can accept it. Apart from that, only the single user and password
            // given on the command line are accepted.
            if ((data[25] & 0x80) != 0)
                return Fail(reply, 18452, 14, "Login failed. The login is from an untrusted domain and cannot be used with Integrated authentication.");
            if (user != Program.User || password != Program.Password)
                return Fail(reply, 18456, 14, "Login failed for user '" + user + "'.");
            db = Program.Open(database);
            if (db == null)
                return Fail(reply, 4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
            engine = new Engine(db);
            reply.EnvChange(1, database, "master");
            reply.EnvChange(7, TdsType.DefaultCollation, new byte[0]);
            // The new packet size is always given as 4096, with the size the client requested as
            // the old value. SQL Server grants the size the client requests, within its limits.
            reply.EnvChange(4, TdsStream.PacketSize.ToString(), BitConverter.ToInt32(data, 8).ToString());
            reply.LoginAck("Microsoft SQL Server", new byte[] { 11, 0, 0x08, 0x34 });
            reply.Done(TokenWriter.DoneToken, 0, 0, 0);
            return true;
        }

        private static bool Fail(TokenWriter reply, int number, byte severity, string message)
        {
            reply.Error(number, 1, severity, message);
            reply.Done(TokenWriter.DoneToken, TokenWriter.DoneError, 0, 0);
            return false;
        }

        private static readonly Regex InsertBulk = new Regex(@"^\s*insert\s+bulk\s+(?<table>\S+)\s*\(", RegexOptions.IgnoreCase);

        private void Batch(byte[] data, TokenWriter reply)
        {
            int headers = BitConverter.ToInt32(data, 0);
            string sql = Encoding.Unicode.GetString(data, headers, data.Length - headers);
            Match bulk = InsertBulk.Match(sql);
            if (bulk.Success)
                bulkTable = bulk.Groups["table"].Value.Split('.').Last().Trim('[', ']');
            else
                engine.Run(sql, new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase), reply, false);
            reply.Done(TokenWriter.DoneToken, 0, 0, 0);
        }

        /// <summary>sp_executesql with its parameters, or a stored procedure by name.</summary>
        private void Rpc(byte[] data, TokenWriter reply)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.Unicode);
            r.BaseStream.Position = r.ReadInt32();
            int nameLength = r.ReadUInt16();
            // A procedure id in place of the name stands for sp_executesql.
            string proc = "sp_executesql";
            // Any procedure id is taken as sp_executesql. SQL Server maps each id to its own
            // system procedure, such as sp_prepare or sp_execute.
            if (nameLength == 0xFFFF) r.ReadUInt16();
            else proc = new string(r.ReadChars(nameLength)).Split('.').Last().Trim('[', ']');
            r.ReadUInt16();
            List<Argument> args = new List<Argument>();
            while (r.BaseStream.Position < data.Length)
            {
                string name = new string(r.ReadChars(r.ReadByte()));
                bool output = (r.ReadByte() & 1) != 0;
                TdsType type = TdsType.Read(r);
                args.Add(new Argument(name == "" ? null : name, new Variable(type.ReadValue(r), type), output));
            }
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                Dictionary<string, Variable> vars = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
                foreach (Argument a in args.Skip(2)) vars[a.Name] = a.Value;
                engine.Run((string)args[0].Value.Value, vars, reply, true);
            }
            else
            {
                reply.ReturnStatus(engine.CallProcedure(proc, args));
            }
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i].Output) reply.ReturnValue((ushort)i, args[i].Name, args[i].Value.Type, args[i].Value.Value);
            }
            reply.Done(TokenWriter.DoneProc, 0, 0, 0);
        }

        /// <summary>Begin (5), commit (7) or rollback (8) of a transaction.</summary>
        private void Transaction(byte[] data, TokenWriter reply)
        {
            int request = BitConverter.ToUInt16(data, BitConverter.ToInt32(data, 0));
            if (request == 5)
            {
                engine.Begin();
                reply.EnvChange(8, BitConverter.GetBytes(++transactionId), new byte[0]);
            }
            else
            {
                // Every request other than begin (5) and commit (7) is taken as a rollback,
                // including a save point. A begin also ignores the isolation level and transaction
                // name that SQL Server would apply.
                engine.End(request == 7);
                reply.EnvChange((byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(transactionId));
            }
            reply.Done(TokenWriter.DoneToken, 0, 0, 0);
        }

        /// <summary>The rows of a bulk load, after "insert bulk" named their table.</summary>
        private void BulkLoad(byte[] data, TokenWriter reply)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(data), Encoding.Unicode);
            List<string> names = new List<string>();
            List<TdsType> types = new List<TdsType>();
            List<object[]> rows = new List<object[]>();
            while (r.BaseStream.Position < data.Length)
            {
                byte token = r.ReadByte();
                if (token == 0x81)
                {
                    int count = r.ReadUInt16();
                    for (int i = 0; i < count; i++)
                    {
                        r.ReadUInt32();
                        r.ReadUInt16();
                        types.Add(TdsType.Read(r));
                        names.Add(new string(r.ReadChars(r.ReadByte())));
                    }
                }
                else if (token == 0xD1)
                {
                    object[] row = new object[types.Count];
                    for (int i = 0; i < row.Length; i++) row[i] = types[i].ReadValue(r);
                    rows.Add(row);
                }
                else break;
            }
            long inserted = engine.BulkInsert(bulkTable, names, rows);
            bulkTable = null;
            reply.Done(TokenWriter.DoneToken, TokenWriter.DoneCount, 0xC3, inserted);
        }
    }
}
