// Stand-in for Unity's AssertionException: thrown by a failed Assert.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(userMessage == null ? message : userMessage + "\n" + message)
        {
        }
    }
}
