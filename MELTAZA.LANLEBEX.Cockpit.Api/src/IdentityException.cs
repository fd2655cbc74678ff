using System;
using System.Net;

namespace MELTAZA.LANLEBEX.Cockpit.Api
{
    /// <summary>
    /// The identity service refused a sign-in; the message is the body of its reply.
    /// </summary>
    public class IdentityException : Exception
    {
        public IdentityException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
