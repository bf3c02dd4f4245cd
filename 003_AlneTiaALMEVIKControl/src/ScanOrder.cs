namespace AlneTia.ALMEVIKControl
{
	// スキャンの進む向き
	public enum ScanOrder
	{
		/// <summary>
		/// Value is the index step: 1 moves forward, -1 moves back.
		/// </summary>
		Descending = 1,
		Ascending = -1
	}
}
