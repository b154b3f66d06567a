/*
 * Builds ResponseType results: response gives status 200 and errorResponse 400, each with a title
 * and optional data.
 */
using DataLayer.Utils;

namespace BusinessLayer.ApiResponses
{
    public class ApiResponse
    {
        /// <summary>
        /// Data may be null; the status is fixed at 200 whatever the message.
        /// </summary>
        public ResponseType response(string message, object? data)
        {
            return new ResponseType { StatusCode = 200, Title = message, Data = data };
        }

        public ResponseType errorResponse(string message, object? data = null)
        {
            return new ResponseType { StatusCode = 400, Title = message, Data = data };
        }
    }
}
