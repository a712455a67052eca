// Stand-in of the host IDE's engine: resource manager, message service and storage, OEM
// customization, the frame form, and the option storage (user and custom options kept in a file
// between runs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.OEMCustomization;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Options;

namespace _3S.ElreVia.Core
{
	public interface IResourceManager
	{
		string GetString(Type type, string stKey);
		Icon GetIcon(Type type, string stName);
	}

	public interface IEngine
	{
		IResourceManager ResourceManager { get; }
	}

	public interface IEngine3 : IEngine
	{
		IMessageService MessageService { get; }
		IOEMCustomization OEMCustomization { get; }
	}

	/// <summary>
	/// Owner window for the host's dialogs.
	/// </summary>
	public interface IWinFormWrapper : IWin32Window
	{
	}

	public interface IWinFormWrapperProxy
	{
		IWinFormWrapper FrameForm { get; }
	}

	public class CancelledByUserException : Exception
	{
		public CancelledByUserException() : base("Cancelled by the user.")
		{
		}
	}
}

namespace _3S.ElreVia.Core.Engine
{
	public class Engine : IEngine3
	{
		private ResourceManagerImpl _resourceManager = new ResourceManagerImpl();

		public IResourceManager ResourceManager
		{
			get { return _resourceManager; }
		}

		public IMessageService MessageService
		{
			get { return ComponentManager.Singleton.GetSystemInstance<IMessageServiceWithKeys>(); }
		}

		public IOEMCustomization OEMCustomization
		{
			get { return OEMCustomizationImpl.Singleton; }
		}

		private class ResourceManagerImpl : IResourceManager
		{
			public string GetString(Type type, string stKey)
			{
				return new System.Resources.ResourceManager(type).GetString(stKey);
			}

			public Icon GetIcon(Type type, string stName)
			{
				using (Stream stream = type.Assembly.GetManifestResourceStream(stName))
				{
					return stream == null ? null : new Icon(stream);
				}
			}
		}
	}

}

namespace _3S.ElreVia.Core.Forms
{
	/// <summary>
	/// The frame form: no main window is shown, so dialogs have no owner.
	/// </summary>
	public class FrameFormProxy : IWinFormWrapperProxy
	{
		public IWinFormWrapper FrameForm
		{
			get { return null; }
		}
	}
}

namespace _3S.ElreVia.Core.OEMCustomization
{
	public interface IOEMCustomization
	{
		bool HasValue(string stSection, string stKey);
		object GetValue(string stSection, string stKey);
	}

	/// <summary>
	/// OEM presets by section and key; none is installed. SetValue with null removes a preset.
	/// </summary>
	public class OEMCustomizationImpl : IOEMCustomization
	{
		public static readonly OEMCustomizationImpl Singleton = new OEMCustomizationImpl();

		private Dictionary<string, object> _htValues = new Dictionary<string, object>();

		public bool HasValue(string stSection, string stKey)
		{
			return _htValues.ContainsKey(stSection + "\\" + stKey);
		}

		public object GetValue(string stSection, string stKey)
		{
			object value;
			return _htValues.TryGetValue(stSection + "\\" + stKey, out value) ? value : null;
		}

		public void SetValue(string stSection, string stKey, object value)
		{
			if (value == null)
				_htValues.Remove(stSection + "\\" + stKey);
			else
				_htValues[stSection + "\\" + stKey] = value;
		}
	}
}

namespace _3S.ElreVia.Core.Messages
{
	public enum Severity
	{
		Information,
		Warning,
		Error
	}

	public enum PromptChoice
	{
		OK,
		OKCancel,
		YesNo,
		YesNoCancel
	}

	public enum PromptResult
	{
		OK,
		Cancel,
		Yes,
		No
	}

	public interface IMessageCategory
	{
		Icon Icon { get; }
		string Text { get; }
	}

	public interface IMessage
	{
		long Position { get; }
		Severity Severity { get; }
		Guid ObjectGuid { get; }
		short PositionOffset { get; }
		short Length { get; }
		string Text { get; }
		int ProjectHandle { get; }
	}

	public interface IMessageStorage
	{
		void AddMessage(IMessageCategory category, IMessage message);
		IMessage[] GetMessages(Type categoryType);
	}

	public interface IMessageService
	{
		void Error(string stMessage);
	}

	public interface IMessageServiceWithKeys : IMessageService
	{
		PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stKey);
	}

	/// <summary>
	/// Keeps every message that is added, per category type.
	/// </summary>
	public class MessageStorage : IMessageStorage
	{
		private List<KeyValuePair<IMessageCategory, IMessage>> _messages = new List<KeyValuePair<IMessageCategory, IMessage>>();

		public void AddMessage(IMessageCategory category, IMessage message)
		{
			_messages.Add(new KeyValuePair<IMessageCategory, IMessage>(category, message));
		}

		public IMessage[] GetMessages(Type categoryType)
		{
			return _messages.FindAll(kvp => categoryType.IsInstanceOfType(kvp.Key)).ConvertAll(kvp => kvp.Value).ToArray();
		}

		public void Clear()
		{
			_messages.Clear();
		}
	}

	/// <summary>
	/// Shows errors and prompts in a message box. PromptAnswer, when set, is given instead of
	/// asking; Prompts records what was asked.
	/// </summary>
	public class MessageService : IMessageServiceWithKeys
	{
		public PromptResult? PromptAnswer { get; set; }

		public List<string> Prompts = new List<string>();

		public void Error(string stMessage)
		{
			MessageBox.Show(stMessage, "ElreVia", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stKey)
		{
			Prompts.Add(stKey);
			if (PromptAnswer.HasValue)
				return PromptAnswer.Value;
			MessageBoxButtons buttons = (MessageBoxButtons)Enum.Parse(typeof(MessageBoxButtons), choice.ToString());
			DialogResult result = MessageBox.Show(stMessage, "ElreVia", buttons, MessageBoxIcon.Question);
			return (PromptResult)Enum.Parse(typeof(PromptResult), result.ToString());
		}
	}
}

