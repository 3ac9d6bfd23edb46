// Stand-in for Microsoft SQL Server: turns the T-SQL a client sends into PostgreSQL statements
// (identifiers, types, functions, TOP, OUTPUT, ODBC escapes, DDL, catalog names, logins, users).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIn.SqlServer {
    enum TT { Word, Ident, Str, Num, Var, Op, LP, RP, Comma, Dot, Semi, LB, RB }

    class Tok {
        public TT T;
        public string S;
        public string Up => S.ToUpperInvariant();
        public override string ToString() => S;
    }

    /// <summary>One PostgreSQL statement of a translated T-SQL statement.</summary>
    class Step {
        public string Sql;
        public List<string> Params = new List<string>();
        public ushort Cmd = 0xC1;
        public bool Count;
        public bool Helper;
    }

    /// <summary>A translated T-SQL statement: what the session does for it.</summary>
    class Stmt {
        public List<Step> Steps = new List<Step>();
        public string Use, CreateDb, DropDb, Tran;
        public string Relation;
        public List<string> Proc;
        public List<(string Name, Tok Value)> ProcArgs;
        public bool Ddl;
        public string Text;
        public Step Add(string sql, ushort cmd = 0xC1, bool count = false, bool helper = false) {
            var s = new Step { Sql = sql, Cmd = cmd, Count = count, Helper = helper };
            Steps.Add(s);
            return s;
        }
    }

    class TsqlException : Exception {
        public int Number;
        public TsqlException(int number, string msg) : base(msg) { Number = number; }
    }

    class Translator {
        static readonly HashSet<string> Keywords = new HashSet<string>(@"ADD ALL ALTER AND ANY AS ASC AUTHORIZATION BEGIN BETWEEN BY CASCADE CASE CHECK CLUSTERED
COLLATE COLUMN COMMIT CONSTRAINT CREATE CROSS CURRENT DATABASE DEFAULT DELETE DESC DISTINCT DROP ELSE END ESCAPE EXCEPT EXEC EXECUTE EXISTS
FETCH FIRST FOLLOWING FOR FOREIGN FROM FULL FUNCTION GO GRANT GROUP HAVING IDENTITY IF IN INCLUDE INDEX INNER INSERT INTERSECT INTO IS JOIN KEY
LEFT LIKE LOGIN MEMBER NEXT NO NOCHECK NONCLUSTERED NOT NULL OFFSET ON ONLY OR ORDER OUTER OUTPUT OVER PARTITION PERCENT PRECEDING PRIMARY
PROC PROCEDURE RANGE REFERENCES RETURNS RIGHT ROLE ROLLBACK ROW ROWS SCHEMA SELECT SET SOME TABLE THEN TIES TO TOP TRAN TRANSACTION TRUNCATE
UNBOUNDED UNION UNIQUE UPDATE USE USER USING VALUES VIEW WHEN WHERE WINDOWS WITH ACTION APPLY"
            .Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));

        readonly string mDb;
        readonly Func<string, bool> mIsDatabase;
        /// <summary>Gives the FROM item that reads an object of another database (db, schema, object).</summary>
        public Func<string, string, string, string> CrossDatabase;
        /// <summary>Gives the PostgreSQL type of a column (table or alias, column), or null when unknown.</summary>
        public Func<string, string, string> ColumnType;
        List<Tok> t;
        List<string> mParams;

        public Translator(string currentDb, Func<string, bool> isDatabase) { mDb = currentDb; mIsDatabase = isDatabase; }

        // ---------------- tokens ----------------

        public static List<Tok> Tokenize(string s) {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n) {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') {
                    int depth = 0;
                    do {
                        if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { depth--; i += 2; }
                        else i++;
                    } while (i < n && depth > 0);
                    continue;
                }
                int st = i;
                // An N'...' literal gives the same string token as a plain '...' literal, so the
                // nvarchar type that SQL Server gives an N literal is not kept in this stub.
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'') {
                    var sb = new StringBuilder();
                    i++;
                    while (i < n) {
                        if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Tok { T = TT.Str, S = sb.ToString() });
                    continue;
                }
                if (c == '[' || c == '"') {
                    char close = c == '[' ? ']' : '"';
                    var sb = new StringBuilder();
                    i++;
                    while (i < n) {
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Tok { T = TT.Ident, S = sb.ToString() });
                    continue;
                }
                if (c == '@') {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    r.Add(new Tok { T = TT.Var, S = s.Substring(st, i - st) });
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1]))) {
                    if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X')) {
                        i += 2;
                        while (i < n && Uri.IsHexDigit(s[i])) i++;
                    } else {
                        while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                        if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+')) {
                            i += 2;
                            while (i < n && char.IsDigit(s[i])) i++;
                        }
                    }
                    r.Add(new Tok { T = TT.Num, S = s.Substring(st, i - st) });
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#') {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
                    r.Add(new Tok { T = TT.Word, S = s.Substring(st, i - st) });
                    continue;
                }
                i++;
                switch (c) {
                    case '(': r.Add(new Tok { T = TT.LP, S = "(" }); break;
                    case ')': r.Add(new Tok { T = TT.RP, S = ")" }); break;
                    case ',': r.Add(new Tok { T = TT.Comma, S = "," }); break;
                    case '.': r.Add(new Tok { T = TT.Dot, S = "." }); break;
                    case ';': r.Add(new Tok { T = TT.Semi, S = ";" }); break;
                    case '{': r.Add(new Tok { T = TT.LB, S = "{" }); break;
                    case '}': r.Add(new Tok { T = TT.RB, S = "}" }); break;
                    default:
                        string op = c.ToString();
                        if (i < n && "=<>".IndexOf(s[i]) >= 0 && "<>!=+-*/%&|^".IndexOf(c) >= 0) op += s[i++];
                        r.Add(new Tok { T = TT.Op, S = op });
                        break;
                }
            }
            return r;
        }

        static readonly HashSet<string> StatementStarts = new HashSet<string> { "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "EXEC", "EXECUTE", "USE", "SET", "DECLARE", "GRANT", "TRUNCATE", "PRINT", "BEGIN", "COMMIT", "ROLLBACK", "IF", "WITH", "MERGE", "GO" };

        /// <summary>Splits a batch at semicolons and where a new statement starts without one.</summary>
        public static List<List<Tok>> Split(List<Tok> all) {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            bool inCreateProc = false;
            for (int i = 0; i < all.Count; i++) {
                var k = all[i];
                if (k.T == TT.LP) depth++;
                if (k.T == TT.RP) depth--;
                if (k.T == TT.Semi && depth == 0 && !inCreateProc) { if (cur.Count > 0) res.Add(cur); cur = new List<Tok>(); continue; }
                if (depth == 0 && cur.Count > 0 && k.T == TT.Word && StatementStarts.Contains(k.Up) && !inCreateProc && NewStatementAt(cur, all, i)) {
                    res.Add(cur); cur = new List<Tok>();
                }
                if (cur.Count == 1 && (cur[0].Up == "CREATE" || cur[0].Up == "ALTER") && (k.Up == "PROCEDURE" || k.Up == "PROC" || k.Up == "FUNCTION")) inCreateProc = true;
                cur.Add(k);
            }
            if (cur.Count > 0) res.Add(cur);
            return res;
        }

        static bool NewStatementAt(List<Tok> cur, List<Tok> all, int i) {
            string w = all[i].Up, first = cur[0].Up, prev = cur[cur.Count - 1].Up;
            switch (w) {
                case "WITH": return false;
                case "IF": return first != "DROP";
                case "SELECT":
                    return !(first == "INSERT" || first == "CREATE" || first == "ALTER" || first == "WITH" || first == "DECLARE"
                        || prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT");
                case "SET": return !(first == "UPDATE" || first == "ALTER" || first == "CREATE");
                case "DELETE": case "UPDATE": case "INSERT":
                    return !(prev == "ON" || prev == "FOR" || prev == "OF" || prev == "," || first == "GRANT" || first == "DENY" || first == "REVOKE");
                case "DROP": case "ALTER": return first != "ALTER";
                case "BEGIN": case "COMMIT": case "ROLLBACK": return !(first == "BEGIN" || first == "COMMIT" || first == "ROLLBACK") || cur.Count > 2;
                default: return true;
            }
        }

        // ---------------- statements ----------------

        public Stmt Translate(List<Tok> tokens, string text) {
            t = tokens;
            var st = new Stmt { Text = text };
            mParams = new List<string>();
            string w0 = t[0].T == TT.Word ? t[0].Up : t[0].T == TT.LP ? "(" : "";
            string w1 = t.Count > 1 ? t[1].Up : "";
            switch (w0) {
                case "SELECT": case "(": case "WITH":
                    Add(st, Expr(0, t.Count), 0xC1, false);
                    break;
                case "INSERT": Add(st, Insert(), 0xC3, true); break;
                case "UPDATE": Add(st, Update(), 0xC5, true); break;
                case "DELETE": Add(st, Delete(), 0xC4, true); break;
                case "TRUNCATE": Add(st, Expr(0, t.Count), 0xC4, false); break;
                case "USE": st.Use = Name(1); break;
                // SET options, PRINT, GO, GRANT, REVOKE, DENY and CHECKPOINT are accepted here and
                // do nothing. SQL Server applies the option, returns the message, changes
                // permissions or writes a checkpoint.
                case "SET": case "PRINT": case "GO": case "GRANT": case "REVOKE": case "DENY": case "CHECKPOINT":
                    // In this stub, assigning a variable with SET @v throws. SQL Server instead
                    // stores the value for the rest of the batch.
                    if (w0 == "SET" && t.Count > 1 && t[1].T == TT.Var) throw new TsqlException(102, "The stand-in does not hold T-SQL variables.");
                    break;
                case "BEGIN":
                    if (w1 == "TRAN" || w1 == "TRANSACTION") st.Tran = "BEGIN";
                    else throw new TsqlException(102, "The stand-in does not run T-SQL blocks (BEGIN ... END).");
                    break;
                case "COMMIT": st.Tran = "COMMIT"; break;
                case "ROLLBACK": st.Tran = "ROLLBACK"; break;
                case "EXEC": case "EXECUTE": Exec(st, 1); break;
                case "CREATE": Create(st); break;
                case "ALTER": Alter(st); break;
                case "DROP": Drop(st); break;
                default:
                    // DECLARE, IF and WHILE throw error 102 here, as do BEGIN ... END blocks
                    // above. SQL Server runs them as control-of-flow statements.
                    if (t[0].T == TT.Word && t.Count >= 1 && !Keywords.Contains(w0) && w0 != "DECLARE" && w0 != "IF" && w0 != "WHILE") { Exec(st, 0); break; }
                    throw new TsqlException(102, $"The stand-in does not run T-SQL statements that start with '{t[0].S}'.");
            }
            return st;
        }

        void Add(Stmt st, string sql, ushort cmd, bool count) {
            var s = st.Add(sql, cmd, count);
            s.Params = mParams;
            mParams = new List<string>();
        }

        string Name(int i) => t[i].S;

        static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";
        static string L(string s) => "'" + s.Replace("'", "''") + "'";

        /// <summary>Reads a dotted object name at i; returns its parts and moves i past it.</summary>
        List<string> ObjName(ref int i) {
            var parts = new List<string>();
            while (i < t.Count) {
                if (t[i].T == TT.Dot) { parts.Add(""); i++; continue; }
                if (t[i].T != TT.Ident && t[i].T != TT.Word) break;
                parts.Add(t[i].S);
                i++;
                if (i < t.Count && t[i].T == TT.Dot) { i++; if (i < t.Count && t[i].T == TT.Dot) { parts.Add(""); i++; } continue; }
                break;
            }
            if (parts.Count == 3) {
                if (!string.Equals(parts[0], mDb, StringComparison.OrdinalIgnoreCase))
                    throw new TsqlException(2760, $"The stand-in changes objects of the current database only ('{parts[0]}').");
                parts.RemoveAt(0);
            }
            // An omitted schema always becomes dbo here. SQL Server first looks in the caller's
            // default schema.
            for (int k = 0; k < parts.Count; k++) if (parts[k] == "") parts[k] = "dbo";
            return parts;
        }

        static string QName(List<string> parts) => string.Join(".", parts.Select(Q));

        string Insert() {
            // INSERT [INTO] t [(cols)] [OUTPUT INSERTED.x, ...] VALUES (...) | SELECT ... | DEFAULT VALUES
            int i = 1;
            if (t[i].Up == "INTO") i++;
            int nameStart = i;
            var name = ObjName(ref i);
            var sb = new StringBuilder("INSERT INTO " + QName(name));
            int outStart = -1, outEnd = -1;
            for (int k = i, d = 0; k < t.Count; k++) {
                if (t[k].T == TT.LP) d++;
                if (t[k].T == TT.RP) d--;
                if (d == 0 && t[k].Up == "OUTPUT" && t[k].T == TT.Word) outStart = k;
                if (d == 0 && outStart >= 0 && outEnd < 0 && k > outStart && (t[k].Up == "VALUES" || t[k].Up == "SELECT" || t[k].Up == "DEFAULT")) outEnd = k;
            }
            string returning = "";
            if (outStart >= 0) {
                returning = " RETURNING " + Returning(outStart + 1, outEnd, "INSERTED");
                sb.Append(" " + Expr(i, outStart) + " " + Expr(outEnd, t.Count));
            } else sb.Append(" " + Expr(i, t.Count));
            return sb.ToString().TrimEnd() + returning;
        }

        string Returning(int a, int b, string prefix) {
            var list = new List<string>();
            foreach (var (s, e) in SplitArgs(a, b)) {
                int k = s;
                if (t[k].Up == prefix && k + 1 < e && t[k + 1].T == TT.Dot) k += 2;
                list.Add(Expr(k, e));
            }
            return string.Join(", ", list);
        }

        string Update() {
            int i = 1;
            var name = ObjName(ref i);
            var sb = new StringBuilder("UPDATE " + QName(name) + " ");
            int outStart = -1, outEnd = -1;
            for (int k = i, d = 0; k < t.Count; k++) {
                if (t[k].T == TT.LP) d++;
                if (t[k].T == TT.RP) d--;
                if (d == 0 && t[k].T == TT.Word && t[k].Up == "OUTPUT") outStart = k;
                if (d == 0 && outStart >= 0 && outEnd < 0 && k > outStart && (t[k].Up == "FROM" || t[k].Up == "WHERE")) outEnd = k;
            }
            if (outStart >= 0 && outEnd < 0) outEnd = t.Count;
            string body = outStart >= 0 ? Expr(i, outStart) + " " + Expr(outEnd, t.Count) : Expr(i, t.Count);
            sb.Append(body);
            if (outStart >= 0) sb.Append(" RETURNING " + Returning(outStart + 1, outEnd, "INSERTED"));
            return sb.ToString();
        }

        string Delete() {
            int i = 1;
            if (t[i].Up == "FROM") i++;
            var name = ObjName(ref i);
            int outStart = -1, outEnd = t.Count;
            for (int k = i, d = 0; k < t.Count; k++) {
                if (t[k].T == TT.LP) d++;
                if (t[k].T == TT.RP) d--;
                if (d == 0 && t[k].T == TT.Word && t[k].Up == "OUTPUT") outStart = k;
                if (d == 0 && outStart >= 0 && k > outStart && t[k].Up == "WHERE") { outEnd = k; break; }
            }
            string body = outStart >= 0 ? Expr(i, outStart) + " " + Expr(outEnd, t.Count) : Expr(i, t.Count);
            return "DELETE FROM " + QName(name) + " " + body + (outStart >= 0 ? " RETURNING " + Returning(outStart + 1, outEnd, "DELETED") : "");
        }

        void Exec(Stmt st, int i) {
            if (i < t.Count && t[i].T == TT.Var && i + 1 < t.Count && t[i + 1].S == "=") i += 2;
            var name = ObjName(ref i);
            string last = name[name.Count - 1];
            if (!last.StartsWith("sp_", StringComparison.OrdinalIgnoreCase)) {
                st.Proc = name;
                st.ProcArgs = new List<(string, Tok)>();
                foreach (var (s, e) in SplitArgs(i, t.Count)) {
                    int k = s;
                    string pn = null;
                    if (e - s >= 3 && t[s].T == TT.Var && t[s + 1].S == "=") { pn = t[s].S; k = s + 2; }
                    if (e - k > 1 && !(e - k == 2 && (t[k + 1].Up == "OUTPUT" || t[k + 1].Up == "OUT")))
                        throw new TsqlException(102, "The stand-in passes parameters, literals and NULL to procedures, not expressions.");
                    st.ProcArgs.Add((pn, t[k]));
                }
                return;
            }
            var args = new List<string>();
            foreach (var (s, e) in SplitArgs(i, t.Count)) {
                if (e - s >= 3 && t[s].T == TT.Var && t[s + 1].S == "=") args.Add(Q(t[s].S.Substring(1)) + " => " + Expr(s + 2, e));
                else args.Add(Expr(s, e));
            }
            Add(st, "SELECT * FROM " + ProcName(name) + "(" + string.Join(", ", args) + ")", 0xE0, false);
        }

        static string ProcName(List<string> name) {
            string last = name[name.Count - 1];
            if (last.StartsWith("sp_", StringComparison.OrdinalIgnoreCase) && (name.Count == 1 || name[0].Equals("sys", StringComparison.OrdinalIgnoreCase)))
                return "tsql." + last.ToLowerInvariant();
            return QName(name);
        }

        void Create(Stmt st) {
            int i = 1;
            string w = t[i].Up;
            bool unique = false;
            while (w == "UNIQUE" || w == "CLUSTERED" || w == "NONCLUSTERED") { if (w == "UNIQUE") unique = true; w = t[++i].Up; }
            i++;
            switch (w) {
                case "TABLE": CreateTable(st, i); break;
                case "INDEX": {
                        string idx = t[i++].S;
                        if (t[i].Up != "ON") throw new TsqlException(102, "Incorrect syntax near 'INDEX'.");
                        i++;
                        var tab = ObjName(ref i);
                        // The PostgreSQL index is named table$index because PostgreSQL index names
                        // are unique per schema, while SQL Server keeps index names per table.
                        // Drop builds the same name.
                        string pgName = tab[tab.Count - 1] + "$" + idx;
                        int end = t.Count;
                        string rest = Ddl(i, end);
                        Add(st, $"CREATE {(unique ? "UNIQUE " : "")}INDEX {Q(pgName)} ON {QName(tab)} {rest}", 0, false);
                        st.Ddl = true;
                        break;
                    }
                case "VIEW": CreateView(st, i, st.Text); break;
                case "SCHEMA": {
                        Add(st, "CREATE SCHEMA " + Q(t[i].S), 0, false);
                        st.Ddl = true;
                        break;
                    }
                case "DATABASE": st.CreateDb = t[i].S; break;
                case "LOGIN": {
                        string login = t[i].S;
                        if (i + 1 < t.Count && t[i + 1].Up == "FROM") Add(st, "CREATE ROLE " + Q(login) + " NOLOGIN", 0, false);
                        else if (i + 4 < t.Count && t[i + 1].Up == "WITH" && t[i + 2].Up == "PASSWORD" && t[i + 4].T == TT.Str)
                            Add(st, "CREATE ROLE " + Q(login) + " LOGIN PASSWORD " + L(t[i + 4].S), 0, false);
                        else throw new TsqlException(102, "Incorrect syntax near 'LOGIN'.");
                        break;
                    }
                case "USER": {
                        string user = t[i].S, login = user, schema = "dbo";
                        for (int k = i + 1; k < t.Count; k++) {
                            if (t[k].Up == "LOGIN" && k + 1 < t.Count) login = t[k + 1].S;
                            if (t[k].Up == "DEFAULT_SCHEMA" && k + 2 < t.Count) schema = t[k + 2].S;
                        }
                        Add(st, $"SELECT tsql.create_user({L(user)}, {L(login)}, {L(schema)})", 0xE0, false);
                        break;
                    }
                case "ROLE":
                    Add(st, $"SELECT tsql.create_user({L(t[i].S)}, NULL, NULL)", 0xE0, false);
                    break;
                case "PROCEDURE": case "PROC": {
                        var n = ObjName(ref i);
                        if (n.Count == 1) n.Insert(0, "dbo");
                        Add(st, $"SELECT tsql.create_procedure({L(n[0])}, {L(n[1])}, {L(st.Text.Trim())}, false)", 0, false);
                        break;
                    }
                default:
                    throw new TsqlException(102, $"The stand-in does not run CREATE {t[i - 1].S}.");
            }
        }

        void CreateView(Stmt st, int i, string text) {
            var name = ObjName(ref i);
            if (name.Count == 1) name.Insert(0, "dbo");
            int asAt = i;
            while (asAt < t.Count && t[asAt].Up != "AS") asAt++;
            string cols = asAt > i && t[i].T == TT.LP ? Expr(i, asAt) + " " : "";
            Add(st, $"CREATE VIEW {QName(name)} {cols}AS {Expr(asAt + 1, t.Count)}", 0, false);
            var m = st.Add($"INSERT INTO tsql_meta.views(schema_name, view_name, definition) VALUES ({L(name[0])}, {L(name[1])}, {L(text.Trim())}) " +
                "ON CONFLICT (schema_name, view_name) DO UPDATE SET definition = EXCLUDED.definition", 0, false, true);
            st.Ddl = true;
        }

        void CreateTable(Stmt st, int i) {
            var name = ObjName(ref i);
            if (t[i].T != TT.LP) throw new TsqlException(102, "Incorrect syntax near 'TABLE'.");
            int close = Match(i);
            var items = new List<string>();
            var comments = new List<string>();
            foreach (var (s, e) in SplitArgs(i + 1, close)) {
                if (IsConstraintStart(s)) items.Add(Ddl(s, e));
                else items.Add(ColumnDef(s, e, name, comments));
            }
            Add(st, $"CREATE TABLE {QName(name)} (" + string.Join(", ", items) + ")", 0, false);
            foreach (var c in comments) st.Add(c, 0, false, true);
            st.Ddl = true;
        }

        bool IsConstraintStart(int s) {
            string u = t[s].T == TT.Word ? t[s].Up : "";
            return u == "CONSTRAINT" || u == "PRIMARY" || u == "FOREIGN" || u == "UNIQUE" || u == "CHECK";
        }

        /// <summary>A column definition: name, type (mapped, its T-SQL spelling kept as the column comment), options.</summary>
        string ColumnDef(int s, int e, List<string> table, List<string> comments) {
            string col = t[s].S;
            int i = s + 1;
            var (pg, spec) = MapType(ref i);
            comments.Add($"COMMENT ON COLUMN {QName(table)}.{Q(col)} IS {L(spec)}");
            var (stored, check) = Stored(pg, col);
            var sb = new StringBuilder(Q(col) + " " + stored);
            if (i < e && t[i].Up == "IDENTITY") {
                i++;
                string seed = "1", inc = "1";
                if (i < e && t[i].T == TT.LP) { int m = Match(i); var a = SplitArgs(i + 1, m); if (a.Count == 2) { seed = Expr(a[0].Item1, a[0].Item2); inc = Expr(a[1].Item1, a[1].Item2); } i = m + 1; }
                sb.Append($" GENERATED BY DEFAULT AS IDENTITY (START WITH {seed} INCREMENT BY {inc})");
            }
            if (i < e) sb.Append(" " + Ddl(i, e));
            if (check != null) sb.Append(" " + check);
            return sb.ToString();
        }

        /// <summary>A text column is stored as citext, so that it compares, sorts and groups without
        /// regard to case as under SQL Server's default collation; its length limit becomes a check.</summary>
        static (string type, string check) Stored(string pg, string col) {
            // citext makes every text column case-insensitive whatever its collation, and Ddl
            // drops COLLATE clauses. So a column declared with a case-sensitive collation still
            // compares without regard to case here, unlike SQL Server.
            if (pg == "text") return ("tsql.citext", null);
            if (pg.StartsWith("varchar("))
                return ("tsql.citext", $"CONSTRAINT {Q(col + "$len")} CHECK (char_length({Q(col)}) <= {pg.Substring(8).TrimEnd(')')})");
            return (pg, null);
        }

        /// <summary>Reads a T-SQL type at i and returns the PostgreSQL type and the T-SQL spelling.</summary>
        (string pg, string spec) MapType(ref int i) {
            string name = t[i].S.ToLowerInvariant();
            i++;
            if (i < t.Count && t[i].T == TT.Dot) { name = t[i + 1].S.ToLowerInvariant(); i += 2; }
            string a1 = null, a2 = null;
            if (i < t.Count && t[i].T == TT.LP) {
                int m = Match(i);
                var args = SplitArgs(i + 1, m);
                a1 = string.Concat(t.Skip(args[0].Item1).Take(args[0].Item2 - args[0].Item1).Select(x => x.S)).ToLowerInvariant();
                if (args.Count > 1) a2 = t[args[1].Item1].S;
                i = m + 1;
            }
            string spec = name + (a1 == null ? "" : "(" + a1 + (a2 == null ? "" : "," + a2) + ")");
            string pg;
            switch (name) {
                case "bigint": pg = "bigint"; break;
                case "int": case "integer": pg = "integer"; break;
                case "smallint": pg = "smallint"; break;
                // numeric(3,0) accepts -999 to 999, where a SQL Server tinyint holds only 0 to
                // 255. numeric(1,0) for bit accepts -9 to 9, where SQL Server turns any nonzero
                // value into 1.
                case "tinyint": pg = "numeric(3,0)"; break;
                case "bit": pg = "numeric(1,0)"; break;
                case "float": pg = a1 != null && int.Parse(a1) <= 24 ? "real" : "double precision"; break;
                case "real": pg = "real"; break;
                case "money": pg = "numeric(19,4)"; break;
                case "smallmoney": pg = "numeric(10,4)"; break;
                case "decimal": case "numeric": case "dec": pg = $"numeric({a1 ?? "18"},{a2 ?? "0"})"; break;
                // timestamp(3) keeps whole milliseconds, while a SQL Server datetime rounds to
                // steps of .000, .003 and .007 seconds.
                case "datetime": pg = "timestamp(3)"; break;
                case "smalldatetime": pg = "timestamp(0)"; break;
                // PostgreSQL stops at microseconds, so datetime2 and time lose the seventh
                // fractional digit that SQL Server keeps. A missing precision of 7 becomes 6.
                case "datetime2": pg = $"timestamp({Math.Min(6, int.Parse(a1 ?? "7"))})"; break;
                case "datetimeoffset": pg = "timestamptz"; break;
                case "date": pg = "date"; break;
                case "time": pg = $"time({Math.Min(6, int.Parse(a1 ?? "7"))})"; break;
                case "char": case "nchar": pg = $"char({a1 ?? "1"})"; break;
                case "varchar": case "nvarchar": case "sysname":
                    // A varchar or nvarchar with no length gets 30 here, in column definitions
                    // too. SQL Server gives 30 only in CAST and CONVERT and gives 1 in a
                    // definition or declaration.
                    pg = a1 == "max" ? "text" : $"varchar({a1 ?? (name == "sysname" ? "128" : "30")})"; break;
                case "text": case "ntext": case "xml": case "sql_variant": pg = "text"; break;
                // rowversion and timestamp become plain bytea with no value of their own. SQL
                // Server fills and changes them on every insert and update.
                case "binary": case "varbinary": case "image": case "rowversion": case "timestamp": pg = "bytea"; break;
                case "uniqueidentifier": pg = "uuid"; break;
                default: throw new TsqlException(2715, $"Column, parameter, or variable: Cannot find data type {name}.");
            }
            return (pg, spec);
        }

        void Alter(Stmt st) {
            string w = t[1].Up;
            int i = 2;
            switch (w) {
                case "TABLE": {
                        var name = ObjName(ref i);
                        string qn = QName(name);
                        // WITH CHECK or NOCHECK is skipped, and a CHECK or NOCHECK CONSTRAINT
                        // operation below does nothing. SQL Server validates existing rows or
                        // enables and disables the named constraints.
                        if (i < t.Count && t[i].Up == "WITH" && (t[i + 1].Up == "CHECK" || t[i + 1].Up == "NOCHECK")) i += 2;
                        string op = t[i].Up;
                        st.Ddl = true;
                        if (op == "ADD") {
                            var comments = new List<string>();
                            var items = SplitArgs(i + 1, t.Count).Select(a => IsConstraintStart(a.Item1) ? "ADD " + Ddl(a.Item1, a.Item2) : "ADD COLUMN " + ColumnDef(a.Item1, a.Item2, name, comments));
                            Add(st, $"ALTER TABLE {qn} " + string.Join(", ", items), 0, false);
                            foreach (var c in comments) st.Add(c, 0, false, true);
                        } else if (op == "DROP") {
                            i++;
                            st.Relation = qn;
                            var items = new List<string>();
                            string kind = "COLUMN";
                            foreach (var (s, e) in SplitArgs(i, t.Count)) {
                                int k = s;
                                if (t[k].Up == "COLUMN" || t[k].Up == "CONSTRAINT") { kind = t[k].Up; k++; }
                                items.Add($"DROP {kind} {Q(t[k].S)}");
                            }
                            Add(st, $"ALTER TABLE {qn} " + string.Join(", ", items), 0, false);
                        } else if (op == "ALTER" && t[i + 1].Up == "COLUMN") {
                            st.Relation = qn;
                            string col = t[i + 2].S;
                            int k = i + 3;
                            var (pg, spec) = MapType(ref k);
                            string nul = "";
                            if (k < t.Count && t[k].Up == "NOT") nul = $", ALTER COLUMN {Q(col)} SET NOT NULL";
                            else if (k < t.Count && t[k].Up == "NULL") nul = $", ALTER COLUMN {Q(col)} DROP NOT NULL";
                            var (stored, check) = Stored(pg, col);
                            Add(st, $"ALTER TABLE {qn} DROP CONSTRAINT IF EXISTS {Q(col + "$len")}, ALTER COLUMN {Q(col)} TYPE {stored} USING {Q(col)}::{stored}{nul}"
                                + (check != null ? ", ADD " + check : ""), 0, false);
                            st.Add($"COMMENT ON COLUMN {qn}.{Q(col)} IS {L(spec)}", 0, false, true);
                        } else if (op == "CHECK" || op == "NOCHECK") {
                        } else throw new TsqlException(102, $"The stand-in does not run ALTER TABLE ... {t[i].S}.");
                        break;
                    }
                case "VIEW": {
                        int k = i;
                        var name = ObjName(ref k);
                        if (name.Count == 1) name.Insert(0, "dbo");
                        st.Relation = QName(name);
                        st.Add("DROP VIEW IF EXISTS " + QName(name), 0, false, true);
                        CreateView(st, i, "CREATE" + st.Text.TrimStart().Substring(5));
                        break;
                    }
                case "ROLE": {
                        string role = t[i].S;
                        bool add = t[i + 1].Up == "ADD";
                        Add(st, $"SELECT tsql.alter_role({L(role)}, {L(t[i + 3].S)}, {(add ? "true" : "false")})", 0xE0, false);
                        break;
                    }
                // ALTER DATABASE is accepted and changes nothing in this stub.
                case "DATABASE": break;
                case "PROCEDURE": case "PROC": {
                        var n = ObjName(ref i);
                        if (n.Count == 1) n.Insert(0, "dbo");
                        Add(st, $"SELECT tsql.create_procedure({L(n[0])}, {L(n[1])}, {L("CREATE" + st.Text.TrimStart().Substring(5).Trim())}, true)", 0, false);
                        break;
                    }
                case "SCHEMA": {
                        string schema = t[i].S;
                        int k = i + 2;
                        if (t[k].Up == "OBJECT" && t[k + 1].S == ":") k += 2;
                        var name = ObjName(ref k);
                        Add(st, $"ALTER TABLE {QName(name)} SET SCHEMA {Q(schema)}", 0, false);
                        st.Ddl = true;
                        break;
                    }
                default: throw new TsqlException(102, $"The stand-in does not run ALTER {t[1].S}.");
            }
        }

        void Drop(Stmt st) {
            string w = t[1].Up;
            int i = 2;
            bool ifExists = false;
            if (t[i].Up == "IF" && t[i + 1].Up == "EXISTS") { ifExists = true; i += 2; }
            string ie = ifExists ? "IF EXISTS " : "";
            switch (w) {
                case "TABLE": case "VIEW": {
                        var names = new List<string>();
                        foreach (var (s, e) in SplitArgs(i, t.Count)) {
                            int k = s;
                            var n = ObjName(ref k);
                            if (n.Count == 1) n.Insert(0, "dbo");
                            names.Add(QName(n));
                            st.Relation = QName(n);
                            if (w == "VIEW") st.Add($"SELECT tsql.drop_view({L(n[0])}, {L(n[1])}, {(ifExists ? "true" : "false")})", 0, false);
                        }
                        if (w == "TABLE") st.Add($"DROP TABLE {ie}" + string.Join(", ", names), 0, false);
                        st.Ddl = true;
                        break;
                    }
                case "INDEX": {
                        var items = new List<string>();
                        foreach (var (s, e) in SplitArgs(i, t.Count)) {
                            int k = s;
                            var n = ObjName(ref k);
                            if (k < e && t[k].Up == "ON") { k++; var tab = ObjName(ref k); tab[tab.Count - 1] += "$" + n[n.Count - 1]; n = tab; }
                            else { string idx = n[n.Count - 1]; n.RemoveAt(n.Count - 1); n[n.Count - 1] += "$" + idx; }
                            items.Add(QName(n));
                        }
                        Add(st, $"DROP INDEX {ie}" + string.Join(", ", items), 0, false);
                        st.Ddl = true;
                        break;
                    }
                case "DATABASE": st.DropDb = t[i].S; break;
                case "SCHEMA": Add(st, $"DROP SCHEMA {ie}{Q(t[i].S)}", 0, false); break;
                case "USER": Add(st, $"SELECT tsql.drop_user({L(t[i].S)})", 0xE0, false); break;
                case "LOGIN": Add(st, $"DROP ROLE {Q(t[i].S)}", 0, false); break;
                case "PROCEDURE": case "PROC": {
                        var n = ObjName(ref i);
                        if (n.Count == 1) n.Insert(0, "dbo");
                        Add(st, $"SELECT tsql.drop_procedure({L(n[0])}, {L(n[1])}, {(ifExists ? "true" : "false")})", 0, false);
                        break;
                    }
                default: throw new TsqlException(102, $"The stand-in does not run DROP {t[1].S}.");
            }
        }

        // ---------------- expressions ----------------

        int Match(int i) {
            int d = 0;
            for (int k = i; k < t.Count; k++) {
                if (t[k].T == TT.LP || t[k].T == TT.LB) d++;
                if (t[k].T == TT.RP || t[k].T == TT.RB) { d--; if (d == 0) return k; }
            }
            throw new TsqlException(102, "Incorrect syntax: a parenthesis is not closed.");
        }

        List<(int, int)> SplitArgs(int a, int b) {
            var r = new List<(int, int)>();
            int d = 0, s = a;
            for (int k = a; k < b; k++) {
                if (t[k].T == TT.LP || t[k].T == TT.LB) d++;
                if (t[k].T == TT.RP || t[k].T == TT.RB) d--;
                if (d == 0 && t[k].T == TT.Comma) { r.Add((s, k)); s = k + 1; }
            }
            if (b > s) r.Add((s, b));
            return r;
        }

        /// <summary>DDL clauses: drops the SQL Server-only options, then translates as an expression.</summary>
        string Ddl(int a, int b) {
            var keep = new List<Tok>();
            var src = t;
            for (int k = a; k < b; k++) {
                string u = t[k].T == TT.Word ? t[k].Up : "";
                if (u == "CLUSTERED" || u == "NONCLUSTERED" || u == "ROWGUIDCOL") continue;
                if ((u == "ASC" || u == "DESC") && InKeyList(k)) continue;
                if (u == "ON" && k + 1 < b && (t[k + 1].Up == "PRIMARY" && (k + 2 >= b || t[k + 2].Up != "KEY") || t[k + 1].T == TT.Ident && k + 2 >= b)) { k++; continue; }
                if (u == "TEXTIMAGE_ON") { k++; continue; }
                if (u == "COLLATE") { k++; continue; }
                if (u == "WITH" && k + 1 < b && t[k + 1].T == TT.LP) { k = Match(k + 1); continue; }
                keep.Add(t[k]);
            }
            var saved = t;
            t = keep;
            try { return Expr(0, keep.Count); } finally { t = saved; }
        }

        bool InKeyList(int k) {
            int d = 0;
            for (int j = k; j >= 0; j--) {
                if (t[j].T == TT.RP) d++;
                if (t[j].T == TT.LP) {
                    if (d == 0) {
                        int p = j - 1;
                        while (p >= 0 && (t[p].Up == "CLUSTERED" || t[p].Up == "NONCLUSTERED")) p--;
                        return p >= 0 && (t[p].Up == "KEY" || t[p].Up == "UNIQUE");
                    }
                    d--;
                }
            }
            return false;
        }

        static readonly HashSet<string> TypeWords = new HashSet<string> { "BIGINT", "INT", "INTEGER", "SMALLINT", "TINYINT", "BIT", "FLOAT", "REAL", "MONEY", "SMALLMONEY", "DECIMAL", "NUMERIC", "DATETIME", "SMALLDATETIME", "DATETIME2", "DATE", "TIME", "CHAR", "NCHAR", "VARCHAR", "NVARCHAR", "TEXT", "NTEXT", "UNIQUEIDENTIFIER", "VARBINARY", "BINARY", "SYSNAME", "DATETIMEOFFSET", "XML", "IMAGE", "SQL_VARIANT" };

        /// <summary>Translates the tokens a..b of an expression, query or clause.</summary>
        string Expr(int a, int b) {
            var o = new List<string>();
            var limits = new Dictionary<int, string>();
            var stack = new Stack<int>();
            bool inSet = false;
            for (int i = a; i < b; i++) {
                var k = t[i];
                if (limits.TryGetValue(i, out var lim)) { o.Add("LIMIT " + lim); limits.Remove(i); }
                switch (k.T) {
                    case TT.Str: o.Add(L(k.S)); break;
                    case TT.Num:
                        o.Add(k.S.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? $"'\\x{k.S.Substring(2)}'::bytea" : k.S);
                        break;
                    case TT.Var: o.Add(Var(k.S)); break;
                    case TT.Op:
                        o.Add(k.S == "!<" ? ">=" : k.S == "!>" ? "<=" : k.S);
                        break;
                    case TT.LP: o.Add("("); break;
                    case TT.RP: o.Add(")"); break;
                    case TT.Comma: o.Add(","); break;
                    case TT.Semi: break;
                    case TT.Dot: o.Add("."); break;
                    case TT.LB: {
                            int m = Match(i);
                            string kind = t[i + 1].Up;
                            if (kind == "D" || kind == "TS" || kind == "T") o.Add((kind == "D" ? "DATE " : kind == "TS" ? "TIMESTAMP " : "TIME ") + L(t[i + 2].S));
                            else if (kind == "FN" || kind == "OJ") o.Add(Expr(i + 2, m));
                            else throw new TsqlException(102, "Incorrect syntax near '{'.");
                            i = m;
                            break;
                        }
                    case TT.RB: break;
                    case TT.Word:
                    case TT.Ident: {
                            bool word = k.T == TT.Word;
                            string up = k.Up;
                            bool chain = i + 1 < b && t[i + 1].T == TT.Dot;
                            bool call = i + 1 < b && t[i + 1].T == TT.LP;
                            if (word && !chain && Keywords.Contains(up) && !(call && (up == "LEFT" || up == "RIGHT"))) {
                                if (up == "TOP") {
                                    string n;
                                    if (t[i + 1].T == TT.LP) { int m = Match(i + 1); n = Expr(i + 2, m); i = m; } else n = t[++i].S;
                                    if (i + 1 < b && t[i + 1].Up == "PERCENT") throw new TsqlException(102, "The stand-in does not run TOP ... PERCENT.");
                                    int end = stack.Count > 0 ? stack.Peek() : b;
                                    limits[end] = n;
                                    break;
                                }
                                // ILIKE matches without regard to case under any collation. It
                                // knows only % and _, not the [ ] character ranges that SQL
                                // Server's LIKE accepts.
                                if (up == "LIKE") { o.Add("ILIKE"); break; }
                                // These locking hints are dropped, so the query runs under
                                // PostgreSQL's own locking rather than the hinted behavior.
                                if (up == "WITH" && i + 1 < b && t[i + 1].T == TT.LP && i + 2 < b && (t[i + 2].Up == "NOLOCK" || t[i + 2].Up == "READUNCOMMITTED" || t[i + 2].Up == "ROWLOCK" || t[i + 2].Up == "UPDLOCK")) { i = Match(i + 1); break; }
                                if (up == "SET" && o.Count > 0) inSet = true;
                                if (up == "FROM" || up == "WHERE") inSet = false;
                                if (up == "CROSS" && i + 1 < b && t[i + 1].Up == "APPLY") { o.Add("CROSS JOIN LATERAL"); i++; break; }
                                if (up == "IDENTITY" && call) { int m = Match(i + 1); o.Add("GENERATED BY DEFAULT AS IDENTITY"); i = m; break; }
                                if (up == "DEFAULT" && i + 1 < b && t[i + 1].T == TT.LP) { o.Add("DEFAULT"); break; }
                                o.Add(up);
                                break;
                            }
                            if (word && !chain && call) { i = Function(o, i, b); break; }
                            if (word && !chain && (up == "CURRENT_TIMESTAMP")) { o.Add("localtimestamp(3)"); break; }
                            if (word && !chain && (up == "CURRENT_USER" || up == "SYSTEM_USER" || up == "SESSION_USER")) { o.Add("tsql.login()"); break; }
                            // identifier or dotted chain
                            var parts = new List<string>();
                            int j = i;
                            while (j < b) {
                                if (t[j].T == TT.Ident || t[j].T == TT.Word) parts.Add(t[j].S);
                                else if (t[j].T == TT.Op && t[j].S == "*") parts.Add("*");
                                else if (t[j].T == TT.Dot) { parts.Add(""); j++; continue; }
                                else break;
                                j++;
                                if (j < b && t[j].T == TT.Dot) { j++; if (j < b && t[j].T == TT.Dot) { parts.Add(""); j++; } continue; }
                                break;
                            }
                            bool isCall = j < b && t[j].T == TT.LP;
                            i = j - 1;
                            if (isCall) {
                                string fn = parts[parts.Count - 1];
                                if (parts.Count > 1 && (parts[0].Equals("master", StringComparison.OrdinalIgnoreCase) || parts[0].Equals("sys", StringComparison.OrdinalIgnoreCase)))
                                    o.Add(fn.ToLowerInvariant());
                                else o.Add(string.Join(".", parts.Select(p => Q(p == "" ? "dbo" : p))));
                                break;
                            }
                            if (inSet && parts.Count > 1 && j < b && t[j].S == "=" && (o.Count > 0 && (o[o.Count - 1] == "SET" || o[o.Count - 1] == ","))) parts.RemoveRange(0, parts.Count - 1);
                            string c = Chain(parts);
                            if (c.StartsWith("(SELECT") && !(j < b && (t[j].T == TT.Ident || t[j].T == TT.Word && (!Keywords.Contains(t[j].Up) || t[j].Up == "AS"))))
                                c += " AS " + Q(parts[parts.Count - 1]);
                            o.Add(c);
                            break;
                        }
                }
                if (k.T == TT.LP) stack.Push(Match(i));
                if (k.T == TT.RP && stack.Count > 0) stack.Pop();
            }
            if (limits.TryGetValue(b, out var last)) o.Add("LIMIT " + last);
            // A LIMIT owed at a closing parenthesis goes before it.
            var sb = new StringBuilder();
            foreach (var s in o) { if (sb.Length > 0) sb.Append(' '); sb.Append(s); }
            return sb.ToString();
        }

        static readonly HashSet<string> SystemDbs = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "master", "tempdb", "model", "msdb" };

        string Chain(List<string> parts) {
            for (int k = 0; k < parts.Count; k++) if (parts[k] == "" ) parts[k] = "dbo";
            if (parts.Count == 4) parts.RemoveAt(0);
            if (parts.Count == 3 && parts[2] != "*" || parts.Count == 4) {
                string db = parts[0];
                bool isDb = SystemDbs.Contains(db) || db.Equals(mDb, StringComparison.OrdinalIgnoreCase) || mIsDatabase(db);
                if (isDb) {
                    if (parts[1].Equals("sys", StringComparison.OrdinalIgnoreCase) && parts[2].Equals("extended_properties", StringComparison.OrdinalIgnoreCase)
                        && !db.Equals(mDb, StringComparison.OrdinalIgnoreCase))
                        return "tsql.db_extended_properties(" + L(db) + ")";
                    if (db.Equals(mDb, StringComparison.OrdinalIgnoreCase) || db.Equals("master", StringComparison.OrdinalIgnoreCase) && parts[1].Equals("sys", StringComparison.OrdinalIgnoreCase))
                        parts.RemoveAt(0);
                    else if (CrossDatabase != null) return CrossDatabase(db, parts[1], parts[2]);
                    else throw new TsqlException(2760, $"The stand-in does not read {string.Join(".", parts)} from here.");
                }
            }
            var q = new List<string>();
            for (int k = 0; k < parts.Count; k++) {
                string p = parts[k];
                if (p == "*") { q.Add("*"); continue; }
                if (k == 0 && parts.Count > 1 && p.Equals("sys", StringComparison.OrdinalIgnoreCase)) { q.Add("sys"); q.Add(Q(parts[++k].ToLowerInvariant())); continue; }
                if (k == 0 && parts.Count > 1 && p.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)) { q.Add("\"INFORMATION_SCHEMA\""); q.Add(Q(parts[++k].ToUpperInvariant())); continue; }
                q.Add(Q(p));
            }
            return string.Join(".", q);
        }

        string Var(string v) {
            string u = v.ToUpperInvariant();
            switch (u) {
                // @@VERSION and @@SERVERNAME give fixed text here, not the build and name of a
                // running server.
                case "@@VERSION": return L("Microsoft SQL Server 2019 (stand-in over PostgreSQL)");
                case "@@SERVERNAME": return "'localhost'";
                case "@@SPID": return "pg_backend_pid()";
                // lastval() returns the last value any sequence gave this session, and
                // SCOPE_IDENTITY and IDENT_CURRENT share it. SQL Server limits SCOPE_IDENTITY to
                // the current scope and gives IDENT_CURRENT the named table's last value from any
                // session.
                case "@@IDENTITY": return "lastval()";
                // These throw here. SQL Server returns the count of affected rows, the last error
                // number or the number of open transactions.
                case "@@ROWCOUNT": case "@@ERROR": case "@@TRANCOUNT":
                    throw new TsqlException(102, $"The stand-in does not keep {v}.");
            }
            if (u.StartsWith("@@")) throw new TsqlException(137, $"Must declare the scalar variable \"{v}\".");
            int idx = mParams.FindIndex(p => p.Equals(v, StringComparison.OrdinalIgnoreCase));
            if (idx < 0) { mParams.Add(v); idx = mParams.Count - 1; }
            return "$" + (idx + 1);
        }

        /// <summary>Translates a function call at i (name, then parenthesis); returns the index of its closing parenthesis.</summary>
        int Function(List<string> o, int i, int b) {
            string name = t[i].Up;
            int lp = i + 1, rp = Match(lp);
            var args = SplitArgs(lp + 1, rp);
            string A(int n) => Expr(args[n].Item1, args[n].Item2);
            string all = Expr(lp + 1, rp);
            switch (name) {
                case "ISNULL": {
                        // ISNULL takes the type of its first value: a bit, tinyint or money column keeps
                        // its type when the replacement is a number.
                        string type = null;
                        if (args.Count == 2 && args[1].Item2 - args[1].Item1 == 1 && t[args[1].Item1].T == TT.Num && ColumnType != null) {
                            var (s0, e0) = args[0];
                            bool simple = (e0 - s0) % 2 == 1 && Enumerable.Range(s0, e0 - s0).All(k => (k - s0) % 2 == 1 ? t[k].T == TT.Dot : t[k].T == TT.Ident || t[k].T == TT.Word);
                            if (simple) type = ColumnType(e0 - s0 >= 3 ? t[e0 - 3].S : null, t[e0 - 1].S);
                        }
                        o.Add(type != null ? $"COALESCE({A(0)}, CAST({A(1)} AS {type}))" : $"COALESCE({all})");
                        break;
                    }
                case "IIF": o.Add($"CASE WHEN {A(0)} THEN {A(1)} ELSE {A(2)} END"); break;
                case "COUNT":
                    if (rp + 2 < b && t[rp + 1].Up == "OVER" && t[rp + 2].T == TT.LP) {
                        int m = Match(rp + 2);
                        o.Add($"CAST(count({all}) OVER ({Expr(rp + 3, m)}) AS integer)");
                        return m;
                    }
                    o.Add($"CAST(count({all}) AS integer)");
                    break;
                case "COUNT_BIG": o.Add($"count({all})"); break;
                // CONVERT's style argument is ignored, and TRY_CONVERT and TRY_CAST become a plain
                // CAST. That CAST fails on bad input, where SQL Server returns NULL.
                case "CONVERT": case "TRY_CONVERT": {
                        int k = args[0].Item1;
                        var (pg, _) = MapType(ref k);
                        o.Add($"CAST({A(1)} AS {pg})");
                        break;
                    }
                case "CAST": case "TRY_CAST": {
                        int asAt = -1;
                        for (int k = lp + 1, d = 0; k < rp; k++) {
                            if (t[k].T == TT.LP) d++;
                            if (t[k].T == TT.RP) d--;
                            if (d == 0 && t[k].Up == "AS") asAt = k;
                        }
                        int ti = asAt + 1;
                        var (pg, _) = MapType(ref ti);
                        o.Add($"CAST({Expr(lp + 1, asAt)} AS {pg})");
                        break;
                    }
                case "DATEADD": case "DATEDIFF": case "DATEPART": case "DATENAME": {
                        string part = L(t[args[0].Item1].S.ToLowerInvariant());
                        // DATENAME gives a number here, such as 3 for a March date. SQL Server
                        // returns the name as text, such as March.
                        if (name == "DATEPART" || name == "DATENAME") o.Add($"CAST(date_part({part}, {A(1)}) AS integer)");
                        else o.Add($"tsql.{name.ToLowerInvariant()}({part}, {A(1)}, {A(2)})");
                        break;
                    }
                case "GETDATE": case "SYSDATETIME": o.Add("tsql.getdate()"); break;
                case "GETUTCDATE": case "SYSUTCDATETIME": o.Add("CAST(now() AT TIME ZONE 'UTC' AS timestamp(3))"); break;
                case "SCOPE_IDENTITY": case "IDENT_CURRENT": o.Add("lastval()"); break;
                case "LEN": o.Add($"tsql.len({all})"); break;
                case "DATALENGTH": o.Add($"octet_length({all})"); break;
                case "CEILING": o.Add($"ceil({all})"); break;
                case "SUBSTRING": o.Add($"substr({all})"); break;
                // The pattern accepts only plain decimals. SQL Server's ISNUMERIC also returns 1
                // for forms with an exponent or a currency sign, such as '1e5' or '$'.
                case "ISNUMERIC": o.Add($"CASE WHEN ({all})::text ~ '^\\s*[-+]?[0-9]*\\.?[0-9]+\\s*$' THEN 1 ELSE 0 END"); break;
                case "NEWID": o.Add("gen_random_uuid()"); break;
                case "SPACE": o.Add($"repeat(' ', {all})"); break;
                case "REPLICATE": o.Add($"repeat({all})"); break;
                // STR drops its length and decimals arguments and does no padding. SQL Server
                // right-justifies to length 10 with no decimals by default, so STR(123.45) gives '
                // 123' there rather than '123.45'.
                case "STR": o.Add($"CAST({A(0)} AS text)"); break;
                case "CHAR": o.Add($"chr({all})"); break;
                case "LOG": o.Add($"ln({all})"); break;
                default: o.Add(name.ToLowerInvariant() + "(" + all + ")"); break;
            }
            return rp;
        }
    }
}
