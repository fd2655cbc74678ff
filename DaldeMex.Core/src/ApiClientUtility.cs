/*
 * Builds a URL query string from a dictionary, e.g. {a: "x y"} gives "?a=x+y"; an empty dictionary
 * gives an empty string.
 */
using System.Collections.Generic;
using System.Net;

namespace DaldeMex.Core
{
    public class ApiClientUtility
    {
        public static string BuildQueryString(IDictionary<string, string> parameters)
        {
            var queryString = "";
            foreach (var key in parameters.Keys)
            {
                queryString += queryString == "" ? "?" : "&";
                queryString += key + "=" + WebUtility.UrlEncode(parameters[key]);
            }

            return queryString;
        }
    }
}
