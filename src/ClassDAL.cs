/*
 * Runs stored procedures over one SqlConnection that the instance owns. GetCommand builds a
 * stored-procedure command from the given parameters and opens the connection if it is closed.
 * ExecSProcRets runs that command and returns its parameters, so that output values can be read
 * after the call. GetDataSet fills a DataSet from the command's result sets, and Dispose closes
 * the connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace WSMelnoroTicketImport
{
    /// <summary>
    /// BILET veritabanının saklı yordamlarını çalıştıran veri erişim sınıfı
    /// </summary>
    public class ClassDAL : IDisposable
    {
        private SqlConnection objConn;

        public ClassDAL(string connString)
        {
            objConn = new SqlConnection(connString);
        }

        public SqlParameter SetParameter(string name, SqlDbType type, int size, ParameterDirection direction, object value)
        {
            SqlParameter param = new SqlParameter(name, type);

            // A size of zero or less leaves Size unset, which suits fixed-size types such as int.
            if (size > 0)
                param.Size = size;

            param.Direction = direction;
            param.Value = value;

            return param;
        }

        private SqlCommand GetCommand(string procName, SqlParameter[] parameters)
        {
            SqlCommand cmd = new SqlCommand(procName, objConn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(parameters);

            // The open connection is kept for later commands until Dispose closes it.
            if (objConn.State == ConnectionState.Closed)
                objConn.Open();

            return cmd;
        }

        public SqlParameterCollection ExecSProcRets(string procName, SqlParameter[] parameters)
        {
            SqlCommand cmd = GetCommand(procName, parameters);
            cmd.ExecuteNonQuery();

            return cmd.Parameters;
        }

        public DataSet GetDataSet(string procName, SqlParameter[] parameters)
        {
            DataSet ds = new DataSet();
            new SqlDataAdapter(GetCommand(procName, parameters)).Fill(ds);

            return ds;
        }

        public void Dispose()
        {
            objConn.Close();
        }
    }
}
