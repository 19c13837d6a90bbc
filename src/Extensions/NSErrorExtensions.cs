using System;
using Foundation;

namespace Extensions
{
    public static class NSErrorExtensions
    {
        /// <summary>
        /// The error as an exception to throw, or null for no error.
        /// </summary>
        public static Exception ToException(this NSError error)
        {
            return error == null ? null : new NSErrorException(error);
        }
    }
}
