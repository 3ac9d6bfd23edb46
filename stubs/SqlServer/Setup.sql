-- SQL Server stand-in: the PostgreSQL objects every stand-in database holds (run in each
-- database at start and in the template new databases are made from). They give PostgreSQL the
-- SQL Server functions, catalog views (sys.*, INFORMATION_SCHEMA.*) and bookkeeping
-- (extended properties, users, roles, view text) that the translated T-SQL reads.
SET client_min_messages = warning;
CREATE SCHEMA IF NOT EXISTS dbo;
CREATE SCHEMA IF NOT EXISTS tsql;
CREATE SCHEMA IF NOT EXISTS tsql_meta;
CREATE TABLE IF NOT EXISTS tsql_meta.views(schema_name text, view_name text, definition text, created timestamp DEFAULT clock_timestamp(), PRIMARY KEY(schema_name, view_name));
CREATE SEQUENCE IF NOT EXISTS tsql_meta.principal_ids START 5;
CREATE TABLE IF NOT EXISTS tsql_meta.users(principal_id int PRIMARY KEY DEFAULT nextval('tsql_meta.principal_ids'), name text UNIQUE, login text, default_schema text);
CREATE TABLE IF NOT EXISTS tsql_meta.role_members(role_name text, member_name text, PRIMARY KEY(role_name, member_name));
CREATE TABLE IF NOT EXISTS tsql_meta.procedures(schema_name text, proc_name text, definition text, PRIMARY KEY(schema_name, proc_name));

-- Functions and operators of T-SQL.
CREATE OR REPLACE FUNCTION tsql.textplus(a text, b text) RETURNS text LANGUAGE sql IMMUTABLE STRICT AS 'SELECT a || b';
DO $$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_operator o JOIN pg_namespace n ON n.oid = o.oprnamespace WHERE n.nspname = 'tsql' AND o.oprname = '+') THEN
    CREATE OPERATOR tsql.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = tsql.textplus);
  END IF;
END $$;
CREATE OR REPLACE FUNCTION tsql.login() RETURNS text LANGUAGE sql STABLE AS $$SELECT coalesce(current_setting('tsql.login', true), current_user)$$;
CREATE OR REPLACE FUNCTION tsql.suser_sname(sid text) RETURNS varchar(128) LANGUAGE sql IMMUTABLE AS 'SELECT sid';
CREATE OR REPLACE FUNCTION tsql.suser_sname() RETURNS varchar(128) LANGUAGE sql STABLE AS 'SELECT tsql.login()';
CREATE OR REPLACE FUNCTION tsql.system_user() RETURNS varchar(128) LANGUAGE sql STABLE AS 'SELECT tsql.login()';
CREATE OR REPLACE FUNCTION tsql.db_name() RETURNS varchar(128) LANGUAGE sql STABLE AS 'SELECT current_database()::varchar(128)';
CREATE OR REPLACE FUNCTION tsql.getdate() RETURNS timestamp(3) LANGUAGE sql STABLE AS 'SELECT localtimestamp(3)';
CREATE OR REPLACE FUNCTION tsql.newid() RETURNS uuid LANGUAGE sql VOLATILE AS 'SELECT gen_random_uuid()';
CREATE OR REPLACE FUNCTION tsql.len(s text) RETURNS int LANGUAGE sql IMMUTABLE AS $$SELECT length(rtrim(s, ' '))$$;
CREATE OR REPLACE FUNCTION tsql.charindex(f text, s text, st int DEFAULT 1) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN position(f IN substr(s, st)) = 0 THEN 0 ELSE position(f IN substr(s, st)) + st - 1 END';
CREATE OR REPLACE FUNCTION tsql.round(x float8, n int) RETURNS float8 LANGUAGE sql IMMUTABLE AS 'SELECT round(x::numeric, n)::float8';
CREATE OR REPLACE FUNCTION tsql.round(x float8, n int, t int) RETURNS float8 LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN t = 0 THEN round(x::numeric, n) ELSE trunc(x::numeric, n) END::float8';
-- FORMAT(x, '00.0'): the decimals the format has, the integer part padded with zeros to the format's count of 0s before the point.
CREATE OR REPLACE FUNCTION tsql.format(x numeric, f text) RETURNS varchar(4000) LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN x < 0 THEN '-' ELSE '' END || lpad(i, greatest(length(i), length(split_part(f, '.', 1)) - length(replace(split_part(f, '.', 1), '0', ''))), '0') || substr(s, length(i) + 1)
  FROM (SELECT s, split_part(s, '.', 1) AS i FROM (SELECT round(abs(x), CASE WHEN position('.' IN f) > 0 THEN length(f) - position('.' IN f) ELSE 0 END)::text AS s) r) q$$;
