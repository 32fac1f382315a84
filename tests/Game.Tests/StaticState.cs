using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
    /// <summary>
    /// Puts the game's static fields back to their values at the first test, as a fresh start of the
    /// player would: Unity reloads them on each run, and tests share one process.
    /// </summary>
    static class StaticState
    {
        static List<(FieldInfo field, object value, object[] items)> initial;

        public static void Reset()
        {
            if (initial == null) initial = Snapshot();
            foreach (var (field, value, items) in initial)
            {
                if (items != null)
                {
                    var list = (IList)value;
                    list.Clear();
                    foreach (object item in items) list.Add(item);
                }
                if (!field.IsInitOnly) field.SetValue(null, value);
            }
        }

        static List<(FieldInfo, object, object[])> Snapshot()
        {
            var result = new List<(FieldInfo, object, object[])>();
            Assembly game = typeof(JALRITO.Managers.GameManagerJALRITO).Assembly;
            foreach (Type type in Types(game))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral) continue;
                    object value = f.GetValue(null);
                    object[] items = value is IList list && !(value is Array) ? list.Cast<object>().ToArray() : null;
                    result.Add((f, value, items));
                }
            }
            return result;
        }

        // The game's own types, with the singleton bases closed over each type that derives from them.
        static IEnumerable<Type> Types(Assembly game)
        {
            foreach (Type type in game.GetTypes())
            {
                if (type.ContainsGenericParameters) continue;
                yield return type;
                Type baseType = type.BaseType;
                if (baseType != null && baseType.IsGenericType && baseType.Assembly == game) yield return baseType;
            }
        }
    }
}
