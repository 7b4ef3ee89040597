-- Stand-in for Microsoft SQL Server, speaking TDS and handing the work to PostgreSQL: the functions, operator and views the translation calls.
CREATE EXTENSION IF NOT EXISTS citext;

CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE
AS $$ SELECT statement_timestamp()::timestamp $$;
CREATE OR REPLACE FUNCTION year(timestamp) RETURNS int LANGUAGE sql IMMUTABLE
AS $$ SELECT extract(year FROM $1)::int $$;
CREATE OR REPLACE FUNCTION month(timestamp) RETURNS int LANGUAGE sql IMMUTABLE
AS $$ SELECT extract(month FROM $1)::int $$;
CREATE OR REPLACE FUNCTION day(timestamp) RETURNS int LANGUAGE sql IMMUTABLE
AS $$ SELECT extract(day FROM $1)::int $$;
CREATE OR REPLACE FUNCTION len(text) RETURNS int LANGUAGE sql IMMUTABLE
AS $$ SELECT length(rtrim($1::text)) $$;
CREATE OR REPLACE FUNCTION charindex(text, text) RETURNS int LANGUAGE sql IMMUTABLE
AS $$ SELECT strpos(lower($2), lower($1)) $$;
CREATE OR REPLACE FUNCTION round(double precision, int) RETURNS double precision LANGUAGE sql IMMUTABLE
AS $$ SELECT round($1::numeric, $2)::double precision $$;

-- DATEDIFF counts the unit's boundaries crossed between a and b, as SQL Server does.
CREATE OR REPLACE FUNCTION datediff(u text, a timestamp, b timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
SELECT CASE
  WHEN u IN ('year','yy','yyyy') THEN (extract(year FROM b) - extract(year FROM a))::int
  WHEN u IN ('quarter','qq','q') THEN ((extract(year FROM b) - extract(year FROM a)) * 4 + extract(quarter FROM b) - extract(quarter FROM a))::int
  WHEN u IN ('month','mm','m') THEN ((extract(year FROM b) - extract(year FROM a)) * 12 + extract(month FROM b) - extract(month FROM a))::int
  WHEN u IN ('week','wk','ww') THEN ((b::date - extract(dow FROM b)::int) - (a::date - extract(dow FROM a)::int)) / 7
  WHEN u IN ('day','dd','d','dayofyear','dy','y') THEN b::date - a::date
  WHEN u IN ('hour','hh') THEN (extract(epoch FROM date_trunc('hour', b) - date_trunc('hour', a)) / 3600)::int
  WHEN u IN ('minute','mi','n') THEN (extract(epoch FROM date_trunc('minute', b) - date_trunc('minute', a)) / 60)::int
  WHEN u IN ('second','ss','s') THEN extract(epoch FROM date_trunc('second', b) - date_trunc('second', a))::int
END $$;

CREATE OR REPLACE FUNCTION dateadd(u text, n double precision, d timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
SELECT d + trunc(n) * CASE
  WHEN u IN ('year','yy','yyyy') THEN interval '1 year'
  WHEN u IN ('quarter','qq','q') THEN interval '3 months'
  WHEN u IN ('month','mm','m') THEN interval '1 month'
  WHEN u IN ('week','wk','ww') THEN interval '7 days'
  WHEN u IN ('day','dd','d','dayofyear','dy','y','weekday','dw') THEN interval '1 day'
  WHEN u IN ('hour','hh') THEN interval '1 hour'
  WHEN u IN ('minute','mi','n') THEN interval '1 minute'
  WHEN u IN ('second','ss','s') THEN interval '1 second'
  WHEN u IN ('millisecond','ms') THEN interval '1 millisecond'
END $$;

-- DATEPART(WEEK, d): Jan 1 is in week 1 and weeks start on Sunday (SQL Server's us_english default).
CREATE OR REPLACE FUNCTION datepart(u text, d timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
SELECT CASE
  WHEN u IN ('week','wk','ww') THEN (extract(doy FROM d)::int - 1 + extract(dow FROM date_trunc('year', d))::int) / 7 + 1
  WHEN u IN ('weekday','dw') THEN extract(dow FROM d)::int + 1
  WHEN u IN ('year','yy','yyyy') THEN extract(year FROM d)::int
  WHEN u IN ('quarter','qq','q') THEN extract(quarter FROM d)::int
  WHEN u IN ('month','mm','m') THEN extract(month FROM d)::int
  WHEN u IN ('dayofyear','dy','y') THEN extract(doy FROM d)::int
  WHEN u IN ('day','dd','d') THEN extract(day FROM d)::int
  WHEN u IN ('hour','hh') THEN extract(hour FROM d)::int
  WHEN u IN ('minute','mi','n') THEN extract(minute FROM d)::int
  WHEN u IN ('second','ss','s') THEN extract(second FROM d)::int
END $$;

-- text + text joins strings, as T-SQL's + does.
DO $$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
    CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
  END IF;
END $$;

CREATE OR REPLACE VIEW sysobjects AS
  SELECT c.relname::citext AS name, c.oid::int AS id, (CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END)::citext AS xtype
  FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
  WHERE n.nspname = current_schema() AND c.relkind IN ('r', 'v');
CREATE OR REPLACE VIEW syscolumns AS
  SELECT a.attname::citext AS name, a.attrelid::int AS id, a.attnum::smallint AS colid
  FROM pg_attribute a JOIN sysobjects o ON o.id = a.attrelid::int
  WHERE a.attnum > 0 AND NOT a.attisdropped;

-- Procedures made by CREATE PROCEDURE: their T-SQL parameter list and body, run by EXEC or RPC.
CREATE TABLE IF NOT EXISTS sqlserver_procs (name citext PRIMARY KEY, params text NOT NULL, body text NOT NULL);
