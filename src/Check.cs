/*
 * Guard helpers that return their argument unchanged when the check passes, so a check can wrap a
 * value inline in an assignment or argument.
 */
using System;

namespace Mecca.Helpers
{
    public static class Check
    {
        public static T NotNull<T>(T value)
        {
            if (null == value)
                throw new ArgumentNullException();

            return value;
        }

        public static T Satisfy<T>(T value, bool condition, Func<Exception> exceptionIfFailed)
        {
            if (false == condition)
                throw exceptionIfFailed();

            return value;
                
        }
    }
}
