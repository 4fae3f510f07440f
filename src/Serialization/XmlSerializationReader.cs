/*
 * Parses the XML written by XmlSerializationWriter back into an ICoreSerializeNode tree: a
 * Document root with an optional Info element and a Nodes wrapper holding one root node. Nodes are
 * read recursively through their Elements and Nodes wrappers, and every element value goes through
 * ReadValue. ReadValue takes the type from a Type attribute or from the caller's expectation, then
 * dispatches to the custom, dictionary, list or text readers, which call back into it for items.
 * All methods share one forward-only XmlReader, and each must leave it just past what it consumed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;

namespace torneTec.HostCoreServer.Serialization
{
    internal sealed class XmlSerializationReader : IDisposable
    {
        XmlReader xmlReader;

        internal XmlSerializationReader(TextReader reader)
        {
            // Dropping comments, processing instructions and whitespace means the IsStartElement
            // and NodeType checks below meet only elements, text and end tags. CloseInput false
            // leaves the given TextReader open.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.CloseInput = false;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            xmlReader = XmlReader.Create(reader, settings);
        }

        /// <summary>
        /// Returns the root node, or null when Nodes is empty. ReadStartElement throws XmlException
        /// if Document's first child is not Info.
        /// </summary>
        internal ICoreSerializeNode Read()
        {
            // Values were written under the invariant culture, so they are parsed under it as
            // well; finally restores the caller's culture even when parsing throws.
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            ICoreSerializeNodes nodes = new CoreSerializeNodesClass();
            try
            {
                xmlReader.MoveToContent();

                xmlReader.ReadStartElement("Document");

                if (xmlReader.IsStartElement())
                {
                    // IsEmptyElement is captured before ReadStartElement moves past the tag,
                    // because an empty element has no end tag to read. The readers below repeat
                    // this pattern.
                    bool empty = xmlReader.IsEmptyElement;
                    string version = xmlReader.GetAttribute("Version");

                    xmlReader.ReadStartElement("Info");

                    // A Version of 1 switches parsing to en-US; any other version, or none, keeps
                    // the invariant culture.
                    if (version == "1")
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                    }

                    if (!empty) xmlReader.ReadEndElement();
                }

                if (xmlReader.IsStartElement())
                {
                    bool empty = xmlReader.IsEmptyElement;

                    xmlReader.ReadStartElement("Nodes");

                    if (!empty)
                    {
                        ReadNode(nodes);
                        xmlReader.ReadEndElement();
                    }
                }
                
                xmlReader.ReadEndElement();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultureInfo;
            }

            if (nodes.Count == 1)
            {
                return nodes.Item(0);
            }
            return null;
        }

        void IDisposable.Dispose()
        {
            if (xmlReader != null)
            {
                xmlReader.Close();
            }
        }

        /// <summary>
        /// Copies ordinary attributes as strings, skipping ClassID, Version, Type and Count, which
        /// ReadNode and ReadValue fetch by name; an ordinary attribute with one of those names is
        /// not restored. MoveToElement returns the cursor to the element so that later GetAttribute
        /// calls work.
        /// </summary>
        void ReadAttributes(ICoreSerializeAttributes attributes)
        {
            if (xmlReader.HasAttributes)
            {
                while (xmlReader.MoveToNextAttribute())
                {
                    switch (xmlReader.Name)
                    {
                        case "ClassID":
                        case "Version":
                        case "Type":
                        case "Count":
                            break;
                        default:
                            attributes.Create(xmlReader.Name).Value = xmlReader.Value;
                            break;
                    }
                }

                xmlReader.MoveToElement();
            }
        }

        /// <summary>
        /// Reads one Item per SerializeConstructor parameter, in declaration order and with that
        /// parameter's type expected, mirroring WriteCustom. The values then go to Activator. A
        /// missing Item throws XmlException with the current line and position.
        /// </summary>
        object ReadCustom(Type type)
        {
            ParameterInfo[] parameters = XmlSerializationUtilities.GetConstructor(type).GetParameters();
            object[] parameterValues = new object[parameters.Length];

            for (int i = 0; i < parameters.Length; ++i)
            {
                if (xmlReader.IsStartElement("Item"))
                {
                    bool empty = xmlReader.IsEmptyElement;
                    parameterValues[i] = ReadValue(parameters[i].ParameterType);
                        if (!empty) xmlReader.ReadEndElement();
                }
                else
                {
                    throw new XmlException("", null, ((IXmlLineInfo)xmlReader).LineNumber, ((IXmlLineInfo)xmlReader).LinePosition);
                }
            }

            return Activator.CreateInstance(type, parameterValues);
        }

        /// <summary>
        /// Reads count child elements into SerializationData, keyed by element name, then calls the
        /// type's constructor that takes it. No type is expected here, so each value needs its Type
        /// attribute, which the writer emits for every non-null value.
        /// </summary>
        object ReadCustomSerialization(Type type, int count)
        {
            SerializationData data = new SerializationData();

            for (int i = 0; i < count; ++i)
            {
                if (xmlReader.IsStartElement())
                {
                    bool empty = xmlReader.IsEmptyElement;
                    data.SetValue(xmlReader.Name, ReadValue(null));
                        if (!empty) xmlReader.ReadEndElement();
                }
                else
                {
                    throw new XmlException("", null, ((IXmlLineInfo)xmlReader).LineNumber, ((IXmlLineInfo)xmlReader).LinePosition);
                }
            }

            return Activator.CreateInstance(type, data);
        }

        /// <summary>
        /// Passes count to an int constructor when one exists, where Dictionary uses it as
        /// capacity. Each entry is an Item holding Key then Value. Their types come from the
        /// generic arguments; a non-generic type gives null, so its entries must name their own
        /// types.
        /// </summary>
        object ReadDictionary(Type type, int count)
        {
            IDictionary dictionary;

            if (type.GetConstructor(new Type[] { typeof(int) }) != null)
            {
                dictionary = (IDictionary)Activator.CreateInstance(type, count);
            }
            else
            {
                dictionary = (IDictionary)Activator.CreateInstance(type);
            }

            Type[] keyAndValueTypes = XmlSerializationUtilities.GetKeyAndValueTypes(type);

            for (int i = 0; i < count; ++i)
            {
                if (xmlReader.IsStartElement("Item"))
                {
                    xmlReader.Read();

                    object key = null;
                    object value = null;

                    if (xmlReader.IsStartElement("Key"))
                    {
                        key = ReadValue(keyAndValueTypes[0]);
                            // IDictionary keys can't be null, so Key is expected to have content
                            // and its end tag is read without an emptiness check.
                            xmlReader.ReadEndElement();
                    }
                    else
                    {
                        throw new XmlException("", null, ((IXmlLineInfo)xmlReader).LineNumber, ((IXmlLineInfo)xmlReader).LinePosition);
                    }

                    if (xmlReader.IsStartElement("Value"))
                    {
                        bool empty = xmlReader.IsEmptyElement;
                        value = ReadValue(keyAndValueTypes[1]);
                            if (!empty) xmlReader.ReadEndElement();
                    }
                    else
                    {
                        throw new XmlException("", null, ((IXmlLineInfo)xmlReader).LineNumber, ((IXmlLineInfo)xmlReader).LinePosition);
                    }

                    // Add throws on a duplicate key; the following call closes the Item.
                    dictionary.Add(key, value);
                    xmlReader.ReadEndElement();
                }
                else
                {
                    throw new XmlException("", null, ((IXmlLineInfo)xmlReader).LineNumber, ((IXmlLineInfo)xmlReader).LinePosition);
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Creates an element named after the current tag, copies its attributes and reads its
        /// value with no expected type.
        /// </summary>
        void ReadElement(ICoreSerializeElements elements)
        {
            xmlReader.MoveToContent();

            string name = xmlReader.Name;
            ICoreSerializeElement element = elements.Create(name);
            ReadAttributes(element.Attributes);
            element.Value = ReadValue(null);

            // After ReadValue, a non-empty element leaves the cursor on its own end tag, while an
            // empty one has already moved on. The end tag is therefore read only when the names
            // match.
            if (xmlReader.Name == name)
            {
                xmlReader.ReadEndElement();
            }
        }

        /// <summary>
        /// Elements is optional: when it is absent or empty nothing is added, otherwise elements
        /// are read up to the wrapper's end tag.
        /// </summary>
        void ReadElements(ICoreSerializeElements elements)
        {
            if (xmlReader.IsStartElement() && (xmlReader.Name == "Elements"))
            {
                bool empty = xmlReader.IsEmptyElement;
                xmlReader.ReadStartElement("Elements");

                if (!empty)
                {
                    while (xmlReader.NodeType != XmlNodeType.EndElement)
                    {
                        ReadElement(elements);
                    }

                    xmlReader.ReadEndElement();
                }
            }
        }

        /// <summary>
        /// For an array type the int constructor sets the length, and for List&lt;T&gt; the
        /// capacity. Arrays are filled by index because their fixed size rejects Add. Example:
        /// int[] with Count 3 becomes new int[3], with items stored at 0, 1 and 2.
        /// </summary>
        object ReadList(Type type, int count)
        {
            IList list;

            if (type.GetConstructor(new Type[] { typeof(int) }) != null)
            {
                list = (IList)Activator.CreateInstance(type, count);
            }
            else
            {
                list = (IList)Activator.CreateInstance(type);
            }

            // A type that is neither an array nor generic gives null here, so each of its items
            // must name its own type.
            Type itemType = XmlSerializationUtilities.GetItemType(type);

            for (int i = 0; i < count; ++i)
            {
                if (xmlReader.IsStartElement("Item"))
                {
                    bool empty = xmlReader.IsEmptyElement;

                    if (type.IsArray)
                    {
                        list[i] = ReadValue(itemType);
                    }
                    else
                    {
                        list.Add(ReadValue(itemType));
                    }

                    if (!empty) xmlReader.ReadEndElement();
                }
                else
                {
                    throw new XmlException("", null, ((IXmlLineInfo)xmlReader).LineNumber, ((IXmlLineInfo)xmlReader).LinePosition);
                }
            }

            return list;
        }

        /// <summary>
        /// Reads one node: its name from the tag, ClassID and Version from attributes, then
        /// Elements and Nodes in the writer's order, then the end tag. An absent Version gives
        /// null, which Convert.ToInt32 turns into 0, the value the writer leaves out.
        /// </summary>
        void ReadNode(ICoreSerializeNodes nodes)
        {
            ICoreSerializeNode node = nodes.Create(xmlReader.Name);
            ReadAttributes(node.Attributes);
            node.ClassID = xmlReader.GetAttribute("ClassID");
            node.Version = Convert.ToInt32(xmlReader.GetAttribute("Version"));

            xmlReader.Read();

            ReadElements(node.Elements);

            ReadNodes(node.Nodes);

            xmlReader.ReadEndElement();
        }

        /// <summary>
        /// Same shape as ReadElements, recursing through ReadNode for each child.
        /// </summary>
        void ReadNodes(ICoreSerializeNodes nodes)
        {
            if (xmlReader.IsStartElement() && (xmlReader.Name == "Nodes"))
            {
                bool empty = xmlReader.IsEmptyElement;
                xmlReader.ReadStartElement("Nodes");

                if (!empty)
                {
                    while (xmlReader.NodeType != XmlNodeType.EndElement)
                    {
                        ReadNode(nodes);
                    }

                    xmlReader.ReadEndElement();
                }
            }
        }

        /// <summary>
        /// Reads the current element's value and leaves its end tag, if any, to the caller. A Type
        /// attribute in GetTypeName's format overrides the expected type. Type.GetType returns null
        /// for a name it can't resolve, and the value then reads as null.
        /// </summary>
        object ReadValue(Type type)
        {
            string typeName = xmlReader.GetAttribute("Type");

            if (typeName != null)
            {
                type = Type.GetType(typeName);
            }

            // The writer writes a null value as an empty element with no attributes.
            if (type == null || (xmlReader.IsEmptyElement && !xmlReader.HasAttributes))
            {
                xmlReader.Read();
                if (xmlReader.NodeType == XmlNodeType.Text) xmlReader.ReadInnerXml();
                return null;
            }

            if (type != null)
            {
                // A named type must pass IsReadable. A non-null value whose type is object,
                // abstract or an interface throws even when that type is only expected, since none
                // of these can be instantiated.
                if (type == typeof(object) || type.IsAbstract || type.IsInterface || (typeName != null && !XmlSerializationUtilities.IsReadable(type)))
                {
                    throw new XmlException("", null, ((IXmlLineInfo)xmlReader).LineNumber, ((IXmlLineInfo)xmlReader).LinePosition);
                }
            }

            // Scalars carry no Count, and Convert.ToInt32(null) gives 0.
            int count = Convert.ToInt32(xmlReader.GetAttribute("Count"));

            xmlReader.Read();

            // Order matters: ISerializable and SerializeConstructor types are handled before the
            // collection checks, and enums and DBNull before IConvertible, which both implement.
            if (type.GetInterface("torneTec.HostCoreServer.Serialization.ISerializable") != null)
            {
                return ReadCustomSerialization(type, count);
            }

            if (XmlSerializationUtilities.IsCustomSerializable(type))
            {
                return ReadCustom(type);
            }

            if (type.GetInterface("IDictionary") != null)
            {
                return ReadDictionary(type, count);
            }

            if (type.GetInterface("IList") != null)
            {
                return ReadList(type, count);
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, xmlReader.ReadString());
            }

            if (type == typeof(DBNull))
            {
                return DBNull.Value;
            }

            if (type.GetInterface("IConvertible") != null)
            {
                // Converts under the culture that Read set; doubles written with the 'r' format
                // come back exactly.
                return Convert.ChangeType(xmlReader.ReadString(), type);
            }

            // Any other type needs a public constructor taking the text, as Guid has.
            return Activator.CreateInstance(type, xmlReader.ReadString());
        }
    }
}
