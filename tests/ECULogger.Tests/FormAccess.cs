/*
 * Reads, writes and invokes members of any object by name through reflection, so tests can reach
 * the main form's private fields and handlers; static members use a null instance.
 */
using System;
using System.Reflection;

namespace ECULogger.Tests
{
    /// <summary>
    /// Test helper: reaches the main form's private members the way its own handlers use them.
    /// </summary>
    static class FormAccess
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object target, string name)
        {
            FieldInfo field = target.GetType().GetField(name, All);
            // A name matching no field leaves field null, so the IsStatic check throws a
            // NullReferenceException.
            return (T)field.GetValue(field.IsStatic ? null : target);
        }

        public static void Set(object target, string name, object value)
        {
            FieldInfo field = target.GetType().GetField(name, All);
            field.SetValue(field.IsStatic ? null : target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(name, All).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Unwraps the reflection wrapper so a test sees the exception the invoked method
                // itself threw.
                throw ex.InnerException;
            }
        }
    }
}
