using System;
using System.Collections;
using System.Reflection;

namespace torneTec.HostCoreServer.Serialization
{
    internal static class XmlSerializationUtilities
    {
        /// <summary>
        /// Only public constructors are searched; it returns null when none is marked, and the
        /// first marked one when several are.
        /// </summary>
        internal static ConstructorInfo GetConstructor(Type type)
        {
            ConstructorInfo[] constructors = type.GetConstructors();
            ConstructorInfo serializeConstructor = null;

            foreach (ConstructorInfo constructor in constructors)
            {
                if (constructor.IsDefined(typeof(SerializeConstructorAttribute), false))
                {
                    serializeConstructor = constructor;
                    break;
                }
            }

            return serializeConstructor;
        }

        internal static Type GetItemType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();

            // The first generic argument, e.g. int for List<int>.
            if (type.IsGenericType)
                return type.GetGenericArguments()[0];

            return null;
        }

        internal static Type[] GetKeyAndValueTypes(Type type)
        {
            Type[] types = new Type[2];

            // Both stay null for non-generic types.
            if (type.IsGenericType)
            {
                Type[] genericArguments = type.GetGenericArguments();
                types[0] = genericArguments[0];
                types[1] = genericArguments[1];
            }
            return types;
        }

        internal static bool IsCustomSerializable(Type type)
        {
            return (GetConstructor(type) != null);
        }

        /// <summary>
        /// Tells whether a document may name the type, since the reader runs its constructors:
        /// enums, types that opt in through ISerializable or a SerializeConstructor, and the core
        /// library's IConvertible and IFormattable types and collections. Arrays and generics need
        /// the same of their item types; object, abstract types and interfaces are never built
        /// for items, which then name their own types.
        /// </summary>
        internal static bool IsReadable(Type type)
        {
            if (type.IsArray)
                return IsReadable(type.GetElementType());

            foreach (Type argument in type.GetGenericArguments())
            {
                if (!IsReadable(argument))
                    return false;
            }

            // Abstract types, interfaces and object pass here only as item types; ReadValue
            // rejects them when the document names them directly.
            if (type.IsEnum || type.IsAbstract || type.IsInterface || type == typeof(object) || IsCustomSerializable(type) || typeof(ISerializable).IsAssignableFrom(type))
                return true;

            // Limited to the core library. Example: List<int> passes because Int32 is a core
            // IConvertible, while List<Foo> needs Foo to opt in.
            return type.Assembly == typeof(object).Assembly
                && (typeof(IConvertible).IsAssignableFrom(type) || typeof(IFormattable).IsAssignableFrom(type) || typeof(IList).IsAssignableFrom(type) || typeof(IDictionary).IsAssignableFrom(type));
        }
    }
}
