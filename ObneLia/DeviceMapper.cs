/*
 * Finds the replacement device for a legacy device by its Id and Version. A remembered answer in
 * the OptionsHelper.DeviceMapping table is reused while it is empty or still resolves in the
 * device repository. Otherwise a SourceDeviceDescription is built, enriched from registry subkeys
 * under KEY_TARGETS in the local machine hive, and shown in a converter dialog. The user's choice
 * can be stored back into the same table.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Views;
using Microsoft.Win32;

namespace _3S.ElreVia.ObneLia
{
	public abstract class DeviceMapper
	{
		public static readonly string KEY_TARGETS = @"Software\AutomationAlliance\Targets";

		public static TargetDeviceDescription GetTargetDevice(LegacyDevice legacydevice)
		{
			SourceDeviceDescription source = new SourceDeviceDescription();
			source.Id = legacydevice.Id;
			source.Version = legacydevice.Version;

			Hashtable ht = OptionsHelper.DeviceMapping;
			// The lookup key carries only Id and Version, so a match depends on how
			// SourceDeviceDescription compares such a partial description.
			if (ht.ContainsKey(source) == true)
			{
				TargetDeviceDescription t = ht[source] as TargetDeviceDescription;
				// A null or empty stored target is returned at once, so a remembered "no target"
				// answer skips the dialog.
				if (t == null || t.IsEmpty == true)
				{
					return t;
				}

				IDeviceIdentification deviceIdentification = APEnvironment.DeviceRepository.CreateDeviceIdentification(t.TypeId, t.DeviceId, t.Version);
				// A remembered target is used only while the repository still finds it; an
				// uninstalled target falls through to the dialog.
				if (APEnvironment.DeviceRepository.GetDevice(deviceIdentification) != null)
				{
					return t;
				}
			}

			{
				source = GetSourceDevice(legacydevice);

				DeviceConverterDialog dlg = new DeviceConverterDialog();
				dlg.Initialize(source);

				if (dlg.ShowDialog(APEnvironment.FrameForm) != DialogResult.OK)
				{
					// Cancelling throws instead of returning null, and nothing is remembered.
					throw new CancelledByUserException();
				}

				if (dlg.Remember == true)
				{
					if (dlg.Target == null)
					{
						// A null choice is stored as an empty description, so the next lookup hits
						// the IsEmpty branch and returns without asking.
						ht[source] = new TargetDeviceDescription();
					}
					else
					{
						ht[source] = dlg.Target;
					}


					OptionsHelper.DeviceMapping = ht;
				}

				return dlg.Target;
			}
		}

		/// <summary>
		/// Returns the first registry subkey whose parsed description equals one built from Id and
		/// Version. If none matches, or the root key is missing, it returns a description with only
		/// those two fields. A failure on one subkey is swallowed so the scan goes on.
		/// </summary>
		private static SourceDeviceDescription GetSourceDevice(LegacyDevice legacy)
		{
			SourceDeviceDescription back = new SourceDeviceDescription();

			SourceDeviceDescription source = new SourceDeviceDescription();
			source.Id = legacy.Id;
			source.Version = legacy.Version;

			using RegistryKey rootkey = Registry.LocalMachine.OpenSubKey(KEY_TARGETS);
			if (rootkey != null)
			{
				string[] skeys = rootkey.GetSubKeyNames();
				foreach (string skey in skeys)
				{
					try
					{
						using RegistryKey key = rootkey.OpenSubKey(skey);
						SourceDeviceDescription candidate = GetSourceDevice(key);
						if (candidate != null && candidate.Equals(source) == true)
						{
							return candidate;
						}
					}
					catch
					{ }
				}
			}

			back.Id = legacy.Id;
			back.Version = legacy.Version;

			return back;
		}

		/// <summary>
		/// Returns null when the key is null, Name is missing or blank, or Id is missing. A wrongly
		/// typed value, such as Id stored as a string, makes a cast throw, which is caught and also
		/// gives null. Version is trimmed; Vendor is not.
		/// </summary>
		public static SourceDeviceDescription GetSourceDevice(RegistryKey key)
		{
			SourceDeviceDescription back = null;

			try
			{
				if (key != null)
				{
					string name;
					string vers = null;
					string vendor = null;
					int id;

					object obj = key.GetValue("Name"); // Name
					if (obj != null)
					{
						name = (string)obj;
						if (name.Trim().Length > 0)
						{
							obj = key.GetValue("Id"); // Id
							if (obj != null)
							{
								id = (int)obj;

								obj = key.GetValue("Version"); // Version
								if (obj != null)
								{
									vers = ((string)obj).Trim();
								}

								obj = key.GetValue("Vendor"); // Vendor
								if (obj != null)
								{
									vendor = (string)obj;
								}

								back = new SourceDeviceDescription();
								back.Name = name;
								back.Id = id;
								back.Vendor = vendor;
								back.Version = vers;
							}
						}
					}
				}
			}
			catch
			{ back = null; }

			return back;
		}
	}
}
