-- Stand-in for SQL Server: no SQL Server can be had on this machine, so the stand-in runs the
-- application's T-SQL on PostgreSQL. This file gives PostgreSQL the T-SQL functions and operators
-- that are simpler to carry as functions than to rewrite in the translator. It is run at every
-- start of the stand-in, so everything here is idempotent.

-- Bookkeeping of the stand-in: stored procedures (their full CREATE PROCEDURE text) and the
-- original spelling and T-SQL type of every table and column created through it.
CREATE TABLE IF NOT EXISTS __procs (name text PRIMARY KEY, def text NOT NULL);
CREATE TABLE IF NOT EXISTS __cols (tbl text NOT NULL, col text NOT NULL, spelling text NOT NULL,
                                   sqltype text, PRIMARY KEY (tbl, col));

-- Date and time ------------------------------------------------------------------------------
-- GETDATE() is evaluated once per statement in T-SQL, as statement_timestamp() is here.
CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE
  AS $$ SELECT statement_timestamp()::timestamp(3) $$;
CREATE OR REPLACE FUNCTION sysdatetime() RETURNS timestamp LANGUAGE sql STABLE
  AS $$ SELECT statement_timestamp()::timestamp $$;
CREATE OR REPLACE FUNCTION getutcdate() RETURNS timestamp LANGUAGE sql STABLE
  AS $$ SELECT (statement_timestamp() AT TIME ZONE 'UTC')::timestamp(3) $$;
CREATE OR REPLACE FUNCTION sysutcdatetime() RETURNS timestamp LANGUAGE sql STABLE
  AS $$ SELECT (statement_timestamp() AT TIME ZONE 'UTC')::timestamp $$;

