/*
 * Runs SQL Server stored procedures for the controllers. The constructor builds a SQL-login
 * connection string from four connectionStrings entries. Each call then opens its own connection,
 * copies the caller's parameters onto a new command, runs it, writes parameter values back into
 * the caller's array by index, and closes the connection. One method returns the affected row
 * count and the other a DataTable filled from the result. An error is stored in the caller's ref
 * Exception and then rethrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Configuration;
namespace AlsaTia.Class
{
    public class DataAccessFunctions
    {
        /// <summary>
        /// Set by the constructor and read through ConnectionString_Prop whenever a method creates
        /// its connection; it stays null if the constructor's configuration reads failed.
        /// </summary>
        string ConnectionString;
        SqlTransaction dalvazoTransaction;
        public string ConnectionString_Prop
        {
            get
            {
                return ConnectionString;
            }
            set
            {
                ConnectionString = value;
            }
        }
        /// <summary>
        /// Each method replaces this with a new connection, so it only refers to the connection of
        /// the latest call.
        /// </summary>
        SqlConnection DALVAZOSqlConnection = new SqlConnection();
        public DataAccessFunctions()
        {
            try
            {


                string Database = "";
                string Server = "";
                string User_ID = "";
                string Password = "";
                // Each part comes from its own connectionStrings entry; a missing entry makes
                // ToString throw, the catch below takes the exception, and ConnectionString stays
                // null.
                Database = WebConfigurationManager.ConnectionStrings["Database"].ToString();
                Server = WebConfigurationManager.ConnectionStrings["Server"].ToString();
                User_ID = WebConfigurationManager.ConnectionStrings["UserID"].ToString();
                Password = WebConfigurationManager.ConnectionStrings["Password"].ToString();
                SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder();
                connectionString.DataSource = Server;
                connectionString.InitialCatalog = Database;
                // With integrated security off, the server login uses the UserID and Password set
                // here instead of the process's Windows identity.
                connectionString.IntegratedSecurity = false;
                connectionString.UserID = User_ID;
                connectionString.Password = Password;
                ConnectionString = connectionString.ToString();


            }
            catch (Exception)
            {


            }
        }
        /// <summary>
        /// Execute Stored Procedure with parameters and no results 
        /// </summary>
        public int dalvazoExecuteNonQuery(string Procedure,ref Exception Exception, ref SqlParameter[] Parameters)
        {

            int int_ReturnValue = -1;
            // A fresh connection per call, closed and disposed in finally, so no connection is
            // kept between calls.
            DALVAZOSqlConnection = new SqlConnection(ConnectionString_Prop);
            SqlCommand objsiplCommand = null;


            try
            {
                if (DALVAZOSqlConnection.ConnectionString == null || DALVAZOSqlConnection == null)
                {
                    return 0;
                }

                if (DALVAZOSqlConnection.State == ConnectionState.Closed)
                    DALVAZOSqlConnection.Open();

                objsiplCommand = new SqlCommand();
                objsiplCommand.CommandType = CommandType.StoredProcedure;
                objsiplCommand.CommandText = Procedure;
                // A timeout of 0 lets the procedure run with no time limit.
                objsiplCommand.CommandTimeout = 0;
                if (Parameters != null)
                {
                    for (int i = 0; i <= Parameters.GetUpperBound(0); i++)
                    {

                        // The command gets new SqlParameter objects, because a SqlParameter can
                        // belong to only one parameter collection; only name, value, direction and
                        // DbType are copied over.
                        SqlParameter Param = new SqlParameter();
                        Param.ParameterName = Parameters[i].ParameterName;
                        Param.Value = Parameters[i].Value;
                        Param.Direction = Parameters[i].Direction;
                        Param.DbType = Parameters[i].DbType;
                        objsiplCommand.Parameters.Add(Param);
                    }
                }


                objsiplCommand.Connection = DALVAZOSqlConnection;

                // ExecuteNonQuery gives the rows affected by the procedure's statements, or -1
                // when no count is reported, for example under SET NOCOUNT ON.
                int_ReturnValue = objsiplCommand.ExecuteNonQuery();



                if (Parameters != null)
                {
                    // Copying back by position works because the command's parameters were added
                    // in array order; this is how output and input-output values reach the caller.
                    for (int i = 0; i < objsiplCommand.Parameters.Count; i++)
                    {
                        Parameters[i].Value = objsiplCommand.Parameters[i].Value;
                    }
                }
                return int_ReturnValue;
            }
            catch (Exception Excp)
            {
                // The caller gets the exception through the ref argument, and the bare throw then
                // rethrows it with its stack trace intact.
                Exception = Excp;
                throw;
            }
            finally
            {
                // Runs on success, on the early return and on exceptions, so the connection and
                // command are released on every path.
                if (DALVAZOSqlConnection.State == ConnectionState.Open)
                    DALVAZOSqlConnection.Close();
                if (objsiplCommand != null)
                    objsiplCommand.Dispose();
                DALVAZOSqlConnection.Dispose();
            }


        }

        /// <summary>
        /// Execute Stored Procedure With Parameters Return Datatable
        /// </summary>
        public DataTable dalvazoGetDataTable(string Procedure, ref Exception Exception, SqlParameter[] Parameters)
        {

            DALVAZOSqlConnection = new SqlConnection(ConnectionString_Prop);

            SqlCommand objsiplCommand = null;
            DataTable datTable = null;


            SqlDataAdapter objDataAdapter = null;
            try
            {
                if (DALVAZOSqlConnection.ConnectionString == null || DALVAZOSqlConnection == null)
                {
                    return null;
                }

                if (DALVAZOSqlConnection.State == ConnectionState.Closed)
                    DALVAZOSqlConnection.Open();

                objsiplCommand = new SqlCommand();

                objsiplCommand.CommandType = CommandType.StoredProcedure;
                objsiplCommand.CommandText = Procedure;
                objsiplCommand.CommandTimeout = 0;
                if (Parameters != null)
                {
                    for (int i = 0; i <= Parameters.GetUpperBound(0); i++)
                    {
                        objsiplCommand.Parameters.Add(new SqlParameter());
                        objsiplCommand.Parameters[i].ParameterName = Parameters[i].ParameterName;
                        objsiplCommand.Parameters[i].Direction = Parameters[i].Direction;
                        // SqlDbType is copied here rather than DbType; the controllers set
                        // SqlDbType on their parameters.
                        objsiplCommand.Parameters[i].SqlDbType = Parameters[i].SqlDbType;
                        objsiplCommand.Parameters[i].Value = Parameters[i].Value;

                    }
                }


                objsiplCommand.Connection = DALVAZOSqlConnection;

                datTable = new DataTable();

                // With the connection already open, Fill leaves it open for finally to close; it
                // loads the first result set into datTable, which has zero rows if the procedure
                // returns none.
                using (objDataAdapter = new SqlDataAdapter(objsiplCommand))
                {

                    objDataAdapter.Fill(datTable);
                }

                // Parameters is not passed by ref, yet these writes still reach the caller because
                // they change the elements of the caller's array.
                if (Parameters != null)
                {
                    for (int i = 0; i < objsiplCommand.Parameters.Count; i++)
                    {
                        Parameters[i].Value = objsiplCommand.Parameters[i].Value;
                    }
                }
                return datTable;
            }

            catch (Exception Excp)
            {
                Exception = Excp;
                throw;
            }
            finally
            {
                // Closes the connection and disposes the command whether the fill succeeded or
                // threw.
                if (DALVAZOSqlConnection.State == ConnectionState.Open)
                    DALVAZOSqlConnection.Close();
                if (objsiplCommand != null)
                    objsiplCommand.Dispose();
            }


        }
    }
}
