/*
 * Supplies the message category and the message type under which the converter reports import
 * errors. The category's icon and caption come from the assembly's resources. Each message carries
 * only a severity and a text and points to no object or source location, as the fixed -1,
 * Guid.Empty and zero values show.
 */
using System;
using System.Text;

using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Attributes;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Messages;

using System.Resources;
using _3S.ElreVia.Core.Forms;
using Resources = _3S.ElreVia.ObneLia.Strings;

namespace _3S.ElreVia.ObneLia
{   
    /// <summary>
    /// The TypeGuid identifies this category to the platform's component system.
    /// </summary>
    [TypeGuid("{99448A91-5C77-4509-AF1C-74761362644D}")]
    public class ImportMessageCategory : IMessageCategory
    {
        #region IMessageCategory Member

        public System.Drawing.Icon Icon
        {
            get
            {
                // base.GetType() is this runtime type, so the icon is looked up in this class's
                // assembly.
                return APEnvironment.Engine.ResourceManager.GetIcon(base.GetType(), "_3S.ElreVia.ObneLia.Resources.MessageCategory.ico");
            }
        }

        public string Text
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ImportMessageCategory");
            }
        }

        #endregion
    }

    public class ImportMessage : IMessage
    {
        private Severity _severity;
        private string _stText;

        public ImportMessage(Severity severity, string stText)
        {
            _severity = severity;
            _stText = stText;
        }

        #region IMessage Member

        /// <summary>
        /// -1 here and in ProjectHandle means no position and no project; ObjectGuid is Guid.Empty
        /// for the same reason.
        /// </summary>
        public long Position
        {
            get { return -1; }
        }

        public Severity Severity
        {
            get { return _severity; }
        }

        public Guid ObjectGuid
        {
            get { return Guid.Empty; }
        }

        public short PositionOffset
        {
            get { return 0; }
        }

        public short Length
        {
            get { return 0; }
        }

        public string Text
        {
            get { return _stText; }
        }

        public int ProjectHandle
        {
            get { return -1; }
        }

        #endregion
    }   
}
