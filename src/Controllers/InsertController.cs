/*
 * Inserts a user from values given on a GET request. After checking the id, it packs id, name,
 * email, mobile number, role type and status, plus a @Query value of 1, into seven input
 * parameters for the CrudOperationUsers procedure, and answers Ok or BadRequest from the rows
 * affected.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using AlsaTia.Models;
using AlsaTia.Class;

namespace AlsaTia.Controllers
{
    public class InsertController : ApiController
    {
        /// <summary>
        /// As a GET action with simple-type parameters, its values are bound from the URI, such as
        /// api/Insert/7?name=A&amp;email=E&amp;no=N&amp;roletype=R&amp;status=S, with id taken from
        /// the route segment or the query string.
        /// </summary>
        [HttpGet]
        public IHttpActionResult PostnewUser(int id, string name, string email,string no, string roletype, string status)
        {
            if (id <= 0)
                return BadRequest("Not a valid user id");
            DataAccessFunctions dataAccess = new DataAccessFunctions();
            Exception Exception = null;
            // All seven slots are filled with empty parameters first, so the assignments below can
            // set them by index; this order is kept when the parameters are added to the command.
            SqlParameter[] Parameters = new SqlParameter[7];
            for (int i = 0; i < Parameters.Length; i++)
            {
                Parameters[i] = new SqlParameter();
            }
            Parameters[0].ParameterName = "@UserId";
            Parameters[0].Direction = ParameterDirection.Input;
            Parameters[0].SqlDbType = SqlDbType.Int;
            Parameters[0].Value = id;
            Parameters[1].ParameterName = "@Name";
            Parameters[1].Direction = ParameterDirection.Input;
            Parameters[1].SqlDbType = SqlDbType.NVarChar;
            // A string missing from the request binds as null, and a SqlParameter whose Value is
            // null sends no value, so the procedure's own default, if it has one, applies.
            Parameters[1].Value = name;
            Parameters[2].ParameterName = "@Email";
            Parameters[2].Direction = ParameterDirection.Input;
            Parameters[2].SqlDbType = SqlDbType.NVarChar;
            Parameters[2].Value = email;
            Parameters[3].ParameterName = "@MobileNo";
            Parameters[3].Direction = ParameterDirection.Input;
            Parameters[3].SqlDbType = SqlDbType.NVarChar;
            Parameters[3].Value = no;
            Parameters[4].ParameterName = "@RoleType";
            Parameters[4].Direction = ParameterDirection.Input;
            Parameters[4].SqlDbType = SqlDbType.NVarChar;
            Parameters[4].Value = roletype;
            Parameters[5].ParameterName = "@Status";
            Parameters[5].Direction = ParameterDirection.Input;
            Parameters[5].SqlDbType = SqlDbType.NVarChar;
            Parameters[5].Value = status;
            Parameters[6].ParameterName = "@Query";
            Parameters[6].Direction = ParameterDirection.Input;
            Parameters[6].SqlDbType = SqlDbType.Int;
            Parameters[6].Value = 1;

            int res=dataAccess.dalvazoExecuteNonQuery("CrudOperationUsers", ref Exception, ref Parameters);
            // Only a positive row count counts as success; exceptions from the call propagate
            // rather than producing the BadRequest below.
            if(res > 0)
            {
                return Ok("Record Inserted Successfully");
            }
            else
            {
                return (BadRequest("Error while inserting in db"));
            }
        }
    }
}
