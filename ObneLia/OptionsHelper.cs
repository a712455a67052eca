/*
 * Reads and writes the converter's settings. Device mapping and visualization conversion modes are
 * stored under a fixed subkey of the custom option root. The Unicode-strings flag is stored under
 * a separate subkey of the project options root. An OEM customization value, when present,
 * replaces the stored device mapping. A helper returns a project's workspace settings object for
 * editing and first adds that object if it is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _3S.ElreVia.Core.DeviceRepository;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Options;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.OEMCustomization;

namespace _3S.ElreVia.ObneLia
{
	abstract class OptionsHelper
	{
		#region fields & Properties

		static readonly string DEVICE_MAPPING = "DeviceMapping";

		static readonly string VISU_SETTINGS_CONVERSION_TARGETVISU = "TargetvisuSettingConversion";
		static readonly string VISU_SETTINGS_CONVERSION_WEBVISU = "WebvisuSettingConversion";
		static readonly string UNICODE_STRINGS = "UnicodeStrings";
		public static readonly string SUB_KEY = "{B1B4B740-ADCD-4acd-87FE-6ABA965F2FF7}";
		public static readonly string VISU_SUB_KEY = "{246001F4-279D-43AC-B241-948EB31120E1}";
		public static readonly Guid GUID_WORKSPACEOBJECT = new Guid("{6470A90F-B7CB-43ac-9AE5-94B2338B4573}");
		#endregion

		public static Hashtable DeviceMapping
		{
			get
			{
				// The OEM value takes precedence over the stored option, so a value assigned
				// through the setter is ignored while the OEM value exists. If the OEM value is
				// not a string dictionary, an empty table is returned.
				if (APEnvironment.Engine.OEMCustomization.HasValue("ObneLia", "DeviceMapping"))
				{
					// Fetch the hashtables from OEMCusomization, otherwise the entries in Tools->Options are used (default)
					var customOEM = APEnvironment.Engine.OEMCustomization.GetValue("ObneLia", "DeviceMapping") as IDictionary<string, string>;
					var oemFormatDeviceMapping = new Hashtable();
					if (customOEM != null)
					{
						// Transform the strings to objects.  
						foreach (var entry in customOEM)
						{
							var keyDesc = CreateSourceDeviceDescription(entry.Key);
							var valueDesc = CreateTargetDeviceDescription(entry.Value);

							// Entries with an unparsable key are dropped. A key that parses is
							// kept even when its value failed to parse, and it then maps to null.
							if (keyDesc != null)
							{
								oemFormatDeviceMapping[keyDesc] = valueDesc;
							}
						}
					}
					return oemFormatDeviceMapping;
				}
				else if (OptionKey.HasValue(DEVICE_MAPPING, typeof(Hashtable)))
				{
					return (Hashtable) OptionKey[DEVICE_MAPPING];
				}
				else
				{
					return new Hashtable();
				}
			}
			set
			{
				OptionKey[DEVICE_MAPPING] = value;
			}
		}

		private static SourceDeviceDescription CreateSourceDeviceDescription (string st)
		{
			// The split is limited to two parts, so "12, 3.5.0" gives Id 12 and Version "3.5.0". A
			// string without a comma, or with a non-integer first part, gives null.
			string[] segments = st.Split(new[]{','}, 2);
			int id;
			if (segments.Length == 2 &&
				int.TryParse(segments[0].Trim(), out id))
			{
				return new SourceDeviceDescription { Id = id, Version = segments[1].Trim() };
			}
			else
			{
				return null;
			}

		}
		private static TargetDeviceDescription CreateTargetDeviceDescription(string st)
		{
			// The split is limited to three parts, so any further commas stay in Version: "4096,
			// 0001 0002, 1.2, x" gives TypeId 4096, DeviceId "0001 0002" and Version "1.2, x".
			string[] segments = st.Split(new[] { ',' }, 3);
			int id;
			if (segments.Length == 3 && int.TryParse(segments[0].Trim(), out id))
			{
				return new TargetDeviceDescription { TypeId = id, DeviceId = segments[1].Trim(), Version = segments[2].Trim() };
			}
			else
			{
				return null;
			}

		}
		public static VisuTargetsettingConversion WebvisuSettings
		{
			get
			{
				// The mode is stored as an int and cast back to the enum. If no int is stored, the
				// default mode is returned.
				if (OptionKey.HasValue(VISU_SETTINGS_CONVERSION_WEBVISU, typeof(int)))
				{
					return (VisuTargetsettingConversion)(int)OptionKey[VISU_SETTINGS_CONVERSION_WEBVISU];
				}
				else
				{
					return VisuTargetsettingConversion.TryToImitate23Behaviour;
				}
			}
			set
			{

				OptionKey[VISU_SETTINGS_CONVERSION_WEBVISU] = (int)value;
			}
		}

		public static IMetaObject GetOptionsObjectToModify(int nProjectHandle)
		{
			// The settings object is created on first use, so callers always get an object to
			// modify.
			if( !APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, GUID_WORKSPACEOBJECT) )
			{
				APEnvironment.ObjectMgr.AddObject(nProjectHandle, Guid.Empty, GUID_WORKSPACEOBJECT, APEnvironment.CreateWorkspaceObject(), "Project Settings", -1);
			}

			return APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, GUID_WORKSPACEOBJECT);
		}

		public static VisuTargetsettingConversion TargetvisuSettings
		{
			get
			{
				if (OptionKey.HasValue(VISU_SETTINGS_CONVERSION_TARGETVISU, typeof(int)))
				{
					return (VisuTargetsettingConversion)(int)OptionKey[VISU_SETTINGS_CONVERSION_TARGETVISU];
				}
				else
				{
					return VisuTargetsettingConversion.TryToImitate23Behaviour;
				}
			}
			set
			{

				OptionKey[VISU_SETTINGS_CONVERSION_TARGETVISU] = (int)value;
			}
		}

		public static bool UnicodeStrings
		{
			get
			{
				// An absent value, or one that is not a bool, reads as false.
				return VisuProjectOptions.HasValue(UNICODE_STRINGS, typeof(bool))
						&& (bool)VisuProjectOptions[UNICODE_STRINGS];
			}
			set
			{

				VisuProjectOptions[UNICODE_STRINGS] = value;
			}
		}
		static IOptionKey OptionKey
		{
			// The key is looked up again on every access, and CreateSubKey makes the subkey if it
			// is missing.
			get { return APEnvironment.OptionStorage.GetRootKey(OptionRoot.Custom).CreateSubKey(SUB_KEY); }
		}

		static IOptionKey VisuProjectOptions
		{
			get { return APEnvironment.OptionStorage.GetRootKey(OptionRoot.ProjectOptions).CreateSubKey(VISU_SUB_KEY); }
		}
	}
}
