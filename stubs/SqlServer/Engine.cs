// T-SQL for the SQL Server stand-in: each batch is parsed with ScriptDom; DECLARE, SET, IF,
// blocks, procedures, functions and CREATE TABLE are carried out here, and every other statement
// is handed to SQLite with its variables bound as parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using SQLitePCL;

namespace SqlServerStandIn
{
    /// <summary>An error that goes back to the client as a SQL error.</summary>
    sealed class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Severity;

        public SqlError(int number, string message, byte severity = 16) : base(message)
        {
            Number = number;
            Severity = severity;
        }
    }

    /// <summary>A variable or parameter: its value and, where known, its TDS type.</summary>
    sealed class Variable
    {
        public object Value;
        public TdsType Type;

        public Variable(object value, TdsType type)
        {
            Value = value;
            Type = type;
        }
    }

    /// <summary>An argument of a procedure call: its name (null when given by position) and value.</summary>
    sealed class Argument
    {
        public readonly string Name;
        public readonly Variable Value;
        public readonly bool Output;

        public Argument(string name, Variable value, bool output)
        {
            Name = name;
            Value = value;
            Output = output;
        }
    }

    static class Sql
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        public const string Version = "11.0.2100.60";

        public static string ToText(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is DateTime) return ((DateTime)v).ToString(DateFormat, CultureInfo.InvariantCulture);
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is Guid) return v.ToString().ToUpperInvariant();
            IFormattable f = v as IFormattable;
            return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
        }

        public static bool ToBool(object v)
        {
            if (v is bool) return (bool)v;
            string s = v as string;
            if (s != null) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            return System.Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
        }

        public static DateTime ToDate(object v)
        {
            return v is DateTime ? (DateTime)v : DateTime.Parse(ToText(v), CultureInfo.InvariantCulture);
        }

        /// <summary>The TDS type of a declared SQL type name such as "nvarchar(50)"; text for names it does not know.</summary>
        public static TdsType TypeOf(string declared)
        {
            // Only int, integer, bit, float, datetime and varbinary are recognised and any length
            // is stripped, so bigint, decimal, varchar(50) and every other name become nvarchar
            // here, whereas SQL Server keeps each declared type.
            switch (Regex.Replace(declared.ToLowerInvariant(), @"\(.*", "").Trim())
            {
                case "int":
                case "integer":
                    return TdsType.Of(TdsType.IntN, 4);
                case "bit":
                    return TdsType.Of(TdsType.BitN, 1);
                case "float":
                    return TdsType.Of(TdsType.FltN, 8);
                case "datetime":
                    return TdsType.Of(TdsType.DateTimeN, 8);
                case "varbinary":
                    return TdsType.Of(TdsType.BigVarBinary, 0xFFFF);
                default:
                    return TdsType.Of(TdsType.NVarChar, 0xFFFF);
            }
        }

        public static bool IsText(string declared)
        {
            return TypeOf(declared).Type == TdsType.NVarChar;
        }

        /// <summary>A SQLite value as the .NET value of the given type.</summary>
        public static object FromSqlite(object v, TdsType t)
        {
            if (v == null) return null;
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (t.Type)
            {
                case TdsType.IntN:
                    return v is string ? long.Parse((string)v, inv) : System.Convert.ToInt64(v, inv);
                case TdsType.BitN:
                    return ToBool(v);
                case TdsType.FltN:
                    return System.Convert.ToDouble(v, inv);
                case TdsType.NumericN:
                    return System.Convert.ToDecimal(v, inv);
                case TdsType.DateTimeN:
                    return ToDate(v);
                case TdsType.Guid:
                    return Guid.Parse(ToText(v));
                case TdsType.BigVarBinary:
                    return v as byte[] ?? Encoding.UTF8.GetBytes(ToText(v));
                default:
                    return v is byte[] ? Encoding.UTF8.GetString((byte[])v) : ToText(v);
            }
        }
    }

    /// <summary>Runs T-SQL for one connection on its SQLite database.</summary>
    sealed class Engine
    {
        private readonly SqliteConnection db;
        private TokenWriter output;
        private bool inProc, fmtOnly;
        public bool InTransaction { get; private set; }

        public Engine(SqliteConnection db)
        {
            this.db = db;
            // getdate() yields text here, so a SELECT of it alone comes back as nvarchar because
            // Infer finds a string, where SQL Server returns a datetime.
            db.CreateFunction("getdate", () => DateTime.Now.ToString(Sql.DateFormat, CultureInfo.InvariantCulture));
            // serverproperty answers only productversion, always with the fixed Sql.Version, and
            // gives null for every other name, many of which SQL Server answers.
            db.CreateFunction("serverproperty", (string name) =>
                name.Equals("productversion", StringComparison.OrdinalIgnoreCase) ? Sql.Version : null);
        }

        /// <summary>Creates the system tables that a new database holds.</summary>
        public static void CreateCatalog(SqliteConnection db)
        {
            using (SqliteCommand cmd = db.CreateCommand())
            {
                cmd.CommandText = "PRAGMA journal_mode=WAL; " +
                    "CREATE TABLE sysobjects (id INTEGER PRIMARY KEY AUTOINCREMENT, name nvarchar COLLATE NOCASE, xtype nvarchar); " +
                    "CREATE TABLE syscomments (id int, colid smallint, imageval varbinary, text nvarchar);";
                cmd.ExecuteNonQuery();
            }
        }

        public void Begin()
        {
            // @@trancount is only ever 0 or 1 here, and a second Begin before End fails in SQLite,
            // whereas SQL Server nests transactions and counts them.
            Exec("BEGIN IMMEDIATE");
            InTransaction = true;
        }

        public void End(bool commit)
        {
            Exec(commit ? "COMMIT" : "ROLLBACK");
            InTransaction = false;
        }

        /// <summary>Resets the connection as a pooled connection's reuse asks.</summary>
        public void Reset()
        {
            // Only an open transaction and FMTONLY are reset here; SQL Server's reset of a pooled
            // connection also restores other session state such as SET options and temporary
            // tables.
            if (InTransaction) End(false);
            fmtOnly = false;
        }

        private void Exec(string sql)
        {
            using (SqliteCommand cmd = db.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Runs a batch; its results are written to output.</summary>
        public void Run(string sql, Dictionary<string, Variable> vars, TokenWriter output, bool inProc)
        {
            this.output = output;
            this.inProc = inProc;
            IList<TSqlParserToken> tokens;
            foreach (TSqlStatement statement in Parse(sql, out tokens)) Execute(statement, tokens, vars);
        }

        private static List<TSqlStatement> Parse(string sql, out IList<TSqlParserToken> tokens)
        {
            TSql160Parser parser = new TSql160Parser(true);
            IList<ParseError> errors;
            TSqlScript script = (TSqlScript)parser.Parse(new StringReader(sql), out errors);
            // Every parse error is reported as number 102 with severity 15, carrying only the
            // first error's message.
            if (errors.Count > 0) throw new SqlError(102, errors[0].Message + " (line " + errors[0].Line + ")", 15);
            tokens = script.ScriptTokenStream;
            return script.Batches.SelectMany(b => b.Statements).ToList();
        }

        private void Done(ushort command, long count, bool hasCount)
        {
            if (output == null) return;
            output.Done(inProc ? TokenWriter.DoneInProc : TokenWriter.DoneToken,
                (ushort)(TokenWriter.DoneMore | (hasCount ? TokenWriter.DoneCount : 0)), command, count);
        }

        private void Execute(TSqlStatement s, IList<TSqlParserToken> tokens, Dictionary<string, Variable> vars)
        {
            switch (s)
            {
                case DeclareVariableStatement d:
                    foreach (DeclareVariableElement e in d.Declarations)
                    {
                        TdsType type = Sql.TypeOf(Text(e.DataType, tokens));
                        vars[e.VariableName.Value] = new Variable(e.Value == null ? null : Evaluate(e.Value, tokens, vars, type), type);
                    }
                    break;
                case SetVariableStatement set:
                {
                    Variable v;
                    if (!vars.TryGetValue(set.Variable.Name, out v))
                        throw new SqlError(137, "Must declare the scalar variable \"" + set.Variable.Name + "\".", 15);
                    v.Value = Evaluate(set.Expression, tokens, vars, v.Type);
                    break;
                }
                case IfStatement i:
                {
                    // The predicate starts after IF: ScriptDom leaves the EXISTS keyword out of an EXISTS predicate.
                    List<KeyValuePair<string, object>> binds;
                    string predicate = Translate(i.FirstTokenIndex + 1, i.Predicate.LastTokenIndex, tokens, vars, out binds);
                    if (Sql.ToBool(Scalar("CASE WHEN " + predicate + " THEN 1 ELSE 0 END", binds)))
                        Execute(i.ThenStatement, tokens, vars);
                    else if (i.ElseStatement != null)
                        Execute(i.ElseStatement, tokens, vars);
                    break;
                }
                case BeginEndBlockStatement block:
                    foreach (TSqlStatement inner in block.StatementList.Statements) Execute(inner, tokens, vars);
                    break;
                case PredicateSetStatement p:
                    // SET NOCOUNT and the other options are accepted and ignored here, so row
                    // counts are still reported; only FMTONLY takes effect.
                    if ((p.Options & SetOptions.FmtOnly) != 0) fmtOnly = p.IsOn;
                    break;
                case CreateTableStatement table:
                    Run(CreateTable(table), Binds(), 0);
                    Done(0, 0, false);
                    break;
                case CreateProcedureStatement proc:
                    Store(proc.ProcedureReference.Name.BaseIdentifier.Value, "P", Text(proc, tokens));
                    Done(0, 0, false);
                    break;
                case CreateFunctionStatement fn:
                    Store(fn.Name.BaseIdentifier.Value, "FN", Text(fn, tokens));
                    Done(0, 0, false);
                    break;
                case ExecuteStatement exec:
                    ExecuteStatement(exec, tokens, vars);
                    break;
                default:
                {
                    List<KeyValuePair<string, object>> binds;
                    string sql = Translate(s.FirstTokenIndex, s.LastTokenIndex, tokens, vars, out binds);
                    ushort command = 0;
                    if (s is SelectStatement) command = 0xC1;
                    else if (s is InsertStatement) command = 0xC3;
                    else if (s is DeleteStatement) command = 0xC4;
                    else if (s is UpdateStatement) command = 0xC5;
                    if (fmtOnly && command != 0xC1) break;
                    long count = Run(sql, binds, command);
                    Done(command, count, command != 0);
                    break;
                }
            }
        }

        private void ExecuteStatement(ExecuteStatement exec, IList<TSqlParserToken> tokens, Dictionary<string, Variable> vars)
        {
            ExecutableProcedureReference proc = (ExecutableProcedureReference)exec.ExecuteSpecification.ExecutableEntity;
            List<Argument> args = new List<Argument>();
            foreach (ExecuteParameter p in proc.Parameters)
            {
                Variable value = new Variable(Evaluate(p.ParameterValue, tokens, vars, null), null);
                VariableReference outVar = p.ParameterValue as VariableReference;
                if (p.IsOutput && outVar != null) value = vars[outVar.Name];
                args.Add(new Argument(p.Variable == null ? null : p.Variable.Name, value, p.IsOutput));
            }
            CallProcedure(proc.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value, args);
            Done(0, 0, false);
        }

        /// <summary>Runs a stored procedure; output parameters get their final values. Returns its status.</summary>
        public int CallProcedure(string name, List<Argument> args)
        {
            // Any name that begins with sp_tablecollations is answered by TableCollations; other
            // system procedures are looked up in sysobjects like user ones and so are not found,
            // unlike on SQL Server.
            if (name.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase))
            {
                TableCollations(Sql.ToText(args[0].Value.Value));
                return 0;
            }
            string text = (string)Scalar("(SELECT group_concat(text, '') FROM (SELECT c.text FROM syscomments c JOIN sysobjects o ON o.id = c.id " +
                "WHERE o.name = @p0 AND o.xtype = 'P' ORDER BY c.colid))", Binds(name));
            if (text == null) throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            IList<TSqlParserToken> tokens;
            CreateProcedureStatement create = (CreateProcedureStatement)Parse(text, out tokens)[0];
            Dictionary<string, Variable> locals = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < create.Parameters.Count; i++)
            {
                ProcedureParameter p = create.Parameters[i];
                string pname = p.VariableName.Value;
                int given = args.FindIndex(a => string.Equals(a.Name, pname, StringComparison.OrdinalIgnoreCase));
                if (given < 0 && i < args.Count && args[i].Name == null) given = i;
                TdsType type = Sql.TypeOf(Text(p.DataType, tokens));
                if (given >= 0) locals[pname] = args[given].Value;
                else if (p.Value != null) locals[pname] = new Variable(Evaluate(p.Value, tokens, locals, type), type);
                else throw new SqlError(201, "Procedure or function '" + name + "' expects parameter '" + pname + "', which was not supplied.");
                if (locals[pname].Type == null) locals[pname].Type = type;
            }
            bool outer = inProc;
            inProc = true;
            try
            {
                foreach (TSqlStatement s in create.StatementList.Statements) Execute(s, tokens, locals);
            }
            finally
            {
                inProc = outer;
            }
            // The status is always 0 here; SQL Server returns the value given by the procedure's
            // RETURN.
            return 0;
        }

        /// <summary>The result that SqlBulkCopy reads: each column's id, name and collation.</summary>
        private void TableCollations(string table)
        {
            table = table.Split('.').Last().Trim('[', ']', '"');
            List<Column> columns = new List<Column>
            {
                new Column("colid", Sql.TypeOf("int"), false), new Column("name", Sql.TypeOf("nvarchar"), false),
                new Column("tds_collation", Sql.TypeOf("varbinary"), false), new Column("collation", Sql.TypeOf("nvarchar"), false),
            };
            List<object[]> rows = new List<object[]>();
            using (SqliteCommand cmd = db.CreateCommand())
            {
                cmd.CommandText = "SELECT cid, name, type FROM pragma_table_info(@t)";
                cmd.Parameters.AddWithValue("@t", table);
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        bool text = Sql.IsText(r.GetString(2));
                        // Every text column reports the same collation, Latin1_General_CI_AS,
                        // where SQL Server reports each column's own collation.
                        rows.Add(new object[] { r.GetInt64(0) + 1, r.GetString(1), text ? TdsType.DefaultCollation : null, text ? "Latin1_General_CI_AS" : null });
                    }
                }
            }
            if (rows.Count == 0) throw new SqlError(208, "Invalid object name '" + table + "'.");
            output.ColMetadata(columns);
            foreach (object[] row in rows) output.Row(columns, row);
            Done(0xC1, rows.Count, true);
        }

        private void Store(string name, string type, string text)
        {
            Run("INSERT INTO sysobjects (name, xtype) VALUES (@p0, @p1)", Binds(name, type), 0);
            Run("INSERT INTO syscomments (id, colid, text) VALUES (last_insert_rowid(), 1, @p0)", Binds(text), 0);
        }

        /// <summary>The values bound as @p0, @p1, ...</summary>
        private static List<KeyValuePair<string, object>> Binds(params object[] values)
        {
            List<KeyValuePair<string, object>> binds = new List<KeyValuePair<string, object>>();
            for (int i = 0; i < values.Length; i++) binds.Add(new KeyValuePair<string, object>("@p" + i, values[i]));
            return binds;
        }

        /// <summary>CREATE TABLE in SQLite's form: identity columns become INTEGER PRIMARY KEY AUTOINCREMENT, text compares without case.</summary>
        private string CreateTable(CreateTableStatement table)
        {
            List<string> parts = new List<string>();
            foreach (ColumnDefinition c in table.Definition.ColumnDefinitions)
            {
                string name = "[" + c.ColumnIdentifier.Value + "]";
                if (c.IdentityOptions != null)
                {
                    // Seed and increment are ignored, so values start at 1 and step by 1 whatever
                    // IDENTITY(seed, increment) says, and the column also becomes the primary key.
                    parts.Add(name + " INTEGER PRIMARY KEY AUTOINCREMENT");
                    continue;
                }
                SqlDataTypeReference type = (SqlDataTypeReference)c.DataType;
                string sqlType = type.Name.BaseIdentifier.Value;
                // A size that is not an integer, such as max, is dropped; SQLite does not enforce
                // lengths either way.
                if (type.Parameters.Count > 0 && type.Parameters.All(p => p is IntegerLiteral))
                    sqlType += "(" + string.Join(",", type.Parameters.Select(p => p.Value)) + ")";
                string def = name + " " + sqlType + (Sql.IsText(sqlType) ? " COLLATE NOCASE" : "");
                // Only NOT NULL and PRIMARY KEY are kept from a column's constraints; UNIQUE,
                // CHECK, foreign keys, defaults and table-level constraints, all enforced by SQL
                // Server, are dropped.
                foreach (ConstraintDefinition k in c.Constraints)
                {
                    NullableConstraintDefinition n = k as NullableConstraintDefinition;
                    UniqueConstraintDefinition u = k as UniqueConstraintDefinition;
                    if (n != null && !n.Nullable) def += " NOT NULL";
                    if (u != null && u.IsPrimaryKey) def += " PRIMARY KEY";
                }
                parts.Add(def);
            }
            return "CREATE TABLE [" + table.SchemaObjectName.BaseIdentifier.Value + "] (" + string.Join(", ", parts) + ")";
        }

        private static string Text(TSqlFragment f, IList<TSqlParserToken> tokens)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex; i++) sb.Append(tokens[i].Text);
            return sb.ToString();
        }

        private static readonly Dictionary<string, string> Renamed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "isnull", "ifnull" }, { "scope_identity", "last_insert_rowid" },
        };

        /// <summary>The tokens first to last in SQLite's dialect, their variables turned into bound parameters.</summary>
        private string Translate(int first, int last, IList<TSqlParserToken> tokens, Dictionary<string, Variable> vars, out List<KeyValuePair<string, object>> binds)
        {
            StringBuilder sb = new StringBuilder();
            binds = new List<KeyValuePair<string, object>>();
            for (int i = first; i <= last; i++)
            {
                TSqlParserToken t = tokens[i];
                switch (t.TokenType)
                {
                    case TSqlTokenType.Variable:
                    {
                        // SqlBulkCopy asks for @@trancount.
                        if (t.Text.Equals("@@trancount", StringComparison.OrdinalIgnoreCase))
                        {
                            sb.Append(InTransaction ? "1" : "0");
                            break;
                        }
                        Variable v;
                        if (!vars.TryGetValue(t.Text, out v))
                            throw new SqlError(137, "Must declare the scalar variable \"" + t.Text + "\".", 15);
                        string p = "@p" + binds.Count;
                        binds.Add(new KeyValuePair<string, object>(p, v.Value));
                        sb.Append(p);
                        break;
                    }
                    case TSqlTokenType.UnicodeStringLiteral:
                        sb.Append(t.Text.Substring(1));
                        break;
                    case TSqlTokenType.SingleLineComment:
                    case TSqlTokenType.MultilineComment:
                        sb.Append(' ');
                        break;
                    case TSqlTokenType.Identifier:
                    case TSqlTokenType.QuotedIdentifier:
                    {
                        string name = t.Text.Trim('[', ']');
                        // Only the dbo schema is stripped; any other schema prefix reaches SQLite
                        // unchanged, where a prefix names an attached database.
                        if (name.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i < last && tokens[i + 1].TokenType == TSqlTokenType.Dot)
                        {
                            i++;
                            break;
                        }
                        string renamed;
                        sb.Append(t.TokenType == TSqlTokenType.Identifier && Renamed.TryGetValue(name, out renamed) ? renamed : t.Text);
                        break;
                    }
                    default:
                        sb.Append(t.Text);
                        break;
                }
            }
            return sb.ToString();
        }

        private object Evaluate(ScalarExpression e, IList<TSqlParserToken> tokens, Dictionary<string, Variable> vars, TdsType type)
        {
            List<KeyValuePair<string, object>> binds;
            object v = Scalar(Translate(e.FirstTokenIndex, e.LastTokenIndex, tokens, vars, out binds), binds);
            return type == null ? v : Sql.FromSqlite(v, type);
        }

        private object Scalar(string expression, List<KeyValuePair<string, object>> binds)
        {
            object result = null;
            Query("SELECT " + expression, binds, delegate(List<Column> cols, object[] row) { if (result == null) result = row[0]; }, null);
            return result;
        }

        /// <summary>Runs one statement on SQLite; a result set goes to output. Returns the rows read or changed.</summary>
        private long Run(string sql, List<KeyValuePair<string, object>> binds, ushort command)
        {
            long count = 0;
            List<object[]> rows = new List<object[]>();
            List<Column> columns = Query(sql, binds, delegate(List<Column> cols, object[] row) { rows.Add(row); }, fmtOnly && command == 0xC1 ? 0 : -1);
            if (columns.Count > 0)
            {
                List<Column> result = new List<Column>();
                for (int i = 0; i < columns.Count; i++)
                    result.Add(columns[i].Type != null ? columns[i] : new Column(columns[i].Name, Infer(rows, i), columns[i].Identity));
                if (output != null) output.ColMetadata(result);
                foreach (object[] row in rows)
                {
                    for (int i = 0; i < row.Length; i++) row[i] = Sql.FromSqlite(row[i], result[i].Type);
                    if (output != null) output.Row(result, row);
                }
                count = rows.Count;
            }
            else if (command != 0)
            {
                count = raw.sqlite3_changes(db.Handle);
            }
            return count;
        }

        /// <summary>The type of a computed column, from its first value that is not null.</summary>
        private static TdsType Infer(List<object[]> rows, int i)
        {
            object first = rows.Select(r => r[i]).FirstOrDefault(v => v != null);
            if (first is long)
            {
                bool small = rows.All(r => r[i] == null || (r[i] is long && (long)r[i] >= int.MinValue && (long)r[i] <= int.MaxValue));
                return TdsType.Of(TdsType.IntN, small ? 4 : 8);
            }
            if (first is double) return Sql.TypeOf("float");
            if (first is byte[]) return Sql.TypeOf("varbinary");
            return Sql.TypeOf("nvarchar");
        }

        /// <summary>Prepares and steps one statement; columns without a declared type get a null Type.</summary>
        private List<Column> Query(string sql, List<KeyValuePair<string, object>> binds, Action<List<Column>, object[]> onRow, int? maxRows)
        {
            sqlite3_stmt stmt;
            if (raw.sqlite3_prepare_v2(db.Handle, sql, out stmt) != raw.SQLITE_OK)
                throw new SqlError(50000, raw.sqlite3_errmsg(db.Handle).utf8_to_string());
            using (stmt)
            {
                foreach (KeyValuePair<string, object> bind in binds) Bind(stmt, raw.sqlite3_bind_parameter_index(stmt, bind.Key), bind.Value);
                int n = raw.sqlite3_column_count(stmt);
                List<Column> columns = new List<Column>();
                for (int i = 0; i < n; i++)
                {
                    string decl = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
                    bool identity = false;
                    string table = raw.sqlite3_column_table_name(stmt, i).utf8_to_string();
                    if (table != null)
                    {
                        string dataType, collation;
                        int notNull, primaryKey, autoinc;
                        raw.sqlite3_table_column_metadata(db.Handle, null, table, raw.sqlite3_column_origin_name(stmt, i).utf8_to_string(),
                            out dataType, out collation, out notNull, out primaryKey, out autoinc);
                        identity = autoinc != 0;
                    }
                    columns.Add(new Column(raw.sqlite3_column_name(stmt, i).utf8_to_string(), decl == null ? null : Sql.TypeOf(decl), identity));
                }
                int read = 0;
                while (maxRows != 0)
                {
                    int rc = raw.sqlite3_step(stmt);
                    if (rc == raw.SQLITE_DONE) break;
                    if (rc != raw.SQLITE_ROW) throw new SqlError(50000, raw.sqlite3_errmsg(db.Handle).utf8_to_string());
                    object[] row = new object[n];
                    for (int i = 0; i < n; i++)
                    {
                        switch (raw.sqlite3_column_type(stmt, i))
                        {
                            case raw.SQLITE_INTEGER:
                                row[i] = raw.sqlite3_column_int64(stmt, i);
                                break;
                            case raw.SQLITE_FLOAT:
                                row[i] = raw.sqlite3_column_double(stmt, i);
                                break;
                            case raw.SQLITE_TEXT:
                                row[i] = raw.sqlite3_column_text(stmt, i).utf8_to_string();
                                break;
                            case raw.SQLITE_BLOB:
                                row[i] = raw.sqlite3_column_blob(stmt, i).ToArray();
                                break;
                        }
                    }
                    onRow(columns, row);
                    if (maxRows > 0 && ++read >= maxRows) break;
                }
                return columns;
            }
        }

        private static void Bind(sqlite3_stmt stmt, int index, object value)
        {
            if (index == 0) return;
            if (value == null || value is DBNull) raw.sqlite3_bind_null(stmt, index);
            else if (value is bool) raw.sqlite3_bind_int64(stmt, index, (bool)value ? 1 : 0);
            else if (value is short || value is int || value is long) raw.sqlite3_bind_int64(stmt, index, System.Convert.ToInt64(value));
            else if (value is double || value is decimal) raw.sqlite3_bind_double(stmt, index, System.Convert.ToDouble(value));
            else if (value is byte[]) raw.sqlite3_bind_blob(stmt, index, (byte[])value);
            else raw.sqlite3_bind_text(stmt, index, Sql.ToText(value));
        }

        /// <summary>Inserts rows that a bulk load sends.</summary>
        public long BulkInsert(string table, List<string> columns, List<object[]> rows)
        {
            string sql = "INSERT INTO [" + table + "] (" + string.Join(", ", columns.Select(c => "[" + c + "]")) + ") VALUES (" +
                string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
            foreach (object[] row in rows) Run(sql, Binds(row), 0xC3);
            return rows.Count;
        }
    }
}
