namespace _3S.ElreVia.ObneLia
{
	/// <summary>
	/// Gewählte Methode des LibraryReferenceConverterDialog.
	/// </summary>
	public enum LibraryReferenceConverterMethod
	{
		ConvertAndInstall,
		UseInstalled,
		Ignore
	}
}
