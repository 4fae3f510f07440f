/*
 * Converts a tree of serialize nodes to and from XML, through a file or a string. Read parses an
 * XmlDocument and ReadNode rebuilds the tree under the private nodes list. A child element with a
 * Type attribute becomes a typed value element, and one without becomes a sub-node. Write walks
 * the tree back through WriteNode, WriteElement, WriteValue and WriteArray, tagging every value
 * with its VarEnum code as Type. Open in csmWrite mode only records the target file; the actual
 * save happens in Close or Dispose, which then clear the tree. Both directions switch the thread
 * to de-DE culture, so value text is formatted and parsed the same way whatever the caller's
 * culture.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.HostCoreServer;
using torneTec.HostCoreServer.Serialization;
using torneTec.HostCoreServer.Serialization.Messages;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace torneTec.HostCoreServer
{
    [Obsolete("Use XmlSerializer instead.")]
    public class CoreXMLSerializerClass : ICoreXMLSerializer, ICoreSerializer
    {
        /// <summary>
        /// Top-level nodes. This list's Parent is never set, so top-level nodes have a null Parent.
        /// </summary>
        private ICoreSerializeNodes nodes;
        /// <summary>
        /// Non-null only from Open in csmWrite mode until Close has saved the tree.
        /// </summary>
        private SaveFile saveFile;

        public CoreXMLSerializerClass()
        {
            this.nodes = new CoreSerializeNodesClass();
        }

        /// <summary>
        /// Always returns the first top-level node, creating one named "root" if the list is empty.
        /// Reading appends, so a node that was already present stays at index 0.
        /// </summary>
        public ICoreSerializeNode RootNode
        {
            get
            {
                if (this.nodes.Count == 0)
                    this.nodes.Create("root");

                return this.nodes.Item(0);
            }
        }

        /// <summary>
        /// Saves only when a write target was opened and the tree is not empty; otherwise it just
        /// clears. If the save throws, saveFile and the tree are kept, so a later Close tries
        /// again.
        /// </summary>
        public void Close()
        {
            if (this.saveFile != null && this.nodes.Count > 0)
            {
                this.Write(this.saveFile.save);
                this.saveFile = null;
            }

            this.nodes.RemoveAll();
        }

        /// <summary>
        /// The text must be an XML document. Its top element is appended to the tree, and parse
        /// errors propagate unwrapped from XmlDocument.LoadXml.
        /// </summary>
        public void ConsumeStream(string streamdata)
        {
            LoadXML loader = new LoadXML(streamdata);
            this.Read(loader.load);
        }

        internal void ConsumeStream(TextReader reader)
        {
            this.Read(doc => doc.Load(reader));
        }

        /// <summary>
        /// Serializes the current tree to a string, leaving the tree and any pending write target
        /// untouched.
        /// </summary>
        public string CreateStream()
        {
            SaveXML saver = new SaveXML();
            this.Write(saver.save);
            return saver.streamdata;
        }

        public void Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// In csmTextRead mode, Name is XML text, not a path. In csmWrite mode, nothing is written
        /// yet and the existing tree is kept for Close to save.
        /// </summary>
        public void Open(CoreSerializeModes Mode, string Name)
        {
            switch (Mode)
            {
                case CoreSerializeModes.csmRead:
                    {
                        LoadFile loader = new LoadFile(Name);
                        this.Read(loader.load);
                        break;
                    }
                case CoreSerializeModes.csmTextRead:
                    {
                        this.ConsumeStream(Name);
                        break;
                    }
                case CoreSerializeModes.csmWrite:
                    {
                        this.saveFile = new SaveFile(Name);
                        break;
                    }
                default:
                    throw new MessageException(
                        SerializeMessageHandler.Submit(new WrongMode(Mode.ToString())));
            }
        }

        /// <summary>
        /// Maps a stored VarEnum code to the TypeCode used by Convert.ChangeType. VT_INT and VT_I4
        /// both give Int32, and VT_UINT and VT_UI4 both give UInt32. Codes not listed, including
        /// any with the VT_ARRAY flag, give Empty.
        /// </summary>
        TypeCode From(VarEnum vt)
        {
            switch (vt)
            {
                case VarEnum.VT_BOOL: return TypeCode.Boolean;
                case VarEnum.VT_BSTR: return TypeCode.String;
                case VarEnum.VT_DATE: return TypeCode.DateTime;
                case VarEnum.VT_DECIMAL: return TypeCode.Decimal;
                case VarEnum.VT_I1: return TypeCode.SByte;
                case VarEnum.VT_I2: return TypeCode.Int16;
                case VarEnum.VT_I4: return TypeCode.Int32;
                case VarEnum.VT_I8: return TypeCode.Int64;
                case VarEnum.VT_INT: return TypeCode.Int32;
                case VarEnum.VT_NULL: return TypeCode.DBNull;
                case VarEnum.VT_EMPTY: return TypeCode.Empty;
                case VarEnum.VT_R4: return TypeCode.Single;
                case VarEnum.VT_R8: return TypeCode.Double;
                case VarEnum.VT_UI1: return TypeCode.Byte;
                case VarEnum.VT_UI2: return TypeCode.UInt16;
                case VarEnum.VT_UI4: return TypeCode.UInt32;
                case VarEnum.VT_UI8: return TypeCode.UInt64;
                case VarEnum.VT_UINT: return TypeCode.UInt32;
                case VarEnum.VT_VARIANT: return TypeCode.Object;
                default: return TypeCode.Empty;
            }
        }

        /// <summary>
        /// The reverse mapping. Int32 goes back to VT_I4, so a VT_INT read in is written out as
        /// VT_I4. Type codes with no case, such as Char, are written as VT_EMPTY and so read back
        /// as null.
        /// </summary>
        VarEnum From(TypeCode tc)
        {
            switch (tc)
            {
                case TypeCode.Boolean: return VarEnum.VT_BOOL;
                case TypeCode.String: return VarEnum.VT_BSTR;
                case TypeCode.DateTime: return VarEnum.VT_DATE;
                case TypeCode.Decimal: return VarEnum.VT_DECIMAL;
                case TypeCode.SByte: return VarEnum.VT_I1;
                case TypeCode.Int16: return VarEnum.VT_I2;
                case TypeCode.Int32: return VarEnum.VT_I4;
                case TypeCode.Int64: return VarEnum.VT_I8;
                case TypeCode.DBNull: return VarEnum.VT_NULL;
                case TypeCode.Empty: return VarEnum.VT_EMPTY;
                case TypeCode.Single: return VarEnum.VT_R4;
                case TypeCode.Double: return VarEnum.VT_R8;
                case TypeCode.Byte: return VarEnum.VT_UI1;
                case TypeCode.UInt16: return VarEnum.VT_UI2;
                case TypeCode.UInt32: return VarEnum.VT_UI4;
                case TypeCode.UInt64: return VarEnum.VT_UI8;
                case TypeCode.Object: return VarEnum.VT_VARIANT;
                default: return VarEnum.VT_EMPTY;
            }
        }

        /// <summary>
        /// Builds an object[] with one slot per child element, each read by its own Type attribute.
        /// For example, int[] {1, 2} written by WriteArray reads back as object[] holding boxed 1
        /// and 2. Every child must be an element with a Type attribute; otherwise the cast or the
        /// attribute lookup throws.
        /// </summary>
        object ReadArray(XmlElement xmlelement)
        {
            object[] objects = new object[xmlelement.ChildNodes.Count];
            int i = 0;

            foreach (XmlElement subnode in xmlelement.ChildNodes)
            {
                VarEnum vt = (VarEnum)Convert.ToInt32(subnode.Attributes.GetNamedItem("Type").Value);
                if ((vt & VarEnum.VT_ARRAY) == VarEnum.VT_ARRAY)
                {
                    objects[i++] = this.ReadArray(subnode);
                }
                else
                {
                    objects[i++] = this.ReadValue(subnode.InnerText, vt);
                }
            }

            return objects;
        }

        /// <summary>
        /// Copies every XML attribute by name and text. The target collections here are always
        /// freshly created, and XML forbids repeated attribute names, so Create never meets a
        /// duplicate.
        /// </summary>
        void ReadAttribute(XmlNode xmlnode, ICoreSerializeAttributes attributes)
        {
            if (xmlnode.Attributes != null)
                foreach (XmlAttribute attribute in xmlnode.Attributes)
                {
                    ICoreSerializeAttribute coreSerializeAttribute = attributes.Create(attribute.Name);
                    coreSerializeAttribute.Value = attribute.Value;
                }
        }

        delegate void Load(XmlDocument doc);

        /// <summary>
        /// The culture is restored in finally even when loading or parsing throws. Only one
        /// top-level element is read, the first child after an optional XML declaration, and it is
        /// appended to the existing top-level list.
        /// </summary>
        void Read(Load load)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.PreserveWhitespace = false;
                load(doc);

                int i = 0;
                if (doc.ChildNodes.Item(i).NodeType == XmlNodeType.XmlDeclaration)
                {
                    ++i;
                }

                this.ReadNode(doc.ChildNodes.Item(i), this.nodes);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        /// <summary>
        /// Called only for elements that carry Type. The Type attribute is moved out of the
        /// element's attributes so that only user attributes remain. Its text is a decimal VarEnum
        /// code: "3" is VT_I4, while a value with the VT_ARRAY bit (8192) is read item by item. Two
        /// elements with the same name under one node throw ArgumentException from the elements
        /// dictionary.
        /// </summary>
        void ReadElement(XmlElement xmlelement, ICoreSerializeElements elements)
        {
            if (xmlelement.Name != "#whitespace")
            {
                ICoreSerializeElement element = elements.Create(xmlelement.Name);

                this.ReadAttribute(xmlelement, element.Attributes);

                // get the type for the variable
                string type = element.Attributes.Item("Type").Value;
                element.Attributes.Remove("Type");

                VarEnum vt = (VarEnum)Convert.ToInt32(type);
                if ((vt & VarEnum.VT_ARRAY) == VarEnum.VT_ARRAY)
                {
                    element.Value = this.ReadArray(xmlelement);
                }
                else
                {
                    element.Value = this.ReadValue(xmlelement.InnerText, vt);
                }
            }
        }

        /// <summary>
        /// ClassID and Version are taken out of the attributes into properties. A node without them
        /// keeps a null ClassID and version 1. Child elements without a Type attribute recurse as
        /// sub-nodes, and text or comment children are ignored. A node written with a user
        /// attribute named Type is therefore read back as an element.
        /// </summary>
        void ReadNode(XmlNode xmlnode, ICoreSerializeNodes nodes)
        {
            if (xmlnode.Name != "#whitespace")
            {
                ICoreSerializeNode node = nodes.Create(xmlnode.Name);

                this.ReadAttribute(xmlnode, node.Attributes);

                if (node.Attributes.IsAvailable("ClassID") == 1)
                {
                    node.ClassID = node.Attributes.Item("ClassID").Value;
                    node.Attributes.Remove("ClassID");
                }
                if (node.Attributes.IsAvailable("Version") == 1)
                {
                    node.Version = Convert.ToInt32(node.Attributes.Item("Version").Value);
                    node.Attributes.Remove("Version");
                }
                if (xmlnode.HasChildNodes)
                {
                    foreach (XmlNode subnode in xmlnode.ChildNodes)
                    {
                        XmlElement xmlelement = subnode as XmlElement;
                        if (xmlelement != null)
                        {
                            if (xmlelement.HasAttribute("Type"))
                            {
                                this.ReadElement(xmlelement, node.Elements);
                            }
                            else
                            {
                                this.ReadNode(subnode, node.Nodes); // recursively
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The special double spellings mirror WriteValue. Everything else goes through
        /// Convert.ChangeType under the de-DE culture Read has set, so "1,5" with VT_R8 gives 1.5.
        /// VT_EMPTY, which WriteElement writes for a null value, returns null.
        /// </summary>
        object ReadValue(string text, VarEnum varType)
        {
            // special case for doubles
            if (varType == VarEnum.VT_R8)
            {
                if (text == "INF")
                    return Double.PositiveInfinity;
                if (text == "-INF")
                    return Double.NegativeInfinity;
                if (text == "NaN")
                    return Double.NaN;
            }
            else if (varType == VarEnum.VT_EMPTY)
            {
                return null;
            }
            else if (varType == VarEnum.VT_NULL)
            {
                // Convert.ChangeType can't produce DBNull, which WriteValue writes as VT_NULL.
                return DBNull.Value;
            }

            return Convert.ChangeType(text, this.From(varType));
        }

        delegate void Save(XmlDocument doc);

        /// <summary>
        /// Starts the document with an xml version processing instruction, appends each top-level
        /// node in list order, and only then hands the finished document to save. The culture is
        /// restored in finally.
        /// </summary>
        void Write(Save save)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.PreserveWhitespace = false;

                XmlProcessingInstruction xmlpi = doc.CreateProcessingInstruction("xml", "version='1.0'");
                doc.AppendChild(xmlpi);
                foreach (ICoreSerializeNode node in this.nodes)
                {
                    this.WriteNode(doc, doc, node);
                }

                save(doc);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        /// <summary>
        /// Each item becomes an Item child, and nested arrays recurse. The array element's own Type
        /// is the bare VT_ARRAY code 8192 with no element type, so ReadArray relies on each Item's
        /// Type. Items must be non-null, because GetType is called on each one.
        /// </summary>
        private void WriteArray(XmlDocument doc, XmlElement xmlelement, object value)
        {
            IEnumerable objectlist = (IEnumerable)value;
            foreach (object item in objectlist)
            {
                XmlElement subnode = doc.CreateElement("Item");
                xmlelement.AppendChild(subnode);
                if (item.GetType().IsArray)
                {
                    this.WriteArray(doc, subnode, item);
                }
                else
                {
                    this.WriteValue(doc, subnode, item);
                }
            }

            // write the type specifier
            XmlAttribute xmlattribute = doc.CreateAttribute("Type");
            xmlattribute.Value = ((int)VarEnum.VT_ARRAY).ToString();
            xmlelement.Attributes.Append(xmlattribute);
        }

        /// <summary>
        /// A null value is written as an empty string, so it reads back as "" rather than null.
        /// </summary>
        void WriteAttribute(XmlDocument doc, XmlElement parent, ICoreSerializeAttribute attribute)
        {
            XmlAttribute xmlattribute = doc.CreateAttribute(attribute.Name);
            if (attribute.Value != null)
                xmlattribute.Value = attribute.Value.ToString();
            else
                xmlattribute.Value = string.Empty;
            parent.Attributes.Append(xmlattribute);
        }

        /// <summary>
        /// User attributes are written first, then the Type from WriteValue or WriteArray. A null
        /// Value gets Type VT_EMPTY (0) and no text, which ReadValue turns back into null.
        /// </summary>
        void WriteElement(XmlDocument doc, XmlNode parent, ICoreSerializeElement element)
        {
            XmlElement xmlelement = doc.CreateElement(element.Name);
            parent.AppendChild(xmlelement);

            foreach (ICoreSerializeAttribute attrib in element.Attributes)
            {
                this.WriteAttribute(doc, xmlelement, attrib);
            }

            if (element.Value != null)
            {
                if (element.Value.GetType().IsArray)
                {
                    this.WriteArray(doc, xmlelement, element.Value);
                }
                else
                {
                    this.WriteValue(doc, xmlelement, element.Value);
                }
            }
            else
            {
                XmlAttribute xmlattribute = doc.CreateAttribute("Type");
                xmlattribute.Value = ((int)VarEnum.VT_EMPTY).ToString();
                xmlelement.Attributes.Append(xmlattribute);
            }
        }

        /// <summary>
        /// ClassID and Version come first, then user attributes. Elements are child tags carrying
        /// Type, and sub-nodes are child tags without it, which is the difference ReadNode relies
        /// on to tell them apart.
        /// </summary>
        void WriteNode(XmlDocument doc, XmlNode parent, ICoreSerializeNode node)
        {
            XmlElement xmlelement = doc.CreateElement(node.Name);
            parent.AppendChild(xmlelement);

            // write the class id and the version
            {
                XmlAttribute xmlattribute = doc.CreateAttribute("ClassID");
                xmlattribute.Value = node.ClassID;
                xmlelement.Attributes.Append(xmlattribute);
            }
            {
                XmlAttribute xmlattribute = doc.CreateAttribute("Version");
                xmlattribute.Value = node.Version.ToString();
                xmlelement.Attributes.Append(xmlattribute);
            }

            // write the attributes
            foreach (ICoreSerializeAttribute attrib in node.Attributes)
            {
                this.WriteAttribute(doc, xmlelement, attrib);
            }

            // write the elements
            foreach (ICoreSerializeElement element in node.Elements)
            {
                this.WriteElement(doc, xmlelement, element);
            }

            // write the sub nodes
            foreach (ICoreSerializeNode subnode in node.Nodes)
            {
                this.WriteNode(doc, xmlelement, subnode);
            }
        }

        /// <summary>
        /// Text comes from ToString under the de-DE culture set by Write. For example, 42 gives
        /// "42" with Type 3 (VT_I4), and 1.5 gives "1,5" with Type 5 (VT_R8). Double infinities and
        /// NaN get fixed spellings that ReadValue recognizes.
        /// </summary>
        void WriteValue(XmlDocument doc, XmlElement xmlelement, object value)
        {
            String str = value.ToString();
            TypeCode tc = Type.GetTypeCode(value.GetType());
            if (tc == TypeCode.Double)
            {
                Double d = (Double)value;
                if (Double.IsPositiveInfinity(d))
                {
                    str = "INF";
                }
                else if (Double.IsNegativeInfinity(d))
                {
                    str = "-INF";
                }
                else if (Double.IsNaN(d))
                {
                    str = "NaN";
                }
            }
            xmlelement.InnerText = str;

            // write the type specifier
            XmlAttribute xmlattribute = doc.CreateAttribute("Type");
            xmlattribute.Value = ((int)From(tc)).ToString();
            xmlelement.Attributes.Append(xmlattribute);
        }
        /// <summary>
        /// Loads from a path and wraps any load failure in a MessageException submitted through
        /// SerializeMessageHandler.
        /// </summary>
        class LoadFile
        {
            private string filename;

            public LoadFile(string filename)
            {
                this.filename = filename;
            }

            public void load(XmlDocument doc)
            {
                try
                {
                    doc.Load(this.filename);
                }
                catch (Exception ex)
                {
                    throw new MessageException(SerializeMessageHandler.Submit(new CannotReadData(this.filename, ex.Message)));
                }
            }
        }

        /// <summary>
        /// Parses in-memory XML text with no wrapping, so XmlException reaches the caller as-is.
        /// </summary>
        class LoadXML
        {
            private string streamdata;

            public LoadXML(string data)
            {
                this.streamdata = data;
            }

            public void load(XmlDocument doc)
            {
                doc.LoadXml(this.streamdata);
            }
        }

        /// <summary>
        /// Saves to the path given to Open and wraps any save failure in a MessageException through
        /// SerializeMessageHandler.
        /// </summary>
        class SaveFile
        {
            private string filename;

            public SaveFile(string filename)
            {
                this.filename = filename;
            }

            public void save(XmlDocument doc)
            {
                try
                {
                    doc.Save(this.filename);
                }
                catch (Exception ex)
                {
                    throw new MessageException(SerializeMessageHandler.Submit(new CannotReadData(this.filename, ex.Message)));
                }
            }
        }

        /// <summary>
        /// Captures the document's OuterXml in streamdata; CreateStream returns it after Write has
        /// called save.
        /// </summary>
        class SaveXML
        {
            public String streamdata;

            public void save(XmlDocument doc)
            {
                this.streamdata = doc.OuterXml;
            }
        }
    }
}
