/*
 * Turns an ICoreSerializeNode tree into the indented XML that XmlSerializationReader parses: a
 * Document root, an Info element with the format version, and a Nodes wrapper around the root
 * node. WriteNode recurses through each node's attributes, Elements and child Nodes, and every
 * element value goes through WriteValue. WriteValue records the runtime type in a Type attribute
 * when the reader could not infer it. It then chooses custom, dictionary, list or text output,
 * with nested items coming back through it. Attributes must reach the XmlWriter before child
 * content, which fixes the order Type, Count, children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandlerInterfaces;
using Messages = torneTec.HostCoreServer.Serialization.Messages;

namespace torneTec.HostCoreServer.Serialization
{
    internal sealed class XmlSerializationWriter : IDisposable
    {
        /// <summary>
        /// Written into Info; the reader treats only Version 1 differently.
        /// </summary>
        const string VERSION = "2";

        XmlWriter xmlWriter;

        internal XmlSerializationWriter(TextWriter writer)
        {
            // CloseOutput false keeps the caller's TextWriter open after Dispose closes the
            // XmlWriter.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.CloseOutput = false;
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.Indent = true;
            settings.IndentChars = "    ";
            xmlWriter = XmlWriter.Create(writer, settings);
        }

        /// <summary>
        /// Writes the declaration, Document, Info and exactly one root node under the invariant
        /// culture. finally restores the thread culture even if a ToString or reflection call
        /// throws.
        /// </summary>
        internal void Write(ICoreSerializeNode node)
        {
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                xmlWriter.WriteStartDocument();

                xmlWriter.WriteStartElement("Document");

                xmlWriter.WriteStartElement("Info");
                xmlWriter.WriteAttributeString("Version", VERSION);
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("Nodes");
                WriteNode(node);
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndDocument();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultureInfo;
            }
        }

        /// <summary>
        /// Maps each Serialize parameter name to the member carrying it. GetMembers without flags
        /// returns only public members. A second member naming the same parameter throws.
        /// </summary>
        static Dictionary<string, MemberInfo> GetSerializeMembers(Type type)
        {
            Dictionary<string, MemberInfo> serializeMembers = new Dictionary<string, MemberInfo>();

            foreach (MemberInfo memberInfo in type.GetMembers())
            {
                if (memberInfo.IsDefined(typeof(SerializeAttribute), true))
                {
                    SerializeAttribute serializeAttribute = (SerializeAttribute)memberInfo.GetCustomAttributes(typeof(SerializeAttribute), true)[0];

                    if (!serializeMembers.ContainsKey(serializeAttribute.ParameterName))
                    {
                        serializeMembers.Add(serializeAttribute.ParameterName, memberInfo);
                    }
                    else
                    {
                        throw new Exception(string.Format("Serialize attribute for {0} is defined more than once.", serializeAttribute.ParameterName));
                    }
                }
            }

            return serializeMembers;
        }

        /// <summary>
        /// Builds a name Type.GetType accepts: namespace and name, each generic argument in its own
        /// brackets, and the assembly name for types outside mscorlib. Example:
        /// Dictionary&lt;string, int&gt; gives
        /// System.Collections.Generic.Dictionary`2[[System.String],[System.Int32]]; the {1} slot
        /// adds the comma only from the second argument on.
        /// </summary>
        static string GetTypeName(Type type)
        {
            string typeName = type.Namespace + Type.Delimiter + type.Name;

            if (type.IsGenericType)
            {
                Type[] genericArguments = type.GetGenericArguments();
                typeName += "[";

                for (int i = 0; i < genericArguments.Length; ++i)
                {
                    typeName += string.Format("{1}[{0}]", GetTypeName(genericArguments[i]), i == 0 ? string.Empty : ",");
                }

                typeName += "]";
            }

            // Because arguments recurse through this method, a generic argument outside mscorlib
            // carries its assembly name inside its own brackets.
            if (type.Assembly.GetName().Name != "mscorlib") typeName += ", " + type.Assembly.GetName().Name;

            return typeName;
        }

        /// <summary>
        /// Reads a Serialize-marked member: a field's value, a method invoked without arguments, or
        /// a property getter. Any other member kind gives null, which is written as an empty
        /// element.
        /// </summary>
        static object GetValue(object value, MemberInfo memberInfo)
        {
            switch (memberInfo.MemberType)
            {
                case MemberTypes.Field:
                    return ((FieldInfo)memberInfo).GetValue(value);
                case MemberTypes.Method:
                    return ((MethodInfo)memberInfo).Invoke(value, null);
                case MemberTypes.Property:
                    return ((PropertyInfo)memberInfo).GetValue(value, null);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Closing flushes buffered XML into the TextWriter, so output is complete only after
        /// disposal.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (xmlWriter != null)
            {
                xmlWriter.Close();
            }
        }

        /// <summary>
        /// A null value is written as an empty string, so it reads back as an empty string rather
        /// than null.
        /// </summary>
        void WriteAttribute(ICoreSerializeAttribute attribute)
        {
            if (attribute.Value == null)
            {
                xmlWriter.WriteAttributeString(attribute.Name, string.Empty);
            }
            else
            {
                xmlWriter.WriteAttributeString(attribute.Name, attribute.Value.ToString());
            }
        }

        void WriteAttributes(ICoreSerializeAttributes attributes)
        {
            foreach (ICoreSerializeAttribute attribute in attributes)
            {
                WriteAttribute(attribute);
            }
        }

        /// <summary>
        /// Writes Count, then one Item per entry, declaring the list's item type so that items of
        /// exactly that type omit Type. Example: List&lt;int&gt; {4, 7} yields Count="2" followed
        /// by &lt;Item&gt;4&lt;/Item&gt;&lt;Item&gt;7&lt;/Item&gt;. A non-generic list declares no
        /// item type.
        /// </summary>
        void WriteCollection(IList list)
        {
            Type type = XmlSerializationUtilities.GetItemType(list.GetType());

            xmlWriter.WriteAttributeString("Count", list.Count.ToString());

            foreach (object value in list)
            {
                xmlWriter.WriteStartElement("Item");
                WriteValue(value, type);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one Item per SerializeConstructor parameter in declaration order, in the order
        /// ReadCustom consumes them. Each value comes from the member whose Serialize name equals
        /// the parameter name; a parameter with no such member throws.
        /// </summary>
        void WriteCustom(object value)
        {
            Type type = value.GetType();
            ParameterInfo[] parameters = XmlSerializationUtilities.GetConstructor(type).GetParameters();
            IDictionary<string, MemberInfo> serializeMembers = GetSerializeMembers(type);

            foreach (ParameterInfo parameterInfo in parameters)
            {
                xmlWriter.WriteStartElement("Item");
                if (serializeMembers.ContainsKey(parameterInfo.Name))
                {
                    WriteValue(GetValue(value, serializeMembers[parameterInfo.Name]), parameterInfo.ParameterType);
                }
                else
                {
                    throw new Exception(string.Format("Serialize attribute is not defined for {0}.", parameterInfo.Name));
                }
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Lets the object fill a SerializationData, then writes Count and one child element per
        /// entry, named by its key. Values are written with no declared type, so each non-null one
        /// carries the Type that ReadCustomSerialization needs.
        /// </summary>
        void WriteCustomSerializable(object value)
        {
            SerializationData data = new SerializationData();
            ((ISerializable)value).SetSerializeData(data);
            xmlWriter.WriteAttributeString("Count", data.Count.ToString());

            foreach (KeyValuePair<string, object> field in data)
            {
                xmlWriter.WriteStartElement(field.Key);
                WriteValue(field.Value, null);
                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// Only a generic dictionary declares key and value types; for a non-generic one, every key
        /// and value names its own type. Count comes first and drives the reader's loop.
        /// </summary>
        void WriteDictionary(IDictionary dictionary)
        {
            Type keyType = null;
            Type valueType = null;

            if (dictionary.GetType().IsGenericType)
            {
                Type[] keyAndValueTypes = XmlSerializationUtilities.GetKeyAndValueTypes(dictionary.GetType());
                keyType = keyAndValueTypes[0];
                valueType = keyAndValueTypes[1];
            }

            xmlWriter.WriteAttributeString("Count", dictionary.Count.ToString());

            foreach (DictionaryEntry entry in dictionary)
            {
                xmlWriter.WriteStartElement("Item");

                xmlWriter.WriteStartElement("Key");
                WriteValue(entry.Key, keyType);
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("Value");
                WriteValue(entry.Value, valueType);
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// The value is written with no declared type, so any non-null value carries the Type
        /// attribute that ReadElement depends on.
        /// </summary>
        void WriteElement(ICoreSerializeElement element)
        {
            xmlWriter.WriteStartElement(element.Name);

            WriteAttributes(element.Attributes);
            WriteValue(element.Value, null);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The wrapper is always written, so an element-less node gets an empty Elements element,
        /// which the reader accepts.
        /// </summary>
        void WriteElements(ICoreSerializeElements elements)
        {
            xmlWriter.WriteStartElement("Elements");
            foreach (ICoreSerializeElement element in elements)
            {
                WriteElement(element);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// ClassID is left out when null or empty, and Version when 0; the reader turns an absent
        /// ClassID into null and an absent Version into 0. Elements precede Nodes, as ReadNode
        /// expects.
        /// </summary>
        void WriteNode(ICoreSerializeNode node)
        {
            xmlWriter.WriteStartElement(node.Name);

            if (!string.IsNullOrEmpty(node.ClassID))
            {
                xmlWriter.WriteAttributeString("ClassID", node.ClassID);
            }

            if (node.Version != 0)
            {
                xmlWriter.WriteAttributeString("Version", node.Version.ToString());
            }

            WriteAttributes(node.Attributes);

            WriteElements(node.Elements);

            WriteNodes(node.Nodes);

            xmlWriter.WriteEndElement();
        }

        void WriteNodes(ICoreSerializeNodes nodes)
        {
            xmlWriter.WriteStartElement("Nodes");
            foreach (ICoreSerializeNode node in nodes)
            {
                WriteNode(node);
            }
            xmlWriter.WriteEndElement();
        }

        void WriteType(object value)
        {
            xmlWriter.WriteAttributeString("Type", GetTypeName(value.GetType()));
        }

        /// <summary>
        /// Null writes nothing, leaving an empty element without attributes that the reader turns
        /// back into null. Type is written whenever the runtime type differs from writeType, and so
        /// always when writeType is null. The branches follow ReadValue's order.
        /// </summary>
        void WriteValue(object value, Type writeType)
        {
            if (value != null)
            {
                if (writeType != value.GetType()) WriteType(value);

                if (value is ISerializable)
                {
                    WriteCustomSerializable(value);
                    return;
                }

                if (XmlSerializationUtilities.IsCustomSerializable(value.GetType()))
                {
                    WriteCustom(value);
                    return;
                }

                if (value is IDictionary)
                {
                    WriteDictionary(value as IDictionary);
                    return;
                }

                if (value is IList)
                {
                    WriteCollection(value as IList);
                    return;
                }

                // Doubles use the round-trip 'r' format so they parse back exactly; every other
                // value uses ToString under the invariant culture set in Write.
                if (value is Double)
                {
                    xmlWriter.WriteString(((Double)value).ToString("r"));
                    return;
                }

                xmlWriter.WriteString(value.ToString());
            }
        }
    }
}
