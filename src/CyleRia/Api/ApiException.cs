/*
 * Carries the HTTP status of a failed API call beside the server's message.
 */
using System;

namespace CyleRia.Api
{
    public class ApiException : Exception
    {
        public ApiException(int statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; private set; }
    }
}
