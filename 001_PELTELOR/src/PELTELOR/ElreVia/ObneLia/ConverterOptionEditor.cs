using System;
using System.Windows.Forms;
using System.Drawing;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Engine;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OEMCustomization;

namespace PELTELOR.ElreVia.ObneLia
{
	[TypeGuid("{F9E00FF1-BFB5-45a1-BB44-C443FC4C25D8}")]
	public class ConverterOptionEditor : IOptionEditor
	{
		#region IOptionEditor Members

		/// <summary>
		/// The page belongs to the user options root.
		/// </summary>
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
			get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.ObneLia.Resources.Converter.ico"); }
		}

		public Icon LargeIcon
		{
			// The same icon is returned for both sizes.
			get { return SmallIcon; }
		}

		public Control CreateControl()
		{
			return new ConverterOptionControl();
		}

		/// <summary>
		/// Always reports success; the control's values are not read here.
		/// </summary>
		public bool Save(Control control, ref string stMessage, ref Control failedControl)
		{
			return true;
		}

		#endregion
	}
}
