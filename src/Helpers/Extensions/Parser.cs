/*
 * Extension methods that turn a string into a T, either through T's own public static
 * TryParse(string, out T), found by reflection, or through a caller-supplied function. Reflected
 * lookups are cached per type in a lazily created dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ItsATrap.Helpers.Extensions
{
    public static class Parser
    {
        private static Dictionary<Type, MethodInfo> _knownParsers;

        public static T Parse<T>(this string thingToParse)
        {
            var toParse = typeof(T);
            MethodInfo parser;

            // A null lookup result is cached too, so a type without a matching TryParse is not
            // searched again.
            if (!KnownParsers.ContainsKey(toParse))
            {
                KnownParsers[toParse] = toParse.GetMethod(
                    "TryParse",
                    BindingFlags.Public | BindingFlags.Static,
                    null,
                    new[] { typeof(string), toParse.MakeByRefType() },
                    null
                );
            }

            parser = KnownParsers[toParse];
            if (parser != null)
            {
                // Reflection writes the out value back into args[1]: "42" as int returns true and
                // leaves 42 there, while "abc" returns false and falls through to default, 0.
                object[] args = new object[] { thingToParse, null };
                bool retVal = (bool)parser.Invoke(null, args);
                if (retVal)
                {
                    return (T)args[1];
                }
            }
            return default(T);
        }

        public static T Parse<T>(this string thingToParse, Func<string, T> parser)
        {
            return parser(thingToParse);
        }

        private static Dictionary<Type, MethodInfo> KnownParsers
        {
            get { return _knownParsers ?? (_knownParsers = new Dictionary<Type, MethodInfo>()); }
            set { _knownParsers = value; }
        }
    }
}
