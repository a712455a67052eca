// Stand-in of the host IDE's archive: one small reflection serializer for the [DefaultSerialization]
// fields of objects, used by the XML archive reader, the structured views' copy and paste and the
// option file; and the plain stand-in of the 2.3 legacy reader, which takes a 2.3 file to hold the
// project as XML archive text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using _3S.ElreVia.Core.Components;

namespace _3S.ElreVia.Core.Objects
{
	/// <summary>
	/// Writes and reads values as XML elements: Null, String, Int32, Int64, Boolean, Double, Guid, Enum,
	/// Bytes (base 64), Hashtable (Entry: key, value), List (Type, items) and Object (Type, one Field
	/// per [DefaultSerialization] field). Types are named by their type GUID where they have one.
	/// An archive is an "Archive" element of "Object" elements with Name and Guid, whose nested
	/// "Object" elements are their sub-objects.
	/// </summary>
	public static class ArchiveSerializer
	{
		private static readonly Type[] s_primitives = { typeof(string), typeof(int), typeof(long), typeof(bool), typeof(double), typeof(Guid) };

		public static string TypeName(Type t)
		{
			TypeGuidAttribute attr = TypeGuidAttribute.FromType(t);
			return attr != null ? attr.Guid.ToString("B") : t.FullName;
		}

		public static Type ResolveType(string stName)
		{
			Type t = stName.StartsWith("{") ? ComponentModel.ComponentModel.Singleton.GetTypeByGuid(new Guid(stName))
				: AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(stName)).FirstOrDefault(x => x != null);
			if (t == null)
				throw new XmlException("Unknown type " + stName);
			return t;
		}

