// Stand-in for Microsoft SQL Server: one client connection (login, requests, transactions),
// running each translated statement on PostgreSQL and answering in TDS.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace StandIn.SqlServer {
    class Session {
        readonly Server mServer;
        readonly TcpClient mClient;
        readonly TdsStream mIo;
        string mLogin, mDatabase, mInitialDb;
        NpgsqlConnection mConn;
        NpgsqlTransaction mTx;
        long mTxId;
        static long sNextTx = 1;

        public Session(Server server, TcpClient client) {
            mServer = server;
            mClient = client;
            mIo = new TdsStream(client.GetStream());
        }

        public void Run() {
            try {
                while (true) {
                    var msg = mIo.ReadMessage();
                    if (msg == null) break;
                    var (type, status, body) = msg.Value;
                    if ((status & 0x18) != 0) Reset((status & 0x10) == 0);
                    switch (type) {
                        case 0x12: PreLogin(); break;
                        case 0x10: if (!Login(body)) return; break;
                        case 0x01: Batch(body); break;
                        case 0x03: Rpc(body); break;
                        case 0x0E: TransactionRequest(body); break;
                        case 0x06: { var w = new TdsWriter(); w.Done(TdsWriter.TokDone, TdsWriter.DoneAttn, 0, 0); mIo.WriteMessage(4, w.ToArray()); break; }
                        default: Console.Error.WriteLine($"stand-in: TDS message type 0x{type:X2} ignored"); break;
                    }
                }
            } catch (Exception e) when (e is System.IO.IOException || e is SocketException || e is ObjectDisposedException) {
            } catch (Exception e) {
                Console.Error.WriteLine("stand-in: session ended: " + e);
            } finally {
                try { mTx?.Dispose(); } catch { }
                try { mConn?.Dispose(); } catch { }
                mClient.Close();
            }
        }

        void PreLogin() {
            // VERSION, ENCRYPTION (not supported: the client then talks in the clear), INSTOPT, THREADID, MARS.
            var opts = new List<(byte, byte[])> {
                (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 }) };
            var w = new TdsWriter();
            int off = opts.Count * 5 + 1;
            foreach (var (tok, data) in opts) {
                w.Byte(tok); w.Byte((byte)(off >> 8)); w.Byte((byte)off); w.Byte((byte)(data.Length >> 8)); w.Byte((byte)data.Length);
                off += data.Length;
            }
            w.Byte(0xFF);
            foreach (var (_, data) in opts) w.Bytes(data);
            mIo.WriteMessage(4, w.ToArray());
        }

        bool Login(byte[] b) {
            var r = new TdsReader(b);
            string Field(int at) {
                int off = BitConverter.ToUInt16(b, at), len = BitConverter.ToUInt16(b, at + 2);
                return Encoding.Unicode.GetString(b, off, len * 2);
            }
            int packetSize = BitConverter.ToInt32(b, 8);
            bool integrated = (b[25] & 0x80) != 0;
            string host = Field(36), user = Field(40), db = Field(68);
            int poff = BitConverter.ToUInt16(b, 44), plen = BitConverter.ToUInt16(b, 46);
            byte[] pw = new byte[plen * 2];
            for (int i = 0; i < pw.Length; i++) { byte x = (byte)(b[poff + i] ^ 0xA5); pw[i] = (byte)((x >> 4) | (x << 4)); }
            string password = Encoding.Unicode.GetString(pw);
            var w = new TdsWriter();
            if (integrated) mLogin = (string.IsNullOrEmpty(host) ? Environment.MachineName : host) + "\\" + Environment.UserName;
            else {
                if (!mServer.CheckPassword(user, password)) {
                    w.Message(true, 18456, 1, 14, $"Login failed for user '{user}'.");
                    w.Done(TdsWriter.TokDone, TdsWriter.DoneError, 0, 0);
                    mIo.WriteMessage(4, w.ToArray());
                    return false;
                }
                mLogin = user;
            }
            if (string.IsNullOrEmpty(db)) db = "master";
            string real = mServer.FindDatabase(db);
            if (real == null) {
                w.Message(true, 4060, 1, 11, $"Cannot open database \"{db}\" requested by the login. The login failed.");
                w.Message(true, 18456, 1, 14, $"Login failed for user '{(integrated ? mLogin : user)}'.");
                w.Done(TdsWriter.TokDone, TdsWriter.DoneError, 0, 0);
                mIo.WriteMessage(4, w.ToArray());
                return false;
            }
            Open(real);
            mInitialDb = real;
            if (packetSize >= 512 && packetSize <= 32767) mIo.PacketSize = packetSize;
            w.EnvChange(1, real, "master");
            w.EnvChange(2, "us_english", "");
            w.EnvChangeBytes(7, TdsWriter.Collation, new byte[0]);
            w.Token(0xAD, x => {
                x.Byte(1); x.Bytes(new byte[] { 0x74, 0, 0, 4 }); x.BVarChar("Microsoft SQL Server"); x.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            w.EnvChange(4, mIo.PacketSize.ToString(), "4096");
            w.Done(TdsWriter.TokDone, 0, 0, 0);
            mIo.WriteMessage(4, w.ToArray());
            return true;
        }

        void Open(string db) {
            var c = mServer.Connect(db);
            using (var cmd = new NpgsqlCommand("SELECT set_config('tsql.login', $1, false)", c)) {
                cmd.Parameters.Add(new NpgsqlParameter { Value = mLogin });
                cmd.ExecuteNonQuery();
            }
            mConn?.Dispose();
            mConn = c;
            mDatabase = db;
        }

        /// <summary>
        /// A reset only rolls back the transaction (unless the reset keeps it) and returns to the
        /// login's database by opening a new PostgreSQL connection. When the session is still in
        /// its login database, nothing else is cleared. SQL Server's connection reset also clears
        /// temporary tables and SET options.
        /// </summary>
        void Reset(bool withTran) {
            if (withTran && mTx != null) { try { mTx.Rollback(); } catch { } mTx = null; }
            if (mInitialDb != null && mDatabase != mInitialDb && mTx == null) Open(mInitialDb);
        }

        // ---------------- requests ----------------

        void Batch(byte[] body) {
            var r = new TdsReader(body);
            r.AllHeaders();
            string sql = r.Unicode((body.Length - r.Pos) / 2);
            var w = new TdsWriter();
            RunText(w, sql, new List<RpcParam>(), false);
            mIo.WriteMessage(4, w.ToArray());
        }

        void Rpc(byte[] body) {
            var r = new TdsReader(body);
            r.AllHeaders();
            var w = new TdsWriter();
            while (!r.End) {
                int nameLen = r.UShort();
                string proc = null;
                int procId = 0;
                if (nameLen == 0xFFFF) procId = r.UShort(); else proc = r.Unicode(nameLen);
                r.UShort();
                var ps = new List<RpcParam>();
                while (!r.End && body[r.Pos] != 0x80 && body[r.Pos] != 0xFF && body[r.Pos] != 0xFE) ps.Add(Values.ReadParam(r));
                bool more = !r.End;
                if (more) r.Byte();
                if (procId == 10 || proc != null && proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) {
                    string stmt = ps.Count > 0 ? ps[0].Value as string : "";
                    RunText(w, stmt ?? "", ps.Skip(2).ToList(), true);
                } else if (proc != null) {
                    RunProc(w, proc, ps);
                } else {
                    // Only sp_executesql, procedure number 10, is run when a procedure is sent by
                    // number. Any other system procedure sent that way, such as the prepare and
                    // cursor procedures, fails here with 2812, while SQL Server runs them.
                    w.Message(true, 2812, 62, 16, $"The stand-in does not run system procedure number {procId}.");
                    w.Done(TdsWriter.TokDoneProc, TdsWriter.DoneError, 0, 0);
                }
            }
            mIo.WriteMessage(4, w.ToArray());
        }

        void TransactionRequest(byte[] body) {
            var r = new TdsReader(body);
            r.AllHeaders();
            int type = r.UShort();
            var w = new TdsWriter();
            try {
                if (type == 5) Begin(w);
                else if (type == 7) End(w, true);
                else if (type == 8) End(w, false);
                else throw new TsqlException(50000, $"The stand-in does not run transaction request {type}.");
                w.Done(TdsWriter.TokDone, 0, 0, 0);
            } catch (Exception e) {
                Error(w, e);
                w.Done(TdsWriter.TokDone, TdsWriter.DoneError, 0, 0);
            }
            mIo.WriteMessage(4, w.ToArray());
        }

        void Begin(TdsWriter w) {
            // A second BEGIN TRANSACTION fails here. SQL Server accepts it and raises @@TRANCOUNT,
            // so each inner COMMIT only lowers the count.
            if (mTx != null) throw new TsqlException(50000, "The stand-in does not nest transactions.");
            mTx = mConn.BeginTransaction();
            mTxId = System.Threading.Interlocked.Increment(ref sNextTx);
            w.EnvChangeBytes(8, BitConverter.GetBytes(mTxId), new byte[0]);
        }

        void End(TdsWriter w, bool commit) {
            // This message and number 3902 are also used for a rollback. SQL Server answers a
            // ROLLBACK with no open transaction with error 3903 and its own ROLLBACK message.
            if (mTx == null) throw new TsqlException(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            try { if (commit) mTx.Commit(); else mTx.Rollback(); } finally { mTx.Dispose(); mTx = null; }
            w.EnvChangeBytes(commit ? (byte)9 : (byte)10, new byte[0], BitConverter.GetBytes(mTxId));
        }

        // ---------------- execution ----------------

        Translator NewTranslator() {
            var known = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
            return new Translator(mDatabase, db => known.TryGetValue(db, out var k) ? k : known[db] = mServer.IsDatabase(db)) { CrossDatabase = CrossDatabase, ColumnType = ColumnType };
        }

        /// <summary>The type of a numeric column with a set precision (bit, tinyint, money) of that name, when only one such type is found.</summary>
        string ColumnType(string table, string column) {
            using var cmd = new NpgsqlCommand(@"SELECT DISTINCT format_type(a.atttypid, a.atttypmod) FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid
                JOIN pg_namespace n ON n.oid = c.relnamespace WHERE a.attname = $2 AND ($1::text IS NULL OR c.relname = $1) AND c.relkind IN ('r', 'v')
                AND a.attnum > 0 AND NOT a.attisdropped AND n.nspname NOT IN ('pg_catalog', 'information_schema', 'sys', 'INFORMATION_SCHEMA') LIMIT 2", mConn);
            cmd.Parameters.Add(new NpgsqlParameter { Value = (object)table ?? DBNull.Value, NpgsqlDbType = NpgsqlDbType.Text });
            cmd.Parameters.Add(new NpgsqlParameter { Value = column });
            var types = new List<string>();
            using (var rd = cmd.ExecuteReader()) while (rd.Read()) types.Add(rd.GetString(0));
            return types.Count == 1 && types[0].StartsWith("numeric(") ? types[0] : null;
        }

        /// <summary>Reads an object of another database through dblink, typed as it is there.</summary>
        string CrossDatabase(string db, string schema, string obj) {
            string real = mServer.FindDatabase(db) ?? throw new TsqlException(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
            if (schema.Equals("sys", StringComparison.OrdinalIgnoreCase)) { schema = "sys"; obj = obj.ToLowerInvariant(); }
            if (schema.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase)) { schema = "INFORMATION_SCHEMA"; obj = obj.ToUpperInvariant(); }
            string qn = "\"" + schema.Replace("\"", "\"\"") + "\".\"" + obj.Replace("\"", "\"\"") + "\"";
            var cols = new List<string>();
            using (var c = mServer.Connect(real))
            using (var cmd = new NpgsqlCommand("SELECT attname, format_type(atttypid, atttypmod) FROM pg_attribute WHERE attrelid = to_regclass($1) AND attnum > 0 AND NOT attisdropped ORDER BY attnum", c)) {
                cmd.Parameters.Add(new NpgsqlParameter { Value = qn });
                using var rd = cmd.ExecuteReader();
                while (rd.Read()) cols.Add("\"" + rd.GetString(0).Replace("\"", "\"\"") + "\" " + rd.GetString(1));
            }
            if (cols.Count == 0) throw new TsqlException(208, $"Invalid object name '{db}.{schema}.{obj}'.");
            string L(string x) => "'" + x.Replace("'", "''") + "'";
            return $"(SELECT * FROM tsql.dblink({L(mServer.LinkTo(real))}, {L("SELECT * FROM " + qn)}) AS _x({string.Join(", ", cols)}))";
        }

        /// <summary>Runs a stored procedure from its kept T-SQL, with the call's values as its parameters.</summary>
        void ExecProc(TdsWriter w, List<string> name, List<(string Name, RpcParam Value)> args) {
            string schema = name.Count > 1 ? name[name.Count - 2] : "dbo", proc = name[name.Count - 1];
            string def;
            using (var cmd = new NpgsqlCommand("SELECT definition FROM tsql_meta.procedures WHERE lower(schema_name) = lower($1) AND lower(proc_name) = lower($2)", mConn)) {
                cmd.Parameters.Add(new NpgsqlParameter { Value = schema });
                cmd.Parameters.Add(new NpgsqlParameter { Value = proc });
                def = cmd.ExecuteScalar() as string ?? throw new TsqlException(2812, $"Could not find stored procedure '{string.Join(".", name)}'.");
            }
            var toks = Translator.Tokenize(def);
            int i = 0;
            while (i < toks.Count && toks[i].T != TT.Var && toks[i].Up != "AS") i++;
            var ps = new List<RpcParam>();
            int pos = 0;
            while (i < toks.Count && toks[i].Up != "AS") {
                if (toks[i].T != TT.Var) { i++; continue; }
                string pn = toks[i].S;
                int k = i + 1, depth = 0;
                while (k < toks.Count && !(depth == 0 && (toks[k].T == TT.Comma || toks[k].Up == "AS" || toks[k].S == "="))) {
                    if (toks[k].T == TT.LP) depth++;
                    if (toks[k].T == TT.RP) depth--;
                    k++;
                }
                Tok dflt = k < toks.Count && toks[k].S == "=" ? toks[k + 1] : null;
                var given = args.FirstOrDefault(a => a.Name != null && a.Name.TrimStart('@').Equals(pn.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
                RpcParam v = given.Value ?? (pos < args.Count && args[pos].Name == null ? args[pos].Value : null);
                if (v == null && dflt != null) v = Literal(dflt);
                if (v == null) throw new TsqlException(201, $"Procedure or function '{proc}' expects parameter '{pn}', which was not supplied.");
                ps.Add(new RpcParam { Name = pn, Value = v.Value, PgType = v.PgType });
                pos++;
                i = k;
            }
            var body = toks.Skip(i + 1).ToList();
            RunStatements(w, Translator.Split(body), def, ps, TdsWriter.TokDoneInProc);
        }

        static RpcParam Literal(Tok t) {
            if (t.T == TT.Word && t.Up == "NULL") return new RpcParam { Value = null, PgType = NpgsqlDbType.Unknown };
            if (t.T == TT.Str || t.T == TT.Num) return new RpcParam { Value = t.S, PgType = NpgsqlDbType.Unknown };
            throw new TsqlException(102, $"Incorrect syntax near '{t.S}'.");
        }

        void RunText(TdsWriter w, string sql, List<RpcParam> ps, bool rpc) {
            byte doneTok = rpc ? TdsWriter.TokDoneInProc : TdsWriter.TokDone;
            List<List<Tok>> stmts;
            bool failed = false;
            try {
                stmts = Translator.Split(Translator.Tokenize(sql));
            } catch (Exception e) {
                Error(w, e);
                stmts = new List<List<Tok>>();
                failed = true;
            }
            bool any = stmts.Count > 0;
            if (!failed) failed = !RunStatements(w, stmts, sql, ps, doneTok);
            if (rpc) w.Done(TdsWriter.TokDoneProc, failed ? TdsWriter.DoneError : (ushort)0, 0, 0);
            else if (failed || !any) w.Done(TdsWriter.TokDone, failed ? TdsWriter.DoneError : (ushort)0, 0, 0);
            else FinalDone(w);
        }

        bool RunStatements(TdsWriter w, List<List<Tok>> stmts, string sql, List<RpcParam> ps, byte doneTok) {
            foreach (var toks in stmts) {
                try {
                    var st = NewTranslator().Translate(toks, SourceText(sql, toks));
                    try { Execute(w, st, ps, doneTok); }
                    catch (PostgresException pe) { Console.Error.WriteLine($"stand-in: {pe.MessageText}\n  T-SQL: {st.Text}\n  PostgreSQL: {string.Join(";\n  ", st.Steps.Select(x => x.Sql))}"); throw; }
                } catch (Exception e) {
                    Error(w, e);
                    // The first failing statement ends the whole batch here, and the statements
                    // after it are not run. SQL Server goes on with the next statement after most
                    // severity-16 errors, such as a duplicate key, unless XACT_ABORT is on.
                    return false;
                }
            }
            return true;
        }

        /// <summary>The last DONE of a batch must not carry the MORE bit.</summary>
        static void FinalDone(TdsWriter w) {
            byte[] b = w.Buf.GetBuffer();
            long end = w.Buf.Length;
            if (end >= 13 && b[end - 13] == TdsWriter.TokDone) b[end - 12] = (byte)(b[end - 12] & ~TdsWriter.DoneMore);
            else w.Done(TdsWriter.TokDone, 0, 0, 0);
        }

        static string SourceText(string sql, List<Tok> toks) {
            // The statement's own text, as kept for a view's definition: from its first to its last word.
            string first = toks[0].S;
            int at = sql.IndexOf(toks[0].T == TT.Ident ? "[" + first : first, StringComparison.OrdinalIgnoreCase);
            return at < 0 ? sql : sql.Substring(at).TrimEnd().TrimEnd(';');
        }

        void RunProc(TdsWriter w, string proc, List<RpcParam> ps) {
            try {
                var sb = new StringBuilder("EXEC " + proc);
                for (int i = 0; i < ps.Count; i++) sb.Append((i == 0 ? " " : ", ") + "@" + ps[i].Name.TrimStart('@') + "=@" + ps[i].Name.TrimStart('@'));
                string text = sb.ToString();
                var st = NewTranslator().Translate(Translator.Tokenize(text), text);
                Execute(w, st, ps, TdsWriter.TokDoneInProc);
                // The return status sent here is always 0, whereas SQL Server sends the value
                // given by the procedure's RETURN statement.
                w.Byte(0x79); w.Int(0);
                w.Done(TdsWriter.TokDoneProc, 0, 0, 0);
            } catch (Exception e) {
                Error(w, e);
                w.Done(TdsWriter.TokDoneProc, TdsWriter.DoneError, 0, 0);
            }
        }

        void Execute(TdsWriter w, Stmt st, List<RpcParam> ps, byte doneTok) {
            if (st.Use != null) {
                string db = mServer.FindDatabase(st.Use) ?? throw new TsqlException(911, $"Database '{st.Use}' does not exist. Make sure that the name is entered correctly.");
                if (mTx != null) throw new TsqlException(3902, "The stand-in does not change database inside a transaction.");
                string old = mDatabase;
                Open(db);
                w.EnvChange(1, db, old);
                w.Done(doneTok, TdsWriter.DoneMore, 0, 0);
                return;
            }
            if (st.CreateDb != null) { mServer.CreateDatabase(st.CreateDb); w.Done(doneTok, TdsWriter.DoneMore, 0, 0); return; }
            if (st.DropDb != null) {
                if (string.Equals(st.DropDb, mDatabase, StringComparison.OrdinalIgnoreCase))
                    throw new TsqlException(3702, $"Cannot drop database \"{st.DropDb}\" because it is currently in use.");
                mServer.DropDatabase(st.DropDb);
                w.Done(doneTok, TdsWriter.DoneMore, 0, 0);
                return;
            }
            if (st.Tran != null) {
                if (st.Tran == "BEGIN") Begin(w); else End(w, st.Tran == "COMMIT");
                w.Done(doneTok, TdsWriter.DoneMore, 0, 0);
                return;
            }
            if (st.Proc != null) {
                var args = st.ProcArgs.Select(a => (a.Name, a.Value.T == TT.Var
                    ? ps.FirstOrDefault(p => p.Name.TrimStart('@').Equals(a.Value.S.TrimStart('@'), StringComparison.OrdinalIgnoreCase))
                        ?? throw new TsqlException(137, $"Must declare the scalar variable \"{a.Value.S}\".")
                    : Literal(a.Value))).ToList();
                ExecProc(w, st.Proc, args);
                return;
            }
            if (st.Steps.Count == 0) { w.Done(doneTok, TdsWriter.DoneMore, 0, 0); return; }

            // Without a client transaction a statement is its own transaction, so a failing
            // DDL statement with its helper steps leaves nothing behind; inside one, a savepoint
            // keeps the client's transaction usable after an error, as in SQL Server.
            NpgsqlTransaction own = null;
            if (mTx == null) own = mConn.BeginTransaction();
            else Sql("SAVEPOINT standin_stmt");
            try {
                List<(string, string, string)> dependents = null;
                if (st.Relation != null) dependents = DropDependentViews(st.Relation);
                foreach (var step in st.Steps) RunStep(w, step, ps, doneTok);
                if (dependents != null) RecreateViews(dependents);
                if (st.Ddl) RecreateViews(null);
                if (own != null) own.Commit(); else Sql("RELEASE SAVEPOINT standin_stmt");
            } catch {
                if (own != null) try { own.Rollback(); } catch { }
                else try { Sql("ROLLBACK TO SAVEPOINT standin_stmt"); } catch { }
                throw;
            } finally {
                own?.Dispose();
            }
        }

        int Sql(string sql) {
            using var cmd = new NpgsqlCommand(sql, mConn);
            return cmd.ExecuteNonQuery();
        }

        void RunStep(TdsWriter w, Step step, List<RpcParam> ps, byte doneTok) {
            for (int attempt = 0; ; attempt++) {
                using var cmd = new NpgsqlCommand(step.Sql, mConn);
                cmd.CommandTimeout = 0;
                foreach (var name in step.Params) {
                    var p = ps.FirstOrDefault(x => x.Name.TrimStart('@').Equals(name.TrimStart('@'), StringComparison.OrdinalIgnoreCase))
                        ?? throw new TsqlException(137, $"Must declare the scalar variable \"{name}\".");
                    var np = new NpgsqlParameter { Value = p.Value ?? DBNull.Value };
                    np.NpgsqlDbType = p.PgType == NpgsqlDbType.Unknown && attempt > 0 ? NpgsqlDbType.Text : p.PgType;
                    cmd.Parameters.Add(np);
                }
                if (attempt == 0 && step.Params.Count > 0) Sql("SAVEPOINT standin_param");
                try {
                    using var rd = cmd.ExecuteReader();
                    long count = 0;
                    do {
                        if (rd.FieldCount > 0 && !(rd.FieldCount == 1 && rd.GetDataTypeName(0) == "void")) {
                            var names = new string[rd.FieldCount];
                            var types = new string[rd.FieldCount];
                            for (int i = 0; i < names.Length; i++) { names[i] = rd.GetName(i); types[i] = rd.GetDataTypeName(i); }
                            var rows = new List<object[]>();
                            while (rd.Read()) {
                                var row = new object[names.Length];
                                for (int i = 0; i < row.Length; i++) row[i] = rd.IsDBNull(i) ? null : rd.GetValue(i);
                                rows.Add(row);
                            }
                            if (!step.Helper) Values.WriteResult(w, names, types, rows);
                            count += rows.Count;
                        } else while (rd.Read()) { }
                    } while (rd.NextResult());
                    rd.Close();
                    if (step.Count) count = Math.Max(0, rd.RecordsAffected);
                    bool counted = step.Count || step.Cmd == 0xC1;
                    if (!step.Helper)
                        w.Done(doneTok, (ushort)(TdsWriter.DoneMore | (counted ? TdsWriter.DoneCount : 0)), step.Cmd, counted ? count : 0);
                    if (attempt == 0 && step.Params.Count > 0) Sql("RELEASE SAVEPOINT standin_param");
                    return;
                } catch (PostgresException e) when (e.SqlState == "42P18" && attempt == 0) {
                    // A string parameter PostgreSQL could not type from its use: send it as text.
                    Sql("ROLLBACK TO SAVEPOINT standin_param");
                }
            }
        }

        /// <summary>Views that depend on a relation, found through pg_depend, with their T-SQL text; dropped before a change.</summary>
        List<(string, string, string)> DropDependentViews(string relation) {
            var list = new List<(string, string, string)>();
            using (var cmd = new NpgsqlCommand(@"WITH RECURSIVE d(oid, lvl) AS (
                    SELECT DISTINCT r.ev_class, 1 FROM pg_depend dp JOIN pg_rewrite r ON r.oid = dp.objid
                    WHERE dp.refobjid = to_regclass($1) AND r.ev_class <> dp.refobjid
                    UNION ALL
                    SELECT r.ev_class, d.lvl + 1 FROM d JOIN pg_depend dp ON dp.refobjid = d.oid JOIN pg_rewrite r ON r.oid = dp.objid WHERE r.ev_class <> d.oid AND d.lvl < 50)
                SELECT n.nspname, c.relname, max(d.lvl) lvl, min(v.definition) FROM d JOIN pg_class c ON c.oid = d.oid JOIN pg_namespace n ON n.oid = c.relnamespace
                LEFT JOIN tsql_meta.views v ON v.schema_name = n.nspname AND v.view_name = c.relname
                GROUP BY n.nspname, c.relname ORDER BY lvl", mConn)) {
                cmd.Parameters.Add(new NpgsqlParameter { Value = relation });
                using var rd = cmd.ExecuteReader();
                while (rd.Read()) list.Add((rd.GetString(0), rd.GetString(1), rd.IsDBNull(3) ? null : rd.GetString(3)));
            }
            foreach (var v in list) Sql($"DROP VIEW IF EXISTS \"{v.Item1.Replace("\"", "\"\"")}\".\"{v.Item2.Replace("\"", "\"\"")}\" CASCADE");
            return list;
        }

        /// <summary>Creates again the given views (or every view whose T-SQL is kept but is missing);
        /// a view whose columns are gone stays missing, as a broken view does in SQL Server.</summary>
        void RecreateViews(List<(string, string, string)> views) {
            if (views == null) {
                views = new List<(string, string, string)>();
                using var cmd = new NpgsqlCommand("SELECT schema_name, view_name, definition FROM tsql_meta.views WHERE to_regclass(quote_ident(schema_name) || '.' || quote_ident(view_name)) IS NULL ORDER BY created", mConn);
                using var rd = cmd.ExecuteReader();
                while (rd.Read()) views.Add((rd.GetString(0), rd.GetString(1), rd.GetString(2)));
            }
            foreach (var v in views) {
                if (v.Item3 == null) continue;
                Sql("SAVEPOINT standin_view");
                try {
                    var st = NewTranslator().Translate(Translator.Tokenize(v.Item3), v.Item3);
                    foreach (var step in st.Steps) Sql(step.Sql);
                    Sql("RELEASE SAVEPOINT standin_view");
                } catch (Exception) {
                    Sql("ROLLBACK TO SAVEPOINT standin_view");
                }
            }
        }

        static readonly Dictionary<string, int> Numbers = new Dictionary<string, int> {
            { "42P01", 208 }, { "42703", 207 }, { "23505", 2627 }, { "23503", 547 }, { "23502", 515 }, { "42P07", 2714 }, { "42P04", 1801 },
            { "3D000", 911 }, { "22001", 8152 }, { "22003", 8115 }, { "22012", 8134 }, { "P1523", 15233 }, { "P1521", 15217 }, { "42710", 15025 },
            { "P5023", 15023 }, { "P3701", 3701 }, { "3F000", 2760 }, { "P5007", 15007 }, { "P5151", 15151 }, { "42601", 102 }, { "42883", 195 }, { "2BP01", 3729 }, { "22P02", 245 },
            { "42804", 206 }, { "40P01", 1205 } };

        void Error(TdsWriter w, Exception e) {
            int number = 50000;
            string msg = e.Message;
            if (e is TsqlException te) number = te.Number;
            else if (e is PostgresException pe) {
                Numbers.TryGetValue(pe.SqlState, out number);
                if (number == 0) number = 50000;
                msg = pe.MessageText;
                if (pe.SqlState == "42P01") msg = "Invalid object name " + Between(pe.MessageText) + ".";
                else if (pe.SqlState == "42703") msg = "Invalid column name " + Between(pe.MessageText) + ". (" + pe.MessageText + ")";
                else if (pe.SqlState == "42P07") msg = "There is already an object named " + Between(pe.MessageText) + " in the database.";
                else if (pe.SqlState == "23505") msg = $"Violation of PRIMARY KEY or UNIQUE KEY constraint '{pe.ConstraintName}'. Cannot insert duplicate key in object '{pe.SchemaName}.{pe.TableName}'. {pe.Detail}";
                else if (pe.SqlState == "23503") msg = $"The statement conflicted with the FOREIGN KEY constraint \"{pe.ConstraintName}\". The conflict occurred in database \"{mDatabase}\", table \"{pe.SchemaName}.{pe.TableName}\". {pe.Detail}";
                else if (pe.SqlState == "23502") msg = $"Cannot insert the value NULL into column '{pe.ColumnName}', table '{mDatabase}.{pe.SchemaName}.{pe.TableName}'; column does not allow nulls.";
                else if (pe.SqlState == "22001" || pe.SqlState == "23514" && (pe.ConstraintName ?? "").EndsWith("$len")) { number = 8152; msg = "String or binary data would be truncated."; }
                else if (pe.SqlState == "22012") msg = "Divide by zero error encountered.";
            } else if (e is NpgsqlException) msg = e.Message;
            else Console.Error.WriteLine("stand-in: " + e);
            // Every error goes out with state 1 and severity 16. A PostgreSQL error with no entry
            // in Numbers, and any exception that is neither TsqlException nor PostgresException,
            // gets number 50000. SQL Server sends each message with its own number, state and
            // severity, including 20 or above for errors that end the connection.
            w.Message(true, number, 1, 16, msg);
        }

        static string Between(string s) {
            if (s.StartsWith("There is already") || s.StartsWith("Invalid")) return s.Substring(s.IndexOf('\''), s.LastIndexOf('\'') - s.IndexOf('\'') + 1);
            int a = s.IndexOf('"'), b = a >= 0 ? s.IndexOf('"', a + 1) : -1;
            return b > a ? "'" + s.Substring(a + 1, b - a - 1) + "'" : s;
        }
    }
}
