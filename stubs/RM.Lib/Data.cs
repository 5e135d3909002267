// Stand-in for TOTVS RM (RM.Lib.Data): the DBS of every server, on PostgreSQL, with RM's SQL dialect.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace RM.Lib.Data
{
    /// <summary>
    /// (NOLOCK) é ignorado, $DATE é a data e hora atual e cada :NOME distinto, na ordem em que aparece, toma o próximo argumento.
    /// Os argumentos vão sem tipo, e o banco os converte para o tipo da coluna.
    /// </summary>
    public class RMSDBS
    {
        /// <summary>Conexão: variável de ambiente RM_DBS.</summary>
        public static string ConnectionString
        {
            get { return Environment.GetEnvironmentVariable("RM_DBS") ?? "Host=127.0.0.1;Database=rmcst;Username=rm;Password=rm"; }
        }

        private NpgsqlTransaction transaction;

        private T Run<T>(string sql, object[] args, Func<NpgsqlCommand, T> run)
        {
            NpgsqlConnection connection = transaction?.Connection;
            if (connection == null)
            {
                connection = new NpgsqlConnection(ConnectionString);
                connection.Open();
            }
            try
            {
                using (NpgsqlCommand command = new NpgsqlCommand(null, connection, transaction))
                {
                    List<string> names = new List<string>();
                    sql = Regex.Replace(sql, @"\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase).Replace("$DATE", "LOCALTIMESTAMP");
                    command.CommandText = Regex.Replace(sql, @"(?<!:):(\w+)", m =>
                    {
                        int index = names.IndexOf(m.Groups[1].Value);
                        if (index < 0)
                        {
                            index = names.Count;
                            names.Add(m.Groups[1].Value);
                            command.Parameters.Add(new NpgsqlParameter("p" + index, NpgsqlDbType.Unknown) { Value = Untyped(args[index]) });
                        }
                        return "@p" + index;
                    });
                    return run(command);
                }
            }
            finally
            {
                if (transaction == null)
                    connection.Dispose();
            }
        }

        private static object Untyped(object value)
        {
            if (value == null || value == DBNull.Value)
                return DBNull.Value;
            if (value is DateTime date)
                return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (value is bool flag)
                return flag ? "1" : "0";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Preenche a tabela com as linhas lidas; as colunas que ela não tem são criadas, em maiúsculas.</summary>
        private static int Fill(DataTable table, NpgsqlCommand command)
        {
            int count = 0;
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    if (!table.Columns.Contains(reader.GetName(i)))
                        table.Columns.Add(reader.GetName(i).ToUpperInvariant(), reader.GetFieldType(i));
                while (reader.Read())
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.GetValue(i);
                    table.Rows.Add(row);
                    row.AcceptChanges();
                    count++;
                }
            }
            return count;
        }

        public DataTable QuerySelect(string tableName, string sql, params object[] args)
        {
            DataTable table = new DataTable(tableName);
            Run(sql, args, command => Fill(table, command));
            return table;
        }

        public int QueryFill(DataSet dataSet, string tableName, string sql, params object[] args)
        {
            DataTable table = dataSet.Tables[tableName] ?? dataSet.Tables.Add(tableName);
            return Run(sql, args, command => Fill(table, command));
        }

        public int QueryExec(string sql, params object[] args)
        {
            return Run(sql, args, command => command.ExecuteNonQuery());
        }

        public object QueryValue(object defaultValue, string sql, params object[] args)
        {
            object value = Run(sql, args, command => command.ExecuteScalar());
            return value == null || value == DBNull.Value ? defaultValue : value;
        }

        /// <summary>Grava as linhas incluídas, alteradas e excluídas da tabela, pela chave primária dela.</summary>
        public int QueryUpdate(DataSet dataSet, string tableName)
        {
            DataTable table = dataSet.Tables[tableName];
            DataColumn[] columns = table.Columns.Cast<DataColumn>().ToArray();
            string key = string.Join(" AND ", table.PrimaryKey.Select(c => string.Format("{0} = :KEY_{0}", c.ColumnName)));
            object[] keyValues(DataRow row) => table.PrimaryKey.Select(c => row[c, DataRowVersion.Original]).ToArray();
            int rowsAffected = 0;
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Added)
                    rowsAffected += QueryExec(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName, string.Join(",", columns.Select(c => c.ColumnName)),
                        string.Join(",", columns.Select(c => ":" + c.ColumnName))), row.ItemArray);
                else if (row.RowState == DataRowState.Modified)
                    rowsAffected += QueryExec(string.Format("UPDATE {0} SET {1} WHERE {2}", tableName, string.Join(",", columns.Select(c => string.Format("{0} = :{0}", c.ColumnName))), key),
                        row.ItemArray.Concat(keyValues(row)).ToArray());
                else if (row.RowState == DataRowState.Deleted)
                    rowsAffected += QueryExec(string.Format("DELETE FROM {0} WHERE {1}", tableName, key), keyValues(row));
            }
            table.AcceptChanges();
            return rowsAffected;
        }

        public void BeginTransaction()
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            transaction = connection.BeginTransaction();
        }

        public void Commit()
        {
            End(transaction.Commit);
        }

        public void Rollback()
        {
            End(transaction.Rollback);
        }

        private void End(Action end)
        {
            NpgsqlConnection connection = transaction.Connection;
            end();
            transaction = null;
            connection.Dispose();
        }

        public DateTime ServerDate()
        {
            return (DateTime)QueryValue(DateTime.Now, "SELECT LOCALTIMESTAMP");
        }
    }
}
