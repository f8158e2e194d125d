-- Stand-in for SQL Server's client over PostgreSQL: the T-SQL functions, types and operators the site's SQL uses.
do $$ begin execute format('alter database %I set datestyle = ''ISO, MDY''', current_database()); end $$;
create domain datetime as timestamp;
create function isnull(anycompatible, anycompatible) returns anycompatible language sql immutable as 'select coalesce($1, $2)';
create function getdate() returns timestamp language sql stable as 'select localtimestamp(3)';
create function len(text) returns int language sql immutable as 'select length(rtrim($1))';
create function tsql_concat(text, text) returns text language sql immutable as 'select $1 || $2';
create operator + (leftarg = text, rightarg = text, function = tsql_concat);
