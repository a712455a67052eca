// Stand-in of the host IDE's utility library, and of the attribute and online help namespaces the
// plug-in imports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.Utilities
{
	public class LStringBuilder
	{
		private StringBuilder _sb = new StringBuilder();

		public LStringBuilder Append(char ch)
		{
			_sb.Append(ch);
			return this;
		}

		public override string ToString()
		{
			return _sb.ToString();
		}
	}

	/// <summary>
	/// A memory stream; the host's keeps its data in chunks.
	/// </summary>
	public class ChunkedMemoryStream : MemoryStream
	{
	}

	public static class Fun
	{
		public static bool Exists<T>(IEnumerable<T> items, Predicate<T> predicate)
		{
			return items.Any(item => predicate(item));
		}
	}

	/// <summary>
	/// Hands out increasing ids and remembers which are used; its string form lists the used ids.
	/// </summary>
	public class DefaultUniqueIdGenerator : IUniqueIdGenerator
	{
		private HashSet<long> _used = new HashSet<long>();
		private long _nNext;

		public void Reset()
		{
			_used.Clear();
			_nNext = 0;
		}

		public long GetNext(bool bMarkAsUsed)
		{
			while (_used.Contains(_nNext))
				_nNext++;
			if (bMarkAsUsed)
				_used.Add(_nNext);
			return _nNext;
		}

		public void Use(long nId)
		{
			_used.Add(nId);
		}

		public bool IsUsed(long nId)
		{
			return _used.Contains(nId);
		}

		public void RestoreFromString(string st)
		{
			Reset();
			foreach (string stId in st.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				_used.Add(long.Parse(stId));
		}

		public string StoreToString()
		{
			return string.Join(",", _used.OrderBy(n => n));
		}
	}
}

namespace _3S.ElreVia.Core.Attributes
{
	/// <summary>
	/// Reads the type GUID of a type, or Guid.Empty.
	/// </summary>
	public static class AttributeHelper
	{
		public static Guid GetTypeGuid(Type t)
		{
			Components.TypeGuidAttribute attr = Components.TypeGuidAttribute.FromType(t);
			return attr == null ? Guid.Empty : attr.Guid;
		}
	}
}

namespace _3S.ElreVia.Core.OnlineHelp
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class AssociatedOnlineHelpTopicAttribute : Attribute
	{
		public AssociatedOnlineHelpTopicAttribute(string stTopic)
		{
			Topic = stTopic;
		}

		public string Topic { get; private set; }
	}
}
