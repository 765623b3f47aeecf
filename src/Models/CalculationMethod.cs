namespace Mecca.Models
{
	/// <summary>
	/// The comments name the organisation behind each method's convention.
	/// </summary>
	public enum CalculationMethod
	{
		SIA, // SHIA Ithna-Ashari
		KUIS, // University of Islamic Sciences, Karachi
		ISNA, // Islamic Society of North America (ISNA)
		MWL, // Muslim World League (MWL)
		MUQ, // Umm al-Qura, Makkah
		EGAS, // Egyptian General Authority of Survey
		CICOT
	}
}
