using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Options;
using _3S.ElreVia.TextList;
using _3S.ElreVia.UnitConversionObject;
using _3S.ElreVia.VisualObject;
using _3S.ElreVia.WorkspaceObject;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace _3S.ElreVia.ObneLia
{
    /// <summary>
    /// Dummy object for import, which remembers the imported data in the project
    /// </summary>
    [StorageVersion("3.4.3.0")]
	[TypeGuid("{F03C1397-89DD-4432-9B26-D9F812CD12A7}")]			
	public partial class ImportGlobalDataObject : DummyImportObject
	{
        /// <summary>
        /// Alarm button pressed. This enumerations order relates to the version 2.3 enumarations ".. SBA_MAX = 7,"
        /// </summary>
        private enum AlarmButtonPressed
        {
            SBA_CONFIRMSEL = 0,
            SBA_CONFIRMALL = 1,
            SBA_HISTORY = 2,
            SBA_STOP = 3,
            SBA_START = 4,
            SBA_RESETSEL = 5,
            SBA_RESETALL = 6,
            SBA_MAX = 7
        }

        /// <summary>
        /// Possible information in AlarmActionType. This enumerations order relates to the version 2.3 enumarations ".. AAT_MAX = 7,"
        /// </summary>
        private enum V23AlarmActionTypes
        {
            AAT_SAVE = 0,
            AAT_PRINT = 1,
            AAT_MESSAGEBOX = 2,
            AAT_EMAIL = 3,
            AAT_VARIABLE = 4,
            AAT_EXECUTE = 5,
            AAT_STRING = 6,
            AAT_MAX = 7
        }

        /// <summary>
        /// Alarm table column types. This enumerations order relates to the version 2.3 enumarations ".. ATC_MAX = 12,"
        /// </summary>
        private enum V23AlarmTableColumns
        {
            ATC_BMP = 0,
            ATC_DATE = 1,
            ATC_TIME = 2,
            ATC_EXPRESSION = 3,
            ATC_VALUE = 4,
            ATC_MESSAGE = 5,
            ATC_PRIORITY = 6,
            ATC_TYPE = 7,
            ATC_CLASS = 8,
            ATC_STATE = 9,
            ATC_TARGETVALUE = 10,
            ATC_DEADBAND = 11,
            ATC_MAX = 12
        }

        static readonly String VISU_USEWSTRING = "VISU_USEWSTRING";

        /// <summary>
        /// The stored value counts as true only when it is a string that bool.TryParse reads as
        /// true; a missing key, a non-string value or an unparsable text all give false.
        /// </summary>
        private bool IsFeatureActiveIn23(String stKey)
        {
            String stValue = _htData[stKey] as String;
            bool bValue;
            return stValue != null
                && bool.TryParse(stValue, out bValue)
                && bValue;
        }

        private bool IsWebVisuActiveIn23
        {
            get
            {
                return this.IsFeatureActiveIn23("TargetSettings.WebVisuActive");
            }
        }

        private bool IsTargetVisuActiveIn23
        {
            get
            {
                return this.IsFeatureActiveIn23("TargetSettings.TargetVisuActive");
            }
        }

        private bool IsUseCurrentVisuSetIn23
        {
            get
            {
                // Either of the two keys being true is enough.
                return this.IsFeatureActiveIn23("TargetSettings.UseCurrentVisu") ||
                    this.IsFeatureActiveIn23("Project.UseCurrentVisu"); 
            }
        }

        private bool IsUseUnicodeStringsSetIn23
        {
            get
            {
                return this.IsFeatureActiveIn23("Project.UseUnicodeStrings");
            }
        }

        private bool IsVisuUserMgmtUsedIn23
        {
            get
            {
                return this.IsFeatureActiveIn23("Project.UseVisuUserMgmt");
            }
        }

		/// <summary>
		/// Function is called from converter after importing the project has been completed
		/// </summary>
		/// <param name="nProjectHandle"></param>
		public void HandleAfterImport( int nProjectHandle )
		{
 			// Visualization clients are handled first, so the later steps run against the project
 			// after a target or web visu may have been removed.
 			CheckForVisuClients( nProjectHandle );
            CheckForUseCurrentVisu(nProjectHandle);
 			CheckForNotSupportedElements( nProjectHandle );
            CheckForNotSupportedTextListEntries(nProjectHandle);
			CheckForUseUnicodeStrings( nProjectHandle );
			CheckForTypeNoneInterface( nProjectHandle );
            CheckForNotSupportedAlarmActions(nProjectHandle);
            CheckForRateOfChangeAlarms(nProjectHandle);
            CheckForNotSupportedAlarmTableAcknowledgeVariables(nProjectHandle);
            CheckForAlarmTableRunWizardHint(nProjectHandle);
            CheckForNotSupportedAlarmTableColumnTypes(nProjectHandle);
            CheckForVisuUserMgmt(nProjectHandle);
            // The unit conversion step runs last; it adds a new object to the project rather than
            // only reporting warnings.
            CheckForUnitConversion(nProjectHandle);
		}

		/// <summary>
		/// Inserts the compiler define USEWSTRING in the build properties of the application.
		/// </summary>
		/// <param name="bSet">True, if compiler define has to be set, false otherwise</param>
		/// <param name="hPrim">Project handle</param>
		/// <param name="appGuid">Guid of the application.</param>
		/// <exception cref="Exception">Object could not be retrieved</exception>
		private void SetCompilerDefineUseWStringInApplication(bool bSet, int hPrim, Guid appGuid)
		{
			IMetaObject appmo = null;
			bool bDirtyFlag = false;
			try
			{
				appmo = APEnvironment.ObjectMgr.GetObjectToModify(hPrim, appGuid);
				if (appmo != null)
				{
					IBuildProperty properties = appmo.GetProperty(APEnvironment.BuildPropertyTypeGuid) as IBuildProperty;
					// A build property is created only when the define must be set; with nothing
					// to remove, a missing property stays missing.
					if (properties == null && bSet)
					{
						properties = APEnvironment.CreateBuildProperty();
						appmo.AddProperty(properties);
					}
					if (properties != null)
					{
						string stdefineValue = properties.CompilerDefines;
						if (bSet)
						{
							if (string.IsNullOrEmpty(stdefineValue))
							{
								properties.CompilerDefines = ImportGlobalDataObject.VISU_USEWSTRING;
								bDirtyFlag = true;
							}
							else
							{
								List<String> lDefines = new List<String>();
								String[] stdefines = stdefineValue.Split( new char[]{','});
								bool bFound = false;
								foreach( String stdefine in stdefines)
								{
									// Entries are kept untrimmed, so the existing spacing of the
									// other defines is preserved when the list is joined again.
									lDefines.Add(stdefine);
								    // The match is exact and case-sensitive after trimming, so "
								    // VISU_USEWSTRING " counts as present but "visu_usewstring"
								    // does not.
								    bFound |= stdefine.Trim().Equals(ImportGlobalDataObject.VISU_USEWSTRING);
								}

								if (!bFound)
								{
								    lDefines.Add(ImportGlobalDataObject.VISU_USEWSTRING);
								}

								properties.CompilerDefines = String.Join(",", lDefines.ToArray());

							    // The object is marked dirty even when the define was already
							    // present and the text is only rejoined unchanged.
							    bDirtyFlag = true;
							}
						}
						else
						{
							// Removing from an empty define list changes nothing, so the dirty
							// flag stays false.
							if (!string.IsNullOrEmpty(stdefineValue))
							{
								List<String> lDefines = new List<String>();
								String[] stdefines = stdefineValue.Split( new char[]{','});
								foreach(String stdefine in stdefines)
								{
									if (!stdefine.Trim().Equals(ImportGlobalDataObject.VISU_USEWSTRING))
										lDefines.Add(stdefine);
								}

							    properties.CompilerDefines = String.Join(",", lDefines.ToArray());
							    
							    bDirtyFlag = true;

							}
						}
					}
				}
			}
			finally
			{
				if (appmo != null)
				{
					// The object fetched for modification is always handed back, dirty or not, so
					// it is never left checked out.
					APEnvironment.ObjectMgr.SetObject (appmo, bDirtyFlag);
				}
			}
		}

		/// <summary>
		/// Carries the imported Unicode string setting into the project options and keeps the
		/// VISU_USEWSTRING define of the application in step with it.
		/// </summary>
		private void CheckForUseUnicodeStrings( int nProjectHandle )
		{
			// Nothing is touched when the current option already matches the imported setting.
			if ( OptionsHelper.UnicodeStrings != IsUseUnicodeStringsSetIn23 )
			{
				bool bFlag = false;
				IMetaObject mo = null;
				try
				{
					mo = OptionsHelper.GetOptionsObjectToModify(nProjectHandle);
					if ( mo != null && mo.Object is IWorkspaceObject )
					{
						IWorkspaceObject o = (IWorkspaceObject)mo.Object;

						// The option has to be set before the options are saved, because the
						// stream that is saved becomes the stored option data of the workspace
						// object.
						OptionsHelper.UnicodeStrings = IsUseUnicodeStringsSetIn23;

						System.IO.MemoryStream ms = new System.IO.MemoryStream();
						APEnvironment.OptionStorage.Save( OptionRoot.Project, ms );
						o.OptionData = ms.ToArray();

						//if the UNICODE-define is set to VISU_USEWSTRING, this define must be added to the application object,
						//else removed
						SetCompilerDefineUseWStringInApplication( IsUseUnicodeStringsSetIn23, nProjectHandle, FindApplication( nProjectHandle ) );

						bFlag = true;
					}
				}
				catch ( Exception ex )
				{
					// The option is not often needed, so the conversion goes on, but the user is told.
					String sMessage = "The Unicode string setting could not be converted: " + ex.Message;
					APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Warning, sMessage) );
				}
				finally
				{
					if (mo != null)
					{
						APEnvironment.ObjectMgr.SetObject (mo, bFlag);
					}
				}
			}
		}

        /// <summary>
        /// Handles the use of target visual. If there is a targetvisu in the project but the 2.3-setting says no target visu is used
        /// target visu will be removed or not be changed depending on the options of the converter plugin.
        /// </summary>
        /// <param name="nProjectHandle"></param>
        private void CheckForTargetvisu(int nProjectHandle)
        {
            object pvisuTaskPriority = _htData["TargetSettings.VisuTaskPriority"];
            object pvisuTaskCycleTime = _htData["TargetSettings.VisuTaskCycleTime"];
            object pvisuInputTaskPriority = _htData["TargetSettings.VisuInputTaskPriority"];
            object pvisuInputTaskCycleTime = _htData["TargetSettings.VisuInputTaskCycleTime"];

            // Only the first target visu found is handled; any others stay unchanged.
            Guid guidTargetvisu = this.FindTargetvisuObject(nProjectHandle);//first there should only be one Targetvisu, if there are more than one, we use the first found

            if (guidTargetvisu != Guid.Empty && !this.IsTargetVisuActiveIn23)
            {
                bool bAck23BehaviourByUser = false;//false if setting is different from standard behaviour, true if a dialog asks the user and user selects "don't remove and don't change settings"
                VisuTargetsettingConversion importvisutargetsettings = OptionsHelper.TargetvisuSettings;

                // Only AskUser and NotSpecified prompt the user; any other option value is used as
                // it is.
                if (importvisutargetsettings == VisuTargetsettingConversion.AskUser || importvisutargetsettings == VisuTargetsettingConversion.NotSpecified)//extra if, if user should be asked
                {
                    
                    string strMessage = Strings.ImportTargetvisu_Remove;
                    if (importvisutargetsettings == VisuTargetsettingConversion.NotSpecified)
                        strMessage += Strings.ImportVisu_Optionlocation;

                    if (APEnvironment.MessageService.Prompt(strMessage, PromptChoice.YesNo, PromptResult.No, "ImportTargetvisuRemove") == PromptResult.Yes)
                    {
                        if (importvisutargetsettings == VisuTargetsettingConversion.NotSpecified)
                            OptionsHelper.TargetvisuSettings = VisuTargetsettingConversion.DependingOnV3DevDesc;
                    }
                    else
                    {
                        bAck23BehaviourByUser = true;
                        if (importvisutargetsettings == VisuTargetsettingConversion.NotSpecified)
                            OptionsHelper.TargetvisuSettings = VisuTargetsettingConversion.TryToImitate23Behaviour;
                    }
                }

                
                // The object is removed when the option says to imitate the old behaviour, or when
                // the user answered No at the prompt.
                if (OptionsHelper.TargetvisuSettings == VisuTargetsettingConversion.TryToImitate23Behaviour || bAck23BehaviourByUser)//2.3-behaviour-like-> remove target visu
                {
                    APEnvironment.ObjectMgr.RemoveObject(nProjectHandle, guidTargetvisu);
                    guidTargetvisu = Guid.Empty;
                }
            }

            if (guidTargetvisu != Guid.Empty)//do somethin to targetvisu
            {
                Guid guidPlcVisu = this.FindPlcVisu(nProjectHandle);
                IMetaObject mo = null;
                try
                {
                    mo = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, guidTargetvisu);
                    Debug.Assert(mo != null);
                    ITargetVisualizationObject vo = (ITargetVisualizationObject)mo.Object;
                    ITargetVisualizationViewSettings settings = vo.ViewSettings;
                    ITargetVisualizationViewSettings2 settings2 = vo.ViewSettings as ITargetVisualizationViewSettings2;
                    
                    if (guidPlcVisu != Guid.Empty)//set StartVisu
                    {
                        settings.StartVisu = "PLC_VISU";
                    }

                    // Priority and cycle time are only transferred when the view settings
                    // implement the second interface; StartVisu is set either way.
                    if (settings2 != null)//sever priority is avaliable?
                    {
                        int nValue = 0;
                        // The input task values take precedence. The task priority overrides the
                        // input priority only when both values parse, and the plain cycle time
                        // always sets UpdateRate.
                        if (pvisuInputTaskPriority != null && pvisuInputTaskCycleTime != null)//only use pvisuTaskPriority if set, else use input task priority if available, else the default
                        {
                            // The stored values are cast to String, so a non-string value in the
                            // data throws InvalidCastException here.
                            if (Int32.TryParse((String)pvisuInputTaskPriority, out nValue))
                            {
                                int nInputTaskPriority = nValue;
                                if (pvisuTaskPriority != null)
                                {
                                    if (Int32.TryParse((String)pvisuTaskPriority, out nValue))
                                        settings2.VisuTaskPriority = nValue;
                                    else
                                        settings2.VisuTaskPriority = nInputTaskPriority;
                                }
                                else
                                    settings2.VisuTaskPriority = nValue;
                            }
                            if (Int32.TryParse((String)pvisuInputTaskCycleTime, out nValue))//only use pvisuTaskCycleTime if set, else use input prio
                            {
                                settings2.VisuTaskCycleTime = nValue;
                            }

                            if (pvisuTaskCycleTime != null && Int32.TryParse((String)pvisuTaskCycleTime, out nValue))
                            {
                                settings.UpdateRate = nValue;
                            }
                        }
                        else if (pvisuTaskPriority != null && pvisuTaskCycleTime != null)//else, if only priority and cycletime is given, do this
                        {
                            if (Int32.TryParse((String)pvisuTaskPriority, out nValue))
                            {
                                settings2.VisuTaskPriority = nValue;
                            }
                            if (Int32.TryParse((String)pvisuTaskCycleTime, out nValue))
                            {
                                settings2.VisuTaskCycleTime = nValue;
                            }
                            // The cycle time is used twice, for the task cycle time and for the
                            // update rate.
                            if (Int32.TryParse((String)pvisuTaskCycleTime, out nValue))
                            {
                                settings.UpdateRate = nValue;
                            }
                        }
                    }
                }
                finally
                {
                    if (mo != null)
                    {
                        // The object is always saved as dirty, even when no setting changed.
                        APEnvironment.ObjectMgr.SetObject(mo, true);
                        mo = null;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the use of webvisu. If there is a webvisu in the project but the 2.3-setting says no webvisu is used
        /// webvisu will be removed or not be changed depending on the options of the converter plugin.
        /// </summary>
        /// <param name="nProjectHandle"></param>
        private void CheckForWebvisu(int nProjectHandle)
        {
            // Only the first web visu found is handled.
            Guid guidWebvisu = this.FindWebvisuObject(nProjectHandle);//first there should only be one Webvisu, if the more than one, we use the first found

            if (guidWebvisu != Guid.Empty && !this.IsWebVisuActiveIn23)
            {
                bool bAck23BehaviourByUser = false;//false if setting is different from standard behaviour, true if a dialog asks the user and user selects "don't remove and don't change settings"
                VisuTargetsettingConversion importwebvisusettings = OptionsHelper.WebvisuSettings;

                if (importwebvisusettings == VisuTargetsettingConversion.AskUser || importwebvisusettings == VisuTargetsettingConversion.NotSpecified)//extra if, if user should be asked
                {
                    
                    string strMessage = Strings.ImportWebvisu_Remove;
                    if (importwebvisusettings == VisuTargetsettingConversion.NotSpecified)
                        strMessage += Strings.ImportVisu_Optionlocation;

                    if (APEnvironment.MessageService.Prompt(strMessage, PromptChoice.YesNo, PromptResult.No, "ImportWebvisuRemove") == PromptResult.Yes)
                    {
                        if (importwebvisusettings == VisuTargetsettingConversion.NotSpecified)
                            OptionsHelper.WebvisuSettings = VisuTargetsettingConversion.DependingOnV3DevDesc;
                    }
                    else
                    {
                        bAck23BehaviourByUser = true;
                        if (importwebvisusettings == VisuTargetsettingConversion.NotSpecified)
                            OptionsHelper.WebvisuSettings = VisuTargetsettingConversion.TryToImitate23Behaviour;
                    }
                }


                if (OptionsHelper.WebvisuSettings == VisuTargetsettingConversion.TryToImitate23Behaviour || bAck23BehaviourByUser)//2.3-behaviour-like-> remove web visu
                {
                    APEnvironment.ObjectMgr.RemoveObject(nProjectHandle, guidWebvisu);
                    guidWebvisu = Guid.Empty;
                }
            }

            // StartVisu is only changed when a web visu remains and a visualization named PLC_VISU
            // exists.
            if (guidWebvisu != Guid.Empty && this.FindPlcVisu(nProjectHandle) != Guid.Empty)//set StartVisu
            {
                IMetaObject mo = null;
                try
                {
                    mo = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, guidWebvisu);
                    Debug.Assert(mo != null);
                    IWebVisualizationObject vo = (IWebVisualizationObject)mo.Object;
                    vo.ViewSettings.StartVisu = "PLC_VISU";
                }
                finally
                {
                    if (mo != null)
                    {
                        APEnvironment.ObjectMgr.SetObject(mo, true);
                        mo = null;
                    }
                }
            }
        }
	
		private void CheckForVisuClients( int nProjectHandle )
		{
			// Without an application or without any visualization, the client objects are left
			// unchanged.
			if (FindApplication(nProjectHandle) == Guid.Empty)
				return;
			if (!ContainsVisualizations( nProjectHandle ))
				return;
            // The target visu is handled before the web visu, so their prompts appear in that
            // order.
            this.CheckForTargetvisu(nProjectHandle);
            this.CheckForWebvisu(nProjectHandle);
		}

		/// <summary>
		/// Checks for not supported alarm actions.
		/// </summary>
		/// <param name="nProjectHandle">The project handle.</param>
		/// <exception cref="Exception">Object could not be retrieved</exception>
		private void CheckForNotSupportedAlarmActions(int nProjectHandle)
		{
			const string ksAlarmAction = "Project.AlarmAction";

			foreach ( object o in _htData.Keys )
			{
				if ( o is string )
				{
					String sO = (String)o;
					if ( sO.StartsWith( ksAlarmAction ) )
					{
						String sActionType = null;
						String sAlarmIdentifier = null;

						// Keys are tab separated as prefix, alarm identifier and action type
						// number; keys with any other shape are skipped silently.
						String[] sTmps = sO.Split('\t');
						if (3 == sTmps.Length)
						{
							sAlarmIdentifier = sTmps[1];
						
							int iNumberActionType=0;
							if (int.TryParse(sTmps[2], out iNumberActionType))
							{
								// Only print, message box and e-mail actions produce a warning;
								// all other numbers, including values outside the enum, give none.
								switch ((V23AlarmActionTypes)iNumberActionType)
								{
								case V23AlarmActionTypes.AAT_PRINT:
									sActionType = Strings.AlarmAction_Print;
									break;
								case V23AlarmActionTypes.AAT_MESSAGEBOX:
									sActionType = Strings.AlarmAction_Message;
									break;
								case V23AlarmActionTypes.AAT_EMAIL:
									sActionType = Strings.AlarmAction_Email;
									break;
								}
							}
						}

						if (sActionType != null )
						{
							String sMessage = String.Format(Strings.NotSupportedAlarmAction, sAlarmIdentifier, sActionType);
							APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Warning, sMessage) );
						}
					}
				}
			}
		}



		/// <summary>
		/// Checks for not supported alarm table column types.
		/// </summary>
		/// <param name="nProjectHandle">The project handle.</param>
		/// <exception cref="Exception">Object could not be retrieved</exception>
		private void CheckForNotSupportedAlarmTableColumnTypes(int nProjectHandle)
		{
			const string ksColumnType = "Project.UnsupportedAlarmTableColumnType";

			foreach ( object o in _htData.Keys )
			{
				if ( o is string )
				{
					String sO = (String)o;
					if ( sO.StartsWith( ksColumnType ) )
					{
						String sAlarmTableIdentifier = null;
						String sTextClass = null;
						String sTextDataType = null;

						// Keys are '|' separated as prefix, table identifier, text class and
						// column number.
						String[] sTmps = sO.Split('|');
						if (4 == sTmps.Length)
						{
							sAlarmTableIdentifier = sTmps[1];
							sTextClass = sTmps[2];
						
							int iNumberColumn = 0;
							if (int.TryParse(sTmps[3], out iNumberColumn))
							{
								switch ((V23AlarmTableColumns)iNumberColumn)
								{
								// Class and state columns fall through on purpose without a
								// warning, just like the unlisted columns.
								case V23AlarmTableColumns.ATC_CLASS:
									break;
								case V23AlarmTableColumns.ATC_STATE:
									break;
								case V23AlarmTableColumns.ATC_EXPRESSION:
									sTextDataType = Strings.AlarmTableColumnType_Expression;
									break;
								case V23AlarmTableColumns.ATC_TYPE:
									sTextDataType = Strings.AlarmTableColumnType_Type;
									break;
								case V23AlarmTableColumns.ATC_TARGETVALUE:
									sTextDataType = Strings.AlarmTableColumnType_TargetValue;
									break;
								case V23AlarmTableColumns.ATC_DEADBAND:
									sTextDataType = Strings.AlarmTableColumnType_Deadband;
									break;
								}
							}
						}

						if (sTextDataType != null )
						{
							String sMessage = String.Format(Strings.NotSupportedAlarmTableColumnType, sAlarmTableIdentifier, sTextClass, sTextDataType);
							APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Warning, sMessage) );
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Checks for not supported alarm table acknowledge variables.
		/// </summary>
		/// <param name="nProjectHandle">The project handle.</param>
		/// <exception cref="Exception">Object could not be retrieved</exception>
		private void CheckForNotSupportedAlarmTableAcknowledgeVariables(int nProjectHandle)
		{
			const string ksVariable = "Project.UnsupportedAlarmTableVariable";

			foreach ( object o in _htData.Keys )
			{
				if ( o is string )
				{
					String sO = (String)o;
					if ( sO.StartsWith( ksVariable ) )
					{
						String sAlarmTableIdentifier = null;
						String sTextClass = null;
						String sTextDataType = null;
						String sReplacementType = null;

						String[] sTmps = sO.Split('|');
						if (4 == sTmps.Length)
						{
							sAlarmTableIdentifier = sTmps[1];
							sTextClass = sTmps[2];
						
							int iNumberButton = 0;
							if (int.TryParse(sTmps[3], out iNumberButton))
							{
								// Start gets the obsolete message, which names Stop as the
								// alternative; the reset buttons name their confirm counterparts
								// as replacements.
								switch ((AlarmButtonPressed)iNumberButton)
								{
								case AlarmButtonPressed.SBA_START:
									sTextDataType = Strings.AlarmTableVariableType_Start;
									break;
								case AlarmButtonPressed.SBA_RESETALL:
									sTextDataType = Strings.AlarmTableVariableType_ResetAll;
									sReplacementType = Strings.AlarmTableVariableType_ConfirmAll;
									break;
								case AlarmButtonPressed.SBA_RESETSEL:
									sTextDataType = Strings.AlarmTableVariableType_ResetSel;
									sReplacementType = Strings.AlarmTableVariableType_ConfirmSel;
									break;
								}
							}
						}

						if (sTextDataType != null )
						{
							string sMessage;
							if ( sReplacementType == null )
							{
								sMessage = String.Format(Strings.ObsoleteAlarmVariableType, sAlarmTableIdentifier, sTextClass, sTextDataType, Strings.AlarmTableVariableType_Stop);
							}
							else
							{
								sMessage = String.Format(Strings.NotSupportedAlarmVariableType, sAlarmTableIdentifier, sTextClass, sTextDataType, sReplacementType);
							}
							APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Warning, sMessage) );
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks for alarm table run wizard hint.
		/// </summary>
		/// <param name="nProjectHandle">The project handle.</param>
		/// <exception cref="Exception">Object could not be retrieved</exception>
		private void CheckForAlarmTableRunWizardHint(int nProjectHandle)
		{
			const string ksRunWizard = "Project.AlarmTableRunWizard";

			foreach ( object o in _htData.Keys )
			{
				if ( o is string )
				{
					String sO = (String)o;
					if ( sO.StartsWith( ksRunWizard ) )
					{
						String sAlarmTableIdentifier = null;
						String sTextTable = null;

						String[] sTmps = sO.Split('|');
						// Only keys with exactly three '|' fields produce a hint, and it is logged
						// as information, not as a warning.
						if (3 == sTmps.Length)
						{
							sAlarmTableIdentifier = sTmps[1];
							sTextTable = sTmps[2];
						
							string sMessage = String.Format(Strings.AlarmTableRunWizardHint, sAlarmTableIdentifier, sTextTable);
							APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Information, sMessage) );
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks for rate of change alarms.
		/// </summary>
		/// <param name="nProjectHandle">The project handle.</param>
		/// <exception cref="Exception">Object could not be retrieved</exception>
		private void CheckForRateOfChangeAlarms(int nProjectHandle)
		{
			const string ksRateOfChange = "Project.RateOfChange";

			foreach ( object o in _htData.Keys )
			{
				if ( o is string )
				{
					String sO = (String)o;
					if ( sO.StartsWith( ksRateOfChange ) )
					{
						// Tab separated as prefix, alarm identifier and alarm name; the name comes
						// first in the formatted message.
						String[] sTmps = sO.Split('\t');

						if (3 == sTmps.Length)
						{
							String sAlarmIdentifier = sTmps[1];
							String sAlarmName = sTmps[2];

							String sMessage = String.Format(Strings.NotSupportedRateOfChangeAlarm, sAlarmName, sAlarmIdentifier);
							APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Warning, sMessage) );
						}
					}
				}
			}
		}

		private void CheckForNotSupportedElements( int nProjectHandle )
		{
			const string kszKeyVisuElemImport = "Project.VisualElementImportNotImplemented";
			int nCnt = 0;
			// Entries are numbered 0, 1, 2 and so on, and the loop stops at the first missing
			// number, so a gap hides every later entry.
			string szKey = kszKeyVisuElemImport + nCnt++;
			string szData = _htData[szKey] as string;
			while ( szData != null )
			{
				// Fields 0 and 1 are location data and field 2 is the element type; an entry with
				// fewer than three fields throws IndexOutOfRangeException.
				string[] szSplit = szData.Split('|');
				string szBase = Strings.Warning_ImportNotImplementedForVisuElement;
				string szVisuElemType = szSplit[2];

				// Known type names are replaced by localized texts; any other name is shown as it
				// is.
				if (szVisuElemType.Equals("Pie"))
					szVisuElemType = Strings.NotSupportedVisuElementTypePie;
				if (szVisuElemType.Equals("AlarmTable"))
					szVisuElemType = Strings.NotSupportedVisuElementTypeAlarmTable;
				if (szVisuElemType.Equals("Trend"))
					szVisuElemType = Strings.NotSupportedVisuElementTypeTrend;
				if (szVisuElemType.Equals("ScrollBar"))
					szVisuElemType = Strings.NotSupportedVisuElementTypeScrollBar;
				if (szVisuElemType.Equals("UserControlElem"))
					szVisuElemType = Strings.NotSupportedVisuElementTypeUserControlElem;
 
				string szImport = string.Format( szBase, szVisuElemType, szSplit[0], szSplit[1] );
				APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Warning, szImport) );
				szKey = kszKeyVisuElemImport + nCnt++;
				szData = _htData[szKey] as string;
			}
		}

		private void CheckForNotSupportedTextListEntries( int nProjectHandle )
		{
			// Identical formatted messages are reported only once.
			Hashtable htAlreadyReported = new Hashtable();

			const string kszKeyTextListNotImport = "Project.TextListImportNotCompatible";
			int nCnt = 0;
			string szKey = kszKeyTextListNotImport + nCnt++;
			string szData = _htData[szKey] as string;
			while ( szData != null )
			{
				string[] szSplit = szData.Split('|');
				// Every entry must have at least three '|' fields.
				string szImport = string.Format( Strings.Warning_ImportTextListNotCompatible, szSplit[0], szSplit[1], szSplit[2] );

				// only need to report each import message once here, since only this
				// information is stored, and the information where the visual element is found
				// is lost in this hash value
				if ( !htAlreadyReported.ContainsKey( szImport ) )
				{
					APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Warning, szImport) );
					htAlreadyReported.Add( szImport, null );
				}
				szKey = kszKeyTextListNotImport + nCnt++;
				szData = _htData[szKey] as string;
			}
		}
		
		private void CheckForTypeNoneInterface( int nProjectHandle )
		{
			Hashtable htAlreadyReported = new Hashtable();

			const string kszKeyTypeNoneInstances = "Project.VisuInterfaceTypeNone";
			int nCnt = 0;
			string szKey = kszKeyTypeNoneInstances + nCnt++;
			string szData = _htData[szKey] as string;
			while ( szData != null )
			{
				string[] szSplit = szData.Split('|');
				// Every entry must have at least two '|' fields.
				string szImport = string.Format( Strings.Warning_ImportVisuTypeNoneInterface, szSplit[0], szSplit[1] );

				// only need to report each import message once here, since only this
				// information is stored, and the information where the visual element is found
				// is lost in this hash value
				if ( !htAlreadyReported.ContainsKey( szImport ) )
				{
					APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Warning, szImport) );
					htAlreadyReported.Add( szImport, null );
				}
				szKey = kszKeyTypeNoneInstances + nCnt++;
				szData = _htData[szKey] as string;
			}
		}

		private void AddUserGroupAndUser( IVisuUserManagement userMgmt, string[] passwords, Guid objectGuid, int nLevel, IGlobalTextListObject globalTextList )
		{
			string szName = "Level" + nLevel;
			// Each level gets its own group named "Level" plus its number.
			IVisuGroup group = userMgmt.GetGroups().Create( szName, false, 0, TimeUnit.Hours, false, "" );
			userMgmt.GetGroups().AddGroupToObject(group, -1, userMgmt);
			// "0" is the group name index used when no global text list is available.
			string szGNI = "0";

			if ( globalTextList != null )
			{
				szGNI = globalTextList.AddText( group.Name );
			}
			group.GroupNameIndex = szGNI;
			// The user takes the password for its level if one was stored; otherwise the user name
			// doubles as the password. Example: with two stored passwords, Level5 gets the
			// password "Level5".
			IVisuUser user = userMgmt.GetUser().Create( szName, szName, passwords.Length > nLevel ? passwords[nLevel] : szName, szName, "", false, true );
			userMgmt.GetUser().AddUserToObject(user, -1, userMgmt);
			
			group.AddMember( user );
		}

		private void CheckForUseCurrentVisu( int nProjectHandle )
		{
			if ( this.IsUseCurrentVisuSetIn23 )
			{
				Guid objGuidVisuMgr = FindVisualizationManagerObject(nProjectHandle);
				if (objGuidVisuMgr != Guid.Empty)
				{
					IMetaObject mo = null;
					try
					{
						mo = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, objGuidVisuMgr);
						Debug.Assert(mo != null);
						((IVisualManagerObject5)mo.Object).UseCurrentVisuVariable = true;
					}
					finally
					{
						if (mo != null)
						{
							APEnvironment.ObjectMgr.SetObject(mo, true);
							mo = null;
						}
					}
				}
			}
		}

		private void CheckForVisuUserMgmt( int nProjectHandle )
		{
			if ( this.IsVisuUserMgmtUsedIn23 )
			{
				Guid objGuidVisuMgr = FindVisualizationManagerObject(nProjectHandle);//there should only be one visualization manager, if there are more than one, we use the first found

				if (objGuidVisuMgr != Guid.Empty)//do something to the visualization manager
				{
					IMetaObject mo = null, moTL = null;
					try
					{
						mo = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, objGuidVisuMgr);
						Debug.Assert(mo != null);

						try
						{
							// When the global text list cannot be fetched, it is created and
							// fetched again; if that also fails, a warning is logged and group
							// names stay untranslated.
							moTL = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, ElreViaProjectLibraryConverter.GUID_GLOBALTEXTLISTOBJECT);
						}
						catch ( Exception)
						{
							try
							{
								APEnvironment.ObjectMgr.AddObject (nProjectHandle, Guid.Empty, ElreViaProjectLibraryConverter.GUID_GLOBALTEXTLISTOBJECT, APEnvironment.CreateGlobalTextListObject(), "GlobalTextList");
								moTL = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, ElreViaProjectLibraryConverter.GUID_GLOBALTEXTLISTOBJECT);
							}
							catch ( Exception )
							{
								String sMessage = "GlobalTextList not found. The visualization user management group names cannot not be translated.";
								APEnvironment.MessageStorage.AddMessage( ElreViaProjectLibraryConverter.MessageCategory, new ImportMessage(Severity.Warning, sMessage) );
							}
						}


						// make user level
						String szLevelPasswords = "Project.VisuUserMgmtLevelPasswords";
						String szPWs = _htData[szLevelPasswords] as String;
						string [] szPasswords = null;
						if ( szPWs != null )
						{
							szPasswords = szPWs.Split(',');
						}
						if ( szPasswords == null )
						{
							szPasswords = new string[0];
						}
						for ( int nCnt = 0; nCnt < szPasswords.Length; ++nCnt )
						{
							// Stored passwords are comma separated, and quotes and spaces are
							// trimmed from both ends of each one.
							szPasswords[nCnt] = szPasswords[nCnt].Trim( new char[]{'\'', ' '} );
						}

						IVisualManagerObject5 vm = (IVisualManagerObject5)mo.Object;
						vm.CreateVisuUserManagement();
						IVisuUserManagement umgmt = vm.VisuUserMgmt;
						IGlobalTextListObject gtl = null;
						if ( moTL != null )
						{
							gtl = (IGlobalTextListObject)moTL.Object;
						}
						// Eight levels, 0 to 7, are always created, whatever number of passwords
						// was stored.
						for (int i=0; i<8; i++)
						{ 
							this.AddUserGroupAndUser(umgmt, szPasswords, mo.ObjectGuid, i, gtl );
						}
						
						// An extra "None" group with id 0 is added after the level groups.
						IVisuGroup group = umgmt.GetGroups().Create( "None" );
						group.Id  = 0;
						String tl = "0";
						if ( gtl != null )
						{
							tl = gtl.AddText( group.Name );
						}
						group.GroupNameIndex = tl;
						umgmt.GetGroups().AddGroupToObject( group, -1, umgmt );
					}
					finally
					{
						if (mo != null)
						{
							APEnvironment.ObjectMgr.SetObject(mo, true);
							mo = null;
						}
						if (moTL != null)
						{
							APEnvironment.ObjectMgr.SetObject(moTL, true);
							moTL = null;
						}
					}
				}
				
                // The library insert is tried even when no visualization manager was found, and
                // then Guid.Empty is passed.
                APEnvironment.CreateVisuUserMgmtLibraryInserter().TryToInsertVisuUserMgmtLibrary(nProjectHandle, objGuidVisuMgr);
			}
		}

		/// <summary>
		/// Turns each "Project.UnitConversion" key into one conversion with
		/// ConversionCondition.Always inside a single new unit conversion object.
		/// </summary>
		private void CheckForUnitConversion( int nProjectHandle )
		{
			String szKeyMember = "Project.UnitConversion";

			bool isFirstConversion = true;
			IUnitConversionObject aV3UnitObject = null;
			IConversionType aV3Type = null, defaultV3Type = null;
			UnitConversionObject.IImportV2TypeSettings importV2Setting = null;
			IMetaObject imo = null;
		    Guid guidUnitConversion = Guid.Empty;
			try
			{
				foreach ( object o in _htData.Keys )
				{
					if ( o is string )
					{
						String szO = (String)o;
						if ( szO.StartsWith( szKeyMember ) )
						{
							// The unit conversion object is created lazily on the first matching
							// key, so projects without conversions get no empty object.
							if (isFirstConversion)
							{
								try
								{
									IObjectFactory aObjFactory = APEnvironment.CreateUnitConversionObjectFactory();
									IObject aObject = aObjFactory.Create();
									// A new random guid is used, so running this again adds a
									// second unit conversion object instead of reusing an earlier
									// one.
									guidUnitConversion = APEnvironment.ObjectMgr.AddObject (nProjectHandle, Guid.Empty, Guid.NewGuid(), aObject, "UnitConversion");
                                    aObjFactory.ObjectCreated(nProjectHandle, guidUnitConversion);
									imo = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, guidUnitConversion);
									if (imo != null)
									{
										aV3UnitObject = imo.Object as UnitConversionObject.IUnitConversionObject;
										if (aV3UnitObject == null)
										{
											throw new ArgumentException("Wrong object type for UnitConversionObject");
										}
									}
									IConversionTypeFactory aTypeFactory = APEnvironment.CreateTypeOffsetAndFactorFactory();
									aV3Type = aTypeFactory.CreateConversionType();

									// This keeps a pristine copy of the freshly created type to
									// clone from for every conversion.
									defaultV3Type = (IConversionType)((ICloneable)aV3Type).Clone();
									if ( aV3Type is UnitConversionObject.IImportV2TypeSettings)
										importV2Setting = (UnitConversionObject.IImportV2TypeSettings)aV3Type;
								}
								finally
								{
									// This flag is cleared in a finally block so that a failed
									// creation is not retried for every later key; those keys are
									// then skipped because the unit object stays null.
									isFirstConversion = false;
								}
							}

							// The key is split on '|': field 1 is the offset and field 2 the
							// factor. The key must hold at least three fields or the index access
							// throws; the stored value becomes the conversion's first argument.
							String[] values = szO.Split('|');//1.Offset, 2.Factor, 3.Unit
							string szFactorValue = _htData[szO].ToString();
							if (aV3UnitObject != null)
							{
								string conversion = string.Empty;
								// Each conversion starts from a fresh clone of the default type,
								// so factor or offset values set for one entry never leak into the
								// next.
								aV3Type = (IConversionType)((ICloneable)defaultV3Type).Clone();
								if (aV3Type is UnitConversionObject.IImportV2TypeSettings)
									importV2Setting = (UnitConversionObject.IImportV2TypeSettings)aV3Type;
								// These reset the clone to identity factor 1 and offset 0 before
								// the entry's own values are applied; they assume the clone
								// implements the import interface, since the null checks only come
								// further down.
								importV2Setting.SetFactorValue("1");
								importV2Setting.SetOffsetValue("0");

								if (!string.IsNullOrEmpty(values[1]) && !string.IsNullOrEmpty(values[2]))
								{
									// Example: offset "5" and factor "2" give the text "* 2 + 5",
									// so the factor is applied before the offset.
									conversion = string.Format("* {0} + {1}", values[2], values[1]);
									if ( importV2Setting != null )
									{
										importV2Setting.SetFactorValue(values[2]);
										importV2Setting.SetOffsetValue(values[1]);
									}
								}
								else if (!string.IsNullOrEmpty(values[1]))
								{
									conversion = string.Format("+ {0}", values[1]);
									if ( importV2Setting != null )
										importV2Setting.SetOffsetValue(values[1]);
								}
								else if (!string.IsNullOrEmpty(values[2]))
								{
									conversion = string.Format("* {0}", values[2]);
									if ( importV2Setting != null )
										importV2Setting.SetFactorValue(values[2]);
								}

								IUnitConversionBase aConversion = aV3UnitObject.CreateConversion(szFactorValue, aV3Type, conversion, ConversionCondition.Always, string.Empty);
								aV3UnitObject.AddConversion(aConversion);
							}
						}
					}
				}
			}
			finally
			{
				// The object is written back only if it was fetched for modification, even when a
				// later conversion throws.
				if (imo != null)
				{
					APEnvironment.ObjectMgr.SetObject(imo, true);
					imo = null;
				}
			}
		}

        /// <summary>
        /// Find guid of first applicationobject in the project
        /// </summary>
        /// <param name="nProjectHandle"></param>
        /// <returns>Guid of the first application object found or Guid.Empty if none is present</returns>
        /// <exception cref="Exception">object object could not be retrieved</exception>
        private Guid FindApplication(int nProjectHandle)
        {
            return this.FindFirstObjectOfType(nProjectHandle, typeof(IApplicationObject));
        }

		/// <summary>
		/// Checks if any objects are present which implement IVisualObject
		/// </summary>
		/// <param name="nProjectHandle"></param>
		/// <returns></returns>
		/// <exception cref="Exception">object object could not be retrieved</exception>
		 private bool ContainsVisualizations( int nProjectHandle )
		{
            return this.FindFirstObjectOfType(nProjectHandle, typeof (IVisualObject)) != Guid.Empty;
		}

        /// <summary>
        /// Find guid of first objct of type t in the objectmanager
        /// </summary>
        /// <param name="nProjectHandle"></param>
        /// <param name="t">Type type</param>
        /// <returns>Guid of the first object found or Guid.Empty if none is present</returns>
        /// <exception cref="Exception">object object could not be retrieved</exception>
        private Guid FindFirstObjectOfType(int nProjectHandle, Type t)
        {
            Debug.Assert(t != null);
			IObjectManager aObjMgr = APEnvironment.ObjectMgr;
            foreach( Guid g in aObjMgr.GetAllObjects( nProjectHandle ) )
			{
				IMetaObjectStub aMO = aObjMgr.GetMetaObjectStub( nProjectHandle, g );
                // The type check follows assignability, so objects of derived types also match;
                // the first one in GetAllObjects order wins.
                if (t.IsAssignableFrom(aMO.ObjectType))
				{
					return g;
				}
			}
            return Guid.Empty;
        }

        /// <summary>
        /// Find Guid of targetvisu in objectmanager
        /// </summary>
        /// <param name="nProjectHandle"></param>
        /// <returns>Guid of the first targetvisuobject or Guid.Empty if none is present</returns>
        /// <exception cref="Exception">object object could not be retrieved</exception>
        private Guid FindTargetvisuObject(int nProjectHandle)
        {
            return FindFirstObjectOfType(nProjectHandle, typeof(ITargetVisualizationObject));
        }

        /// <summary>
        /// Find Guid of webvisu in objectmanager
        /// </summary>
        /// <param name="nProjectHandle"></param>
        /// <returns>Guid of the first webvisualizationobject or Guid.Empty if none is present</returns>
        /// <exception cref="Exception">object object could not be retrieved</exception>
        private Guid FindWebvisuObject(int nProjectHandle)
        {
            return FindFirstObjectOfType(nProjectHandle, typeof(IWebVisualizationObject));
        }

        /// <summary>
        /// Find guid of an object within the project which is of type IVisualObject 
        /// and is named 'PLC_VISU' in case insensitive order
        /// </summary>
        /// <param name="nProjectHandle"></param>
        /// <returns>Guid of the first visualization found or Guid.Empty if none is present</returns>
        /// <exception cref="Exception">object object could not be retrieved</exception>
        private Guid FindPlcVisu(int nProjectHandle)
        {
			IObjectManager aObjMgr = APEnvironment.ObjectMgr;
			foreach( Guid g in aObjMgr.GetAllObjects( nProjectHandle ) )
			{
				IMetaObjectStub aMO = aObjMgr.GetMetaObjectStub( nProjectHandle, g );
                // The name is compared case-insensitively by upper-casing it with the invariant
                // culture.
                if (typeof(IVisualObject).IsAssignableFrom(aMO.ObjectType) && String.Equals(aMO.Name.ToUpperInvariant(), "PLC_VISU"))
				{
					return g;
				}
			}
            return Guid.Empty;
        }

        /// <summary>
        /// Find guid of first visualmanager object in the project
        /// </summary>
        /// <param name="nProjectHandle"></param>
        /// <returns>Guid of the first visualmanager object found or Guid.Empty if none is present</returns>
        /// <exception cref="Exception">object object could not be retrieved</exception>
        private Guid FindVisualizationManagerObject(int nProjectHandle)
        {
            return this.FindFirstObjectOfType(nProjectHandle, typeof(IVisualManagerObject));
        }
		/// <summary>
		/// Holds the imported settings as flat key/value pairs; string keys either name one setting
		/// or carry packed fields after a prefix, and every Check method only reads it.
		/// </summary>
		[DefaultDuplication(DuplicationMethod.Reference)]
		[DefaultSerialization("Data")]
		[StorageVersion("3.4.3.0")]
		Hashtable		_htData		= new Hashtable();
	}
}