-- DATEDIFF counts the unit boundaries crossed between a and b (the translator passes the unit as
-- a string: DATEDIFF(day, a, b) -> datediff('day', a, b)). Weeks start on Sunday (DATEFIRST 7).
CREATE OR REPLACE FUNCTION datediff(u text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
  SELECT (CASE lower(u)
    WHEN 'year' THEN extract(year FROM b) - extract(year FROM a)
    WHEN 'quarter' THEN (extract(year FROM b) * 4 + extract(quarter FROM b)) - (extract(year FROM a) * 4 + extract(quarter FROM a))
    WHEN 'month' THEN (extract(year FROM b) * 12 + extract(month FROM b)) - (extract(year FROM a) * 12 + extract(month FROM a))
    WHEN 'week' THEN floor((b::date - date '1899-12-31') / 7.0) - floor((a::date - date '1899-12-31') / 7.0)
    WHEN 'hour' THEN floor(extract(epoch FROM date_trunc('hour', b)) / 3600) - floor(extract(epoch FROM date_trunc('hour', a)) / 3600)
    WHEN 'minute' THEN floor(extract(epoch FROM date_trunc('minute', b)) / 60) - floor(extract(epoch FROM date_trunc('minute', a)) / 60)
    WHEN 'second' THEN floor(extract(epoch FROM date_trunc('second', b))) - floor(extract(epoch FROM date_trunc('second', a)))
    WHEN 'millisecond' THEN floor(extract(epoch FROM b) * 1000) - floor(extract(epoch FROM a) * 1000)
    WHEN 'microsecond' THEN floor(extract(epoch FROM b) * 1000000) - floor(extract(epoch FROM a) * 1000000)
    ELSE (b::date - a::date) END)::int $$;  -- day, dayofyear, weekday

CREATE OR REPLACE FUNCTION dateadd(u text, n numeric, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE lower(u)
    WHEN 'year' THEN d + make_interval(years => trunc(n)::int)
    WHEN 'quarter' THEN d + make_interval(months => 3 * trunc(n)::int)
    WHEN 'month' THEN d + make_interval(months => trunc(n)::int)
    WHEN 'week' THEN d + make_interval(days => 7 * trunc(n)::int)
    WHEN 'hour' THEN d + make_interval(hours => trunc(n)::int)
    WHEN 'minute' THEN d + make_interval(mins => trunc(n)::int)
    WHEN 'second' THEN d + make_interval(secs => trunc(n))
    WHEN 'millisecond' THEN d + make_interval(secs => trunc(n) / 1000.0)
    WHEN 'microsecond' THEN d + make_interval(secs => trunc(n) / 1000000.0)
    ELSE d + make_interval(days => trunc(n)::int) END $$;  -- day, dayofyear, weekday

CREATE OR REPLACE FUNCTION datepart(u text, d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
  SELECT (CASE lower(u)
    WHEN 'year' THEN extract(year FROM d)
    WHEN 'quarter' THEN extract(quarter FROM d)
    WHEN 'month' THEN extract(month FROM d)
    WHEN 'dayofyear' THEN extract(doy FROM d)
    WHEN 'day' THEN extract(day FROM d)
    WHEN 'week' THEN floor((extract(doy FROM d) + extract(dow FROM date_trunc('year', d)) - 1) / 7) + 1
    WHEN 'iso_week' THEN extract(week FROM d)
    WHEN 'weekday' THEN extract(dow FROM d) + 1
    WHEN 'hour' THEN extract(hour FROM d)
    WHEN 'minute' THEN extract(minute FROM d)
    WHEN 'second' THEN floor(extract(second FROM d))
    WHEN 'millisecond' THEN floor(extract(milliseconds FROM d)) - floor(extract(second FROM d)) * 1000
    WHEN 'microsecond' THEN floor(extract(microseconds FROM d)) - floor(extract(second FROM d)) * 1000000
    END)::int $$;

CREATE OR REPLACE FUNCTION datename(u text, d timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE lower(u) WHEN 'month' THEN to_char(d, 'FMMonth') WHEN 'weekday' THEN to_char(d, 'FMDay')
    ELSE datepart(u, d)::text END $$;

CREATE OR REPLACE FUNCTION year(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT extract(year FROM d)::int $$;
CREATE OR REPLACE FUNCTION month(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT extract(month FROM d)::int $$;
CREATE OR REPLACE FUNCTION day(d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT extract(day FROM d)::int $$;
CREATE OR REPLACE FUNCTION eomonth(d timestamp) RETURNS date LANGUAGE sql IMMUTABLE
  AS $$ SELECT (date_trunc('month', d) + interval '1 month - 1 day')::date $$;
CREATE OR REPLACE FUNCTION eomonth(d timestamp, n int) RETURNS date LANGUAGE sql IMMUTABLE
  AS $$ SELECT (date_trunc('month', d) + make_interval(months => n + 1) - interval '1 day')::date $$;

-- datetime +/- a number of days, as T-SQL allows (GETDATE() - 7).
CREATE OR REPLACE FUNCTION __ts_add_days(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE
  AS $$ SELECT $1 + $2 * interval '1 day' $$;
CREATE OR REPLACE FUNCTION __days_add_ts(numeric, timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE
  AS $$ SELECT $2 + $1 * interval '1 day' $$;
CREATE OR REPLACE FUNCTION __ts_sub_days(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE
  AS $$ SELECT $1 - $2 * interval '1 day' $$;
-- varchar + int is int arithmetic in T-SQL (int ranks above varchar): '2' + 1 = 3.
CREATE OR REPLACE FUNCTION __text_add_int(text, int) RETURNS int LANGUAGE sql IMMUTABLE
  AS $$ SELECT $1::int + $2 $$;

-- varchar assigned to a datetime column converts as in T-SQL, and '' is 1900-01-01 (the translator
-- types UPDATE ... SET col = '' as text).
CREATE OR REPLACE FUNCTION __text_to_ts(text) RETURNS timestamp LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN $1 = '' THEN timestamp '1900-01-01' ELSE timestamp_in($1::cstring, 0, -1) END $$;
-- varchar assigned to an int column converts as in T-SQL, and '' is 0 (the translator types '' in
-- INSERT ... VALUES and UPDATE ... SET as text).
CREATE OR REPLACE FUNCTION __text_to_int(text) RETURNS int LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN trim($1) = '' THEN 0 ELSE int4in(trim($1)::cstring) END $$;

-- Strings ------------------------------------------------------------------------------------
-- LEN ignores trailing blanks.
CREATE OR REPLACE FUNCTION len(text) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT length(rtrim($1)) $$;
CREATE OR REPLACE FUNCTION len(numeric) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT length($1::text) $$;
CREATE OR REPLACE FUNCTION charindex(text, text) RETURNS int LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN $1 = '' THEN 0 ELSE position($1 IN $2) END $$;
CREATE OR REPLACE FUNCTION charindex(text, text, int) RETURNS int LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN $3 IS NULL OR $3 <= 1 THEN charindex($1, $2)
              WHEN charindex($1, substr($2, $3)) = 0 THEN 0
              ELSE charindex($1, substr($2, $3)) + $3 - 1 END $$;
-- PATINDEX: the LIKE pattern becomes a regular expression; 0 when there is no match.
CREATE OR REPLACE FUNCTION patindex(pat text, s text) RETURNS int LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE r text := ''; i int := 1; c text; n int := length(pat);
BEGIN
  IF pat IS NULL OR s IS NULL THEN RETURN NULL; END IF;
  IF left(pat, 1) <> '%' THEN r := '^'; END IF;
  WHILE i <= n LOOP
    c := substr(pat, i, 1);
    IF c = '%' THEN r := r || '.*?';
    ELSIF c = '_' THEN r := r || '.';
    ELSIF c = '[' AND position(']' IN substr(pat, i + 1)) > 0 THEN
      r := r || '[' || replace(substr(pat, i + 1, position(']' IN substr(pat, i + 1)) - 1), '\', '\\') || ']';
      i := i + position(']' IN substr(pat, i + 1));
    ELSE r := r || regexp_replace(c, '([.^$*+?(){}|\\\[\]])', '\\\1', 'g');
    END IF;
    i := i + 1;
  END LOOP;
  IF right(pat, 1) <> '%' THEN r := r || '$'; END IF;
  IF left(r, 3) = '.*?' THEN r := substr(r, 4); END IF;
  RETURN coalesce(regexp_instr(s, r, 1, 1, 0, 'i'), 0);
END $$;
CREATE OR REPLACE FUNCTION replicate(text, int) RETURNS text LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN $2 < 0 THEN NULL ELSE repeat($1, $2) END $$;
CREATE OR REPLACE FUNCTION space(int) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT repeat(' ', $1) $$;
CREATE OR REPLACE FUNCTION stuff(s text, st int, ln int, ins text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN s IS NULL OR st IS NULL OR ln IS NULL OR st < 1 OR st > length(s) OR ln < 0 THEN NULL
              ELSE overlay(s PLACING coalesce(ins, '') FROM st FOR ln) END $$;
CREATE OR REPLACE FUNCTION isnumeric(text) RETURNS int LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN $1 ~ '^\s*[-+]?([0-9]+\.?[0-9]*|\.[0-9]+)([eE][-+]?[0-9]+)?\s*$' THEN 1 ELSE 0 END $$;
CREATE OR REPLACE FUNCTION isnumeric(numeric) RETURNS int LANGUAGE sql IMMUTABLE AS $$ SELECT 1 $$;
CREATE OR REPLACE FUNCTION string_split(s text, sep text) RETURNS TABLE(value text) LANGUAGE sql IMMUTABLE
  AS $$ SELECT unnest(string_to_array(s, sep)) $$;

-- String concatenation with +. An operator + (text, text) is added: PostgreSQL picks it for
-- varchar/char/text operands and for two untyped literals ('a' + 'b', or parameters, which the
-- stand-in inlines as untyped literals), while number + number keeps its own operators
-- (5 + '1' resolves the literal as a number, as T-SQL converts it). 'a' + NULL is NULL as in T-SQL.

-- Numbers ------------------------------------------------------------------------------------
CREATE OR REPLACE FUNCTION round(double precision, int) RETURNS double precision LANGUAGE sql IMMUTABLE
  AS $$ SELECT round($1::numeric, $2)::double precision $$;
CREATE OR REPLACE FUNCTION round(numeric, int, int) RETURNS numeric LANGUAGE sql IMMUTABLE
  AS $$ SELECT CASE WHEN $3 <> 0 THEN trunc($1, $2) ELSE round($1, $2) END $$;
CREATE OR REPLACE FUNCTION square(double precision) RETURNS double precision LANGUAGE sql IMMUTABLE
  AS $$ SELECT $1 * $1 $$;

-- Identity and objects -----------------------------------------------------------------------
CREATE OR REPLACE FUNCTION newid() RETURNS uuid LANGUAGE sql VOLATILE AS $$ SELECT gen_random_uuid() $$;
-- SCOPE_IDENTITY() / @@IDENTITY: the last identity value made in this session.
CREATE OR REPLACE FUNCTION scope_identity() RETURNS numeric LANGUAGE plpgsql VOLATILE AS $$
BEGIN RETURN lastval(); EXCEPTION WHEN others THEN RETURN NULL; END $$;
CREATE OR REPLACE FUNCTION __bare_name(t text) RETURNS text LANGUAGE sql IMMUTABLE
  AS $$ SELECT regexp_replace(lower(replace(replace(t, '[', ''), ']', '')), '^.*\.', '') $$;
-- IDENT_CURRENT('table'): the table's identity sequence's last value (any session).
CREATE OR REPLACE FUNCTION ident_current(t text) RETURNS numeric LANGUAGE plpgsql VOLATILE AS $$
DECLARE s text; v numeric;
BEGIN
  SELECT pg_get_serial_sequence(quote_ident(c.table_name), c.column_name) INTO s
    FROM information_schema.columns c
   WHERE c.table_schema = 'public' AND c.table_name = __bare_name(t)
     AND (c.is_identity = 'YES' OR c.column_default LIKE 'nextval(%') LIMIT 1;
  IF s IS NULL THEN RETURN NULL; END IF;
  EXECUTE 'SELECT last_value FROM ' || s INTO v;
  RETURN v;
END $$;
CREATE OR REPLACE FUNCTION object_id(t text) RETURNS int LANGUAGE plpgsql STABLE AS $$
DECLARE n text := __bare_name(t); o oid;
BEGIN
  IF left(n, 1) = '#' THEN o := to_regclass(quote_ident(n)); ELSE o := to_regclass('public.' || quote_ident(n)); END IF;
  IF o IS NOT NULL THEN RETURN o::int; END IF;
  IF EXISTS (SELECT 1 FROM __procs WHERE name = n) THEN RETURN 1; END IF;
  RETURN NULL;
END $$;
CREATE OR REPLACE FUNCTION object_id(t text, kind text) RETURNS int LANGUAGE sql STABLE AS $$ SELECT object_id(t) $$;

-- Operators ----------------------------------------------------------------------------------
DO $$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
    CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'timestamp'::regtype AND oprright = 'numeric'::regtype) THEN
    CREATE OPERATOR + (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = __ts_add_days);
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'numeric'::regtype AND oprright = 'timestamp'::regtype) THEN
    CREATE OPERATOR + (LEFTARG = numeric, RIGHTARG = timestamp, FUNCTION = __days_add_ts);
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'int4'::regtype) THEN
    CREATE OPERATOR + (LEFTARG = text, RIGHTARG = int, FUNCTION = __text_add_int);
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '-' AND oprleft = 'timestamp'::regtype AND oprright = 'numeric'::regtype) THEN
    CREATE OPERATOR - (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = __ts_sub_days);
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_cast WHERE castsource = 'text'::regtype AND casttarget = 'timestamp'::regtype) THEN
    CREATE CAST (text AS timestamp) WITH FUNCTION __text_to_ts(text) AS ASSIGNMENT;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_cast WHERE castsource = 'varchar'::regtype AND casttarget = 'timestamp'::regtype) THEN
    CREATE CAST (varchar AS timestamp) WITH FUNCTION __text_to_ts(text) AS ASSIGNMENT;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_cast WHERE castsource = 'text'::regtype AND casttarget = 'int4'::regtype) THEN
    CREATE CAST (text AS int) WITH FUNCTION __text_to_int(text) AS ASSIGNMENT;
  END IF;
  IF NOT EXISTS (SELECT 1 FROM pg_cast WHERE castsource = 'varchar'::regtype AND casttarget = 'int4'::regtype) THEN
    CREATE CAST (varchar AS int) WITH FUNCTION __text_to_int(text) AS ASSIGNMENT;
  END IF;
END $$;
