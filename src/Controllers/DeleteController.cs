/*
 * Deletes one user on a GET request. It passes the id and a @Query value of 3 to the
 * CrudOperationUsers procedure and turns the reported row count into an Ok or BadRequest reply.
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
    public class DeleteController : ApiController
    {
        [HttpGet]
        public IHttpActionResult Delete(int id)
        {
            // Ids of zero or less are refused before any database work starts.
            if (id <= 0)
                return BadRequest("Not a valid user id");

            DataAccessFunctions dataAccess = new DataAccessFunctions();
            Exception Exception = null;
            // Each array slot must hold a SqlParameter before its properties are set by index; the
            // array order is the order in which the parameters are added to the command.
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
            Parameters[1].Value = 3;
            int res = dataAccess.dalvazoExecuteNonQuery("CrudOperationUsers", ref Exception, ref Parameters);
            // A count of zero, or -1 when the procedure reports no count, gives BadRequest. A
            // database exception is rethrown by dalvazoExecuteNonQuery and leaves the action
            // instead of becoming BadRequest.
            if (res > 0)
            {
                return Ok("Delete Sucessfully");
            }
            else
            {
                return (BadRequest("Error while deleting in db"));
            }
        }
    }
}
