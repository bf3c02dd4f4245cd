namespace AlneTia.ALMEVIKControl
{
	// スキャンの進む向き
	public enum ScanOrder
	{
		/// <summary>
		/// Value is the index step: Ascending (1) moves forward, Descending (-1) moves back.
		/// </summary>
		Descending = -1,
		Ascending = 1
	}
}
