// Replacement for Devart's SQL Server provider written for this project: rewrites, at execution, the
// T-SQL the code sends into what MariaDB (sql_mode MSSQL) parses. Only constructs the code uses and
// MariaDB does not parse are touched; GETDATE() is served by a MariaDB function of that name
// (database/company/000_functions.sql) and stays as it is.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Devart.Data.SqlServer
{
    internal static class TSqlRewriter
    {
        private static readonly Regex Token = new Regex(
            @"\s+|(?<comment>--[^\r\n]*|/\*.*?\*/)|N?'(?:[^']|'')*'|\[[^\]]*\]|""[^""]*""|[@#]{0,2}[\p{L}_][\p{L}\p{N}_@#$]*|\d+(?:\.\d+)?|.",
            RegexOptions.Singleline | RegexOptions.Compiled);

        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "DECLARE", "IF", "BEGIN", "RAISERROR", "EXEC", "EXECUTE", "PRINT", "RETURN", "WHILE", "CREATE", "DROP"
        };

        // Whether a [Table].[Column] of a database is of a character type, by database, table and column.
        private static readonly ConcurrentDictionary<string, bool> Characters = new ConcurrentDictionary<string, bool>();

        internal static string Rewrite(string sql, MySqlConnection connection = null)
        {
            // Comments go: MariaDB wants a space after "--", T-SQL does not.
            var tokens = Token.Matches(sql).Cast<Match>().Select(m => m.Groups["comment"].Success ? " " : m.Value).ToList();
            for (int i = 0; i < tokens.Count; i++)
                i = RewriteAt(tokens, i, connection);
            return new Batch(tokens).Emit();
        }

        // Rewrites the construct starting at token i; returns the index to go on after.
        private static int RewriteAt(List<string> t, int i, MySqlConnection connection)
        {
            int next = Next(t, i);
            // dbo. prefixes: MariaDB has no schema dbo.
            if ((Is(t[i], "dbo") || Is(t[i], "[dbo]")) && At(t, next, "."))
                return Remove(t, i, next);
            // Table hints WITH (NOLOCK) and (NOLOCK): dropped.
            if (Is(t[i], "WITH") && At(t, next, "(") && At(t, Next(t, next), "NOLOCK") && At(t, Next(t, Next(t, next)), ")"))
                return Remove(t, i, Next(t, Next(t, next)));
            if (Is(t[i], "(") && At(t, next, "NOLOCK") && At(t, Next(t, next), ")"))
                return Remove(t, i, Next(t, next));
            // LEFT JOIN a CROSS JOIN b ... ON: the ON belongs to the LEFT JOIN, so a CROSS JOIN b ... is parenthesized.
            if (Is(t[i], "JOIN") && (At(t, Previous(t, i), "LEFT") || At(t, Previous(t, i), "OUTER")))
            {
                int on = TopLevel(t, next, t.Count, "ON");
                if (TopLevel(t, next, on, "CROSS") < on)
                {
                    t.Insert(on, ")");
                    t.Insert(next, "(");
                }
            }
            // A number right before a word (= 0AND) is one name to MariaDB: a space parts them.
            if (char.IsDigit(t[i][0]) && i + 1 < t.Count && char.IsLetter(t[i + 1][0]))
                t.Insert(i + 1, " ");
            // CAST(expr AS varchar) is CONVERT(varchar, expr): a string to the + chains below, then CAST(expr AS CHAR).
            if (Is(t[i], "CAST") && At(t, next, "(") && TopLevel(t, next + 1, Close(t, next), "AS") is int cast && cast < Close(t, next) && Is(t[Next(t, cast)], "varchar"))
            {
                int close = Close(t, next);
                var rewritten = new List<string> { "CONVERT", "(" };
                rewritten.AddRange(t.GetRange(cast + 1, close - cast - 1));
                rewritten.Add(",");
                rewritten.AddRange(t.GetRange(next + 1, cast - next - 1));
                rewritten.Add(")");
                t.RemoveRange(i, close - i + 1);
                t.InsertRange(i, rewritten);
                next = Next(t, i);
            }
            // DATEPART(year, x), DATEADD(day, n, x): the part, a word to T-SQL, is a string to the MariaDB functions of these names.
            if ((Is(t[i], "DATEPART") || Is(t[i], "DATEADD")) && At(t, next, "(") && char.IsLetter(t[Next(t, next)][0]) && At(t, Next(t, Next(t, next)), ","))
                t[Next(t, next)] = "'" + t[Next(t, next)] + "'";
            // DATEDIFF(DAY, a, b) is MariaDB's DATEDIFF(b, a).
            if (Is(t[i], "DATEDIFF") && At(t, next, "(") && At(t, Next(t, next), "DAY"))
            {
                int close = Close(t, next), first = TopLevel(t, next + 1, close, ","), second = TopLevel(t, first + 1, close, ",");
                var rewritten = t.GetRange(second + 1, close - second - 1);
                rewritten.Add(",");
                rewritten.AddRange(t.GetRange(first + 1, second - first - 1));
                t.RemoveRange(next + 1, close - next - 1);
                t.InsertRange(next + 1, rewritten);
            }
            // DECLARE @t TABLE (...): the table variable is the temporary table temp_t, and so is every @t of the batch.
            if (Is(t[i], "DECLARE") && t[next].StartsWith("@") && At(t, Next(t, next), "TABLE"))
            {
                for (int n = t.Count - 1; n > next; n--)
                    if (Is(t[n], t[next])) t[n] = "[temp_" + t[next].Substring(1) + "]";
                t[Next(t, next)] = "[temp_" + t[next].Substring(1) + "]";
                t[i] = "CREATE";
                t[next] = "OR REPLACE TEMPORARY TABLE";
            }
            // SELECT a, * FROM t: MariaDB takes a bare * only as the first select item; it is t.*.
            if (t[i] == "*" && At(t, Previous(t, i), ",") && TopLevel(t, next, t.Count, "FROM") is int from && from < t.Count)
                t[i] = t[Next(t, from)] + ".*";
            // A [name] longer than MariaDB's 64 characters (T-SQL allows 128) is cut to its first 64.
            if (t[i].StartsWith("[") && t[i].Length > 66)
                t[i] = t[i].Substring(0, 65) + "]";
            // Show, a column name of the code, is a reserved word of MariaDB: bracketed.
            if (Is(t[i], "Show"))
                t[i] = "[Show]";
            // = 'True' / = 'False': T-SQL converts these strings to the bits 1 / 0, strict MariaDB refuses them.
            else if ((Is(t[i], "'True'") || Is(t[i], "'False'")) && At(t, Previous(t, i), "="))
                t[i] = Is(t[i], "'True'") ? "1" : "0";
            // a + 'text' + b: a chain of + with a string literal (or CONVERT(varchar, x)) in it is CONCAT(a, 'text', b).
            else if ((t[i].EndsWith("'") || Is(t[i], "CONVERT") && At(t, next, "(") && Is(t[Next(t, next)], "varchar")) && (At(t, Next(t, OperandEnd(t, i)), "+") || At(t, Previous(t, i), "+")))
            {
                int first = OperandStart(t, i), last = OperandEnd(t, i);
                while (At(t, Previous(t, first), "+")) first = OperandStart(t, Previous(t, Previous(t, first)));
                while (At(t, Next(t, last), "+")) last = OperandEnd(t, Next(t, Next(t, last)));
                for (int plus = Next(t, OperandEnd(t, first)); plus < last; plus = Next(t, OperandEnd(t, Next(t, plus))))
                    t[plus] = ",";
                t.Insert(last + 1, ")");
                t.InsertRange(first, new[] { "CONCAT", "(" });
                return Is(t[i + 2], "CONVERT") ? i + 1 : i + 2;
            }
            // SCOPE_IDENTITY() is LAST_INSERT_ID().
            else if (Is(t[i], "SCOPE_IDENTITY"))
                t[i] = "LAST_INSERT_ID";
            // #temp tables: named temp_t (# opens a comment to MariaDB and MySqlConnector); CREATE TABLE #t makes a TEMPORARY table.
            else if (Regex.IsMatch(t[i], @"^\[?#\w"))
            {
                if (At(t, Previous(t, i), "TABLE") && At(t, Previous(t, Previous(t, i)), "CREATE"))
                    t[Previous(t, i)] = "TEMPORARY TABLE";
                t[i] = "[temp_" + t[i].Trim('[', ']').Substring(1) + "]";
            }
            // COUNT(...) is an int in T-SQL: INT32() of 000_functions.sql makes it one.
            else if (Is(t[i], "COUNT") && At(t, next, "("))
            {
                t.Insert(Close(t, next) + 1, ")");
                t.InsertRange(i, new[] { "INT32", "(" });
                return i + 2;
            }
            // CONVERT(type, expr[, 101]) is CAST(expr AS type); style 101 is the date as mm/dd/yyyy.
            else if (Is(t[i], "CONVERT") && At(t, next, "("))
            {
                int close = Close(t, next), comma = TopLevel(t, next + 1, close, ","), style = TopLevel(t, comma + 1, close, ",");
                string type = Text(t, next + 1, comma).Trim().ToUpperInvariant();
                var expression = t.GetRange(comma + 1, style - comma - 1);
                bool us = style < close && Text(t, style + 1, close).Trim() == "101";
                var rewritten = new List<string> { !us ? "CAST" : type.StartsWith("DATE") ? "STR_TO_DATE" : "DATE_FORMAT", "(" };
                rewritten.AddRange(expression);
                rewritten.Add(us ? ", '%m/%d/%Y'" : " AS " + Regex.Replace(type, @"^N?(VAR)?CHAR\s*(\(\s*MAX\s*\))?", "CHAR"));
                rewritten.Add(")");
                t.RemoveRange(i, close - i + 1);
                t.InsertRange(i, rewritten);
            }
            // [T].[a] + [T].[b]: + of character columns (as information_schema types them) is concatenation in T-SQL, CONCAT(a, b) in MariaDB.
            else if (connection != null && Column(t, i) > i && !At(t, Previous(t, i), "+") && !At(t, Previous(t, i), "."))
            {
                var columns = new List<int> { i };
                for (int plus = Next(t, Column(t, i)); At(t, plus, "+") && Column(t, Next(t, plus)) > 0; plus = Next(t, Column(t, columns.Last())))
                    columns.Add(Next(t, plus));
                if (columns.Count > 1 && columns.All(c => IsCharacter(connection, t[c], t[Column(t, c)])))
                {
                    int last = Column(t, columns.Last());
                    foreach (int column in columns.Skip(1))
                        t[Previous(t, column)] = ",";
                    t.Insert(last + 1, ")");
                    t.InsertRange(i, new[] { "CONCAT", "(" });
                    return i + 2;
                }
            }
            return i;
        }

        // The [Column] of a [Table].[Column] starting at i, or -1.
        private static int Column(List<string> t, int i)
        {
            int dot = Next(t, i), column = Next(t, dot);
            return i < t.Count && t[i].StartsWith("[") && At(t, dot, ".") && column < t.Count && t[column].StartsWith("[") && !At(t, Next(t, column), ".") ? column : -1;
        }

        // Whether [Table].[Column] of the connection's database is of a character type; looked up once.
        private static bool IsCharacter(MySqlConnection connection, string table, string column)
        {
            return Characters.GetOrAdd(connection.Database + "." + table + "." + column, key =>
            {
                var query = new MySqlCommand("SELECT DATA_TYPE FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table AND COLUMN_NAME = @column", connection);
                query.Parameters.AddWithValue("@table", table.Trim('[', ']'));
                query.Parameters.AddWithValue("@column", column.Trim('[', ']'));
                return Regex.IsMatch(Convert.ToString(query.ExecuteScalar()), "char|text");
            });
        }

        // Removes tokens first to last; the token after them is looked at next.
        private static int Remove(List<string> t, int first, int last)
        {
            t.RemoveRange(first, last - first + 1);
            return first - 1;
        }

        private static bool Is(string token, string word)
        {
            return string.Equals(token, word, StringComparison.OrdinalIgnoreCase);
        }

        private static bool At(List<string> t, int i, string word)
        {
            return i < t.Count && Is(t[i], word);
        }

        private static bool IsSpace(string token)
        {
            return token.Trim().Length == 0;
        }

        private static int Next(List<string> t, int i)
        {
            do i++; while (i < t.Count && IsSpace(t[i]));
            return i;
        }

        private static int Previous(List<string> t, int i)
        {
            do i--; while (i >= 0 && IsSpace(t[i]));
            return i;
        }

        // The first and last token of the operand (name, literal, (...) or f(...)) ending or starting at i.
        private static int OperandStart(List<string> t, int i)
        {
            if (t[i] == ")")
            {
                for (int depth = 0; i >= 0; i--)
                    if (t[i] == ")") depth++;
                    else if (t[i] == "(" && --depth == 0) break;
                if (i > 0 && char.IsLetter(t[i - 1][0]))
                    i--;
            }
            for (int previous = Previous(t, i); At(t, previous, "."); previous = Previous(t, i))
                i = Previous(t, previous);
            return i;
        }

        private static int OperandEnd(List<string> t, int i)
        {
            if (t[i] == "(")
                return Close(t, i);
            while (At(t, Next(t, i), ".")) i = Next(t, Next(t, i));
            return At(t, i + 1, "(") && char.IsLetter(t[i][0]) ? Close(t, i + 1) : i;
        }

        // The ")" closing the "(" at open.
        private static int Close(List<string> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i] == "(") depth++;
                else if (t[i] == ")" && --depth == 0) return i;
            }
            return t.Count;
        }

        // The first word (or ",") outside parentheses from start, or end.
        private static int TopLevel(List<string> t, int start, int end, string word)
        {
            int depth = 0;
            for (int i = start; i < end; i++)
            {
                if (t[i] == "(") depth++;
                else if (t[i] == ")") depth--;
                else if (depth == 0 && Is(t[i], word)) return i;
            }
            return end;
        }

        private static string Text(List<string> t, int start, int end)
        {
            return string.Concat(t.Skip(start).Take(end - start));
        }

        // The statements of a batch, separated by ";"; IF/ELSE and BEGIN/END become a compound
        // statement (BEGIN NOT ATOMIC ... END) with IF ... THEN ... ELSE ... END IF.
        private sealed class Batch
        {
            private readonly List<string> _t;
            private readonly StringBuilder _out = new StringBuilder();
            private int _i;
            private bool _compound;
            private bool _leave;

            internal Batch(List<string> tokens)
            {
                _t = tokens;
            }

            internal string Emit()
            {
                while (Skip() < _t.Count)
                    Statement();
                return _compound ? (_leave ? "BEGIN NOT ATOMIC batch: BEGIN " + _out + " END; END" : "BEGIN NOT ATOMIC " + _out + " END") : _out.ToString();
            }

            private int Skip()
            {
                while (_i < _t.Count && IsSpace(_t[_i]))
                    _out.Append(_t[_i++]);
                return _i;
            }

            private void Statement()
            {
                if (Skip() >= _t.Count)
                    return;
                if (_t[_i] == ";")
                {
                    _i++;
                }
                else if (Is(_t[_i], "BEGIN"))
                {
                    _compound = true;
                    _i++;
                    while (Skip() < _t.Count && !Is(_t[_i], "END"))
                        Statement();
                    _i++;
                }
                else if (Is(_t[_i], "IF"))
                {
                    _compound = true;
                    int end = End(_i + 1, null);
                    _out.Append("IF ").Append(Text(_t, _i + 1, end)).Append(" THEN ");
                    _i = end;
                    Statement();
                    while (Skip() < _t.Count && _t[_i] == ";")
                        _i++;
                    if (_i < _t.Count && Is(_t[_i], "ELSE"))
                    {
                        _i++;
                        _out.Append(" ELSE ");
                        Statement();
                    }
                    _out.Append(" END IF;");
                }
                else
                {
                    int end = End(_i + 1, _t[_i]);
                    var statement = _t.GetRange(_i, end - _i);
                    _i = end;
                    if (Is(statement[0], "DECLARE"))
                        statement = Declare(statement);
                    else if (Is(statement[0], "EXEC") || Is(statement[0], "EXECUTE"))
                        statement = Exec(statement);
                    // PRINT x is DO x: evaluated, shown nowhere.
                    else if (Is(statement[0], "PRINT"))
                        statement[0] = "DO";
                    // RETURN ends the batch: LEAVE of the compound statement, labelled batch.
                    else if (Is(statement[0], "RETURN"))
                    {
                        _compound = _leave = true;
                        statement = new List<string> { "LEAVE batch" };
                    }
                    else if (Is(statement[0], "RAISERROR"))
                    {
                        _compound = true;
                        statement = RaiseError(statement);
                    }
                    else
                        statement = Select(statement);
                    _out.Append(string.Concat(statement)).Append(';');
                }
            }

            // Where the statement (or IF condition, first == null) from start ends: at ";", at an
            // ELSE or END of the enclosing block, or where the next statement starts.
            private int End(int start, string first)
            {
                int depth = 0, cases = 0;
                bool values = false, set = false, select = false;
                string previous = first ?? "";
                for (int i = start; i < _t.Count; i++)
                {
                    string token = _t[i];
                    if (token == "(") depth++;
                    else if (token == ")") depth--;
                    else if (depth > 0 || IsSpace(token)) continue;
                    else if (token == ";") return i;
                    else if (Is(token, "CASE")) cases++;
                    else if (Is(token, "END") && cases > 0) cases--;
                    else if ((Is(token, "END") || Is(token, "ELSE")) && cases == 0) return i;
                    else if (Is(token, "VALUES")) values = true;
                    else if (Is(token, "SELECT") && (Is(first, "INSERT") && !values && !select || new[] { "UNION", "ALL", "EXCEPT", "INTERSECT" }.Any(w => Is(previous, w)))) select = true;
                    else if (Is(token, "SET") && Is(first, "UPDATE") && !set) set = true;
                    else if (StatementStarts.Contains(token)) return i;
                    if (!IsSpace(token)) previous = token;
                }
                return _t.Count;
            }

            // DECLARE @x type [= value], ...: the locals become user variables, set to NULL or the value.
            private static List<string> Declare(List<string> s)
            {
                var parts = new List<string>();
                for (int start = 1, comma; start < s.Count; start = comma + 1)
                {
                    comma = TopLevel(s, start, s.Count, ",");
                    int name = Next(s, start - 1), equals = s.FindIndex(start, comma - start, token => token == "=");
                    parts.Add(s[name] + " = " + (equals < 0 ? "NULL" : Text(s, equals + 1, comma).Trim()));
                }
                return new List<string> { "SET ", string.Join(", ", parts), " " };
            }

            // EXEC proc @a, @p = @b is CALL proc(@a, @b): arguments by position, as the procedures declare them.
            private static List<string> Exec(List<string> s)
            {
                int name = Next(s, 0), start = Next(s, name);
                var arguments = new List<string>();
                for (int comma; start < s.Count; start = comma + 1)
                {
                    comma = TopLevel(s, start, s.Count, ",");
                    int equals = s.FindIndex(start, comma - start, token => token == "=");
                    arguments.Add(Text(s, equals < 0 ? start : equals + 1, comma).Trim());
                }
                // A value that is no variable goes in a variable @__argN: MariaDB wants one for an OUT parameter.
                arguments = arguments.Where(a => a.Length > 0).ToList();
                var values = Enumerable.Range(0, arguments.Count).Where(n => !arguments[n].StartsWith("@")).Select(n => "@__arg" + n + " = " + arguments[n]).ToList();
                arguments = arguments.Select((a, n) => a.StartsWith("@") ? a : "@__arg" + n).ToList();
                return new List<string> { values.Count > 0 ? "SET " + string.Join(", ", values) + "; CALL " : "CALL ", s[name], "(", string.Join(", ", arguments), ")" };
            }

            // RAISERROR(message, severity, state) is SIGNAL with SQL Server's number 50000.
            private static List<string> RaiseError(List<string> s)
            {
                int open = s.IndexOf("(");
                return new List<string> { "SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = ", Text(s, open + 1, TopLevel(s, open + 1, s.Count, ",")).Trim(), ", MYSQL_ERRNO = 50000 " };
            }

            // SELECT TOP n ... is SELECT ... LIMIT n; SELECT @x = expr, ... is SELECT expr, ... INTO @x, ...
            // (LIMIT 1: MariaDB refuses several rows into variables).
            private static List<string> Select(List<string> s)
            {
                // DELETE [Table] WHERE ... needs its FROM in MariaDB.
                if (Is(s[0], "DELETE") && TopLevel(s, 1, s.Count, "FROM") == s.Count)
                    s.Insert(1, " FROM");
                // UPDATE t SET c = ... FROM t JOIN ... WHERE ... is UPDATE t JOIN ... SET t.c = ... WHERE ... in MariaDB.
                int where = TopLevel(s, 1, s.Count, "WHERE"), source = TopLevel(s, 1, where, "FROM");
                if (Is(s[0], "UPDATE") && source < where)
                {
                    int set = TopLevel(s, 1, source, "SET");
                    string target = Text(s, 1, set).Trim();
                    var assignments = s.GetRange(set, source - set);
                    for (int column = Next(assignments, 0); column < assignments.Count; column = Next(assignments, TopLevel(assignments, column, assignments.Count, ",")))
                        if (!At(assignments, Next(assignments, column), "."))
                            assignments[column] = target + "." + assignments[column];
                    var rewritten = new List<string> { "UPDATE" };
                    rewritten.AddRange(s.GetRange(source + 1, where - source - 1));
                    rewritten.AddRange(assignments);
                    rewritten.Add(" ");
                    rewritten.AddRange(s.GetRange(where, s.Count - where));
                    s = rewritten;
                }
                bool limited = false;
                for (int i = s.FindIndex(token => Is(token, "TOP")); i >= 0; i = s.FindIndex(token => Is(token, "TOP")))
                {
                    int count = Next(s, i), end = At(s, count, "(") ? Next(s, Next(s, count)) : count;
                    string limit = " LIMIT " + s[At(s, count, "(") ? Next(s, count) : count] + " ";
                    s.RemoveRange(i, end - i + 1);
                    int depth = 0, j = i;
                    for (; j < s.Count && depth >= 0; j++)
                        depth += s[j] == "(" ? 1 : s[j] == ")" ? -1 : 0;
                    s.Insert(depth < 0 ? j - 1 : j, limit);
                    limited = true;
                }
                int item = Next(s, 0);
                if (At(s, item, "DISTINCT"))
                    item = Next(s, item);
                if (!Is(s[0], "SELECT") || item >= s.Count || !s[item].StartsWith("@") || !At(s, Next(s, item), "="))
                    return s;
                var targets = new List<string>();
                int first = item;
                while (true)
                {
                    if (s[item].StartsWith("@") && At(s, Next(s, item), "="))
                    {
                        targets.Add(s[item]);
                        s.RemoveRange(item, Next(s, item) - item + 1);
                    }
                    int comma = TopLevel(s, item, s.Count, ","), from = TopLevel(s, item, s.Count, "FROM");
                    if (from <= comma)
                    {
                        // One variable: DO (SELECT @x := expr ...), which like T-SQL counts no row affected and keeps @x when no row is found.
                        if (targets.Count == 1) { s.Insert(first, targets[0] + " := "); s.Insert(0, "DO ("); s.Add((limited ? "" : " LIMIT 1") + ")"); return s; }
                        s.Insert(from, " INTO " + string.Join(", ", targets) + " ");
                        break;
                    }
                    item = Next(s, comma);
                }
                if (!limited)
                    s.Add(" LIMIT 1");
                return s;
            }
        }
    }
}
