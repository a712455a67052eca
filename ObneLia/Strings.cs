// Strongly typed access to the strings in Strings.resx, written by hand in the style of a designer class.
namespace _3S.ElreVia.ObneLia
{
    /// <summary>
    /// Gives typed, read-only access to the texts of the Strings resource. Each property passes its
    /// own key to one shared ResourceManager and returns what GetString finds for the culture held
    /// in Culture. No text is cached per property, so every read does a fresh lookup, and a change
    /// of Culture shows on the next read. A property returns null when its key is missing from
    /// every culture the manager falls back through, so each key must match its entry in the
    /// resource file exactly.
    /// </summary>
    internal class Strings
    {
        /// <summary>
        /// Set on the first read of ResourceManager and kept for the rest of the process; every
        /// text property goes through this one instance.
        /// </summary>
        private static System.Resources.ResourceManager s_resourceMan;

        /// <summary>
        /// The class has only static members, so an instance gives access to nothing.
        /// </summary>
        internal Strings()
        {
        }

        /// <summary>
        /// Creates the manager on first use only, so a process that never reads a text never loads
        /// these resources.
        /// </summary>
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (s_resourceMan == null)
                {
                    // The base name must equal the name of the embedded resource in this assembly,
                    // which is the namespace plus the file name. If it does not match, the first
                    // GetString call throws MissingManifestResourceException instead of returning
                    // null.
                    s_resourceMan = new System.Resources.ResourceManager("_3S.ElreVia.ObneLia.Strings", typeof(Strings).Assembly);
                }
                return s_resourceMan;
            }
        }

        /// <summary>
        /// Null is its initial value and makes every lookup use the current thread's UI culture. If
        /// it is set to de-DE, a lookup tries de-DE, then de, then the neutral resources in this
        /// assembly, and takes the first that holds the key.
        /// </summary>
        internal static System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// In this property and all the ones below, the property name and the key passed to
        /// GetString are the same string. Changing the key alone, or the resource entry alone,
        /// makes the getter return null.
        /// </summary>
        internal static string AlarmAction_Email
        {
            get { return ResourceManager.GetString("AlarmAction_Email", Culture); }
        }

        internal static string AlarmAction_Message
        {
            get { return ResourceManager.GetString("AlarmAction_Message", Culture); }
        }

        internal static string AlarmAction_Print
        {
            get { return ResourceManager.GetString("AlarmAction_Print", Culture); }
        }

        /// <summary>
        /// Culture is read anew on each call, so two reads of the same property can give different
        /// languages if Culture changes in between.
        /// </summary>
        internal static string AlarmTableColumnType_Deadband
        {
            get { return ResourceManager.GetString("AlarmTableColumnType_Deadband", Culture); }
        }

        internal static string AlarmTableColumnType_Expression
        {
            get { return ResourceManager.GetString("AlarmTableColumnType_Expression", Culture); }
        }

        internal static string AlarmTableColumnType_TargetValue
        {
            get { return ResourceManager.GetString("AlarmTableColumnType_TargetValue", Culture); }
        }

        internal static string AlarmTableColumnType_Type
        {
            get { return ResourceManager.GetString("AlarmTableColumnType_Type", Culture); }
        }

        internal static string AlarmTableRunWizardHint
        {
            get { return ResourceManager.GetString("AlarmTableRunWizardHint", Culture); }
        }

        internal static string AlarmTableVariableType_ConfirmAll
        {
            get { return ResourceManager.GetString("AlarmTableVariableType_ConfirmAll", Culture); }
        }

        internal static string AlarmTableVariableType_ConfirmSel
        {
            get { return ResourceManager.GetString("AlarmTableVariableType_ConfirmSel", Culture); }
        }

        internal static string AlarmTableVariableType_ResetAll
        {
            get { return ResourceManager.GetString("AlarmTableVariableType_ResetAll", Culture); }
        }

        internal static string AlarmTableVariableType_ResetSel
        {
            get { return ResourceManager.GetString("AlarmTableVariableType_ResetSel", Culture); }
        }

        internal static string AlarmTableVariableType_Start
        {
            get { return ResourceManager.GetString("AlarmTableVariableType_Start", Culture); }
        }

        internal static string AlarmTableVariableType_Stop
        {
            get { return ResourceManager.GetString("AlarmTableVariableType_Stop", Culture); }
        }

        internal static string ConverterOptionEditor_Description
        {
            get { return ResourceManager.GetString("ConverterOptionEditor_Description", Culture); }
        }

        internal static string ConverterOptionEditor_Name
        {
            get { return ResourceManager.GetString("ConverterOptionEditor_Name", Culture); }
        }

        internal static string DeviceMappingEnterNew
        {
            get { return ResourceManager.GetString("DeviceMappingEnterNew", Culture); }
        }

        internal static string DeviceMappingSource
        {
            get { return ResourceManager.GetString("DeviceMappingSource", Culture); }
        }

        internal static string DeviceMappingTarget
        {
            get { return ResourceManager.GetString("DeviceMappingTarget", Culture); }
        }

        internal static string DeviceNotInstalled
        {
            get { return ResourceManager.GetString("DeviceNotInstalled", Culture); }
        }

        internal static string DeviceRequired
        {
            get { return ResourceManager.GetString("DeviceRequired", Culture); }
        }

        /// <summary>
        /// GetString returns the stored text unchanged, so anything a caller wants inserted into
        /// these texts must be filled in by the caller.
        /// </summary>
        internal static string Error_ImportCAMWrongDevice_1
        {
            get { return ResourceManager.GetString("Error_ImportCAMWrongDevice_1", Culture); }
        }

        internal static string Error_ImportCNCWrongDevice_1
        {
            get { return ResourceManager.GetString("Error_ImportCNCWrongDevice_1", Culture); }
        }

        internal static string Error_LibraryNotConverted
        {
            get { return ResourceManager.GetString("Error_LibraryNotConverted", Culture); }
        }

        internal static string Error_ProjectPasswordProtected
        {
            get { return ResourceManager.GetString("Error_ProjectPasswordProtected", Culture); }
        }

        internal static string ImportMessageCategory
        {
            get { return ResourceManager.GetString("ImportMessageCategory", Culture); }
        }

        internal static string ImportTargetvisu_Optionhint
        {
            get { return ResourceManager.GetString("ImportTargetvisu_Optionhint", Culture); }
        }

        internal static string ImportTargetvisu_Remove
        {
            get { return ResourceManager.GetString("ImportTargetvisu_Remove", Culture); }
        }

        internal static string ImportVisu_OptionAsk
        {
            get { return ResourceManager.GetString("ImportVisu_OptionAsk", Culture); }
        }

        internal static string ImportVisu_OptionAskOnce
        {
            get { return ResourceManager.GetString("ImportVisu_OptionAskOnce", Culture); }
        }

        internal static string ImportVisu_OptionDevdesc
        {
            get { return ResourceManager.GetString("ImportVisu_OptionDevdesc", Culture); }
        }

        internal static string ImportVisu_OptionImitate23
        {
            get { return ResourceManager.GetString("ImportVisu_OptionImitate23", Culture); }
        }

        internal static string ImportVisu_Optionlocation
        {
            get { return ResourceManager.GetString("ImportVisu_Optionlocation", Culture); }
        }

        internal static string ImportWebvisu_Optionhint
        {
            get { return ResourceManager.GetString("ImportWebvisu_Optionhint", Culture); }
        }

        internal static string ImportWebvisu_Remove
        {
            get { return ResourceManager.GetString("ImportWebvisu_Remove", Culture); }
        }

        /// <summary>
        /// A missing key returns null, not an empty string. A caller that calls a method such as
        /// Split on the result then fails with NullReferenceException instead of getting an empty
        /// value.
        /// </summary>
        internal static string LibraryFactoryName
        {
            get { return ResourceManager.GetString("LibraryFactoryName", Culture); }
        }

        internal static string LibraryFileFilter
        {
            get { return ResourceManager.GetString("LibraryFileFilter", Culture); }
        }

        internal static string LibraryRequired
        {
            get { return ResourceManager.GetString("LibraryRequired", Culture); }
        }

        internal static string NotSupportedAlarmAction
        {
            get { return ResourceManager.GetString("NotSupportedAlarmAction", Culture); }
        }

        internal static string NotSupportedAlarmTableColumnType
        {
            get { return ResourceManager.GetString("NotSupportedAlarmTableColumnType", Culture); }
        }

        internal static string NotSupportedAlarmVariableType
        {
            get { return ResourceManager.GetString("NotSupportedAlarmVariableType", Culture); }
        }

        internal static string NotSupportedRateOfChangeAlarm
        {
            get { return ResourceManager.GetString("NotSupportedRateOfChangeAlarm", Culture); }
        }

        internal static string NotSupportedVisuElementTypeAlarmTable
        {
            get { return ResourceManager.GetString("NotSupportedVisuElementTypeAlarmTable", Culture); }
        }

        internal static string NotSupportedVisuElementTypePie
        {
            get { return ResourceManager.GetString("NotSupportedVisuElementTypePie", Culture); }
        }

        internal static string NotSupportedVisuElementTypeScrollBar
        {
            get { return ResourceManager.GetString("NotSupportedVisuElementTypeScrollBar", Culture); }
        }

        internal static string NotSupportedVisuElementTypeTrend
        {
            get { return ResourceManager.GetString("NotSupportedVisuElementTypeTrend", Culture); }
        }

        internal static string NotSupportedVisuElementTypeUserControlElem
        {
            get { return ResourceManager.GetString("NotSupportedVisuElementTypeUserControlElem", Culture); }
        }

        internal static string ObsoleteAlarmVariableType
        {
            get { return ResourceManager.GetString("ObsoleteAlarmVariableType", Culture); }
        }

        internal static string OptionEditor_Hover
        {
            get { return ResourceManager.GetString("OptionEditor_Hover", Culture); }
        }

        internal static string ProjectFactoryName
        {
            get { return ResourceManager.GetString("ProjectFactoryName", Culture); }
        }

        internal static string ProjectFileFilter
        {
            get { return ResourceManager.GetString("ProjectFileFilter", Culture); }
        }

        internal static string SelectLibrary
        {
            get { return ResourceManager.GetString("SelectLibrary", Culture); }
        }

        internal static string SelectLibraryDescription
        {
            get { return ResourceManager.GetString("SelectLibraryDescription", Culture); }
        }

        internal static string TargetColumn_Name
        {
            get { return ResourceManager.GetString("TargetColumn_Name", Culture); }
        }

        internal static string TargetColumn_Vendor
        {
            get { return ResourceManager.GetString("TargetColumn_Vendor", Culture); }
        }

        internal static string TargetColumn_Version
        {
            get { return ResourceManager.GetString("TargetColumn_Version", Culture); }
        }

        /// <summary>
        /// Like every getter here, these do a full lookup on each read. A caller that reads them in
        /// a loop can keep the returned string, as long as Culture does not change meanwhile.
        /// </summary>
        internal static string Warning_ImportNotImplementedForVisuElement
        {
            get { return ResourceManager.GetString("Warning_ImportNotImplementedForVisuElement", Culture); }
        }

        internal static string Warning_ImportTextListNotCompatible
        {
            get { return ResourceManager.GetString("Warning_ImportTextListNotCompatible", Culture); }
        }

        internal static string Warning_ImportVisuTypeNoneInterface
        {
            get { return ResourceManager.GetString("Warning_ImportVisuTypeNoneInterface", Culture); }
        }
    }
}