namespace _3S.ElreVia.Core.Options
{
	public enum OptionRoot
	{
		User,
		Custom,
		Project,
		ProjectOptions
	}

	public interface IOptionEditor
	{
		OptionRoot OptionRoot { get; }
		string Name { get; }
		string Description { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		Control CreateControl();
		bool Save(Control control, ref string stMessage, ref Control failedControl);
	}

	public interface IOptionKey
	{
		bool HasValue(string stName, Type type);
		object this[string stName] { get; set; }
		IOptionKey CreateSubKey(string stName);
	}

	public interface IOptionStorage
	{
		IOptionKey GetRootKey(OptionRoot root);
		void Save(OptionRoot root, Stream stream);
	}

	/// <summary>
	/// A key tree per root. The project options are the project root itself. User and custom
	/// options are written to the options file at every change and read from it at start.
	/// </summary>
	public class OptionStorage : IOptionStorage
	{
		public static string FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElreVia", "options.xml");

		private Dictionary<OptionRoot, OptionKey> _roots = new Dictionary<OptionRoot, OptionKey>();

		public OptionStorage()
		{
			_roots[OptionRoot.User] = new OptionKey(this, true);
			_roots[OptionRoot.Custom] = new OptionKey(this, true);
			_roots[OptionRoot.Project] = _roots[OptionRoot.ProjectOptions] = new OptionKey(this, false);
			if (File.Exists(FileName))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(FileName);
				foreach (XmlElement el in doc.DocumentElement.ChildNodes)
					_roots[(OptionRoot)Enum.Parse(typeof(OptionRoot), el.Name)].Read(el);
			}
		}

		public IOptionKey GetRootKey(OptionRoot root)
		{
			return _roots[root];
		}

		public void Save(OptionRoot root, Stream stream)
		{
			XmlWriter writer = XmlWriter.Create(stream);
			writer.WriteStartElement(root.ToString());
			_roots[root].Write(writer);
			writer.WriteEndElement();
			writer.Flush();
		}

		internal void SaveFile()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FileName));
			using (XmlWriter writer = XmlWriter.Create(FileName, new XmlWriterSettings { Indent = true }))
			{
				writer.WriteStartElement("Options");
				foreach (OptionRoot root in new OptionRoot[] { OptionRoot.User, OptionRoot.Custom })
				{
					writer.WriteStartElement(root.ToString());
					_roots[root].Write(writer);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		private class OptionKey : IOptionKey
		{
			private OptionStorage _storage;
			private bool _bPersistent;
			private Dictionary<string, object> _htValues = new Dictionary<string, object>();
			private Dictionary<string, OptionKey> _htSubKeys = new Dictionary<string, OptionKey>();

			public OptionKey(OptionStorage storage, bool bPersistent)
			{
				_storage = storage;
				_bPersistent = bPersistent;
			}

			public bool HasValue(string stName, Type type)
			{
				object value;
				return _htValues.TryGetValue(stName, out value) && type.IsInstanceOfType(value);
			}

			public object this[string stName]
			{
				get
				{
					object value;
					return _htValues.TryGetValue(stName, out value) ? value : null;
				}
				set
				{
					_htValues[stName] = value;
					if (_bPersistent)
						_storage.SaveFile();
				}
			}

			public IOptionKey CreateSubKey(string stName)
			{
				OptionKey key;
				if (!_htSubKeys.TryGetValue(stName, out key))
					_htSubKeys[stName] = key = new OptionKey(_storage, _bPersistent);
				return key;
			}

			internal void Write(XmlWriter writer)
			{
				foreach (KeyValuePair<string, object> kvp in _htValues)
				{
					writer.WriteStartElement("Value");
					writer.WriteAttributeString("Name", kvp.Key);
					ArchiveSerializer.WriteValue(writer, kvp.Value);
					writer.WriteEndElement();
				}
				foreach (KeyValuePair<string, OptionKey> kvp in _htSubKeys)
				{
					writer.WriteStartElement("Key");
					writer.WriteAttributeString("Name", kvp.Key);
					kvp.Value.Write(writer);
					writer.WriteEndElement();
				}
			}

			internal void Read(XmlElement el)
			{
				foreach (XmlElement child in el.ChildNodes)
				{
					string stName = child.GetAttribute("Name");
					if (child.Name == "Value")
						_htValues[stName] = ArchiveSerializer.ReadValue((XmlElement)child.FirstChild);
					else
						((OptionKey)CreateSubKey(stName)).Read(child);
				}
			}
		}
	}
}
