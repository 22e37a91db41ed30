/*
 * Exception carrying an InvokationResult code with an optional message; NotFound formats the
 * message for a missing object as kind/id.
 */
using System;
using Common.Nexus;

namespace Common.Net
{
    public class InvokationException : Exception
    {
        public readonly InvokationResult Result;

        public InvokationException(InvokationResult result, string message)
            : base(message)
        {
            Result = result;
        }

        /// <summary>
        /// The message is left to the base Exception default.
        /// </summary>
        public InvokationException(InvokationResult result)
        {
            Result = result;
        }

        public static string NotFound(FullObjectId id)
        {
            return string.Format("Object not found: {0}/{1}", id.Kind, id.Id);
        }
    }
}
