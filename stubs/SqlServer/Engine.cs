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

namespace SqlServerStandIn;

/// <summary>An error that goes back to the client as a SQL error.</summary>
sealed class SqlError(int number, string message, byte severity = 16) : Exception(message)
{
    public int Number => number;
    public byte Severity => severity;
}

/// <summary>A variable or parameter: its value and, where known, its TDS type.</summary>
sealed class Variable(object value, TdsType type = null)
{
    public object Value = value;
    public TdsType Type = type;
}

static class Sql
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    public const string Version = "11.0.2100.60";

    public static string ToText(object v) => v switch
    {
        null or DBNull => null,
        DateTime d => d.ToString(DateFormat, CultureInfo.InvariantCulture),
        bool b => b ? "1" : "0",
        Guid g => g.ToString().ToUpperInvariant(),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => v.ToString(),
    };

    public static bool ToBool(object v) => v switch
    {
        bool b => b,
        string s => s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase),
        _ => System.Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0,
    };

    public static DateTime ToDate(object v) => v is DateTime d ? d : DateTime.Parse(ToText(v), CultureInfo.InvariantCulture);

    /// <summary>The TDS type of a declared SQL type name such as "nvarchar(50)" or "decimal(18,2)".</summary>
    public static TdsType TypeOf(string declared)
    {
        string name = declared.ToLowerInvariant().Trim();
        var args = Regex.Match(name, @"\((\d+)\s*(?:,\s*(\d+))?\)");
        name = Regex.Replace(name, @"\(.*", "").Trim();
        return name switch
        {
            "int" or "integer" => TdsType.Of(TdsType.IntN, 4),
            "bigint" => TdsType.Of(TdsType.IntN, 8),
            "smallint" => TdsType.Of(TdsType.IntN, 2),
            "tinyint" => TdsType.Of(TdsType.IntN, 1),
            "bit" => TdsType.Of(TdsType.BitN, 1),
            "float" or "double" => TdsType.Of(TdsType.FltN, 8),
            "real" => TdsType.Of(TdsType.FltN, 4),
            "money" or "smallmoney" => TdsType.Of(TdsType.DecimalN, 17, 19, 4),
            "decimal" or "numeric" => TdsType.Of(TdsType.DecimalN, 17, 38,
                args.Success && args.Groups[2].Success ? byte.Parse(args.Groups[2].Value) : (byte)0),
            "datetime" or "smalldatetime" or "date" or "datetime2" => TdsType.Of(TdsType.DateTimeN, 8),
            "uniqueidentifier" => TdsType.Of(TdsType.Guid, 16),
            "binary" or "varbinary" or "image" or "blob" or "timestamp" or "rowversion" => TdsType.Of(TdsType.BigVarBinary, 0xFFFF),
            _ => TdsType.Of(TdsType.NVarChar, 0xFFFF),
        };
    }

    public static bool IsText(string declared) => TypeOf(declared).Type == TdsType.NVarChar;

    /// <summary>A SQLite value as the .NET value of the given type.</summary>
    public static object FromSqlite(object v, TdsType t)
    {
        if (v == null) return null;
        var inv = CultureInfo.InvariantCulture;
        return t.Type switch
        {
            TdsType.IntN => v is string s ? long.Parse(s, inv) : System.Convert.ToInt64(v, inv),
            TdsType.BitN => ToBool(v),
            TdsType.FltN => System.Convert.ToDouble(v, inv),
            TdsType.DecimalN => System.Convert.ToDecimal(v, inv),
            TdsType.DateTimeN => ToDate(v),
            TdsType.Guid => Guid.Parse(ToText(v)),
            TdsType.BigVarBinary => v as byte[] ?? Encoding.UTF8.GetBytes(ToText(v)),
            _ => v is byte[] b ? Encoding.UTF8.GetString(b) : ToText(v),
        };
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
        db.CreateFunction("getdate", () => DateTime.Now.ToString(Sql.DateFormat, CultureInfo.InvariantCulture));
        db.CreateFunction("serverproperty", (string name) =>
            name.Equals("productversion", StringComparison.OrdinalIgnoreCase) ? Sql.Version : null);
    }

    /// <summary>Creates the system tables that a new database holds.</summary>
    public static void CreateCatalog(SqliteConnection db)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = "PRAGMA journal_mode=WAL; " +
            "CREATE TABLE sysobjects (id INTEGER PRIMARY KEY AUTOINCREMENT, name nvarchar COLLATE NOCASE, xtype nvarchar); " +
            "CREATE TABLE syscomments (id int, colid smallint, imageval varbinary, text nvarchar);";
        cmd.ExecuteNonQuery();
    }

    public void Begin()
    {
        Exec("BEGIN IMMEDIATE");
        InTransaction = true;
    }

    public void End(bool commit)
    {
        if (!InTransaction) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        Exec(commit ? "COMMIT" : "ROLLBACK");
        InTransaction = false;
    }

    /// <summary>Resets the connection as a pooled connection's reuse asks.</summary>
    public void Reset()
    {
        if (InTransaction) End(false);
        fmtOnly = false;
    }

    private void Exec(string sql)
    {
        using var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    /// <summary>Runs a batch; its results are written to output.</summary>
    public void Run(string sql, Dictionary<string, Variable> vars, TokenWriter output, bool inProc)
    {
        this.output = output;
        this.inProc = inProc;
        foreach (var statement in Parse(sql, out var tokens)) Execute(statement, tokens, vars);
    }

    private static List<TSqlStatement> Parse(string sql, out IList<TSqlParserToken> tokens)
    {
        var parser = new TSql160Parser(true);
        var script = (TSqlScript)parser.Parse(new StringReader(sql), out var errors);
        if (errors.Count > 0) throw new SqlError(102, errors[0].Message + " (line " + errors[0].Line + ")", 15);
        tokens = script.ScriptTokenStream;
        return script.Batches.SelectMany(b => b.Statements).ToList();
    }

    private void Done(ushort command, long count, bool hasCount)
    {
        output?.Done(inProc ? TokenWriter.DoneInProc : TokenWriter.DoneToken,
            (ushort)(TokenWriter.DoneMore | (hasCount ? TokenWriter.DoneCount : 0)), command, count);
    }

    private sealed class Return : Exception;

    private void Execute(TSqlStatement s, IList<TSqlParserToken> tokens, Dictionary<string, Variable> vars)
    {
        switch (s)
        {
            case DeclareVariableStatement d:
                foreach (var e in d.Declarations)
                {
                    var type = Sql.TypeOf(Text(e.DataType, tokens));
                    vars[e.VariableName.Value] = new Variable(e.Value == null ? null : Evaluate(e.Value, tokens, vars, type), type);
                }
                break;
            case SetVariableStatement set:
            {
                if (!vars.TryGetValue(set.Variable.Name, out var v))
                    throw new SqlError(137, $"Must declare the scalar variable \"{set.Variable.Name}\".", 15);
                v.Value = Evaluate(set.Expression, tokens, vars, v.Type);
                break;
            }
            case IfStatement i:
                // The predicate starts after IF: ScriptDom leaves the EXISTS keyword out of an EXISTS predicate.
                if (Sql.ToBool(Scalar("CASE WHEN " + Translate(i.FirstTokenIndex + 1, i.Predicate.LastTokenIndex, tokens, vars, out var ifBinds) + " THEN 1 ELSE 0 END", ifBinds)))
                    Execute(i.ThenStatement, tokens, vars);
                else if (i.ElseStatement != null)
                    Execute(i.ElseStatement, tokens, vars);
                break;
            case BeginEndBlockStatement block:
                foreach (var inner in block.StatementList.Statements) Execute(inner, tokens, vars);
                break;
            case ReturnStatement:
                throw new Return();
            case PredicateSetStatement p:
                if ((p.Options & SetOptions.FmtOnly) != 0) fmtOnly = p.IsOn;
                break;
            case SetTransactionIsolationLevelStatement:
                break;
            case BeginTransactionStatement: Begin(); break;
            case CommitTransactionStatement: End(true); break;
            case RollbackTransactionStatement: End(false); break;
            case CreateTableStatement table:
                Run(CreateTable(table, tokens), [], 0);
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
                string sql = Translate(s.FirstTokenIndex, s.LastTokenIndex, tokens, vars, out var binds);
                ushort command = s switch { SelectStatement => 0xC1, InsertStatement => 0xC3, DeleteStatement => 0xC4, UpdateStatement => 0xC5, _ => 0 };
                if (fmtOnly && command != 0xC1) break;
                long count = Run(sql, binds, command);
                Done(command, count, command != 0);
                break;
            }
        }
    }

    private void ExecuteStatement(ExecuteStatement exec, IList<TSqlParserToken> tokens, Dictionary<string, Variable> vars)
    {
        if (exec.ExecuteSpecification.ExecutableEntity is not ExecutableProcedureReference proc || proc.ProcedureReference.ProcedureReference == null)
            throw new SqlError(2812, "Only stored procedures can be executed.");
        var args = new List<(string Name, Variable Value)>();
        foreach (var p in proc.Parameters)
        {
            var value = new Variable(Evaluate(p.ParameterValue, tokens, vars, null));
            if (p.IsOutput && p.ParameterValue is VariableReference outVar) value = vars[outVar.Name];
            args.Add((p.Variable?.Name, value));
        }
        string name = proc.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
        CallProcedure(name, args);
        Done(0, 0, false);
    }

    /// <summary>Runs a stored procedure; output parameters get their final values. Returns its status.</summary>
    public int CallProcedure(string name, List<(string Name, Variable Value)> args)
    {
        if (name.StartsWith("sp_tablecollations", StringComparison.OrdinalIgnoreCase))
        {
            TableCollations(Sql.ToText(args[0].Value.Value));
            return 0;
        }
        string text = (string)Scalar("(SELECT group_concat(text, '') FROM (SELECT c.text FROM syscomments c JOIN sysobjects o ON o.id = c.id " +
            "WHERE o.name = @p0 AND o.xtype = 'P' ORDER BY c.colid))", [("@p0", name)]);
        if (text == null) throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        var create = (CreateProcedureStatement)Parse(text, out var tokens)[0];
        var locals = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < create.Parameters.Count; i++)
        {
            var p = create.Parameters[i];
            string pname = p.VariableName.Value;
            int given = args.FindIndex(a => string.Equals(a.Name, pname, StringComparison.OrdinalIgnoreCase));
            if (given < 0 && i < args.Count && args[i].Name == null) given = i;
            var type = Sql.TypeOf(Text(p.DataType, tokens));
            if (given >= 0) locals[pname] = args[given].Value;
            else if (p.Value != null) locals[pname] = new Variable(Evaluate(p.Value, tokens, locals, type), type);
            else throw new SqlError(201, $"Procedure or function '{name}' expects parameter '{pname}', which was not supplied.");
            locals[pname].Type ??= type;
        }
        bool outer = inProc;
        inProc = true;
        try
        {
            foreach (var s in create.StatementList.Statements) Execute(s, tokens, locals);
        }
        catch (Return) { }
        finally { inProc = outer; }
        return 0;
    }

    /// <summary>The result that SqlBulkCopy reads: each column's id, name and collation.</summary>
    private void TableCollations(string table)
    {
        table = table.Split('.').Last().Trim('[', ']', '"');
        var columns = new List<Column>
        {
            new("colid", Sql.TypeOf("int")), new("name", Sql.TypeOf("nvarchar")),
            new("tds_collation", Sql.TypeOf("varbinary")), new("collation", Sql.TypeOf("nvarchar")),
        };
        var rows = new List<object[]>();
        using (var cmd = db.CreateCommand())
        {
            cmd.CommandText = "SELECT cid, name, type FROM pragma_table_info(@t)";
            cmd.Parameters.AddWithValue("@t", table);
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                bool text = Sql.IsText(r.GetString(2));
                rows.Add([r.GetInt64(0) + 1, r.GetString(1), text ? TdsType.DefaultCollation : null, text ? "Latin1_General_CI_AS" : null]);
            }
        }
        if (rows.Count == 0) throw new SqlError(208, $"Invalid object name '{table}'.");
        output.ColMetadata(columns);
        foreach (var row in rows) output.Row(columns, row);
        Done(0xC1, rows.Count, true);
    }

    private void Store(string name, string type, string text)
    {
        Run("INSERT INTO sysobjects (name, xtype) VALUES (@p0, @p1)", [("@p0", name), ("@p1", type)], 0);
        Run("INSERT INTO syscomments (id, colid, text) VALUES (last_insert_rowid(), 1, @p0)", [("@p0", text)], 0);
    }

    /// <summary>CREATE TABLE in SQLite's form: identity columns become INTEGER PRIMARY KEY AUTOINCREMENT, text compares without case.</summary>
    private string CreateTable(CreateTableStatement table, IList<TSqlParserToken> tokens)
    {
        var parts = new List<string>();
        string identity = null;
        foreach (var c in table.Definition.ColumnDefinitions)
        {
            string name = "[" + c.ColumnIdentifier.Value + "]";
            if (c.IdentityOptions != null)
            {
                identity = c.ColumnIdentifier.Value;
                parts.Add(name + " INTEGER PRIMARY KEY AUTOINCREMENT");
                continue;
            }
            var type = (SqlDataTypeReference)c.DataType;
            string sqlType = type.Name.BaseIdentifier.Value;
            if (type.Parameters.Count > 0 && type.Parameters.All(p => p is IntegerLiteral))
                sqlType += "(" + string.Join(",", type.Parameters.Select(p => p.Value)) + ")";
            string def = name + " " + sqlType + (Sql.IsText(sqlType) ? " COLLATE NOCASE" : "");
            foreach (var k in c.Constraints)
            {
                if (k is NullableConstraintDefinition n && !n.Nullable) def += " NOT NULL";
                if (k is UniqueConstraintDefinition u) def += u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE";
            }
            if (c.DefaultConstraint != null) def += " DEFAULT (" + Translate(c.DefaultConstraint.Expression.FirstTokenIndex, c.DefaultConstraint.Expression.LastTokenIndex, tokens, [], out _) + ")";
            parts.Add(def);
        }
        foreach (var k in table.Definition.TableConstraints.OfType<UniqueConstraintDefinition>())
        {
            var cols = k.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
            if (cols.Count == 1 && cols[0] == identity) continue;
            parts.Add((k.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", cols.Select(c => "[" + c + "]")) + ")");
        }
        return "CREATE TABLE [" + table.SchemaObjectName.BaseIdentifier.Value + "] (" + string.Join(", ", parts) + ")";
    }

    private static string Text(TSqlFragment f, IList<TSqlParserToken> tokens)
    {
        var sb = new StringBuilder();
        for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex; i++) sb.Append(tokens[i].Text);
        return sb.ToString();
    }

    private static readonly Dictionary<string, string> Renamed = new(StringComparer.OrdinalIgnoreCase)
    {
        ["isnull"] = "ifnull", ["len"] = "length", ["scope_identity"] = "last_insert_rowid",
    };

    /// <summary>The tokens first to last in SQLite's dialect, their variables turned into bound parameters.</summary>
    private string Translate(int first, int last, IList<TSqlParserToken> tokens, Dictionary<string, Variable> vars, out List<(string, object)> binds)
    {
        var sb = new StringBuilder();
        binds = [];
        for (int i = first; i <= last; i++)
        {
            var t = tokens[i];
            switch (t.TokenType)
            {
                case TSqlTokenType.Variable:
                    if (t.Text.StartsWith("@@") && !vars.ContainsKey(t.Text))
                    {
                        sb.Append(t.Text.ToLowerInvariant() switch
                        {
                            "@@trancount" => InTransaction ? "1" : "0",
                            "@@identity" => "last_insert_rowid()",
                            "@@rowcount" => "changes()",
                            "@@version" => "'Microsoft SQL Server " + Sql.Version + " (stand-in on SQLite)'",
                            _ => throw new SqlError(195, $"'{t.Text}' is not a recognized built-in function name."),
                        });
                        break;
                    }
                    if (!vars.TryGetValue(t.Text, out var v))
                        throw new SqlError(137, $"Must declare the scalar variable \"{t.Text}\".", 15);
                    string p = "@p" + binds.Count;
                    binds.Add((p, v.Value));
                    sb.Append(p);
                    break;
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
                    if (name.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i < last && tokens[i + 1].TokenType == TSqlTokenType.Dot)
                    {
                        i++;
                        break;
                    }
                    sb.Append(t.TokenType == TSqlTokenType.Identifier && Renamed.TryGetValue(name, out var renamed) ? renamed : t.Text);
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
        object v = Scalar(Translate(e.FirstTokenIndex, e.LastTokenIndex, tokens, vars, out var binds), binds);
        return type == null ? v : Sql.FromSqlite(v, type);
    }

    private object Scalar(string expression, List<(string, object)> binds)
    {
        object result = null;
        Query("SELECT " + expression, binds, (cols, row) => result ??= row[0], null);
        return result;
    }

    /// <summary>Runs one statement on SQLite; a result set goes to output. Returns the rows read or changed.</summary>
    private long Run(string sql, List<(string, object)> binds, ushort command)
    {
        long count = 0;
        var rows = new List<object[]>();
        var columns = Query(sql, binds, (cols, row) => rows.Add(row), fmtOnly && command == 0xC1 ? 0 : -1);
        if (columns.Count > 0)
        {
            var result = columns.Select((c, i) => c.Type != null ? c : c with { Type = Infer(rows, i) }).ToList();
            output?.ColMetadata(result);
            foreach (var row in rows)
            {
                for (int i = 0; i < row.Length; i++) row[i] = Sql.FromSqlite(row[i], result[i].Type);
                output?.Row(result, row);
            }
            count = rows.Count;
        }
        else if (command != 0) count = raw.sqlite3_changes(db.Handle);
        return count;
    }

    private static TdsType Infer(List<object[]> rows, int i)
    {
        var values = rows.Select(r => r[i]).Where(v => v != null).ToList();
        if (values.Count == 0) return Sql.TypeOf("nvarchar");
        return values[0] switch
        {
            long => Sql.TypeOf(values.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue) ? "int" : "bigint"),
            double => Sql.TypeOf("float"),
            byte[] => Sql.TypeOf("varbinary"),
            _ => Sql.TypeOf("nvarchar"),
        };
    }

    /// <summary>Prepares and steps one statement; columns without a declared type get a null Type.</summary>
    private List<Column> Query(string sql, List<(string, object)> binds, Action<List<Column>, object[]> onRow, int? maxRows)
    {
        if (raw.sqlite3_prepare_v2(db.Handle, sql, out sqlite3_stmt stmt) != raw.SQLITE_OK)
            throw new SqlError(50000, raw.sqlite3_errmsg(db.Handle).utf8_to_string());
        using (stmt)
        {
            foreach (var (name, value) in binds) Bind(stmt, raw.sqlite3_bind_parameter_index(stmt, name), value);
            int n = raw.sqlite3_column_count(stmt);
            var columns = new List<Column>();
            for (int i = 0; i < n; i++)
            {
                string decl = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
                bool identity = false;
                string table = raw.sqlite3_column_table_name(stmt, i).utf8_to_string();
                if (table != null)
                {
                    raw.sqlite3_table_column_metadata(db.Handle, null, table, raw.sqlite3_column_origin_name(stmt, i).utf8_to_string(),
                        out _, out _, out _, out _, out int autoinc);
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
                var row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    row[i] = raw.sqlite3_column_type(stmt, i) switch
                    {
                        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, i),
                        raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, i),
                        raw.SQLITE_TEXT => raw.sqlite3_column_text(stmt, i).utf8_to_string(),
                        raw.SQLITE_BLOB => raw.sqlite3_column_blob(stmt, i).ToArray(),
                        _ => null,
                    };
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
        switch (value)
        {
            case null or DBNull: raw.sqlite3_bind_null(stmt, index); break;
            case bool b: raw.sqlite3_bind_int64(stmt, index, b ? 1 : 0); break;
            case byte or sbyte or short or ushort or int or uint or long: raw.sqlite3_bind_int64(stmt, index, System.Convert.ToInt64(value)); break;
            case float or double or decimal: raw.sqlite3_bind_double(stmt, index, System.Convert.ToDouble(value)); break;
            case byte[] bytes: raw.sqlite3_bind_blob(stmt, index, bytes); break;
            default: raw.sqlite3_bind_text(stmt, index, Sql.ToText(value)); break;
        }
    }

    /// <summary>Inserts rows that a bulk load sends.</summary>
    public long BulkInsert(string table, List<string> columns, List<object[]> rows)
    {
        string sql = "INSERT INTO [" + table + "] (" + string.Join(", ", columns.Select(c => "[" + c + "]")) + ") VALUES (" +
            string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
        foreach (var row in rows) Run(sql, row.Select((v, i) => ("@p" + i, v)).ToList(), 0xC3);
        return rows.Count;
    }
}
