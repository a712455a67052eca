namespace _3S.ElreVia.ObneLia
{
	/// <summary>
	/// How a target or web visualization that the 2.3 project did not use is converted. The order
	/// is that of the option page's combo box items, whose selected index is cast to this type.
	/// </summary>
	public enum VisuTargetsettingConversion
	{
		NotSpecified,
		AskUser,
		DependingOnV3DevDesc,
		TryToImitate23Behaviour
	}
}
