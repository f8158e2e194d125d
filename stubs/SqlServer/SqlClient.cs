// Stand-in for SQL Server's client (System.Data.SqlClient) over PostgreSQL through Npgsql.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace System.Data.SqlClient
{
    public sealed class SqlClientFactory : DbProviderFactory
    {
        public static readonly SqlClientFactory Instance = new SqlClientFactory();

        public override DbConnection CreateConnection() { return new SqlConnection(); }
        public override DbCommand CreateCommand() { return new SqlCommand(); }
        public override DbParameter CreateParameter() { return new SqlParameter(); }
        public override DbDataAdapter CreateDataAdapter() { return new SqlDataAdapter(); }
    }

    public sealed class SqlConnection : DbConnection
    {
        internal NpgsqlConnection Npg;

        public SqlConnection() { }
        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get; set; }
        public override string Database { get { return Npg == null ? null : Npg.Database; } }
        public override string DataSource { get { return Npg == null ? null : Npg.DataSource; } }
        public override string ServerVersion { get { return Npg.ServerVersion; } }
        public override ConnectionState State { get { return Npg == null ? ConnectionState.Closed : Npg.State; } }

        /// <summary>
        /// Each Open makes a new Npgsql connection from the connection string, which has to be one
        /// that Npgsql accepts, not a SQL Server string.
        /// </summary>
        public override void Open()
        {
            Npg = new NpgsqlConnection(ConnectionString);
            Npg.Open();
        }

        public override void Close()
        {
            if (Npg != null)
                Npg.Dispose();
            Npg = null;
        }

        /// <summary>
        /// Throws NotSupportedException here, whereas SqlClient switches to the named database.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        /// <summary>
        /// Throws here, so callers get no SqlClient transactions; only stored-procedure calls run
        /// inside an internal transaction.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }
        protected override DbCommand CreateDbCommand() { return new SqlCommand(null, this); }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCommand : DbCommand
    {
        readonly SqlParameterCollection parameters = new SqlParameterCollection();

        public SqlCommand() { }
        public SqlCommand(string commandText) { CommandText = commandText; }
        public SqlCommand(string commandText, SqlConnection connection) { CommandText = commandText; Connection = connection; }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public new SqlConnection Connection { get; set; }
        public new SqlParameterCollection Parameters { get { return parameters; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get { return Connection; } set { Connection = (SqlConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Both do nothing here.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new SqlParameter(); }

        public override int ExecuteNonQuery()
        {
            int affected;
            Run(out affected);
            return affected;
        }

        public override object ExecuteScalar()
        {
            int affected;
            DataSet ds = Run(out affected);
            return ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0][0] : null;
        }

        /// <summary>
        /// Runs the whole command and buffers every result set before returning. With
        /// CloseConnection the connection closes at once; SqlClient streams rows and closes only
        /// when the reader closes.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            int affected;
            DataSet ds = Run(out affected);
            if ((behavior & CommandBehavior.CloseConnection) != 0)
                Connection.Close();
            return ds.Tables.Count > 0 ? ds.CreateDataReader() : new DataTable().CreateDataReader();
        }

        #region Running on PostgreSQL
        DataSet Run(out int affected)
        {
            bool opened = Connection.State != ConnectionState.Open;
            if (opened)
                Connection.Open();
            try
            {
                bool procedure = CommandType == CommandType.StoredProcedure;
                // A stored procedure is called as a PostgreSQL function with named arguments. Each
                // parameter name loses its @ and is lower-cased, so @UserId is passed as "userid"
                // => @p0.
                string sql = procedure ? "select * from " + CommandText.Replace("[", "").Replace("]", "") + "("
                    + string.Join(", ", parameters.Items.Select((p, i) => "\"" + p.ParameterName.TrimStart('@').ToLowerInvariant() + "\" => @p" + i)) + ")"
                    : TSql.Rewrite(CommandText);
                DataSet ds = new DataSet();
                using (NpgsqlTransaction tx = procedure ? Connection.Npg.BeginTransaction() : null)
                {
                    NpgsqlCommand cmd = new NpgsqlCommand(sql, Connection.Npg, tx);
                    cmd.CommandTimeout = CommandTimeout;
                    for (int i = 0; i < parameters.Items.Count; i++)
                        cmd.Parameters.Add(new NpgsqlParameter(procedure ? "p" + i : parameters.Items[i].ParameterName.TrimStart('@'), NpgsqlDbType.Unknown) { Value = TSql.Text(parameters.Items[i].Value) });
                    List<string> cursors = new List<string>();
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        do
                        {
                            string[] types = Enumerable.Range(0, reader.FieldCount).Select(reader.GetDataTypeName).ToArray();
                            if (types.All(t => t == "void"))
                                continue;
                            DataTable table = Load(reader);
                            // A function that returns refcursors has each cursor fetched into its
                            // own table in the same transaction, so those cursors come back as
                            // result sets.
                            if (types.All(t => t == "refcursor"))
                                cursors.AddRange(table.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray).Select(Convert.ToString));
                            else
                                ds.Tables.Add(table);
                        }
                        while (reader.NextResult());
                        affected = reader.RecordsAffected;
                    }
                    foreach (string cursor in cursors)
                        using (NpgsqlDataReader reader = new NpgsqlCommand("fetch all from \"" + cursor.Replace("\"", "\"\"") + "\"", Connection.Npg, tx).ExecuteReader())
                            ds.Tables.Add(Load(reader));
                    if (tx != null)
                        tx.Commit();
                }
                foreach (DataTable table in ds.Tables)
                    TSql.Spell(table, CommandText);
                return ds;
            }
            finally
            {
                if (opened)
                    Connection.Close();
            }
        }

        static DataTable Load(NpgsqlDataReader reader)
        {
            DataTable table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                table.Columns.Add(table.Columns.Contains(name) ? name + i : name, reader.GetFieldType(i));
            }
            object[] values = new object[reader.FieldCount];
            while (reader.Read())
            {
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            return table;
        }
        #endregion
    }

    public sealed class SqlParameter : DbParameter
    {
        public SqlParameter() { }
        public SqlParameter(string parameterName, object value) { ParameterName = parameterName; Value = value; }
        public SqlParameter(string parameterName, SqlDbType dbType) { ParameterName = parameterName; SqlDbType = dbType; }

        public SqlDbType SqlDbType { get; set; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { }
    }

    public sealed class SqlParameterCollection : DbParameterCollection
    {
        internal readonly List<SqlParameter> Items = new List<SqlParameter>();

        public SqlParameter AddWithValue(string parameterName, object value) { return Add(new SqlParameter(parameterName, value)); }
        public SqlParameter Add(SqlParameter value) { Items.Add(value); return value; }

        public override int Count { get { return Items.Count; } }
        public override object SyncRoot { get { return Items; } }
        public override int Add(object value) { Items.Add((SqlParameter)value); return Items.Count - 1; }
        public override void AddRange(Array values) { Items.AddRange(values.Cast<SqlParameter>()); }
        public override void Clear() { Items.Clear(); }
        public override bool Contains(object value) { return Items.Contains(value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)Items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
        public override int IndexOf(object value) { return Items.IndexOf((SqlParameter)value); }
        public override int IndexOf(string parameterName) { return Items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), parameterName.TrimStart('@'), StringComparison.OrdinalIgnoreCase)); }
        public override void Insert(int index, object value) { Items.Insert(index, (SqlParameter)value); }
        public override void Remove(object value) { Items.Remove((SqlParameter)value); }
        public override void RemoveAt(int index) { Items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { Items.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return Items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return Items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { Items[index] = (SqlParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { Items[IndexOf(parameterName)] = (SqlParameter)value; }
    }

    public sealed class SqlDataAdapter : DbDataAdapter
    {
        public SqlDataAdapter() { }
        public SqlDataAdapter(SqlCommand selectCommand) { SelectCommand = selectCommand; }
        public SqlDataAdapter(string selectCommandText, SqlConnection connection) { SelectCommand = new SqlCommand(selectCommandText, connection); }

        public new SqlCommand SelectCommand { get { return (SqlCommand)base.SelectCommand; } set { base.SelectCommand = value; } }
    }
}
