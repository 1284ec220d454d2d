// Replacement for CSLA written for this project: finds and calls the data portal methods of
// business objects by name and argument types.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Csla.Reflection
{
    public static class MethodCaller
    {
        private const BindingFlags MethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Calls the method; an exception it throws comes out unwrapped.</summary>
        public static void CallMethod(object obj, System.Reflection.MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(obj, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // Rethrows the method's own exception with its original stack trace, unlike CSLA,
                // whose MethodCaller wraps a failure in a CallMethodException.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>
        /// Finds the method on the most derived type that declares a match: same parameter count and
        /// assignable arguments, closer types winning; a params object[] method takes any arguments.
        /// A single null criteria falls back to the parameterless method.
        /// </summary>
        public static System.Reflection.MethodInfo FindMethod(Type type, string name, ref object[] args)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                System.Reflection.MethodInfo best = null;
                var bestScore = int.MaxValue;
                object[] bestArgs = null;
                foreach (var method in t.GetMethods(MethodFlags))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition)
                        continue;
                    var callArgs = args;
                    var score = Score(method.GetParameters(), ref callArgs);
                    if (score >= 0 && score < bestScore)
                    {
                        best = method;
                        bestScore = score;
                        bestArgs = callArgs;
                    }
                }
                if (best != null)
                {
                    args = bestArgs;
                    return best;
                }
            }
            // As CSLA's dynamic calls: the one method of that name taking fewer parameters gets the leading arguments.
            var named = new System.Collections.Generic.List<System.Reflection.MethodInfo>();
            for (var t = type; t != null; t = t.BaseType)
                named.AddRange(t.GetMethods(MethodFlags).Where(m => m.Name == name && !m.IsGenericMethodDefinition));
            if (named.Count == 1 && named[0].GetParameters().Length < args.Length)
            {
                var leading = args.Take(named[0].GetParameters().Length).ToArray();
                if (Score(named[0].GetParameters(), ref leading) >= 0)
                {
                    args = leading;
                    return named[0];
                }
            }
            if (args.Length == 1 && args[0] == null)
            {
                var none = new object[0];
                var method = FindMethod(type, name, ref none);
                if (method != null)
                    args = none;
                return method;
            }
            return null;
        }

        private static int Score(ParameterInfo[] parameters, ref object[] args)
        {
            var isParams = parameters.Length > 0 && parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
            if (!isParams && parameters.Length != args.Length)
                return -1;
            var fixedCount = isParams ? parameters.Length - 1 : parameters.Length;
            if (args.Length < fixedCount)
                return -1;
            var score = 0;
            for (var i = 0; i < fixedCount; i++)
            {
                var match = Match(parameters[i].ParameterType, args[i]);
                if (match < 0)
                    return -1;
                score += match;
            }
            if (!isParams)
                return score;
            var elementType = parameters[parameters.Length - 1].ParameterType.GetElementType();
            var rest = Array.CreateInstance(elementType, args.Length - fixedCount);
            for (var i = fixedCount; i < args.Length; i++)
            {
                if (Match(elementType, args[i]) < 0)
                    return -1;
                rest.SetValue(args[i], i - fixedCount);
            }
            var packed = new object[parameters.Length];
            Array.Copy(args, packed, fixedCount);
            packed[fixedCount] = rest;
            args = packed;
            return score + 100;
        }

        private static int Match(Type parameterType, object arg)
        {
            if (arg == null)
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null ? 1 : -1;
            var argType = arg.GetType();
            if (parameterType == argType || Nullable.GetUnderlyingType(parameterType) == argType)
                return 0;
            if (!parameterType.IsAssignableFrom(argType))
                return -1;
            var distance = 1;
            for (var t = argType.BaseType; t != null && t != parameterType; t = t.BaseType)
                distance++;
            return distance;
        }
    }
}
