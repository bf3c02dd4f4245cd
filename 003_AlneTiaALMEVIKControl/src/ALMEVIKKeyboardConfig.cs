/*
 * Value sets for keyboard options and exit results. Five on/off options share one pattern, Default
 * = -1, Disable = 0, Enable = 1, and the size option also uses -1 for Default, while the keyboard
 * type starts Default at 0 and the repeat messages start at 1.
 */
namespace AlneTia.ALMEVIKControl
{
  public enum ALMEVIKKeyboardDenApplicationEnable
  {
    Default = -1,
    Disable = 0,
    Enable = 1
  }

	public enum ALMEVIKKeyboardExitCode
	{
		KBD_EXITCODE_MODORU		= 0,
		KBD_EXITCODE_SOU		= 100,
		KBD_EXITCODE_MOUSE		= 101,
		KBD_EXITCODE_VOICE		= 200,
		/// <summary>
		/// VOICE and VOICE_MIN share 200, and with VOICE_MAX at 210 they bound a span of voice exit
		/// codes from 200 to 210.
		/// </summary>
		KBD_EXITCODE_VOICE_MIN	= 200,
		KBD_EXITCODE_VOICE_MAX	= 210,
	}

  public enum ALMEVIKKeyboardIEMenuEnable
  {
    Default = -1,
    Disable = 0,
    Enable = 1
  }

  public enum ALMEVIKKeyboardInternetLineMenuEnable
  {
    /// <summary>
    /// Default and Internet are both 0, so they compare equal.
    /// </summary>
    Default = 0,
    Internet = 0,
    Line = 1,
  }

  public enum ALMEVIKKeyboardLineMesssage
  {
    KBD_REPEAT_START = 1,	//押下                                                 
    KBD_REPEAT_END = 2	//押下終了
  } 

  public enum ALMEVIKKeyboardMoveEnable
  {
    Default = -1,
    Disable = 0,
    Enable = 1
  }

  public enum ALMEVIKKeyboardSendButtonEnable
  {
    Default = -1,
    Disable = 0,
    Enable = 1
  }

  public enum ALMEVIKKeyboardSize
  {
    Default = -1,
    Small = 0,
    Big = 1,
    Normal = 2
  }

  public enum ALMEVIKKeyboardType
  {
    Default = 0,

    HiraganaA = 1,
    HiraganaB = 2,
    KatakanaA = 3,
    KatakanaB = 4,
    Alphabet = 5,
    Internet = 6,
    Symbol = 7,
    Number = 8,
    KaiwaB = 9,
		LINE = 10
  }

  public enum ALMEVIKKeyboardVoiceBD
  {
    Default = -1,
    Disable = 0,
    Enable = 1
  }
}
