-- 替身（stand-in）的一部分：给 PostgreSQL 补上 SQL Server 内置、程序用到的 ISNULL、GETDATE 与 datetime 类型。
CREATE OR REPLACE FUNCTION isnull(anyelement, anyelement) RETURNS anyelement
    LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';
CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp
    LANGUAGE sql STABLE AS 'SELECT LOCALTIMESTAMP(3)';
DO $$ BEGIN
    CREATE DOMAIN datetime AS timestamp(3);
EXCEPTION WHEN duplicate_object THEN NULL;
END $$;
