// Replacement for CSLA written for this project: the current user and where code runs, plus the
// value conversion and late-bound call helpers.
using System;
using System.Globalization;
using System.Reflection;
using System.Security.Principal;
using System.Threading;

namespace Csla
{
    public static class ApplicationContext
    {
        public enum ExecutionLocations
        {
            Client,
            Server
        }

        public enum LogicalExecutionLocations
        {
            Client,
            Server
        }

        [ThreadStatic] private static bool _onServer;

        /// <summary>The user of the current thread.</summary>
        public static IPrincipal User
        {
            get => Thread.CurrentPrincipal;
            set => Thread.CurrentPrincipal = value;
        }

        /// <summary>The data portal is local, so code always runs on the client.</summary>
        public static ExecutionLocations ExecutionLocation => ExecutionLocations.Client;

        /// <summary>Server while a data portal method runs, Client otherwise.</summary>
        public static LogicalExecutionLocations LogicalExecutionLocation
        {
            get => _onServer ? LogicalExecutionLocations.Server : LogicalExecutionLocations.Client;
            internal set => _onServer = value == LogicalExecutionLocations.Server;
        }
    }

    public enum CallType
    {
        Get,
        Let,
        Method,
        Set
    }

    public static class Utilities
    {
        /// <summary>Gets or sets a property, or calls a method, by name.</summary>
        public static object CallByName(object target, string methodName, CallType callType, params object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            switch (callType)
            {
                case CallType.Get:
                    return target.GetType().GetProperty(methodName, flags).GetValue(target, null);
                case CallType.Let:
                case CallType.Set:
                    var property = target.GetType().GetProperty(methodName, flags);
                    property.SetValue(target, CoerceValue(property.PropertyType, args[0]), null);
                    return null;
                default:
                    return target.GetType().GetMethod(methodName, flags).Invoke(target, args);
            }
        }

        /// <summary>Converts a value to the desired type: enums, nullables, SmartDate and IConvertible values.</summary>
        public static object CoerceValue(Type desiredType, object value)
        {
            if (value == null || value is DBNull)
            {
                if (desiredType == typeof(SmartDate))
                    return new SmartDate();
                return desiredType.IsValueType && Nullable.GetUnderlyingType(desiredType) == null ? Activator.CreateInstance(desiredType) : null;
            }
            if (desiredType.IsInstanceOfType(value))
                return value;
            var type = Nullable.GetUnderlyingType(desiredType) ?? desiredType;
            if (type.IsEnum)
                return value is string text ? Enum.Parse(type, text) : Enum.ToObject(type, value);
            if (type == typeof(SmartDate))
            {
                if (value is DateTime date)
                    return new SmartDate(date);
                return new SmartDate(value.ToString());
            }
            if (value is SmartDate smartDate)
            {
                if (type == typeof(string))
                    return smartDate.Text;
                if (type == typeof(DateTime))
                    return smartDate.Date;
            }
            if (type == typeof(string))
                return value.ToString();
            if (type == typeof(Guid) && value is string guid)
                return new Guid(guid);
            foreach (var conversion in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // a value type of the program (e.g. a date) converts through its own implicit operator
                var source = conversion.Name == "op_Implicit" && conversion.ReturnType == type ? conversion.GetParameters()[0].ParameterType : null;
                if (source != null && (source.IsInstanceOfType(value) || Nullable.GetUnderlyingType(source) == value.GetType()))
                    return conversion.Invoke(null, new[] { value });
            }
            return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }
    }
}
