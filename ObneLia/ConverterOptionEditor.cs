/*
 * Registers a user-level entry in the options dialog with a localized name, a description and an
 * icon. The entry shows a new ConverterOptionControl, and Save reports success without reading
 * anything from that control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Options;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.OEMCustomization;

namespace _3S.ElreVia.ObneLia
{
	[TypeGuid("{F9E00FF1-BFB5-45a1-BB44-C443FC4C25D8}")]
	public class ConverterOptionEditor : IOptionEditor
	{
		#region IOptionEditor Members

		public OptionRoot OptionRoot
		{
			get { return OptionRoot.User; }
		}

		public string Name
		{
			get { return Strings.ConverterOptionEditor_Name; }
		}

		public string Description
		{
			get { return Strings.ConverterOptionEditor_Description; }
		}

		public Icon SmallIcon
		{
			// The icon is fetched from the engine's resource manager on every access, keyed by
			// this type and the resource name. LargeIcon returns the same icon.
			get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "_3S.ElreVia.ObneLia.Resources.Converter.ico"); }
		}

		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}

		public Control CreateControl()
		{
			return new ConverterOptionControl();
		}

		public bool Save(Control control, ref string stMessage, ref Control failedControl)
		{
			return true;
		}

		#endregion
	}
}