CREATE OR REPLACE FUNCTION tsql.format(x float8, f text) RETURNS varchar(4000) LANGUAGE sql IMMUTABLE AS 'SELECT tsql.format(x::numeric, f)';
CREATE OR REPLACE FUNCTION tsql.hashbytes(alg text, v text) RETURNS bytea LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE upper(alg) WHEN 'SHA2_512' THEN sha512(convert_to(v, 'UTF8')) WHEN 'SHA2_256' THEN sha256(convert_to(v, 'UTF8'))
    WHEN 'MD5' THEN decode(md5(v), 'hex') ELSE sha256(convert_to(v, 'UTF8')) END$$;
CREATE OR REPLACE FUNCTION tsql.fn_varbintohexstr(b bytea) RETURNS varchar(8000) LANGUAGE sql IMMUTABLE AS $$SELECT '0x' || encode(b, 'hex')$$;
CREATE OR REPLACE FUNCTION tsql.dateadd(part text, n int, d timestamp) RETURNS timestamp(3) LANGUAGE sql IMMUTABLE AS $$SELECT d + make_interval(years => CASE WHEN lower(part) IN ('year','yy','yyyy') THEN n ELSE 0 END,
  months => CASE WHEN lower(part) IN ('month','mm','m') THEN n WHEN lower(part) IN ('quarter','qq','q') THEN 3 * n ELSE 0 END,
  days => CASE WHEN lower(part) IN ('day','dd','d','dayofyear','dy','y','weekday','dw') THEN n WHEN lower(part) IN ('week','wk','ww') THEN 7 * n ELSE 0 END,
  hours => CASE WHEN lower(part) IN ('hour','hh') THEN n ELSE 0 END, mins => CASE WHEN lower(part) IN ('minute','mi','n') THEN n ELSE 0 END,
  secs => CASE WHEN lower(part) IN ('second','ss','s') THEN n WHEN lower(part) IN ('millisecond','ms') THEN n / 1000.0 ELSE 0 END)$$;
