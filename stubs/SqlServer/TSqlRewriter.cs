// Stand-in for Microsoft SQL Server (TDS front end over MariaDB), used because SQL Server can't be had here.
// Turns the T-SQL that the parking code sends into MariaDB SQL. It is no full parser: a tokenizer
// (string literals, [bracketed] and "quoted" names, comments) builds a tree of parenthesised groups,
// the batch is split into statements and IF/ELSE/BEGIN/END control flow, and targeted rewrites are
// applied to the tokens of each statement.
//
// Table-valued functions: MariaDB has none. `FROM F(args) A` is run as `CALL F(args)` first; the
// procedure F (shipped in db/) must fill a TEMPORARY TABLE named F, which the query then reads.
// Stored procedure return status: a procedure may SET @RETURN_VALUE; it becomes the RETURNSTATUS.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public enum NodeKind
    {
        Word,
        Number,
        String,
        Ident,
        Symbol,
        Group,
    }

    public sealed class Node
    {
        public NodeKind Kind;
        public string Text;
        public bool Space;
        public List<Node> Children;

        public Node(NodeKind kind, string text, bool space = true)
        {
            Kind = kind;
            Text = text;
            Space = space;
        }

        public static Node Group(List<Node> children, bool space = false)
        {
            return new Node(NodeKind.Group, "(", space) { Children = children };
        }

        public bool Is(string word)
        {
            return Kind == NodeKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSymbol(string symbol)
        {
            return Kind == NodeKind.Symbol && Text == symbol;
        }

        public bool IsName
        {
            get { return Kind == NodeKind.Word || Kind == NodeKind.Ident; }
        }

        public string Upper
        {
            get { return Text.ToUpperInvariant(); }
        }
    }

    public abstract class Statement
    {
    }

    public sealed class SqlStatement : Statement
    {
        public List<Node> Nodes;
        public string Raw;
    }

    public sealed class IfStatement : Statement
    {
        public List<Node> Condition;
        public Statement Then;
        public Statement Else;
    }

    public sealed class BlockStatement : Statement
    {
        public List<Statement> Body = new List<Statement>();
    }

    public sealed class ExecArgument
    {
        public string Name;
        public List<Node> Value;
        public bool Output;
    }

    public sealed class ExecStatement : Statement
    {
        public string Procedure;
        public List<ExecArgument> Arguments = new List<ExecArgument>();
    }

    public sealed class NoCountStatement : Statement
    {
        public bool On;
    }

    public sealed class RewrittenSql
    {
        public string Sql;
        public List<string> PreCalls = new List<string>();
    }

    public sealed class TSqlRewriter
    {
        // Column names of this program that MariaDB reserves (SQL Server does not): quoted as identifiers.
        private static readonly HashSet<string> MariaDbReserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "MaxValue"
        };

        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "EXEC", "EXECUTE", "IF", "BEGIN", "DECLARE", "PRINT", "RETURN",
            "TRUNCATE", "COMMIT", "ROLLBACK", "SAVE", "CALL", "SET", "CREATE", "ALTER", "DROP", "MERGE", "WITH",
            "USE", "REPLACE", "GO", "WHILE", "SHOW", "START", "LOCK", "UNLOCK", "ANALYZE", "OPTIMIZE", "GRANT",
        };

        /// <summary>
        /// A SET of any option listed here becomes an empty block in MakeSimple, so SET ROWCOUNT 10
        /// or SET XACT_ABORT ON has no effect here, whereas SQL Server applies such options to the
        /// later statements of the session.
        /// </summary>
        private static readonly HashSet<string> DroppedSetOptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ANSI_NULLS", "QUOTED_IDENTIFIER", "ARITHABORT", "XACT_ABORT", "FMTONLY", "NO_BROWSETABLE", "DATEFORMAT",
            "LANGUAGE", "TEXTSIZE", "LOCK_TIMEOUT", "CONCAT_NULL_YIELDS_NULL", "IMPLICIT_TRANSACTIONS", "ANSI_WARNINGS",
            "ANSI_PADDING", "NUMERIC_ROUNDABORT", "DEADLOCK_PRIORITY", "ROWCOUNT", "STATISTICS", "SHOWPLAN_ALL",
            "ANSI_NULL_DFLT_ON", "CURSOR_CLOSE_ON_COMMIT", "DATEFIRST", "ANSI_DEFAULTS", "FORCEPLAN",
        };

        /// <summary>
        /// Hints listed here are removed from the statement, so MariaDB's default locking applies,
        /// while in SQL Server NOLOCK, UPDLOCK, HOLDLOCK and the like change which locks are taken
        /// or skipped.
        /// </summary>
        private static readonly HashSet<string> TableHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK", "READUNCOMMITTED", "READCOMMITTED", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "XLOCK", "PAGLOCK",
            "TABLOCK", "TABLOCKX", "NOWAIT", "READPAST", "SERIALIZABLE", "REPEATABLEREAD", "INDEX", "FORCESEEK",
        };

        // Words that end an operand of + (unless used as a function name before a parenthesis).
        private static readonly HashSet<string> OperandBreaks = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "AS", "ON", "JOIN", "INNER", "OUTER", "CROSS", "FULL",
            "GROUP", "BY", "ORDER", "HAVING", "UNION", "ALL", "DISTINCT", "CASE", "WHEN", "THEN", "ELSE", "END",
            "IS", "IN", "LIKE", "BETWEEN", "EXISTS", "SET", "VALUES", "INTO", "UPDATE", "INSERT", "DELETE", "LIMIT",
            "DESC", "ASC", "OVER", "PARTITION", "TOP", "WITH", "IF", "BEGIN", "RETURN", "DIV", "ESCAPE", "LEFT",
            "RIGHT", "USING", "NULL", "MOD", "OUTPUT", "OUT",
        };

        private static readonly HashSet<string> StringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "CONCAT", "LEFT", "RIGHT", "SUBSTRING", "SUBSTR", "LTRIM", "RTRIM", "TRIM", "REPLACE", "UPPER", "LOWER",
            "DATE_FORMAT", "SPACE", "REPEAT", "UUID", "REVERSE", "CONCAT_WS", "LPAD", "RPAD", "CHAR",
        };

        private static readonly Dictionary<string, string> DateParts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "year", "YEAR" }, { "yy", "YEAR" }, { "yyyy", "YEAR" },
            { "quarter", "QUARTER" }, { "qq", "QUARTER" }, { "q", "QUARTER" },
            { "month", "MONTH" }, { "mm", "MONTH" }, { "m", "MONTH" },
            { "dayofyear", "DAY" }, { "dy", "DAY" }, { "y", "DAY" },
            { "day", "DAY" }, { "dd", "DAY" }, { "d", "DAY" },
            { "week", "WEEK" }, { "wk", "WEEK" }, { "ww", "WEEK" },
            { "weekday", "WEEKDAY" }, { "dw", "WEEKDAY" }, { "w", "WEEKDAY" },
            { "hour", "HOUR" }, { "hh", "HOUR" },
            { "minute", "MINUTE" }, { "mi", "MINUTE" }, { "n", "MINUTE" },
            { "second", "SECOND" }, { "ss", "SECOND" }, { "s", "SECOND" },
            { "millisecond", "MILLISECOND" }, { "ms", "MILLISECOND" },
        };

        private readonly Func<string, bool> isStringColumn;
        private readonly HashSet<string> declared = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private List<string> preCalls;
        private int aliasCounter;

        public TSqlRewriter(Func<string, bool> isStringColumn)
        {
            this.isStringColumn = isStringColumn ?? (s => false);
        }

        // ---------------------------------------------------------------- tokenizer

        public static List<Node> Tokenize(string sql)
        {
            var flat = new List<Node>();
            int i = 0;
            bool space = false;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c))
                {
                    space = true;
                    i++;
                    continue;
                }
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n')
                    {
                        i++;
                    }
                    space = true;
                    continue;
                }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    space = true;
                    continue;
                }
                int start = i;
                if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
                {
                    if (c != '\'')
                    {
                        i++;
                    }
                    int from = i;
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == '\'')
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == '\'')
                            {
                                i += 2;
                                continue;
                            }
                            break;
                        }
                        i++;
                    }
                    i = Math.Min(i + 1, sql.Length);
                    flat.Add(new Node(NodeKind.String, sql.Substring(from, i - from), space));
                }
                else if (c == '[' || c == '"' || c == '`')
                {
                    char close = c == '[' ? ']' : c;
                    var name = new StringBuilder();
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == close)
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == close)
                            {
                                name.Append(close);
                                i += 2;
                                continue;
                            }
                            break;
                        }
                        name.Append(sql[i]);
                        i++;
                    }
                    i++;
                    flat.Add(new Node(NodeKind.Ident, name.ToString(), space));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                {
                    if (c == '0' && i + 1 < sql.Length && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                    {
                        i += 2;
                        while (i < sql.Length && Uri.IsHexDigit(sql[i]))
                        {
                            i++;
                        }
                    }
                    else
                    {
                        while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.'))
                        {
                            i++;
                        }
                        if (i + 1 < sql.Length && (sql[i] == 'e' || sql[i] == 'E')
                            && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '-' || sql[i + 1] == '+') && i + 2 < sql.Length && char.IsDigit(sql[i + 2]))))
                        {
                            i += 2;
                            while (i < sql.Length && char.IsDigit(sql[i]))
                            {
                                i++;
                            }
                        }
                    }
                    flat.Add(new Node(NodeKind.Number, sql.Substring(start, i - start), space));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#' || c == '$')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'))
                    {
                        i++;
                    }
                    string word = sql.Substring(start, i - start);
                    flat.Add(new Node(MariaDbReserved.Contains(word) ? NodeKind.Ident : NodeKind.Word, word, space));
                }
                else
                {
                    string two = i + 1 < sql.Length ? sql.Substring(i, 2) : "";
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == ":=" || two == "||")
                    {
                        i += 2;
                        flat.Add(new Node(NodeKind.Symbol, two == "!<" ? ">=" : two == "!>" ? "<=" : two, space));
                    }
                    else
                    {
                        i++;
                        flat.Add(new Node(NodeKind.Symbol, c.ToString(), space));
                    }
                }
                space = false;
            }
            int pos = 0;
            return BuildTree(flat, ref pos, false);
        }

        private static List<Node> BuildTree(List<Node> flat, ref int pos, bool inGroup)
        {
            var list = new List<Node>();
            while (pos < flat.Count)
            {
                Node n = flat[pos++];
                if (n.IsSymbol("("))
                {
                    var group = Node.Group(BuildTree(flat, ref pos, true), n.Space);
                    list.Add(group);
                }
                else if (n.IsSymbol(")") && inGroup)
                {
                    return list;
                }
                else
                {
                    list.Add(n);
                }
            }
            return list;
        }

        public static string Render(List<Node> nodes)
        {
            var sb = new StringBuilder();
            Render(nodes, sb);
            return sb.ToString().Trim();
        }

        private static void Render(List<Node> nodes, StringBuilder sb)
        {
            foreach (Node n in nodes)
            {
                if (n.Space && sb.Length > 0)
                {
                    sb.Append(' ');
                }
                switch (n.Kind)
                {
                    case NodeKind.Group:
                        sb.Append('(');
                        Render(n.Children, sb);
                        sb.Append(')');
                        break;
                    case NodeKind.Ident:
                        sb.Append('`').Append(n.Text.Replace("`", "``")).Append('`');
                        break;
                    default:
                        sb.Append(n.Text);
                        break;
                }
            }
        }

        // ---------------------------------------------------------------- batch structure

        public List<Statement> ParseBatch(string sql)
        {
            List<Node> nodes = Tokenize(sql);
            var result = new List<Statement>();
            int i = 0;
            bool first = true;
            while (i < nodes.Count)
            {
                if (nodes[i].IsSymbol(";"))
                {
                    i++;
                    continue;
                }
                if (first && nodes[i].IsName && !StatementStarts.Contains(nodes[i].Text) && !nodes[i].Is("dbo"))
                {
                    result.Add(ParseExec(nodes, ref i, false));
                }
                else if (first && nodes[i].Is("dbo") && i + 2 < nodes.Count && nodes[i + 1].IsSymbol("."))
                {
                    result.Add(ParseExec(nodes, ref i, false));
                }
                else
                {
                    Statement s = ParseStatement(nodes, ref i);
                    if (s != null)
                    {
                        result.Add(s);
                    }
                    else if (i < nodes.Count && (nodes[i].Is("END") || nodes[i].Is("ELSE")))
                    {
                        i++;
                    }
                }
                first = false;
            }
            return result;
        }

        private Statement ParseStatement(List<Node> nodes, ref int i)
        {
            while (i < nodes.Count && nodes[i].IsSymbol(";"))
            {
                i++;
            }
            if (i >= nodes.Count)
            {
                return null;
            }
            Node n = nodes[i];
            if (n.Is("IF"))
            {
                i++;
                var cond = new List<Node>();
                while (i < nodes.Count && !(nodes[i].Kind == NodeKind.Word && StatementStarts.Contains(nodes[i].Text) && !nodes[i].Is("WITH")))
                {
                    cond.Add(nodes[i++]);
                }
                var ifs = new IfStatement { Condition = cond, Then = ParseStatement(nodes, ref i) };
                int save = i;
                while (i < nodes.Count && nodes[i].IsSymbol(";"))
                {
                    i++;
                }
                if (i < nodes.Count && nodes[i].Is("ELSE"))
                {
                    i++;
                    ifs.Else = ParseStatement(nodes, ref i);
                }
                else
                {
                    i = save;
                }
                return ifs;
            }
            if (n.Is("BEGIN"))
            {
                Node next = i + 1 < nodes.Count ? nodes[i + 1] : null;
                if (next != null && (next.Is("TRAN") || next.Is("TRANSACTION")))
                {
                    // A nested BEGIN TRAN only raises the transaction count in SQL Server, but
                    // MariaDB's START TRANSACTION commits any open transaction first; the
                    // transaction name is skipped and not kept.
                    i += 2;
                    SkipName(nodes, ref i);
                    return Sql("START TRANSACTION");
                }
                if (next != null && (next.Is("TRY") || next.Is("CATCH")))
                {
                    // BEGIN TRY and BEGIN CATCH yield an empty block and leave the statements
                    // after them to be parsed as ordinary ones, so no error is caught here, while
                    // SQL Server runs the CATCH statements only when the TRY statements raise an
                    // error.
                    i += 2;
                    return new BlockStatement();
                }
                i++;
                var block = new BlockStatement();
                while (i < nodes.Count && !nodes[i].Is("END"))
                {
                    Statement s = ParseStatement(nodes, ref i);
                    if (s != null)
                    {
                        block.Body.Add(s);
                    }
                    else if (i < nodes.Count && nodes[i].Is("ELSE"))
                    {
                        i++;
                    }
                }
                i++;
                return block;
            }
            if (n.Is("END") || n.Is("ELSE"))
            {
                return null;
            }
            if (n.Is("EXEC") || n.Is("EXECUTE"))
            {
                i++;
                return ParseExec(nodes, ref i, true);
            }
            if ((n.Is("COMMIT") || n.Is("ROLLBACK")) && i + 1 < nodes.Count && (nodes[i + 1].Is("TRAN") || nodes[i + 1].Is("TRANSACTION") || nodes[i + 1].Is("WORK")))
            {
                // The name after TRAN is skipped, so ROLLBACK TRAN followed by a savepoint name
                // rolls back the whole transaction here, while SQL Server rolls back only to that
                // savepoint.
                i += 2;
                SkipName(nodes, ref i);
                return Sql(n.Upper);
            }

            int start = i;
            string kind = n.Kind == NodeKind.Word ? n.Upper : "";
            bool sawSet = false;
            bool sawBody = false;
            int caseDepth = 0;
            i++;
            while (i < nodes.Count)
            {
                Node t = nodes[i];
                if (t.IsSymbol(";"))
                {
                    break;
                }
                if (t.Kind == NodeKind.Word)
                {
                    if (t.Is("CASE"))
                    {
                        caseDepth++;
                    }
                    else if (t.Is("END"))
                    {
                        if (caseDepth == 0)
                        {
                            break;
                        }
                        caseDepth--;
                    }
                    else if (t.Is("ELSE") && caseDepth == 0)
                    {
                        break;
                    }
                    else if (caseDepth == 0 && kind != "CREATE" && kind != "ALTER" && StartsStatement(nodes, i, kind, sawSet, sawBody))
                    {
                        break;
                    }
                    if (t.Is("SET"))
                    {
                        sawSet = true;
                    }
                    if (t.Is("VALUES") || t.Is("SELECT") || t.Is("EXEC") || t.Is("EXECUTE"))
                    {
                        sawBody = true;
                    }
                }
                i++;
            }
            var stmtNodes = nodes.GetRange(start, i - start);
            if (i < nodes.Count && nodes[i].IsSymbol(";"))
            {
                i++;
            }
            return MakeSimple(stmtNodes);
        }

        private static void SkipName(List<Node> nodes, ref int i)
        {
            if (i < nodes.Count && nodes[i].IsName && !StatementStarts.Contains(nodes[i].Text) && !nodes[i].Is("END") && !nodes[i].Is("ELSE"))
            {
                i++;
            }
        }

        private static bool StartsStatement(List<Node> nodes, int i, string kind, bool sawSet, bool sawBody)
        {
            Node t = nodes[i];
            if (!StatementStarts.Contains(t.Text) || t.Is("WITH") || t.Is("REPLACE") || t.Is("LOCK") || t.Is("SHOW"))
            {
                return false;
            }
            Node prev = nodes[i - 1];
            if (t.Is("UPDATE") || t.Is("DELETE"))
            {
                return !(prev.Is("ON") || prev.Is("FOR") || prev.Is("KEY"));
            }
            if (t.Is("SELECT"))
            {
                if (prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT"))
                {
                    return false;
                }
                return !((kind == "INSERT" || kind == "WITH") && !sawBody);
            }
            if (t.Is("SET"))
            {
                return !(kind == "UPDATE" && !sawSet);
            }
            if (t.Is("EXEC") || t.Is("EXECUTE"))
            {
                return !(kind == "INSERT" && !sawBody);
            }
            if (t.Is("START"))
            {
                return prev.Is("ELSE") || prev.IsSymbol(";");
            }
            if (t.Is("IF"))
            {
                return !(prev.Is("TABLE") || prev.Is("EXISTS") || prev.Is("DATABASE") || prev.Is("PROCEDURE") || prev.Is("FUNCTION") || prev.Is("VIEW"));
            }
            return true;
        }

        private static Statement Sql(string text)
        {
            return new SqlStatement { Nodes = Tokenize(text), Raw = text };
        }

        private Statement MakeSimple(List<Node> nodes)
        {
            if (nodes.Count >= 2 && nodes[0].Is("SET") && nodes[1].Is("NOCOUNT"))
            {
                return new NoCountStatement { On = nodes.Count < 3 || nodes[2].Is("ON") };
            }
            if (nodes.Count >= 2 && nodes[0].Is("SET") && nodes[1].Kind == NodeKind.Word && DroppedSetOptions.Contains(nodes[1].Text))
            {
                return new BlockStatement();
            }
            // PRINT sends no message and RETURN does not stop the batch: both become empty blocks
            // and the statements after them still run, unlike SQL Server, where RETURN leaves the
            // batch or procedure at once.
            if (nodes.Count >= 1 && (nodes[0].Is("PRINT") || nodes[0].Is("GO") || nodes[0].Is("RETURN")))
            {
                return new BlockStatement();
            }
            if (nodes.Count >= 2 && nodes[0].Is("DECLARE"))
            {
                return MakeDeclare(nodes);
            }
            return new SqlStatement { Nodes = nodes };
        }

        // DECLARE @a int = 1, @b varchar(10)  ->  SET @a = 1, @b = NULL
        private Statement MakeDeclare(List<Node> nodes)
        {
            // The declared type is dropped and each variable becomes a MariaDB user variable,
            // which takes the type of whatever is assigned and keeps its value for the rest of the
            // connection; SQL Server variables are typed and disappear at the end of the batch.
            var set = new List<Node> { new Node(NodeKind.Word, "SET", false) };
            foreach (List<Node> part in SplitOn(nodes.GetRange(1, nodes.Count - 1), ","))
            {
                if (part.Count == 0 || !part[0].Text.StartsWith("@"))
                {
                    continue;
                }
                declared.Add(part[0].Text);
                if (set.Count > 1)
                {
                    set.Add(new Node(NodeKind.Symbol, ",", false));
                }
                set.Add(new Node(NodeKind.Word, part[0].Text));
                set.Add(new Node(NodeKind.Symbol, "="));
                int eq = part.FindIndex(x => x.IsSymbol("="));
                if (eq > 0)
                {
                    set.AddRange(part.GetRange(eq + 1, part.Count - eq - 1));
                }
                else
                {
                    set.Add(new Node(NodeKind.Word, "NULL"));
                }
            }
            return set.Count > 1 ? new SqlStatement { Nodes = set } : new BlockStatement();
        }

        private ExecStatement ParseExec(List<Node> nodes, ref int i, bool explicitExec)
        {
            var exec = new ExecStatement();
            // Return status target: EXEC @rc = proc
            if (i + 1 < nodes.Count && nodes[i].Text.StartsWith("@") && nodes[i + 1].IsSymbol("="))
            {
                i += 2;
            }
            var name = new StringBuilder();
            while (i < nodes.Count)
            {
                Node n = nodes[i];
                if (n.IsName && !n.Text.StartsWith("@"))
                {
                    if (!n.Is("dbo"))
                    {
                        if (name.Length > 0)
                        {
                            name.Clear();
                        }
                        name.Append(n.Text);
                    }
                    i++;
                    if (i < nodes.Count && nodes[i].IsSymbol(".") && nodes[i].Space == false)
                    {
                        i++;
                        continue;
                    }
                    if (i < nodes.Count && nodes[i].IsSymbol("."))
                    {
                        i++;
                        continue;
                    }
                }
                break;
            }
            exec.Procedure = name.ToString();
            var args = new List<Node>();
            while (i < nodes.Count && !nodes[i].IsSymbol(";"))
            {
                Node t = nodes[i];
                if (t.Kind == NodeKind.Word && StatementStarts.Contains(t.Text) && !t.Is("SET"))
                {
                    break;
                }
                if (t.Is("END") || t.Is("ELSE"))
                {
                    break;
                }
                args.Add(t);
                i++;
            }
            if (i < nodes.Count && nodes[i].IsSymbol(";"))
            {
                i++;
            }
            foreach (List<Node> part in SplitOn(args, ","))
            {
                if (part.Count == 0)
                {
                    continue;
                }
                var arg = new ExecArgument();
                int from = 0;
                if (part.Count >= 2 && part[0].Text.StartsWith("@") && part[1].IsSymbol("="))
                {
                    arg.Name = part[0].Text.Substring(1);
                    from = 2;
                }
                int to = part.Count;
                if (to - 1 > from && (part[to - 1].Is("OUTPUT") || part[to - 1].Is("OUT")))
                {
                    arg.Output = true;
                    to--;
                }
                arg.Value = part.GetRange(from, to - from);
                exec.Arguments.Add(arg);
            }
            return exec;
        }

        public static List<List<Node>> SplitOn(List<Node> nodes, string symbol)
        {
            var parts = new List<List<Node>> { new List<Node>() };
            foreach (Node n in nodes)
            {
                if (n.IsSymbol(symbol))
                {
                    parts.Add(new List<Node>());
                }
                else
                {
                    parts[parts.Count - 1].Add(n);
                }
            }
            return parts;
        }

        // ---------------------------------------------------------------- statement rewriting

        public RewrittenSql RewriteStatement(List<Node> nodes)
        {
            preCalls = new List<string>();
            List<Node> copy = Clone(nodes);
            RewriteSequence(copy);
            if (copy.Count > 0 && copy[0].Is("UPDATE"))
            {
                copy = RewriteUpdateFrom(copy);
            }
            else if (copy.Count > 1 && copy[0].Is("DELETE"))
            {
                RewriteDelete(copy);
            }
            var result = new RewrittenSql { Sql = Render(copy), PreCalls = preCalls };
            return result;
        }

        public string RewriteExpression(List<Node> nodes)
        {
            RewrittenSql r = RewriteStatement(nodes);
            return r.Sql;
        }

        public List<string> LastPreCalls
        {
            get { return preCalls; }
        }

        private static List<Node> Clone(List<Node> nodes)
        {
            return nodes.Select(n => new Node(n.Kind, n.Text, n.Space) { Children = n.Children == null ? null : Clone(n.Children) }).ToList();
        }

        private void RewriteSequence(List<Node> seq)
        {
            foreach (Node n in seq)
            {
                if (n.Kind == NodeKind.Group)
                {
                    RewriteSequence(n.Children);
                }
            }
            for (int i = 0; i < seq.Count; i++)
            {
                Node n = seq[i];
                Node next = i + 1 < seq.Count ? seq[i + 1] : null;
                Node prev = i > 0 ? seq[i - 1] : null;
                if (n.IsName && n.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && next != null && next.IsSymbol("."))
                {
                    bool space = n.Space;
                    seq.RemoveRange(i, 2);
                    if (i < seq.Count)
                    {
                        seq[i].Space = space;
                    }
                    i--;
                    continue;
                }
                if (n.Kind == NodeKind.String)
                {
                    n.Text = FixDateLiteral(n.Text);
                    continue;
                }
                if (n.Kind == NodeKind.Group && prev != null && (prev.Is("IN") || prev.Is("ANY") || prev.Is("ALL") || prev.Is("SOME"))
                    && n.Children.Count > 0 && n.Children[0].Is("SELECT") && n.Children.Any(c => c.Is("LIMIT")))
                {
                    var inner = n.Children;
                    n.Children = new List<Node>
                    {
                        new Node(NodeKind.Word, "SELECT", false), new Node(NodeKind.Symbol, "*"), new Node(NodeKind.Word, "FROM"),
                        Node.Group(inner, true), new Node(NodeKind.Word, "AS"), new Node(NodeKind.Word, "_in" + (++aliasCounter)),
                    };
                    continue;
                }
                if (n.Kind == NodeKind.Group && prev != null && prev.IsName && !prev.Is("WITH") && IsHintGroup(n))
                {
                    // FROM t (NOLOCK)
                    if (prev.Kind == NodeKind.Ident || !IsKnownFunction(prev.Text))
                    {
                        seq.RemoveAt(i);
                        i--;
                        continue;
                    }
                }
                if (n.Kind != NodeKind.Word)
                {
                    continue;
                }
                if (n.Is("WITH") && next != null && next.Kind == NodeKind.Group && IsHintGroup(next))
                {
                    seq.RemoveRange(i, 2);
                    i--;
                    continue;
                }
                if (n.Text.StartsWith("@@"))
                {
                    // @@ERROR and @@TRANCOUNT always read as 0 here, while SQL Server gives the
                    // last statement's error number and the number of open transactions; any @@
                    // name not listed is left as written.
                    string replacement = n.Upper switch
                    {
                        "@@IDENTITY" => "LAST_INSERT_ID()",
                        "@@ROWCOUNT" => "ROW_COUNT()",
                        "@@ERROR" => "0",
                        "@@TRANCOUNT" => "0",
                        "@@SPID" => "CONNECTION_ID()",
                        "@@VERSION" => "VERSION()",
                        _ => null,
                    };
                    if (replacement != null)
                    {
                        n.Text = replacement;
                    }
                    continue;
                }
                if (next != null && next.Kind == NodeKind.Group && !next.Space || next != null && next.Kind == NodeKind.Group && IsKnownFunction(n.Text))
                {
                    if (RewriteFunction(seq, i))
                    {
                        continue;
                    }
                    if (prev != null && (prev.Is("FROM") || prev.Is("JOIN")) && !IsKnownFunction(n.Text) && !IsHintGroup(next))
                    {
                        // Table-valued function: CALL it first, then read the temporary table it fills.
                        preCalls.Add("CALL " + n.Text + "(" + Render(next.Children) + ")");
                        seq.RemoveAt(i + 1);
                        continue;
                    }
                }
            }
            RewriteIntegerDivision(seq);
            RewriteConcatenation(seq);
            RewriteSelectAssignments(seq);
            RewriteTop(seq);
        }

        private static readonly HashSet<string> KnownFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GETDATE", "GETUTCDATE", "SYSDATETIME", "ISNULL", "LEN", "DATALENGTH", "CHARINDEX", "NEWID", "IIF", "REPLICATE",
            "DATEDIFF", "DATEADD", "DATEPART", "CONVERT", "CAST", "SCOPE_IDENTITY", "IDENT_CURRENT", "COUNT", "SUM", "MAX",
            "MIN", "AVG", "SUBSTRING", "ROW_NUMBER", "RANK", "DENSE_RANK", "COALESCE", "NULLIF", "ABS", "ROUND", "CEILING",
            "FLOOR", "LEFT", "RIGHT", "LTRIM", "RTRIM", "UPPER", "LOWER", "REPLACE", "YEAR", "MONTH", "DAY", "EXISTS", "IN",
            "VALUES", "CONCAT", "OVER", "NOW", "IFNULL", "IF", "ON", "AND", "OR", "NOT", "WHERE", "AS", "SELECT", "INTO",
            "LIMIT", "USING", "HAVING", "THEN", "ELSE", "WHEN", "RETURN", "SET", "BY", "FROM", "JOIN", "TIMESTAMPDIFF",
            "TIMESTAMPADD", "DATE_FORMAT", "STR_TO_DATE", "LAST_INSERT_ID", "CHAR_LENGTH", "LOCATE", "UUID", "REPEAT",
            "TO_SECONDS", "TO_DAYS", "DAYOFWEEK", "QUARTER", "SPACE", "POWER", "SQRT", "SIGN", "STUFF", "REVERSE",
            "SQUARE", "PI", "RAND", "FORMAT", "DATE", "TIME", "HOUR", "MINUTE", "SECOND", "UNION", "ALL", "ANY", "SOME",
            "STRING_AGG", "GROUP_CONCAT", "GREATEST", "LEAST", "CHAR", "ASCII", "UNICODE", "NCHAR", "LIKE", "BETWEEN", "IS",
        };

        private static bool IsKnownFunction(string name)
        {
            return KnownFunctions.Contains(name);
        }

        private static bool IsHintGroup(Node g)
        {
            if (g.Kind != NodeKind.Group || g.Children.Count == 0)
            {
                return false;
            }
            return g.Children.Where(c => !c.IsSymbol(",") && c.Kind != NodeKind.Group && c.Kind != NodeKind.Symbol)
                .All(c => c.Kind == NodeKind.Word && TableHints.Contains(c.Text))
                && g.Children.Any(c => c.Kind == NodeKind.Word);
        }

        private static string FixDateLiteral(string literal)
        {
            // 'yyyy-MM-dd HH:mm:ss:fff' (colon before milliseconds) -> '.fff'
            Match m = Regex.Match(literal, @"^'(\d{4}[-/]\d{1,2}[-/]\d{1,2} \d{1,2}:\d{1,2}:\d{1,2}):(\d{1,3})'$");
            if (m.Success)
            {
                return "'" + m.Groups[1].Value + "." + m.Groups[2].Value + "'";
            }
            return literal;
        }

        private static Node W(string text, bool space = false)
        {
            return new Node(NodeKind.Word, text, space);
        }

        private static Node Sym(string text, bool space = false)
        {
            return new Node(NodeKind.Symbol, text, space);
        }

        private static List<Node> Parse(string sql)
        {
            return Tokenize(sql);
        }

        // Replaces seq[i] (name) and seq[i+1] (argument group) by the tokens of the given SQL text.
        private static void ReplaceCall(List<Node> seq, int i, string sql)
        {
            bool space = seq[i].Space;
            List<Node> repl = Parse(sql);
            if (repl.Count > 0)
            {
                repl[0].Space = space;
            }
            seq.RemoveRange(i, 2);
            seq.InsertRange(i, repl);
        }

        private bool RewriteFunction(List<Node> seq, int i)
        {
            Node name = seq[i];
            Node group = seq[i + 1];
            List<List<Node>> args = SplitOn(group.Children, ",");
            string A(int k) => k < args.Count ? Render(args[k]) : "";
            switch (name.Upper)
            {
                case "GETDATE":
                case "SYSDATETIME":
                case "CURRENT_TIMESTAMP":
                    ReplaceCall(seq, i, "NOW(3)");
                    return true;
                case "GETUTCDATE":
                case "SYSUTCDATETIME":
                    ReplaceCall(seq, i, "UTC_TIMESTAMP(3)");
                    return true;
                case "ISNULL":
                    name.Text = "IFNULL";
                    return true;
                case "LEN":
                    ReplaceCall(seq, i, "CHAR_LENGTH(RTRIM(" + A(0) + "))");
                    return true;
                case "DATALENGTH":
                    name.Text = "LENGTH";
                    return true;
                case "CHARINDEX":
                    name.Text = "LOCATE";
                    return true;
                case "NEWID":
                    ReplaceCall(seq, i, "UUID()");
                    return true;
                case "IIF":
                    name.Text = "IF";
                    return true;
                case "REPLICATE":
                    name.Text = "REPEAT";
                    return true;
                // Both become LAST_INSERT_ID(), which ignores the table argument of IDENT_CURRENT
                // and only sees this connection's last insert, while SQL Server's IDENT_CURRENT
                // gives the last identity of that table from any session.
                case "SCOPE_IDENTITY":
                case "IDENT_CURRENT":
                    ReplaceCall(seq, i, "LAST_INSERT_ID()");
                    return true;
                case "DATEDIFF":
                    if (args.Count == 3)
                    {
                        ReplaceCall(seq, i, DateDiff(A(0), A(1), A(2)));
                        return true;
                    }
                    return false;
                case "DATEADD":
                    if (args.Count == 3)
                    {
                        ReplaceCall(seq, i, DateAdd(A(0), A(1), args[2]));
                        return true;
                    }
                    return false;
                case "DATEPART":
                    if (args.Count == 2)
                    {
                        string part = DatePart(A(0));
                        string fn = part switch
                        {
                            "WEEKDAY" => "DAYOFWEEK",
                            "MILLISECOND" => "MICROSECOND",
                            _ => part,
                        };
                        if (A(0).Equals("dayofyear", StringComparison.OrdinalIgnoreCase) || A(0).Equals("dy", StringComparison.OrdinalIgnoreCase))
                        {
                            fn = "DAYOFYEAR";
                        }
                        ReplaceCall(seq, i, fn + "(" + A(1) + ")" + (part == "MILLISECOND" ? " DIV 1000" : ""));
                        return true;
                    }
                    return false;
                case "CONVERT":
                    if (args.Count >= 2 && args[0].Count > 0 && args[0][0].Kind == NodeKind.Word)
                    {
                        ReplaceCall(seq, i, Convert(args[0], A(1), args.Count > 2 ? A(2) : null));
                        return true;
                    }
                    return false;
                case "CAST":
                    int asIndex = group.Children.FindLastIndex(c => c.Is("AS"));
                    if (asIndex > 0)
                    {
                        List<Node> type = group.Children.GetRange(asIndex + 1, group.Children.Count - asIndex - 1);
                        string expr = Render(group.Children.GetRange(0, asIndex));
                        ReplaceCall(seq, i, "CAST(" + expr + " AS " + MapType(type) + ")");
                        return true;
                    }
                    return false;
            }
            return false;
        }

        private static string DatePart(string part)
        {
            return DateParts.TryGetValue(part.Trim().Trim('\'', '`'), out string p) ? p : part.ToUpperInvariant();
        }

        // SQL Server counts the datepart boundaries crossed between a and b.
        private static string DateDiff(string part, string a, string b)
        {
            switch (DatePart(part))
            {
                case "YEAR":
                    return "(YEAR(" + b + ")-YEAR(" + a + "))";
                case "QUARTER":
                    return "((YEAR(" + b + ")*4+QUARTER(" + b + "))-(YEAR(" + a + ")*4+QUARTER(" + a + ")))";
                case "MONTH":
                    return "((YEAR(" + b + ")*12+MONTH(" + b + "))-(YEAR(" + a + ")*12+MONTH(" + a + ")))";
                case "DAY":
                case "WEEKDAY":
                    return "(TO_DAYS(" + b + ")-TO_DAYS(" + a + "))";
                case "WEEK":
                    return "((TO_DAYS(" + b + ")-DAYOFWEEK(" + b + ")-TO_DAYS(" + a + ")+DAYOFWEEK(" + a + ")) DIV 7)";
                case "HOUR":
                    return "(TO_SECONDS(" + b + ") DIV 3600-TO_SECONDS(" + a + ") DIV 3600)";
                case "MINUTE":
                    return "(TO_SECONDS(" + b + ") DIV 60-TO_SECONDS(" + a + ") DIV 60)";
                case "SECOND":
                    return "(TO_SECONDS(" + b + ")-TO_SECONDS(" + a + "))";
                case "MILLISECOND":
                    return "(TIMESTAMPDIFF(MICROSECOND," + a + "," + b + ") DIV 1000)";
                default:
                    return "TIMESTAMPDIFF(" + part + "," + a + "," + b + ")";
            }
        }

        private static string DateAdd(string part, string n, List<Node> date)
        {
            string d = Render(date);
            if (date.Count == 1 && date[0].Kind == NodeKind.String)
            {
                d = "CAST(" + d + " AS DATETIME(3))";
            }
            string unit = DatePart(part);
            switch (unit)
            {
                case "MILLISECOND":
                    return "TIMESTAMPADD(MICROSECOND,(" + n + ")*1000," + d + ")";
                case "WEEKDAY":
                    unit = "DAY";
                    break;
            }
            return "TIMESTAMPADD(" + unit + ",TRUNCATE(" + n + ",0)," + d + ")";
        }

        private static string Convert(List<Node> typeNodes, string expr, string style)
        {
            string type = typeNodes[0].Upper;
            int length = -1;
            if (typeNodes.Count > 1 && typeNodes[1].Kind == NodeKind.Group && typeNodes[1].Children.Count == 1
                && typeNodes[1].Children[0].Kind == NodeKind.Number)
            {
                length = int.Parse(typeNodes[1].Children[0].Text);
            }
            bool isText = type == "VARCHAR" || type == "NVARCHAR" || type == "CHAR" || type == "NCHAR";
            // A style is only used for a character target type and one of the codes below; for
            // other targets, such as CONVERT(datetime, x, 103) on a dd/mm/yyyy string, the style
            // is dropped and a plain CAST runs, while SQL Server also uses the style when reading
            // a string into a date.
            if (isText && style != null)
            {
                string format = style.Trim() switch
                {
                    "120" or "20" => "%Y-%m-%d %H:%i:%s",
                    "121" or "21" or "126" => "%Y-%m-%d %H:%i:%s.%f",
                    "23" => "%Y-%m-%d",
                    "111" => "%Y/%m/%d",
                    "11" => "%y/%m/%d",
                    "112" => "%Y%m%d",
                    "12" => "%y%m%d",
                    "108" or "8" or "24" => "%H:%i:%s",
                    "102" => "%Y.%m.%d",
                    "101" => "%m/%d/%Y",
                    "103" => "%d/%m/%Y",
                    "104" => "%d.%m.%Y",
                    "105" => "%d-%m-%Y",
                    "110" => "%m-%d-%Y",
                    "114" => "%H:%i:%s:%f",
                    _ => null,
                };
                if (format != null)
                {
                    string value = "DATE_FORMAT(" + expr + ",'" + format + "')";
                    if (format.EndsWith("%f"))
                    {
                        value = "LEFT(" + value + "," + (format.Length + 1) + ")";
                    }
                    int max = length > 0 ? length : 30;
                    return "LEFT(" + value + "," + max + ")";
                }
            }
            return "CAST(" + expr + " AS " + MapType(typeNodes) + ")";
        }

        private static string MapType(List<Node> typeNodes)
        {
            if (typeNodes.Count == 0)
            {
                return "CHAR";
            }
            string type = typeNodes[0].Upper;
            string args = typeNodes.Count > 1 && typeNodes[1].Kind == NodeKind.Group ? Render(typeNodes[1].Children) : null;
            switch (type)
            {
                case "VARCHAR":
                case "NVARCHAR":
                case "CHAR":
                case "NCHAR":
                case "TEXT":
                case "NTEXT":
                case "SYSNAME":
                    return args == null || args.Equals("max", StringComparison.OrdinalIgnoreCase) ? "CHAR" : "CHAR(" + args + ")";
                // Every integer type maps to SIGNED, so values out of the type's range pass:
                // CAST(300 AS tinyint) gives 300 here, while SQL Server reports an arithmetic
                // overflow error.
                case "INT":
                case "INTEGER":
                case "BIGINT":
                case "SMALLINT":
                case "TINYINT":
                    return "SIGNED";
                // CAST to BIT becomes UNSIGNED, so CAST(5 AS bit) gives 5 here, while SQL Server
                // turns any nonzero value into 1.
                case "BIT":
                    return "UNSIGNED";
                case "DATETIME":
                case "SMALLDATETIME":
                case "DATETIME2":
                    return "DATETIME(3)";
                case "DATE":
                    return "DATE";
                case "TIME":
                    return "TIME";
                case "FLOAT":
                case "REAL":
                    return "DOUBLE";
                case "MONEY":
                case "SMALLMONEY":
                    return "DECIMAL(19,4)";
                case "DECIMAL":
                case "NUMERIC":
                    return "DECIMAL" + (args == null ? "(18,0)" : "(" + args + ")");
                case "UNIQUEIDENTIFIER":
                    return "CHAR(36)";
                case "VARBINARY":
                case "BINARY":
                case "IMAGE":
                    return "BINARY" + (args == null || args.Equals("max", StringComparison.OrdinalIgnoreCase) ? "" : "(" + args + ")");
                default:
                    return Render(typeNodes);
            }
        }

        // ROW_NUMBER()/COUNT arithmetic divided by an integer literal is integer division in T-SQL.
        private static void RewriteIntegerDivision(List<Node> seq)
        {
            // Only an integer literal, or a group with ROW_NUMBER or COUNT and no SUM, divided by
            // an integer literal becomes DIV; an int column / 2 stays /, which MariaDB computes as
            // a decimal (7 / 2 gives 3.5000), while SQL Server gives 3 for any two integer
            // operands.
            for (int i = 1; i + 1 < seq.Count; i++)
            {
                if (!seq[i].IsSymbol("/") || seq[i + 1].Kind != NodeKind.Number || seq[i + 1].Text.Contains('.'))
                {
                    continue;
                }
                Node left = seq[i - 1];
                bool integer = (left.Kind == NodeKind.Number && !left.Text.Contains('.'))
                    || (left.Kind == NodeKind.Group && (ContainsWord(left.Children, "ROW_NUMBER") || ContainsWord(left.Children, "COUNT"))
                        && !ContainsWord(left.Children, "SUM"));
                if (integer)
                {
                    seq[i] = new Node(NodeKind.Word, "DIV", true);
                    seq[i + 1].Space = true;
                }
            }
        }

        private static bool ContainsWord(List<Node> nodes, string word)
        {
            return nodes.Any(n => n.Is(word) || (n.Kind == NodeKind.Group && ContainsWord(n.Children, word)));
        }

        // a + 'x' + b  ->  CONCAT(a, 'x', b) when an operand is a string.
        private void RewriteConcatenation(List<Node> seq)
        {
            if (!seq.Any(n => n.IsSymbol("+")))
            {
                return;
            }
            int start = 0;
            for (int i = 0; i <= seq.Count; i++)
            {
                bool boundary = i == seq.Count || IsOperandBreak(seq, i);
                if (!boundary)
                {
                    continue;
                }
                if (i - start >= 3)
                {
                    List<Node> segment = seq.GetRange(start, i - start);
                    List<List<Node>> operands = SplitOn(segment, "+");
                    // When no operand is recognised as a string, for example @a + @b with two
                    // varchar variables, the + is kept and MariaDB adds the values as numbers,
                    // whereas SQL Server concatenates them.
                    if (operands.Count >= 2 && operands.All(o => o.Count > 0) && operands.Any(IsStringOperand))
                    {
                        bool space = seq[start].Space;
                        var children = new List<Node>();
                        foreach (List<Node> operand in operands)
                        {
                            if (children.Count > 0)
                            {
                                children.Add(Sym(","));
                            }
                            operand[0].Space = children.Count > 0;
                            children.AddRange(operand);
                        }
                        seq.RemoveRange(start, i - start);
                        seq.Insert(start, W("CONCAT", space));
                        seq.Insert(start + 1, Node.Group(children));
                        i = start + 2;
                    }
                }
                start = i + 1;
            }
        }

        private static bool IsOperandBreak(List<Node> seq, int i)
        {
            Node n = seq[i];
            if (n.Kind == NodeKind.Symbol)
            {
                return n.Text == "," || n.Text == "=" || n.Text == "<" || n.Text == ">" || n.Text == "<=" || n.Text == ">="
                    || n.Text == "<>" || n.Text == "!=" || n.Text == ";" || n.Text == ":=";
            }
            if (n.Kind == NodeKind.Word && OperandBreaks.Contains(n.Text))
            {
                bool call = i + 1 < seq.Count && seq[i + 1].Kind == NodeKind.Group && !seq[i + 1].Space
                    && (n.Is("LEFT") || n.Is("RIGHT") || n.Is("IF"));
                return !call;
            }
            return false;
        }

        private bool IsStringOperand(List<Node> operand)
        {
            if (operand.Count == 1)
            {
                Node n = operand[0];
                if (n.Kind == NodeKind.String)
                {
                    return true;
                }
                if (n.Kind == NodeKind.Group)
                {
                    return IsStringOperand(n.Children);
                }
                if (n.IsName && !n.Text.StartsWith("@"))
                {
                    return isStringColumn(n.Text);
                }
                return false;
            }
            if (operand.Count == 2 && operand[0].Kind == NodeKind.Word && operand[1].Kind == NodeKind.Group)
            {
                if (StringFunctions.Contains(operand[0].Text))
                {
                    return true;
                }
                if (operand[0].Is("CAST"))
                {
                    return operand[1].Children.Count >= 2 && operand[1].Children[operand[1].Children.Count - 1].Is("CHAR")
                        || operand[1].Children.Count >= 3 && operand[1].Children[operand[1].Children.Count - 2].Is("CHAR");
                }
                if (operand[0].Is("IFNULL") || operand[0].Is("COALESCE"))
                {
                    return SplitOn(operand[1].Children, ",").Any(IsStringOperand);
                }
                return false;
            }
            if (operand.Count == 3 && operand[0].IsName && operand[1].IsSymbol(".") && operand[2].IsName)
            {
                return isStringColumn(operand[2].Text);
            }
            return false;
        }

        // SELECT @v = expr  ->  SELECT @v := expr, for variables DECLAREd in the batch.
        private void RewriteSelectAssignments(List<Node> seq)
        {
            // Only variables DECLAREd in a batch seen by this rewriter are turned into :=, so
            // SELECT @p = col for any other variable, such as a procedure parameter, stays a
            // comparison returned as a column, while SQL Server assigns it.
            if (declared.Count == 0 || seq.Count == 0 || !seq[0].Is("SELECT"))
            {
                return;
            }
            for (int i = 1; i + 1 < seq.Count; i++)
            {
                if ((seq[i - 1].Is("SELECT") || seq[i - 1].IsSymbol(",")) && seq[i].Kind == NodeKind.Word
                    && declared.Contains(seq[i].Text) && seq[i + 1].IsSymbol("="))
                {
                    seq[i + 1].Text = ":=";
                }
                if (seq[i].Is("FROM"))
                {
                    break;
                }
            }
        }

        // SELECT [DISTINCT] TOP n ... -> SELECT ... LIMIT n (also UPDATE/DELETE TOP (n)).
        private static void RewriteTop(List<Node> seq)
        {
            for (int s = 0; s < seq.Count; s++)
            {
                if (!(seq[s].Is("SELECT") || seq[s].Is("UPDATE") || seq[s].Is("DELETE")))
                {
                    continue;
                }
                int t = s + 1;
                if (t < seq.Count && (seq[t].Is("DISTINCT") || seq[t].Is("ALL")))
                {
                    t++;
                }
                if (t + 1 >= seq.Count || !seq[t].Is("TOP"))
                {
                    continue;
                }
                Node count = seq[t + 1];
                string limit = count.Kind == NodeKind.Group ? Render(count.Children) : count.Text;
                int removeCount = 2;
                // TOP n PERCENT becomes LIMIT n, so n counts rows instead of a share of them, and
                // WITH TIES is dropped so tied rows past the limit are left out; SQL Server
                // honours both.
                if (t + 2 < seq.Count && seq[t + 2].Is("PERCENT"))
                {
                    removeCount++;
                }
                if (t + removeCount + 1 < seq.Count && seq[t + removeCount].Is("WITH") && seq[t + removeCount + 1].Is("TIES"))
                {
                    removeCount += 2;
                }
                bool space = seq[t].Space;
                seq.RemoveRange(t, removeCount);
                if (t < seq.Count)
                {
                    seq[t].Space = true;
                }
                int end = s + 1;
                while (end < seq.Count && !(seq[end].Is("UNION") || seq[end].Is("EXCEPT") || seq[end].Is("INTERSECT")))
                {
                    end++;
                }
                bool unionBefore = false;
                for (int k = 0; k < s; k++)
                {
                    if (seq[k].Is("UNION") || seq[k].Is("EXCEPT") || seq[k].Is("INTERSECT"))
                    {
                        unionBefore = true;
                    }
                }
                seq.Insert(end, W("LIMIT", true));
                seq.Insert(end + 1, new Node(NodeKind.Number, limit, true));
                if (unionBefore || end + 2 < seq.Count)
                {
                    seq.Insert(end + 2, Sym(")"));
                    seq.Insert(s, Sym("(", seq[s].Space));
                    seq[s + 1].Space = false;
                    s++;
                }
            }
        }

        // UPDATE x SET ... FROM a, b WHERE ...  ->  UPDATE a, b SET x.col = ... WHERE ...
        private static List<Node> RewriteUpdateFrom(List<Node> seq)
        {
            int set = seq.FindIndex(n => n.Is("SET"));
            if (set < 2)
            {
                return seq;
            }
            int from = seq.FindIndex(set, n => n.Is("FROM"));
            if (from < 0)
            {
                return seq;
            }
            int where = seq.FindIndex(from, n => n.Is("WHERE"));
            if (where < 0)
            {
                where = seq.Count;
            }
            List<Node> target = seq.GetRange(1, set - 1);
            string targetName = target[target.Count - 1].Text;
            List<Node> assignments = seq.GetRange(set + 1, from - set - 1);
            List<Node> fromItems = seq.GetRange(from + 1, where - from - 1);

            string qualifier = null;
            var tables = ParseFromItems(fromItems);
            foreach (var (table, alias) in tables)
            {
                if (alias != null && alias.Equals(targetName, StringComparison.OrdinalIgnoreCase))
                {
                    qualifier = alias;
                }
            }
            if (qualifier == null)
            {
                foreach (var (table, alias) in tables)
                {
                    if (table.Equals(targetName, StringComparison.OrdinalIgnoreCase))
                    {
                        qualifier = alias ?? table;
                    }
                }
            }
            var result = new List<Node> { W("UPDATE") };
            foreach (Node n in fromItems)
            {
                result.Add(n);
            }
            result[1].Space = true;
            if (qualifier == null)
            {
                result.Add(Sym(","));
                target[0].Space = true;
                result.AddRange(target);
                qualifier = targetName;
            }
            result.Add(W("SET", true));
            bool firstPart = true;
            foreach (List<Node> part in SplitOn(assignments, ","))
            {
                if (!firstPart)
                {
                    result.Add(Sym(","));
                }
                firstPart = false;
                if (part.Count >= 2 && part[0].IsName && part[1].IsSymbol("="))
                {
                    result.Add(new Node(NodeKind.Ident, qualifier, true));
                    result.Add(Sym("."));
                    part[0].Space = false;
                }
                result.AddRange(part);
            }
            result.AddRange(seq.GetRange(where, seq.Count - where));
            return result;
        }

        private static List<(string Table, string Alias)> ParseFromItems(List<Node> items)
        {
            var list = new List<(string, string)>();
            bool expectTable = true;
            for (int i = 0; i < items.Count; i++)
            {
                Node n = items[i];
                if (n.IsSymbol(",") || n.Is("JOIN"))
                {
                    expectTable = true;
                    continue;
                }
                if (!expectTable)
                {
                    continue;
                }
                if (n.IsName)
                {
                    string table = n.Text;
                    while (i + 2 < items.Count && items[i + 1].IsSymbol(".") && items[i + 2].IsName)
                    {
                        table = items[i + 2].Text;
                        i += 2;
                    }
                    string alias = null;
                    int a = i + 1;
                    if (a < items.Count && items[a].Is("AS"))
                    {
                        a++;
                    }
                    if (a < items.Count && items[a].IsName && !OperandBreaks.Contains(items[a].Text) && !items[a].Is("JOIN"))
                    {
                        alias = items[a].Text;
                        i = a;
                    }
                    list.Add((table, alias));
                }
                expectTable = false;
            }
            return list;
        }

        // DELETE t WHERE ...  ->  DELETE FROM t WHERE ...
        private static void RewriteDelete(List<Node> seq)
        {
            if (seq[1].Is("FROM") || seq.Any(n => n.Is("FROM")))
            {
                return;
            }
            seq.Insert(1, W("FROM", true));
        }
    }
}
