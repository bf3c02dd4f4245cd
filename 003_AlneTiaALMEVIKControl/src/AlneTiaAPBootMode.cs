/*
 * Application boot modes: Default is 0 and DenComeBack is 1.
 */
namespace AlneTia.ALMEVIKControl
{
	/// <summary>
	/// SystemAPBootModeはIAlneTiaTask.hで定義されているものと同一でなければならない。
	/// </summary>
	public enum AlneTiaAPBootMode
	{
    Default = 0,
    DenComeBack = 1
  }
}
