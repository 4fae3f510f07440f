using System;
using System.Reflection;

namespace torneTec.HostCoreServer.Serialization
{
    internal static class XmlSerializationUtilities
    {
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

            if (type.IsGenericType)
                return type.GetGenericArguments()[0];

            return null;
        }

        internal static Type[] GetKeyAndValueTypes(Type type)
        {
            Type[] types = new Type[2];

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
    }
}