		private static IEnumerable<FieldInfo> SerializedFields(Type t)
		{
			for (; t != null; t = t.BaseType)
				foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Attribute.IsDefined(fi, typeof(DefaultSerializationAttribute)))
						yield return fi;
		}

		private static string FieldName(FieldInfo fi)
		{
			return ((DefaultSerializationAttribute)Attribute.GetCustomAttribute(fi, typeof(DefaultSerializationAttribute))).Name;
		}

		public static void WriteValue(XmlWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteElementString("Null", "");
			}
			else if (s_primitives.Contains(value.GetType()))
			{
				writer.WriteElementString(value.GetType().Name, value is bool ? value.ToString().ToLowerInvariant() : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (value is Enum)
			{
				writer.WriteStartElement("Enum");
				writer.WriteAttributeString("Type", value.GetType().FullName);
				writer.WriteString(value.ToString());
				writer.WriteEndElement();
			}
			else if (value is byte[])
			{
				writer.WriteElementString("Bytes", Convert.ToBase64String((byte[])value));
			}
			else if (value is Hashtable)
			{
				writer.WriteStartElement("Hashtable");
				foreach (DictionaryEntry entry in (Hashtable)value)
				{
					writer.WriteStartElement("Entry");
					WriteValue(writer, entry.Key);
					WriteValue(writer, entry.Value);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			else if (value is IList)
			{
				writer.WriteStartElement("List");
				writer.WriteAttributeString("Type", value is Array ? TypeName(value.GetType().GetElementType()) + "[]" : TypeName(value.GetType()));
				foreach (object item in (IList)value)
					WriteValue(writer, item);
				writer.WriteEndElement();
			}
			else
			{
				writer.WriteStartElement("Object");
				writer.WriteAttributeString("Type", TypeName(value.GetType()));
				WriteFields(writer, value);
				writer.WriteEndElement();
			}
		}

		private static void WriteFields(XmlWriter writer, object value)
		{
			foreach (FieldInfo fi in SerializedFields(value.GetType()))
			{
				writer.WriteStartElement("Field");
				writer.WriteAttributeString("Name", FieldName(fi));
				WriteValue(writer, fi.GetValue(value));
				writer.WriteEndElement();
			}
		}

		public static object ReadValue(XmlElement el)
		{
			switch (el.Name)
			{
				case "Null":
					return null;
				case "Bytes":
					return Convert.FromBase64String(el.InnerText);
				case "Enum":
					return Enum.Parse(ResolveType(el.GetAttribute("Type")), el.InnerText);
				case "Guid":
					return new Guid(el.InnerText);
				case "Hashtable":
					Hashtable ht = new Hashtable();
					foreach (XmlElement entry in Elements(el))
					{
						XmlElement[] pair = Elements(entry).ToArray();
						ht[ReadValue(pair[0])] = ReadValue(pair[1]);
					}
					return ht;
				case "List":
					string stType = el.GetAttribute("Type");
					List<object> items = Elements(el).Select(ReadValue).ToList();
					if (stType.EndsWith("[]"))
					{
						Array array = Array.CreateInstance(ResolveType(stType.Substring(0, stType.Length - 2)), items.Count);
						for (int i = 0; i < items.Count; i++)
							array.SetValue(items[i], i);
						return array;
					}
					IList list = (IList)Activator.CreateInstance(ResolveType(stType));
					items.ForEach(item => list.Add(item));
					return list;
				case "Object":
					object o = Activator.CreateInstance(ResolveType(el.GetAttribute("Type")), true);
					ReadFields(el, o);
					return o;
				default:
					Type t = s_primitives.FirstOrDefault(p => p.Name == el.Name);
					if (t == null)
						throw new XmlException("Unknown value element " + el.Name);
					return Convert.ChangeType(el.InnerText, t, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		private static void ReadFields(XmlElement el, object o)
		{
			foreach (XmlElement field in Elements(el).Where(e => e.Name == "Field"))
			{
				FieldInfo fi = SerializedFields(o.GetType()).FirstOrDefault(f => FieldName(f) == field.GetAttribute("Name"));
				if (fi != null)
					fi.SetValue(o, ReadValue(Elements(field).First()));
			}
		}

		private static IEnumerable<XmlElement> Elements(XmlElement el)
		{
			return el.ChildNodes.OfType<XmlElement>();
		}

		/// <summary>
		/// Writes an object of a project with its name, GUID and all its sub-objects.
		/// </summary>
		public static void WriteProjectObject(XmlWriter writer, IObjectManager objectMgr, int nProjectHandle, Guid objectGuid)
		{
			IMetaObject mo = objectMgr.GetObjectToRead(nProjectHandle, objectGuid);
			writer.WriteStartElement("Object");
			writer.WriteAttributeString("Type", TypeName(mo.Object.GetType()));
			writer.WriteAttributeString("Name", mo.Name);
			writer.WriteAttributeString("Guid", mo.ObjectGuid.ToString("B"));
			WriteFields(writer, mo.Object);
			foreach (Guid sub in objectMgr.GetMetaObjectStub(nProjectHandle, objectGuid).SubObjectGuids)
				WriteProjectObject(writer, objectMgr, nProjectHandle, sub);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Adds the archive's objects below the parent. With bNewGuids each object gets a new GUID,
		/// as pasting does. Returns the GUIDs of the top objects.
		/// </summary>
		public static List<Guid> ReadProjectObjects(XmlElement archive, IObjectManager objectMgr, int nProjectHandle, Guid parentGuid, bool bNewGuids)
		{
			List<Guid> added = new List<Guid>();
			foreach (XmlElement el in Elements(archive).Where(e => e.Name == "Object"))
			{
				IObject obj = (IObject)Activator.CreateInstance(ResolveType(el.GetAttribute("Type")), true);
				ReadFields(el, obj);
				Guid guid = (bNewGuids || !el.HasAttribute("Guid")) ? Guid.NewGuid() : new Guid(el.GetAttribute("Guid"));
				objectMgr.AddObject(nProjectHandle, parentGuid, guid, obj, el.GetAttribute("Name"), -1);
				ReadProjectObjects(el, objectMgr, nProjectHandle, guid, bNewGuids);
				added.Add(guid);
			}
			return added;
		}
	}

	/// <summary>
	/// The host's XML archive reader, created by its type GUID.
	/// </summary>
	[TypeGuid("{0062BBB3-1CC2-4e64-B515-CAB76C9F7EBB}")]
	public class XmlArchiveReader : IXmlArchiveReader
	{
		public void ReadIntoProject(byte[] data, int nProjectHandle)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(new MemoryStream(data));
			ArchiveSerializer.ReadProjectObjects(doc.DocumentElement, ComponentManager.Singleton.GetSystemInstance<IObjectManager8>(), nProjectHandle, Guid.Empty, false);
		}
	}

	/// <summary>
	/// Plain stand-in of the 2.3 legacy reader: the file holds the project as XML archive text.
	/// Library paths ("AbsolutePath" fields) are made absolute against the file's folder, as the
	/// 2.3 reader resolves them against its library folders.
	/// </summary>
	public class LegacyReader : ILegacyReader
	{
		public string ReadProjectAsXml(string stFileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(stFileName);
			foreach (XmlElement el in doc.SelectNodes("//Field[@Name='AbsolutePath']/String"))
				el.InnerText = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(stFileName)), el.InnerText));
			return doc.OuterXml;
		}
	}
}
