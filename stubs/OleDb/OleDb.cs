// Stand-in for System.Data.OleDb, which Mono lacks: only the members that SQLServerRouter calls,
// compiled into the router assembly on non-Windows builds. It hands on to MySqlConnector: the OLE DB
// connection string less its Provider key, and a stored procedure run as CALL with its parameters
// bound by position, as OLE DB binds them.
using System.Collections.Generic;
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly MySqlConnection Connection;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            builder.Remove("Provider");
            Connection = new MySqlConnection(builder.ConnectionString);
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Close()
        {
            Connection.Close();
        }
    }

    public class OleDbParameterCollection : List<object>
    {
        public void AddWithValue(string parameterName, object value)
        {
            Add(value);
        }
    }

    public class OleDbCommand
    {
        readonly string m_CommandText;
        readonly OleDbConnection m_Connection;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            m_CommandText = commandText;
            m_Connection = connection;
        }

        public CommandType CommandType { get; set; }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public object ExecuteScalar()
        {
            using (MySqlCommand command = m_Connection.Connection.CreateCommand())
            {
                string[] names = new string[Parameters.Count];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = "@p" + i;
                    command.Parameters.AddWithValue(names[i], Parameters[i]);
                }
                command.CommandText = CommandType == CommandType.StoredProcedure
                    ? "CALL " + m_CommandText + "(" + string.Join(", ", names) + ")"
                    : m_CommandText;
                return command.ExecuteScalar();
            }
        }
    }
}
