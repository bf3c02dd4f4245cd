namespace AlneTia.ALMEVIKControl
{
	/// <summary>
	/// RelayBootModeはIRelayManualCall.cpp　5641行付近で定義されているものと同一でなければならない。
	/// </summary>
	public enum ALMEVIKRelayBootMode
	{
    /// <summary>
    /// Order sets the values, so it must match the host's boot modes; Num counts them.
    /// </summary>
    GazeInputMode,
    Num
  }
}
