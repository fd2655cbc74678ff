using System;
using System.Net;

namespace MELTAZA.LANLEBEX.Cockpit.Api
{
    /// <summary>
    /// The web service answered with an error status, such as 503 or a refused request; the message
    /// is the body of its reply when there is one, else the status.
    /// </summary>
    public class AspException : Exception
    {
        public AspException(HttpStatusCode statusCode, string message = null) : base(message ?? statusCode.ToString())
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
