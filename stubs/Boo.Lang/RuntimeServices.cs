// Stand-in for Boo's runtime services (Boo.Lang.Runtime, not to be had here): the conversions,
// unboxing and string concatenation that the compiled scripts call.
using System;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is IConvertible)
            {
                return Convert.ChangeType(value, toType);
            }
            throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType);
        }

        public static float UnboxSingle(object value) => Convert.ToSingle(value);

        public static int UnboxInt32(object value) => Convert.ToInt32(value);

        public static string op_Addition(string lhs, string rhs) => lhs + rhs;
    }
}
