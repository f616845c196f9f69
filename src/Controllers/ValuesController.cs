/*
 * Reads users through the CrudOperationUsers procedure. One action fetches all rows with @Query 4,
 * the other fetches rows for one id with @Query 5, and both copy each returned row into a Users
 * object. By the Web API Get-prefix convention and the default route, they answer GET api/values
 * and GET api/values/{id}.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using AlsaTia.Models;
using AlsaTia.Class;

namespace AlsaTia.Controllers
{
    public class ValuesController : ApiController
    {
        


        public IEnumerable<Users> GetUsers()
        {
            DataAccessFunctions dataAccess = new DataAccessFunctions();
            // This empty table is replaced by the one dalvazoGetDataTable returns.
            DataTable dt = new DataTable();
            Exception Exception = null;
            SqlParameter[] Parameters = new SqlParameter[1];
            for (int i = 0; i < Parameters.Length; i++)
            {
                Parameters[i] = new SqlParameter();
            }
            Parameters[0].ParameterName = "@Query";
            Parameters[0].Direction = ParameterDirection.Input;
            Parameters[0].SqlDbType = SqlDbType.Int;
            Parameters[0].Value = 4;
            
            List<Users> lst = new List<Users>();
            // A database error is rethrown by dalvazoGetDataTable, so the action fails instead of
            // returning a partial list.
            dt = dataAccess.dalvazoGetDataTable("CrudOperationUsers", ref Exception, Parameters);
            foreach (DataRow datarow in dt.Rows)
            {
                Users users = new Users();
                // Columns are read by name and converted with ToString, so a database NULL
                // (DBNull) becomes an empty string, and a column missing from the result throws.
                users.Userid = datarow["Userid"].ToString();
                users.Name = datarow["Name"].ToString();
                users.Email = datarow["Email"].ToString();
                users.MobileNo = datarow["MobileNo"].ToString();
                users.RoleType = datarow["RoleType"].ToString();
                users.Status = datarow["Status"].ToString();
                lst.Add(users);
            }

            return lst;
        }
        /// <summary>
        /// Returns a list, so an id with no rows gives an empty list and no not-found reply. No id
        /// check is made here, so any int is passed to the procedure.
        /// </summary>
        public List<Users> GetUsers(int id) 
        {
            DataAccessFunctions dataAccess = new DataAccessFunctions();
            DataTable dt = new DataTable();
            Exception Exception = null;
            SqlParameter[] Parameters = new SqlParameter[2];
            for (int i = 0; i < Parameters.Length; i++)
            {
                Parameters[i] = new SqlParameter();
            }
            Parameters[0].ParameterName = "@UserId";
            Parameters[0].Direction = ParameterDirection.Input;
            Parameters[0].SqlDbType = SqlDbType.Int;
            Parameters[0].Value = id;
            Parameters[1].ParameterName = "@Query";
            Parameters[1].Direction = ParameterDirection.Input;
            Parameters[1].SqlDbType = SqlDbType.Int;
            Parameters[1].Value = 5;
            List<Users> lst = new List<Users>();
            // Each matching row becomes one Users entry, in the order the procedure returns them.
            dt = dataAccess.dalvazoGetDataTable("CrudOperationUsers", ref Exception, Parameters);
            foreach (DataRow datarow in dt.Rows)
            {
                Users users = new Users();
                users.Userid = datarow["Userid"].ToString();
                users.Name = datarow["Name"].ToString();
                users.Email = datarow["Email"].ToString();
                users.MobileNo = datarow["MobileNo"].ToString();
                users.RoleType = datarow["RoleType"].ToString();
                users.Status = datarow["Status"].ToString();
                lst.Add(users);
            }

            return lst;
        }


        // POST api/values
        [HttpPost]
        public void Post([FromBody]string value)
        {
        }

        
    }
}