CREATE OR REPLACE FUNCTION tsql.datediff(part text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$SELECT (CASE
  WHEN lower(part) IN ('year','yy','yyyy') THEN extract(year FROM b) - extract(year FROM a)
  WHEN lower(part) IN ('month','mm','m') THEN (extract(year FROM b) - extract(year FROM a)) * 12 + extract(month FROM b) - extract(month FROM a)
  WHEN lower(part) IN ('day','dd','d') THEN b::date - a::date
  WHEN lower(part) IN ('hour','hh') THEN floor(extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600)
  WHEN lower(part) IN ('minute','mi','n') THEN floor(extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60)
  ELSE floor(extract(epoch FROM date_trunc('second', b) - date_trunc('second', a))) END)::int$$;
CREATE OR REPLACE FUNCTION tsql.year(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM d)::int';
CREATE OR REPLACE FUNCTION tsql.month(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM d)::int';
CREATE OR REPLACE FUNCTION tsql.day(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM d)::int';
CREATE OR REPLACE FUNCTION tsql.object_id(n text) RETURNS int LANGUAGE sql STABLE AS $$SELECT to_regclass(replace(replace(n, '[', '"'), ']', '"'))::oid::int$$;

-- The T-SQL type name of a column: the type spelled in its DDL (kept as the column comment), else
-- read from the PostgreSQL type the stand-in maps it to.
CREATE OR REPLACE FUNCTION tsql.type_spec(t oid, m int, c text) RETURNS text LANGUAGE sql STABLE AS $$
  SELECT coalesce(c, CASE t
    WHEN 'int2'::regtype THEN 'smallint' WHEN 'int4'::regtype THEN 'int' WHEN 'int8'::regtype THEN 'bigint'
    WHEN 'float8'::regtype THEN 'float' WHEN 'float4'::regtype THEN 'real' WHEN 'bool'::regtype THEN 'bit'
    WHEN 'numeric'::regtype THEN CASE m WHEN 65540 THEN 'bit' WHEN 196612 THEN 'tinyint' WHEN 1245188 THEN 'money' ELSE 'decimal' END
    WHEN 'varchar'::regtype THEN 'nvarchar' WHEN 'bpchar'::regtype THEN 'nchar' WHEN 'text'::regtype THEN 'nvarchar(max)'
    WHEN 'timestamp'::regtype THEN CASE WHEN m = 3 THEN 'datetime' ELSE 'datetime2' END WHEN 'date'::regtype THEN 'date'
    WHEN 'time'::regtype THEN 'time' WHEN 'uuid'::regtype THEN 'uniqueidentifier' WHEN 'bytea'::regtype THEN 'varbinary(max)'
    WHEN to_regtype('tsql.citext') THEN 'nvarchar(max)' ELSE format_type(t, m) END)$$;
CREATE OR REPLACE FUNCTION tsql.type_name(t oid, m int, c text) RETURNS varchar(128) LANGUAGE sql STABLE AS
  $$SELECT split_part(tsql.type_spec(t, m, c), '(', 1)::varchar(128)$$;
CREATE OR REPLACE FUNCTION tsql.char_length(t oid, m int, c text) RETURNS int LANGUAGE sql STABLE AS $$
  SELECT CASE WHEN tsql.type_spec(t, m, c) LIKE '%(max)' THEN -1 WHEN tsql.type_name(t, m, c) = 'ntext' THEN 1073741823
    WHEN tsql.type_name(t, m, c) IN ('text', 'image') THEN 2147483647
    WHEN tsql.type_spec(t, m, c) ~ '^n?(var)?(char|binary)\(\d+\)$' THEN substring(tsql.type_spec(t, m, c) from '\((\d+)\)')::int
    WHEN t IN ('varchar'::regtype, 'bpchar'::regtype) AND m > 4 THEN m - 4 END$$;
CREATE OR REPLACE FUNCTION tsql.type_id(n text) RETURNS int LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE n WHEN 'image' THEN 34 WHEN 'text' THEN 35 WHEN 'uniqueidentifier' THEN 36 WHEN 'date' THEN 40 WHEN 'time' THEN 41
    WHEN 'datetime2' THEN 42 WHEN 'tinyint' THEN 48 WHEN 'smallint' THEN 52 WHEN 'int' THEN 56 WHEN 'datetime' THEN 61 WHEN 'real' THEN 59
    WHEN 'money' THEN 60 WHEN 'float' THEN 62 WHEN 'ntext' THEN 99 WHEN 'bit' THEN 104 WHEN 'decimal' THEN 106 WHEN 'bigint' THEN 127
    WHEN 'varbinary' THEN 165 WHEN 'varchar' THEN 167 WHEN 'char' THEN 175 WHEN 'nvarchar' THEN 231 WHEN 'nchar' THEN 239 ELSE 0 END$$;

-- Database extended properties: a JSON object in the database's comment, which lives in the
-- shared catalog, so any database's properties can be read from every connection.
CREATE OR REPLACE FUNCTION tsql.db_props(db text) RETURNS jsonb LANGUAGE sql STABLE AS $$
  SELECT CASE WHEN shobj_description(d.oid, 'pg_database') LIKE '{%' THEN shobj_description(d.oid, 'pg_database')::jsonb ELSE '{}'::jsonb END
  FROM pg_database d WHERE lower(d.datname) = lower(db) ORDER BY d.datname = db DESC LIMIT 1$$;
CREATE OR REPLACE FUNCTION tsql.db_extended_properties(db text)
  RETURNS TABLE(class int, class_desc varchar(60), major_id int, minor_id int, name varchar(128), value text) LANGUAGE sql STABLE AS $$
  SELECT 0, 'DATABASE'::varchar(60), 0, 0, e.key::varchar(128), e.value FROM jsonb_each_text(coalesce(tsql.db_props(db), '{}'::jsonb)) e$$;
CREATE OR REPLACE FUNCTION tsql.set_db_props(p jsonb) RETURNS void LANGUAGE plpgsql AS $$
BEGIN EXECUTE format('COMMENT ON DATABASE %I IS %L', current_database(), p::text); END$$;
CREATE OR REPLACE FUNCTION tsql.sp_addextendedproperty(name text, value text DEFAULT NULL, level0type text DEFAULT NULL, level0name text DEFAULT NULL,
  level1type text DEFAULT NULL, level1name text DEFAULT NULL, level2type text DEFAULT NULL, level2name text DEFAULT NULL) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF level0type IS NOT NULL THEN RAISE EXCEPTION 'The stand-in holds extended properties of databases only.'; END IF;
  IF tsql.db_props(current_database()) ? name THEN
    RAISE EXCEPTION 'Property cannot be added. Property ''%'' already exists for ''%''.', name, current_database() USING ERRCODE = 'P1523';
  END IF;
  PERFORM tsql.set_db_props(tsql.db_props(current_database()) || jsonb_build_object(name, value));
END$$;
CREATE OR REPLACE FUNCTION tsql.sp_updateextendedproperty(name text, value text DEFAULT NULL, level0type text DEFAULT NULL, level0name text DEFAULT NULL,
  level1type text DEFAULT NULL, level1name text DEFAULT NULL, level2type text DEFAULT NULL, level2name text DEFAULT NULL) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF NOT tsql.db_props(current_database()) ? name THEN
    RAISE EXCEPTION 'Property cannot be updated or deleted. Property ''%'' does not exist for ''%''.', name, current_database() USING ERRCODE = 'P1521';
  END IF;
  PERFORM tsql.set_db_props(tsql.db_props(current_database()) || jsonb_build_object(name, value));
END$$;
CREATE OR REPLACE FUNCTION tsql.sp_dropextendedproperty(name text, level0type text DEFAULT NULL, level0name text DEFAULT NULL,
  level1type text DEFAULT NULL, level1name text DEFAULT NULL, level2type text DEFAULT NULL, level2name text DEFAULT NULL) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF NOT tsql.db_props(current_database()) ? name THEN
    RAISE EXCEPTION 'Property cannot be updated or deleted. Property ''%'' does not exist for ''%''.', name, current_database() USING ERRCODE = 'P1521';
  END IF;
  PERFORM tsql.set_db_props(tsql.db_props(current_database()) - name);
END$$;

-- Database users and role members (bookkeeping: every session runs as the cluster's owner).
CREATE OR REPLACE FUNCTION tsql.create_user(u text, l text, s text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF EXISTS (SELECT 1 FROM tsql_meta.users WHERE lower(name) = lower(u)) OR u IN ('public', 'dbo', 'guest', 'sys', 'INFORMATION_SCHEMA') OR u LIKE 'db\_%' THEN
    RAISE EXCEPTION 'User, group, or role ''%'' already exists in the current database.', u USING ERRCODE = 'P5023';
  END IF;
  IF l IS NOT NULL AND NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = l) THEN
    RAISE EXCEPTION '''%'' is not a valid login or you do not have permission.', l USING ERRCODE = 'P5007';
  END IF;
  INSERT INTO tsql_meta.users(name, login, default_schema) VALUES (u, l, s);
END$$;
CREATE OR REPLACE FUNCTION tsql.drop_user(u text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tsql_meta.users WHERE lower(name) = lower(u)) THEN
    RAISE EXCEPTION 'Cannot drop the user ''%'', because it does not exist or you do not have permission.', u USING ERRCODE = 'P5151';
  END IF;
  DELETE FROM tsql_meta.role_members WHERE lower(member_name) = lower(u) OR lower(role_name) = lower(u);
  DELETE FROM tsql_meta.users WHERE lower(name) = lower(u);
END$$;

-- Stored procedures: their T-SQL is kept and run by the stand-in when they are called.
CREATE OR REPLACE FUNCTION tsql.create_procedure(s text, n text, d text, replace_it bool) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF NOT replace_it AND EXISTS (SELECT 1 FROM tsql_meta.procedures WHERE lower(schema_name) = lower(s) AND lower(proc_name) = lower(n)) THEN
    RAISE EXCEPTION 'There is already an object named ''%'' in the database.', n USING ERRCODE = '42P07';
  END IF;
  IF replace_it AND NOT EXISTS (SELECT 1 FROM tsql_meta.procedures WHERE lower(schema_name) = lower(s) AND lower(proc_name) = lower(n)) THEN
    RAISE EXCEPTION 'Invalid object name ''%''.', n USING ERRCODE = '42P01';
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_namespace WHERE nspname = s) THEN
    RAISE EXCEPTION 'The specified schema name "%" either does not exist or you do not have permission to use it.', s USING ERRCODE = '3F000';
  END IF;
  INSERT INTO tsql_meta.procedures VALUES (s, n, d) ON CONFLICT (schema_name, proc_name) DO UPDATE SET definition = EXCLUDED.definition;
END$$;
CREATE OR REPLACE FUNCTION tsql.drop_procedure(s text, n text, if_exists bool) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  DELETE FROM tsql_meta.procedures WHERE lower(schema_name) = lower(s) AND lower(proc_name) = lower(n);
  IF NOT FOUND AND NOT if_exists THEN
    RAISE EXCEPTION 'Cannot drop the procedure ''%'', because it does not exist or you do not have permission.', n USING ERRCODE = 'P3701';
  END IF;
END$$;
CREATE EXTENSION IF NOT EXISTS dblink SCHEMA tsql;
CREATE EXTENSION IF NOT EXISTS citext SCHEMA tsql;
-- Names of databases, logins and users compare without regard to case, as under SQL Server's default collation.
CREATE OR REPLACE FUNCTION tsql.suser_sname(sid tsql.citext) RETURNS tsql.citext LANGUAGE sql IMMUTABLE AS 'SELECT sid';

-- Catalog views.
DROP SCHEMA IF EXISTS sys CASCADE;
DROP SCHEMA IF EXISTS "INFORMATION_SCHEMA" CASCADE;
CREATE SCHEMA sys;
CREATE SCHEMA "INFORMATION_SCHEMA";
CREATE VIEW sys.databases AS
  SELECT d.datname::tsql.citext AS name, d.oid::int AS database_id, 0::numeric(1,0) AS is_read_only, 'ONLINE'::varchar(60) AS state_desc
  FROM pg_database d WHERE NOT d.datistemplate AND d.datname NOT IN ('postgres', 'tsql_template');
CREATE VIEW sys.extended_properties AS SELECT * FROM tsql.db_extended_properties(current_database());
CREATE VIEW sys.schemas AS
  SELECT n.nspname::varchar(128) AS name, n.oid::int AS schema_id, 1 AS principal_id FROM pg_namespace n
  WHERE n.nspname NOT LIKE 'pg\_%' AND n.nspname NOT IN ('information_schema', 'public', 'tsql', 'tsql_meta');
CREATE VIEW sys.objects AS
  SELECT c.oid::int AS object_id, c.relname::varchar(128) AS name, c.relnamespace::int AS schema_id, 0 AS parent_object_id,
    (CASE c.relkind WHEN 'v' THEN 'V ' ELSE 'U ' END)::char(2) AS type, (CASE c.relkind WHEN 'v' THEN 'VIEW' ELSE 'USER_TABLE' END)::varchar(60) AS type_desc,
    (c.relnamespace::regnamespace::text IN ('sys', '"INFORMATION_SCHEMA"'))::int::numeric(1,0) AS is_ms_shipped
  FROM pg_class c JOIN sys.schemas s ON s.schema_id = c.relnamespace::int WHERE c.relkind IN ('r', 'v', 'p')
  UNION ALL
  SELECT k.oid::int, k.conname::varchar(128), k.connamespace::int, k.conrelid::int,
    (CASE k.contype WHEN 'p' THEN 'PK' WHEN 'f' THEN 'F ' WHEN 'u' THEN 'UQ' ELSE 'C ' END)::char(2),
    (CASE k.contype WHEN 'p' THEN 'PRIMARY_KEY_CONSTRAINT' WHEN 'f' THEN 'FOREIGN_KEY_CONSTRAINT' WHEN 'u' THEN 'UNIQUE_CONSTRAINT' ELSE 'CHECK_CONSTRAINT' END)::varchar(60),
    0::numeric(1,0)
  FROM pg_constraint k JOIN sys.schemas s ON s.schema_id = k.connamespace::int WHERE k.contype IN ('p', 'f', 'u', 'c') AND k.conname NOT LIKE '%$len'
  UNION ALL
  SELECT abs(hashtext(p.schema_name || '.' || p.proc_name)), p.proc_name::varchar(128), s.schema_id, 0, 'P '::char(2), 'SQL_STORED_PROCEDURE'::varchar(60), 0::numeric(1,0)
  FROM tsql_meta.procedures p JOIN sys.schemas s ON s.name = p.schema_name;
CREATE VIEW sys.tables AS SELECT object_id, name, schema_id, parent_object_id, type, type_desc, is_ms_shipped FROM sys.objects WHERE type = 'U ';
CREATE VIEW sys.views AS SELECT object_id, name, schema_id, parent_object_id, type, type_desc, is_ms_shipped FROM sys.objects WHERE type = 'V ';
CREATE VIEW sys.procedures AS SELECT object_id, name, schema_id, parent_object_id, type, type_desc, is_ms_shipped FROM sys.objects WHERE type = 'P ';
CREATE VIEW sys.columns AS
  SELECT a.attrelid::int AS object_id, a.attname::varchar(128) AS name, a.attnum::int AS column_id,
    tsql.type_id(tsql.type_name(a.atttypid, a.atttypmod, col_description(a.attrelid, a.attnum))) AS system_type_id,
    tsql.type_id(tsql.type_name(a.atttypid, a.atttypmod, col_description(a.attrelid, a.attnum))) AS user_type_id,
    coalesce(tsql.char_length(a.atttypid, a.atttypmod, col_description(a.attrelid, a.attnum)), a.attlen)::smallint AS max_length,
    (NOT a.attnotnull)::int::numeric(1,0) AS is_nullable, (a.attidentity <> '')::int::numeric(1,0) AS is_identity
  FROM pg_attribute a JOIN sys.objects o ON o.object_id = a.attrelid::int AND o.type IN ('U ', 'V ') WHERE a.attnum > 0 AND NOT a.attisdropped;
CREATE VIEW sys.indexes AS
  SELECT i.indrelid::int AS object_id,
    (CASE WHEN position('$' IN c.relname) > 0 THEN substr(c.relname, position('$' IN c.relname) + 1) ELSE c.relname END)::varchar(128) AS name,
    i.indexrelid::int AS index_id, 2::smallint AS type, 'NONCLUSTERED'::varchar(60) AS type_desc,
    i.indisunique::int::numeric(1,0) AS is_unique, i.indisprimary::int::numeric(1,0) AS is_primary_key,
    (EXISTS (SELECT 1 FROM pg_constraint k WHERE k.conindid = i.indexrelid AND k.contype = 'u'))::int::numeric(1,0) AS is_unique_constraint
  FROM pg_index i JOIN pg_class c ON c.oid = i.indexrelid JOIN sys.tables t ON t.object_id = i.indrelid::int;
CREATE VIEW sys.index_columns AS
  SELECT i.indrelid::int AS object_id, i.indexrelid::int AS index_id, k.n::int AS index_column_id, k.attnum::int AS column_id,
    (CASE WHEN k.n <= i.indnkeyatts THEN k.n ELSE 0 END)::smallint AS key_ordinal,
    (coalesce((i.indoption::int2[])[k.n - 1], 0) & 1)::numeric(1,0) AS is_descending_key,
    (k.n > i.indnkeyatts)::int::numeric(1,0) AS is_included_column
  FROM pg_index i CROSS JOIN LATERAL unnest(i.indkey::int2[]) WITH ORDINALITY AS k(attnum, n) JOIN sys.tables t ON t.object_id = i.indrelid::int;
CREATE VIEW sys.foreign_keys AS
  SELECT k.oid::int AS object_id, k.conname::varchar(128) AS name, k.connamespace::int AS schema_id, k.conrelid::int AS parent_object_id,
    k.confrelid::int AS referenced_object_id, 'F '::char(2) AS type, 'FOREIGN_KEY_CONSTRAINT'::varchar(60) AS type_desc,
    (CASE k.confdeltype WHEN 'c' THEN 1 WHEN 'n' THEN 2 WHEN 'd' THEN 3 ELSE 0 END)::smallint AS delete_referential_action,
    (CASE k.confupdtype WHEN 'c' THEN 1 WHEN 'n' THEN 2 WHEN 'd' THEN 3 ELSE 0 END)::smallint AS update_referential_action
  FROM pg_constraint k JOIN sys.schemas s ON s.schema_id = k.connamespace::int WHERE k.contype = 'f';
CREATE VIEW sys.foreign_key_columns AS
  SELECT k.oid::int AS constraint_object_id, u.n::int AS constraint_column_id, k.conrelid::int AS parent_object_id, u.a::int AS parent_column_id,
    k.confrelid::int AS referenced_object_id, u.b::int AS referenced_column_id
  FROM pg_constraint k CROSS JOIN LATERAL unnest(k.conkey, k.confkey) WITH ORDINALITY AS u(a, b, n)
  JOIN sys.schemas s ON s.schema_id = k.connamespace::int WHERE k.contype = 'f';
CREATE VIEW sys.server_principals AS
  SELECT r.rolname::tsql.citext AS name, r.oid::int AS principal_id, r.rolname::varchar(128) AS sid,
    (CASE WHEN r.rolcanlogin THEN 'S' ELSE 'U' END)::char(1) AS type,
    (CASE WHEN r.rolcanlogin THEN 'SQL_LOGIN' ELSE 'WINDOWS_LOGIN' END)::varchar(60) AS type_desc, 0::numeric(1,0) AS is_disabled
  FROM pg_roles r WHERE r.rolname NOT LIKE 'pg\_%';
CREATE VIEW sys.syslogins AS
  SELECT sid, name, name AS loginname, 'master'::varchar(128) AS dbname, (type = 'U')::int AS isntname FROM sys.server_principals;
CREATE VIEW sys.sql_logins AS SELECT name, principal_id, sid, type, type_desc, is_disabled FROM sys.server_principals WHERE type = 'S';
CREATE VIEW sys.database_principals AS
  SELECT v.name::tsql.citext AS name, v.id AS principal_id, v.t::char(1) AS type,
    (CASE v.t WHEN 'R' THEN 'DATABASE_ROLE' ELSE 'SQL_USER' END)::varchar(60) AS type_desc, NULL::varchar(128) AS default_schema_name,
    v.sid::tsql.citext AS sid, (v.id >= 16384)::int::numeric(1,0) AS is_fixed_role
  FROM (VALUES ('public', 0, 'R', NULL), ('dbo', 1, 'S', NULL), ('guest', 2, 'S', NULL), ('INFORMATION_SCHEMA', 3, 'S', NULL), ('sys', 4, 'S', NULL),
    ('db_owner', 16384, 'R', NULL), ('db_accessadmin', 16385, 'R', NULL), ('db_securityadmin', 16386, 'R', NULL), ('db_ddladmin', 16387, 'R', NULL),
    ('db_backupoperator', 16389, 'R', NULL), ('db_datareader', 16390, 'R', NULL), ('db_datawriter', 16391, 'R', NULL),
    ('db_denydatareader', 16392, 'R', NULL), ('db_denydatawriter', 16393, 'R', NULL)) v(name, id, t, sid)
  UNION ALL
  SELECT u.name::tsql.citext, u.principal_id, (CASE WHEN l.rolcanlogin THEN 'S' ELSE 'U' END)::char(1),
    (CASE WHEN l.rolcanlogin THEN 'SQL_USER' ELSE 'WINDOWS_USER' END)::varchar(60), u.default_schema::varchar(128), u.login::tsql.citext, 0::numeric(1,0)
  FROM tsql_meta.users u LEFT JOIN pg_roles l ON l.rolname = u.login;
CREATE VIEW sys.database_role_members AS
  SELECT r.principal_id AS role_principal_id, m.principal_id AS member_principal_id
  FROM tsql_meta.role_members rm JOIN sys.database_principals r ON r.name = rm.role_name JOIN sys.database_principals m ON m.name = rm.member_name;

CREATE VIEW "INFORMATION_SCHEMA"."SCHEMATA" AS
  SELECT current_database()::varchar(128) AS "CATALOG_NAME", name AS "SCHEMA_NAME", 'dbo'::varchar(128) AS "SCHEMA_OWNER" FROM sys.schemas;
CREATE VIEW "INFORMATION_SCHEMA"."TABLES" AS
  SELECT current_database()::varchar(128) AS "TABLE_CATALOG", s.name AS "TABLE_SCHEMA", o.name AS "TABLE_NAME",
    (CASE o.type WHEN 'V ' THEN 'VIEW' ELSE 'BASE TABLE' END)::varchar(10) AS "TABLE_TYPE"
  FROM sys.objects o JOIN sys.schemas s ON s.schema_id = o.schema_id WHERE o.type IN ('U ', 'V ') AND s.name NOT IN ('sys', 'INFORMATION_SCHEMA');
CREATE VIEW "INFORMATION_SCHEMA"."VIEWS" AS
  SELECT current_database()::varchar(128) AS "TABLE_CATALOG", v.schema_name::varchar(128) AS "TABLE_SCHEMA", v.view_name::varchar(128) AS "TABLE_NAME",
    v.definition::varchar(4000) AS "VIEW_DEFINITION", 'NONE'::varchar(7) AS "CHECK_OPTION", 'NO'::varchar(2) AS "IS_UPDATABLE"
  FROM tsql_meta.views v;
CREATE VIEW "INFORMATION_SCHEMA"."COLUMNS" AS
  SELECT current_database()::varchar(128) AS "TABLE_CATALOG", s.name AS "TABLE_SCHEMA", o.name AS "TABLE_NAME", a.attname::varchar(128) AS "COLUMN_NAME",
    a.attnum::int AS "ORDINAL_POSITION", pg_get_expr(d.adbin, d.adrelid)::varchar(4000) AS "COLUMN_DEFAULT",
    (CASE WHEN a.attnotnull THEN 'NO' ELSE 'YES' END)::varchar(3) AS "IS_NULLABLE",
    tsql.type_name(a.atttypid, a.atttypmod, col_description(a.attrelid, a.attnum)) AS "DATA_TYPE",
    tsql.char_length(a.atttypid, a.atttypmod, col_description(a.attrelid, a.attnum)) AS "CHARACTER_MAXIMUM_LENGTH",
    (CASE WHEN a.atttypid = 'numeric'::regtype AND a.atttypmod > 4 THEN ((a.atttypmod - 4) >> 16) END)::smallint AS "NUMERIC_PRECISION",
    (CASE WHEN a.atttypid = 'numeric'::regtype AND a.atttypmod > 4 THEN ((a.atttypmod - 4) & 65535) END)::int AS "NUMERIC_SCALE"
  FROM pg_attribute a JOIN sys.objects o ON o.object_id = a.attrelid::int AND o.type IN ('U ', 'V ') JOIN sys.schemas s ON s.schema_id = o.schema_id
  LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum
  WHERE a.attnum > 0 AND NOT a.attisdropped AND s.name NOT IN ('sys', 'INFORMATION_SCHEMA');
CREATE VIEW "INFORMATION_SCHEMA"."ROUTINES" AS
  SELECT current_database()::varchar(128) AS "ROUTINE_CATALOG", s.name AS "ROUTINE_SCHEMA", o.name AS "ROUTINE_NAME", 'PROCEDURE'::varchar(20) AS "ROUTINE_TYPE"
  FROM sys.objects o JOIN sys.schemas s ON s.schema_id = o.schema_id WHERE o.type = 'P ' AND s.name NOT IN ('sys', 'INFORMATION_SCHEMA');
CREATE OR REPLACE FUNCTION tsql.alter_role(r text, m text, add_member bool) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM sys.database_principals WHERE name = r AND type = 'R') THEN
    RAISE EXCEPTION 'Cannot alter the role ''%'', because it does not exist or you do not have permission.', r USING ERRCODE = 'P5151';
  END IF;
  IF NOT EXISTS (SELECT 1 FROM sys.database_principals WHERE name = m) THEN
    RAISE EXCEPTION 'Cannot add the principal ''%'', because it does not exist or you do not have permission.', m USING ERRCODE = 'P5151';
  END IF;
  IF add_member THEN INSERT INTO tsql_meta.role_members VALUES (r, m) ON CONFLICT DO NOTHING;
  ELSE DELETE FROM tsql_meta.role_members WHERE role_name = r AND member_name = m; END IF;
END$$;
-- DROP VIEW: a view whose T-SQL is kept but that could not be made again (a column it read is
-- gone) is dropped too, as SQL Server drops a broken view.
CREATE OR REPLACE FUNCTION tsql.drop_view(s text, n text, if_exists bool) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF to_regclass(quote_ident(s) || '.' || quote_ident(n)) IS NOT NULL THEN
    EXECUTE format('DROP VIEW %I.%I', s, n);
  ELSIF NOT EXISTS (SELECT 1 FROM tsql_meta.views WHERE schema_name = s AND view_name = n) AND NOT if_exists THEN
    RAISE EXCEPTION 'Cannot drop the view ''%'', because it does not exist or you do not have permission.', n USING ERRCODE = 'P3701';
  END IF;
  DELETE FROM tsql_meta.views WHERE schema_name = s AND view_name = n;
END$$;
-- SUM of int and bigint keeps the type of its values, as in SQL Server.
CREATE OR REPLACE AGGREGATE tsql.sum(int4) (SFUNC = int4pl, STYPE = int4);
CREATE OR REPLACE AGGREGATE tsql.sum(int8) (SFUNC = int8pl, STYPE = int8);
-- uniqueidentifier turns into upper-case text, also inside string functions and comparisons.
CREATE OR REPLACE FUNCTION tsql.uuid_text(u uuid) RETURNS text LANGUAGE sql IMMUTABLE STRICT AS 'SELECT upper(uuid_out(u)::text)';
CREATE OR REPLACE FUNCTION tsql.uuid_varchar(u uuid) RETURNS varchar LANGUAGE sql IMMUTABLE STRICT AS 'SELECT upper(uuid_out(u)::text)';
CREATE OR REPLACE FUNCTION tsql.upper(u uuid) RETURNS varchar(36) LANGUAGE sql IMMUTABLE STRICT AS 'SELECT tsql.uuid_text(u)';
CREATE OR REPLACE FUNCTION tsql.lower(u uuid) RETURNS varchar(36) LANGUAGE sql IMMUTABLE STRICT AS 'SELECT uuid_out(u)::text';
CREATE OR REPLACE FUNCTION tsql.uuid_eq_text(a uuid, b text) RETURNS bool LANGUAGE sql IMMUTABLE STRICT AS 'SELECT a = b::uuid';
CREATE OR REPLACE FUNCTION tsql.text_eq_uuid(a text, b uuid) RETURNS bool LANGUAGE sql IMMUTABLE STRICT AS 'SELECT a::uuid = b';
DO $$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_cast WHERE castsource = 'uuid'::regtype AND casttarget = 'text'::regtype) THEN
    CREATE CAST (uuid AS text) WITH FUNCTION tsql.uuid_text(uuid) AS ASSIGNMENT;
    CREATE CAST (uuid AS varchar) WITH FUNCTION tsql.uuid_varchar(uuid) AS ASSIGNMENT;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_operator o JOIN pg_namespace n ON n.oid = o.oprnamespace WHERE n.nspname = 'tsql' AND o.oprname = '=') THEN
    CREATE OPERATOR tsql.= (LEFTARG = uuid, RIGHTARG = text, FUNCTION = tsql.uuid_eq_text);
    CREATE OPERATOR tsql.= (LEFTARG = text, RIGHTARG = uuid, FUNCTION = tsql.text_eq_uuid);
  END IF;
END $$;
