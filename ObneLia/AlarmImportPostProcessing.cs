/*
 * Fixes up alarm objects after an import, one object stub at a time. PostProcessAlarmObject turns
 * project structure events off and tries the stub as an alarm class, then as an alarm group, then
 * as a text list, stopping at the first type that matches. A finally block turns the events back
 * on. Alarm classes get their state bitmaps registered in the global image pool. Alarm groups get
 * their alarm classes set again, a root-level text list renamed and LIMIT/DEADBAND placeholders
 * rewritten. Text lists below an alarm configuration lose a "___" prefix or are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ImagePool;
using _3S.ElreVia.TextList;

namespace _3S.ElreVia.ObneLia
{
    internal static class AlarmImportPostProcessing
    {
        /// <summary>
        /// Both toggles read the optional listener manager and do nothing when it is null, so
        /// post-processing also runs where no such manager is injected.
        /// </summary>
        internal static void DisableProjectStructureEvents()
        {
            var projectStructureEventListenerMgr = APEnvironment.ProjectStructureEventListenerMgrOrNull;
            if (projectStructureEventListenerMgr != null)
            {
                projectStructureEventListenerMgr.EnableProjectStructureEvents = false;
            }
        }

        internal static void EnableProjectStructureEvents()
        {
            var projectStructureEventListenerMgr = APEnvironment.ProjectStructureEventListenerMgrOrNull;
            if (projectStructureEventListenerMgr != null)
            {
                projectStructureEventListenerMgr.EnableProjectStructureEvents = true;
            }
        }

        /// <summary>
        /// Each helper returns true when the stub's type matches it, so the &amp;&amp; chain runs
        /// at most one of the three fix-ups. The finally turns events back on even when a fix-up
        /// throws.
        /// </summary>
        internal static void PostProcessAlarmObject(IMetaObjectStub mos)
        {
            DisableProjectStructureEvents();
            try
            {
                if (!PostProcessAlarmClass(mos) && !PostProcessAlarmGroup(mos))
                {
                    PostProcessTextList(mos);
                }
            }
            finally
            {
                EnableProjectStructureEvents();
            }
        }

        /// <summary>
        /// Returns false without touching anything unless the stub is an alarm class. Otherwise it
        /// walks every AlarmState value. For each state whose display options carry a bitmap ID, it
        /// adds that ID to the global image pool and replaces it with the ID of the returned pool
        /// item. The pool object is fetched and saved again for each such state.
        /// </summary>
        private static bool PostProcessAlarmClass(IMetaObjectStub mos)
        {
            if (typeof(IAlarmClassObject).IsAssignableFrom(mos.ObjectType))
            {
                IMetaObject alarmClassMetaObject = APEnvironment.ObjectMgr.GetObjectToModify(mos.ProjectHandle, mos.ObjectGuid);
                bool hasBeenModified = false;
                IAlarmClassObject alarmClassObject = (IAlarmClassObject) alarmClassMetaObject.Object;
                foreach (AlarmState aState in Enum.GetValues(typeof (AlarmState)))
                {
                    var displayOptions = alarmClassObject.GetDisplayOptions(aState);
                    if (displayOptions != null && !string.IsNullOrEmpty(displayOptions.BitmapID))
                    {
                        IMetaObject imagePoolMetaObject = APEnvironment.ObjectMgr.GetObjectToModify(mos.ProjectHandle, ElreViaProjectLibraryConverter.GUID_GLOBALIMAGEPOOLOBJECT);
                        IImagePoolItem imgPoolItem = ((IGlobalImagePoolObject)imagePoolMetaObject.Object).AddImagePoolItem(displayOptions.BitmapID);
                        displayOptions.BitmapID = imgPoolItem.ID;
                        hasBeenModified = true;
                        APEnvironment.ObjectMgr.SetObject(imagePoolMetaObject, true, null);
                    }
                }
                // The alarm class is stored whether or not a bitmap changed; hasBeenModified is
                // passed as SetObject's flag.
                APEnvironment.ObjectMgr.SetObject(alarmClassMetaObject, hasBeenModified, null);
                return true;
            }
            return false;
        }

        private static bool PostProcessAlarmGroup(IMetaObjectStub mos)
        {
            if (typeof(IAlarmGroupObject).IsAssignableFrom(mos.ObjectType))
            {
                IMetaObject alarmGroupMetaObject = APEnvironment.ObjectMgr.GetObjectToModify(mos.ProjectHandle, mos.ObjectGuid);
                // Used only as a set of IDs of alarms that have a latch variable. The values stay
                // null, and a repeated ID makes Add throw.
                var alarmsToBeFixed = new Dictionary<string, object>();
                IAlarm[] alarms = ((IAlarmGroupObject)alarmGroupMetaObject.Object).Alarms;
                if (alarms != null)
                {
                    foreach (IAlarm ala in alarms)
                    {
                        // Sets each alarm's class again from the class it resolves to in this
                        // project.
                        ala.SetAlarmClass(ala.GetAlarmClass(mos.ProjectHandle));
                        if (!string.IsNullOrEmpty(ala.LatchVariable1) || !string.IsNullOrEmpty(ala.LatchVariable2))
                        {
                            alarmsToBeFixed.Add(ala.ID, null);
                        }
                    }
                }
                APEnvironment.ObjectMgr.SetObject(alarmGroupMetaObject, true, null);

                // rename TextList
                IList<IObject> textLists = APEnvironment.ObjectMgrUtilities.GetAllObjects(mos.ProjectHandle, typeof(ITextListObject), mos.ParentObjectGuid);
                // A rename is tried only when no text list exists below the group's parent object.
                bool bRenamed = (textLists.Count == 0);
                // The list is reloaded project-wide, because the rename and the placeholder passes
                // below look only at root-level text lists, whose ParentObjectGuid is Guid.Empty.
                textLists = APEnvironment.ObjectMgrUtilities.GetAllObjects(mos.ProjectHandle, typeof(ITextListObject));
                bool bRenamedToo = false;
                if (bRenamed)
                {
                    // For a group named "Alarms1", this matches a root text list named
                    // "System_Alarms1" and renames it to "Alarms1".
                    string stOldTextListName = string.Format("System_{0}", mos.Name);
                    foreach (IObject ctl in textLists)
                    {
                        if ((Guid.Empty.Equals(ctl.MetaObject.ParentObjectGuid)) && (ctl.MetaObject.Name.Equals(stOldTextListName)))
                        {
                            int iTLProjectHandle = ctl.MetaObject.ProjectHandle;
                            Guid guidTL = ctl.MetaObject.ObjectGuid;
                            APEnvironment.ObjectMgr.RenameObject(iTLProjectHandle, guidTL, mos.Name);

                            // Placeholders are rewritten only when some alarm uses a latch
                            // variable. bRenamedToo then keeps the fallback pass below from
                            // rewriting a second time.
                            if (0 < alarmsToBeFixed.Count)
                            {
                                RenamePlaceholders(iTLProjectHandle, guidTL, alarmsToBeFixed);
                                bRenamedToo = true;
                            }
                        }
                    }
                }
                // Fallback for when nothing was both renamed and rewritten: it rewrites
                // placeholders in any root text list that already has the group's name.
                if ((0 < alarmsToBeFixed.Count) && (!bRenamedToo))
                {
                    foreach (IObject ctl in textLists)
                    {
                        if ((Guid.Empty.Equals(ctl.MetaObject.ParentObjectGuid)) && (ctl.MetaObject.Name.Equals(mos.Name)))
                        {
                            RenamePlaceholders(ctl.MetaObject.ProjectHandle, ctl.MetaObject.ObjectGuid, alarmsToBeFixed);
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Rewrites the default text and every string language text of each row whose ID is in the
        /// set, then saves the text list. Rows are matched to alarms because the set's keys are
        /// alarm IDs. A null object from GetObjectToModify is skipped.
        /// </summary>
        private static void RenamePlaceholders(int iProjectHandle, Guid gdTextList, Dictionary<string, object> htLatchVarUsingAlarms)
        {
            IMetaObject mo = APEnvironment.ObjectMgr.GetObjectToModify(iProjectHandle, gdTextList);
            if (null != mo)
            {
                var textList = (ITextListObject)mo.Object;
                for (var i = 0; i < textList.Count; i++)
                {
                    ITextListRow row = textList.GetTextListRowAt(i);
                    if (htLatchVarUsingAlarms.ContainsKey(row.ID))
                    {
                        row.Default = RenamePlaceholders(row.Default);
                        var languageTexts = row.LanguageTexts;
                        for (var j = 0; j < languageTexts.Count; j++)
                        {
                            // Entries that are not strings are left as they are.
                            string val = languageTexts[j] as string;
                            if (val != null)
                            {
                                val = RenamePlaceholders(val);
                                languageTexts[j] = val; // Storing the changed value in the textList
                            }
                        }
                    }
                }
                APEnvironment.ObjectMgr.SetObject(mo, true, null);
            }
        }

        private static string RenamePlaceholders(string stText)
        {
            // The replacement is ordinal and case-sensitive: "Above LIMIT by DEADBAND" becomes
            // "Above LATCH1 by LATCH2", while "limit" stays unchanged.
            return stText.Replace("LIMIT", "LATCH1").Replace("DEADBAND", "LATCH2");
        }

        /// <summary>
        /// Returns true for any text list, even when no rename or removal applies, so the caller
        /// treats the stub as handled. A list is changed only when its parent is an alarm
        /// configuration: "___Texts" is renamed to "Texts", and a list with any other name is
        /// removed.
        /// </summary>
        private static bool PostProcessTextList(IMetaObjectStub mos)
        {
            if (typeof(ITextListObject).IsAssignableFrom(mos.ObjectType))
            {
                // Reverting the prefix '___' of text lists below an alarm configuration
                if (Guid.Empty != mos.ParentObjectGuid)
                {
                    var mo = APEnvironment.ObjectMgr.GetObjectToRead(mos.ProjectHandle, mos.ParentObjectGuid);
                    if (typeof(IAlarmConfigurationObject).IsAssignableFrom(mo.Object.GetType()))
                    {
                        if (mos.Name.StartsWith("___"))
                        {
                            APEnvironment.ObjectMgr.RenameObject(mos.ProjectHandle, mos.ObjectGuid, mos.Name.Substring(3));
                        }
                        else
                        {
                            APEnvironment.ObjectMgr.RemoveObject(mos.ProjectHandle, mos.ObjectGuid);
                        }
                    }
                }
                return true;
            }
            return false;
        }
    }
}
