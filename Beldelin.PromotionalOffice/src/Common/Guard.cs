/*
 * Argument checks that throw on null or empty input. The two-argument IsNotNull throws
 * ArgumentNullException naming the parameter. The one-argument forms throw ArgumentException
 * instead and return the value, so they can wrap an expression, as in return Guard.IsNotNull(x).
 */
using System;
using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Common
{
	public static class Guard
    {
        /// <summary>
        /// A value-type argument is boxed into a non-null object, so it always passes this check.
        /// </summary>
        public static void IsNotNull(this object value, [Localizable(false)] string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static object IsNotNull(object value)
        {
            if (value == null)
            {
                throw new ArgumentException("Not value is not allowed.");
            }
            return value;
        }

        /// <summary>
        /// For reference-typed arguments, overload resolution picks this method over the object
        /// overload, so the caller gets its own type back without a cast.
        /// </summary>
        public static T IsNotNull<T>(this T value) where T : class
        {
            if (value == null)
            {
                throw new ArgumentException("Not value is not allowed.");
            }
            return value;
        }

        public static void IsNotNullOrStringEmpty(string propertyValue, [Localizable(false)] string propertyName)
        {
            if (string.IsNullOrEmpty(propertyValue))
            {
                throw new ArgumentException("string must not be null or empty.", propertyName);
            }
        }
    }
}
