namespace _3S.ElreVia.ObneLia
{
	using System;
	using System.Text;
	using System.Windows.Forms;
	using System.IO;

	/// <summary>
	/// Dialog für die Konfliktlösung der Library-Referenzen.
	/// </summary>
	public partial class LibraryReferenceConverterDialog : System.Windows.Forms.Form
	{
		private string _stAbsolutePath;
		private LibraryReferenceConverterMethod _method;
		private string _stLibraryName;
		private bool _bRemember;

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public LibraryReferenceConverterDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Absoluter Pfad der Library.
		/// </summary>
		/// <param name="stAbsolutePath">Der absolute Pfad.</param>
		internal void Initialize(string stAbsolutePath)
		{
			// Must be called before the dialog is shown, because OnLoad reads the path only once.
			// A null or empty path leaves the library line blank.
			_stAbsolutePath = stAbsolutePath;
		}

		/// <summary>
		/// Gewählte Methode.
		/// </summary>
		internal LibraryReferenceConverterMethod Method
		{
			get { return _method; }
		}

		/// <summary>
		/// Gewählter Library-Name.
		/// </summary>
		internal string LibraryName
		{
			get { return _stLibraryName; }
		}

		/// <summary>
		/// Soll die Antwort gemerkt werden.
		/// </summary>
		internal bool Remember
		{
			get { return _bRemember; }
		}

		/// <summary>
		/// OnLoad implementation.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!string.IsNullOrEmpty(_stAbsolutePath))
			{
				_libraryReferenceTextBox.Text = string.Format("{0} ({1})", Path.GetFileName(_stAbsolutePath), Path.GetDirectoryName(_stAbsolutePath));
			}
			// The label shows the required-library prompt until a library is chosen with Browse.
			_displayNameTextBox.Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "LibraryRequired");
			UpdateControlStates();
		}

		#region GUI interaction

		/// <summary>
		/// Aktualisiert den Status der Controls.
		/// </summary>
		private void UpdateControlStates()
		{
			// Browse and the chosen name apply only to the use-installed option, so they are
			// enabled only while it is checked.
			_browseButton.Enabled = _useRadioButton.Checked;
			_displayNameTextBox.Enabled = _useRadioButton.Checked;
		}

		/// <summary>
		/// Convert wird gewählt.
		/// </summary>
		private void _convertRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		/// <summary>
		/// Use wird gewählt.
		/// </summary>
		private void _useRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		/// <summary>
		/// Ignore wird gewählt.
		/// </summary>
		private void _ignoreRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		/// <summary>
		/// OK wird geclickt.
		/// </summary>
		private void _okButton_Click(object sender, EventArgs e)
		{
			if (_convertRadioButton.Checked)
			{
				_method = LibraryReferenceConverterMethod.ConvertAndInstall;
			}
			else if (_useRadioButton.Checked)
			{
				// The method is set before the check, so after a rejected OK it already reads
				// UseInstalled while the dialog stays open.
				_method = LibraryReferenceConverterMethod.UseInstalled;
				if (string.IsNullOrEmpty(_stLibraryName))
				{
					APEnvironment.Engine.MessageService.Error(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "LibraryRequired"));
					_browseButton.Focus();
					return;
				}
			}
			else if (_ignoreRadioButton.Checked)
			{
				_method = LibraryReferenceConverterMethod.Ignore;
			}
			// Cancel never reaches this handler, so a fresh dialog then reports Remember as false.
			_bRemember = _rememberCheckBox.Checked;
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Browse Button wird geclickt.
		/// </summary>
		private void _browseButton_Click(object sender, EventArgs e)
		{
			string stTitle = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "SelectLibrary");
			string stText = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "SelectLibraryDescription");
			string stSelectedLibrary = APEnvironment.LibraryUIServices.SelectLibrary(this, stTitle, stText);
			// Null means the selection was cancelled, and any earlier choice is kept.
			if (stSelectedLibrary != null)
			{
				_displayNameTextBox.Text = stSelectedLibrary;
				_stLibraryName = stSelectedLibrary;
			}
		}
		#endregion
	}
}
