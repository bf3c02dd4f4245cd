/*
 * Loads the application's settings from an XML file in the data folder into one static instance.
 * If the file is missing or does not parse, it is first restored from a backup or from a default
 * copy. After a successful load the file is copied to that backup. Each named setting found under
 * SettingList becomes a SettingItem, held both in its own field and in a hashtable keyed by name;
 * lookup by name, change detection, reset and save all run through that hashtable. Speech
 * parameters come from four of those items by mapping each one's current text back to a number and
 * caching the results in a ReadInfo struct. DataTag holds where a setting's choices live and
 * converts to and from a Data XML element.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Management;
using System.IO;
using System.Text;
using AlneTia.DenUtil;
using AlneTia.ALMEVIKControl;
using AlneTia.DorbeRex.DENCFGEU.Properties;

namespace AlneTia.DorbeRex.DENCFGEU
{
  /// <summary>
  /// 設定処理クラス
  /// </summary>
  public class ConfigInfo
  {
    /// <summary>
    /// 唯一のインスタンス生成(シングルトンパターンを想定)
    /// </summary>
    private static readonly ConfigInfo _instance = new ConfigInfo();

    /// <summary>
    /// システム管理者用構成ファイル情報
    /// </summary>
    private readonly string _systemConfigFilePath;

    /// <summary>
    /// 設定後確定される構成ファイル情報
    /// </summary>
    private readonly string _configFilePath;

    /// <summary>
    /// 分かち書き例文
    /// </summary>
    private string _readoutSampleText;

    /// <summary>
    /// 読み上げ設定情報
    /// </summary>
    private ReadInfo _readInfo;
    /// <summary>
    /// Four speech parameters filled by ReadoutValueUpdate. Because this is a struct,
    /// CurrentReadInfo hands out a copy, and changes a caller makes to it do not reach the cached
    /// values.
    /// </summary>
    public struct ReadInfo
    {
      private int kind;
      private int speed;
      private int pitch;
      private int volume;

      /// <summary>
      /// Zeroes every parameter; Initialize calls it before parsing, so the values read as zero
      /// until ReadoutValueUpdate succeeds for them.
      /// </summary>
      public void Init()
      {
        kind = 0;
        speed = 0;
        pitch = 0;
        volume = 0;
      }
      public int Kind
      {
        get { return kind; }
        set { kind = value; }
      }
      public int Speed
      {
        get { return speed; }
        set { speed = value; }
      }
      public int Pitch
      {
        get { return pitch; }
        set { pitch = value; }
      }
      public int Volume
      {
        get { return volume; }
        set { volume = value; }
      }
    }

    /// <summary>
    /// ユーザ領域エリア
    /// </summary>
    private Rectangle _userCtrlArea = Rectangle.Empty;

    /// <summary>
    /// タイトルデフォルトフォント
    /// </summary>
    private Font _fontTitle = new Font(FontFamily.GenericSansSerif, 30);

    /// <summary>
    /// 基本デフォルトフォント
    /// </summary>
    private Font _fontBasic = new Font(FontFamily.GenericSansSerif, 26);

    /// <summary>
    /// 各設定項目情報を設定
    /// </summary>
    private Hashtable _hsSettingItems = new Hashtable();

    #region 各種設定項目プロパティ
    //文字サイズ
    private SettingItem _fontSize;
    //走査速度
    private SettingItem _scanSpeed;
    //文字パネルのフル表示サイズ
    private SettingItem _mojiPanelSize;
    //文字パネルのフル表示時スケール
    private SettingItem _mojiPanelScale;
    //音響機能
    private SettingItem _soundFunction;
    //読上げ種類
    private SettingItem _readType;
    //声の性別
    private SettingItem _readVoiceType;
    //読上げ速度
    private SettingItem _readSpeedType;
    //声の高さ
    private SettingItem _readVoicePitch;
    //音量
    private SettingItem _readVolume;
    //ブラウザサイズ
    private SettingItem _browserPanelSize;
    //ブラウザ操作パネルの検索エンジン
    private SettingItem _browserSearchEngine;
    //Windowsの操作パネル
    private SettingItem _winCtrlPanel;

    /// <summary>
    /// The item currently chosen for editing, set by SetConfigTarget or the TargetItem setter; it
    /// is null when the requested name was not registered.
    /// </summary>
    private SettingItem _targetItem;
    #endregion
    #region アクセッサメソッド(定義)
    /// <summary>
    /// インスタンス取得
    /// </summary>
    public static ConfigInfo Instance
    {
      get
      {
        return _instance;
      }
    }

    /// <summary>
    /// システム管理者用ファイル情報
    /// </summary>
    public string SystemConfigFilePath
    {
      get
      {
        return _systemConfigFilePath;
      }
    }

    /// <summary>
    /// 通常ファイル情報
    /// </summary>
    public string ConfigFilePath
    {
      get
      {
        return _configFilePath;
      }
    }

    /// <summary>
    /// ユーザ領域エリア
    /// </summary>
    public Rectangle UserCtrlArea
    {
      get
      {
        return _userCtrlArea;
      }
      set
      {
        _userCtrlArea = value;
      }
    }

    /// <summary>
    /// タイトルデフォルトフォント
    /// </summary>
    public Font FontTitle
    {
      get { return _fontTitle; }
      set { _fontTitle = value; }
    }

    /// <summary>
    /// 基本デフォルトフォント
    /// </summary>
    public Font FontBasic
    {
      get { return _fontBasic; }
      set { _fontBasic = value; }
    }
    #endregion
    #region アクセッサメソッド(委譲先はprivate)
    /// <summary>
    /// Each accessor returns null when the matching Setting node was absent from the file, or when
    /// loading stopped before reaching it.
    /// </summary>
    internal SettingItem FontSize { get { return _fontSize; } }
    internal SettingItem ScanSpeed { get { return _scanSpeed; } }
    internal SettingItem MojiPanelSize { get { return _mojiPanelSize; } }
    internal SettingItem MojiPanelScale { get { return _mojiPanelScale; } }
    internal SettingItem SoundFunction { get { return _soundFunction; } }
    internal SettingItem ReadType { get { return _readType; } }
    internal SettingItem ReadVoiceType { get { return _readVoiceType; } }
    internal SettingItem ReadSpeedType { get { return _readSpeedType; } }
    internal SettingItem ReadVoicePitch { get { return _readVoicePitch; } }
    internal SettingItem ReadVolume { get { return _readVolume; } }
    internal SettingItem BrowserPanelSize { get { return _browserPanelSize; } }
    internal SettingItem BrowserSearchEngine { get { return _browserSearchEngine; } }
    internal SettingItem WinCtrlPanel { get { return _winCtrlPanel; } }
    internal SettingItem TargetItem
    {
      get { return _targetItem; }
      set { _targetItem = value; }
    }
    #endregion
    /// <summary>
    /// 初期化処理
    /// </summary>
    private ConfigInfo()
    {
      Cmn.In("ConfigInfo:ConfigInfo()");
      try
      {
        // Both paths are fixed here for the life of the instance because the fields are readonly;
        // the file names come from application settings and the folder from ALMEVIKUtils.
        _systemConfigFilePath = Path.Combine(ALMEVIKUtils.DenNoSinDataFolder, Settings.Default.SettingFile);
        _configFilePath = Path.Combine(ALMEVIKUtils.DenNoSinDataFolder, Settings.Default.LocalSettingFile);

        // 各項目を初期化
        Initialize();
      }
      catch (Exception ex)
      {
        // Logged and swallowed, so a failure here leaves the singleton with whatever fields were
        // assigned before it.
        Cmn.ExceptionHandler(ex, "ConfigInfo:ConfigInfo()");
      }
      Cmn.Out("ConfigInfo:ConfigInfo():END");
    }

    /// <summary>
    /// 各項目を設定ファイルをもとに初期化
    /// </summary>
    private void Initialize()
    {
      Cmn.In("ConfigInfo:Initialize()");
      XmlDocument xdoc = new XmlDocument();
      // A null resolver stops the loader from fetching external DTDs or entities referenced by the
      // file.
      xdoc.XmlResolver = null;
      // Stays true only if the first Load succeeds; it decides whether the file is restored or
      // backed up.
      bool loaded = true;
      try
      {
        // A file that does not parse or does not exist is restored below. Any other failure, such
        // as a missing folder or denied access, propagates to the constructor's handler and skips
        // the rest of Initialize, leaving every setting item null.
        xdoc.Load(_configFilePath);
      }
      catch (Exception ex) when (ex is XmlException || ex is FileNotFoundException)
      { 
        // 無いとき、上書き破壊されているとき
        loaded = false;
        Cmn.Out("Initialize() : DENCFGEU.XMLのLOADで例外が発生しました。 ");
      }
      // The backup in the data folder is preferred, and the default copy in the program folder is
      // used only when no backup exists. This block is outside any try here, so if the chosen
      // source is also missing, File.Copy throws to the constructor's handler and no setting item
      // is parsed.
      if (loaded == false)
      {
        string backFile = Path.Combine(ALMEVIKUtils.DenNoSinDataFolder, "bakDENCFGEU.XML");
        if (File.Exists(backFile) == false)
        {
          backFile = Path.Combine(ALMEVIKUtils.DenNoSinProgramFolder, @"DEFAULT\_DENCFGEU.XML");
        }
        // Overwrite is true so a corrupted file is replaced in place.
        File.Copy(backFile, _configFilePath, true);
        Cmn.Out("例外が発生したためDENCFGEU.XMLを作成しました。");
      }
      else
      {
        // 成功したらバックアップを作成する
        string bakFile = Path.Combine(ALMEVIKUtils.DenNoSinDataFolder, "bakDENCFGEU.XML");
        // The backup is written only right after the file parsed, so the restore path above copies
        // back content that was loadable when it was saved.
        File.Copy(_configFilePath, bakFile, true);
      }
      // The file is loaded again so both paths parse what is now on disk; in the restore path xdoc
      // holds nothing yet. If the restored copy also fails to parse, the catch below logs it and
      // no items are registered.
      try
      {
        // 読上げ設定情報初期化
        _readInfo.Init();
        //Xmlを解析
        xdoc.Load(_configFilePath);

        #region 設定一覧を解析
        // If SettingList is absent, all thirteen item fields stay null and the hashtable stays
        // empty, so CheckAllModifyFlag returns false and Reset and Save do nothing; only the
        // sample text is still set.
        XmlNode parentNode = xdoc.SelectSingleNode(@"ApplicationSetting/ApplicationProperties/SettingList");
        XmlNode xNode = null;
        if (parentNode != null)
        {
          //文字サイズ
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='FontSize']");
          // Every setting below follows this pattern: a missing node leaves the field null and the
          // name unregistered. SelectSingleNode returns only the first match, so a repeated Name
          // in the file cannot cause a duplicate-key error in Add.
          if (xNode != null)
          {
            _fontSize = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("FontSize", _fontSize);
          }
          //走査速度
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='ScanSpeed']");
          if (xNode != null)
          {
            _scanSpeed = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("ScanSpeed", _scanSpeed);
          }
          //文字パネルのフル表示サイズ
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='MojiPanelSize']");
          if (xNode != null)
          {
            _mojiPanelSize = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("MojiPanelSize", _mojiPanelSize);
          }
          //文字パネルのフル表示時スケール
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='MojiPanelScale']");
          if (xNode != null)
          {
            _mojiPanelScale = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("MojiPanelScale", _mojiPanelScale);
          }
          //音響機能
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='SoundFunction']");
          if (xNode != null)
          {
            _soundFunction = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("SoundFunction", _soundFunction);
          }
          //読上げ種類
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='ReadType']");
          if (xNode != null)
          {
            _readType = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("ReadType", _readType);
          }
          //声の性別
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='ReadVoiceType']");
          if (xNode != null)
          {
            _readVoiceType = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("ReadVoiceType", _readVoiceType);
          }
          //読上げ速度
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='ReadSpeedType']");
          if (xNode != null)
          {
            _readSpeedType = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("ReadSpeedType", _readSpeedType);
          }
          //声の高さ
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='ReadVoicePitch']");
          if (xNode != null)
          {
            _readVoicePitch = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("ReadVoicePitch", _readVoicePitch);
          }
          //音量
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='ReadVolume']");
          if (xNode != null)
          {
            _readVolume = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("ReadVolume", _readVolume);
          }
          //ブラウザサイズ
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='BrowserPanelSize']");
          if (xNode != null)
          {
            _browserPanelSize = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("BrowserPanelSize", _browserPanelSize);
          }
          //ブラウザ操作パネルの検索エンジン
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='BrowserSearchEngine']");
          if (xNode != null)
          {
            _browserSearchEngine = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("BrowserSearchEngine", _browserSearchEngine);
          }
          //Windowsの操作パネル
          xNode = parentNode.SelectSingleNode(@"Setting[@Name='WinCtrlPanel']");
          if (xNode != null)
          {
            _winCtrlPanel = SettingItem.XmlParser(xNode);
            _hsSettingItems.Add("WinCtrlPanel", _winCtrlPanel);
          }
        }
        #endregion
        #region 音読サンプル文を解析
        // A missing node falls back to the resource text; a present but empty node gives an empty
        // string, not the fallback.
        XmlNode readoutTextNode = xdoc.SelectSingleNode(@"ApplicationSetting/ApplicationProperties/ReadoutSampleText");
        if (readoutTextNode != null)
        {
          _readoutSampleText = readoutTextNode.InnerText;
        }
        else
        {
          _readoutSampleText = Resources.strReadSampleText;
        }
        #endregion
      }
      catch (Exception ex)
      {
        // Items parsed before the failure stay registered, while later fields remain null.
        Cmn.ExceptionHandler(ex, "ConfigInfo:Initialize()");
      }
      finally
      {
        Cmn.Out("ConfigInfo:Initialize():END");
      }
    }

    /// <summary>
    /// 編集対象項目情報の登録
    /// <para>設定値が見つからなかった場合はnullを返却</para>
    /// </summary>
    internal SettingItem SetConfigTarget(string targetItemName)
    {
      Cmn.In("ConfigInfo:SetConfigTarget()");
      try
      {
        // The Hashtable indexer returns null for an unknown name, so the target becomes null
        // without an exception. A null name throws ArgumentNullException, which the catch turns
        // into a null target as well.
        _targetItem = (SettingItem)_hsSettingItems[targetItemName];
        return _targetItem;
      }
      catch (Exception ex)
      {
        Cmn.ExceptionHandler(ex);
        _targetItem = null;
        return null;
      }
      finally
      {
        // The finally block runs after the return value is fixed and logs the chosen item's name,
        // or "Null".
        string ret = "Null";
        if (_targetItem != null)
        {
          ret = _targetItem.Name;
        }
        Cmn.Out("ConfigInfo:SetConfigTarget():Ret=" + ret);
      }
    }

    /// <summary>
    /// 全てのモデファイフラグを確認し、変更があるかどうかを確認する。
    /// </summary>
    /// <returns></returns>
    public bool CheckAllModifyFlag()
    {
      Cmn.In("ConfigInfo:CheckAllModifyFlag()");
      bool ret = false;
      try
      {
        StringBuilder sb;
        // The loop stops at the first modified item, so only that one is traced. Hashtable order
        // is unspecified, so which item that is can vary. On an exception the method returns false
        // unless a change was already found.
        foreach (SettingItem item in _hsSettingItems.Values)
        {
          if (item.IsModify)
          {
            sb = new StringBuilder();
            sb.Append("次の項目に設定変更がありました。");
            sb.Append(item.Name + " : ");
            sb.Append(item.CurrentData);
            Cmn.Trace(sb.ToString(), CustomTraceCategory.Variable);
            ret = true;
            break;
          }
        }
      }
      catch (Exception ex)
      {
        Cmn.ExceptionHandler(ex, "ConfigInfo:CheckAllModifyFlag()");
      }
      Cmn.Out("ConfigInfo:CheckAllModifyFlag():Ret=" + ret.ToString());
      return ret;
    }

    /// <summary>
    /// 設定項目全てを、起動時点の設定に戻します。
    /// </summary>
    public void ResetSettings()
    {
      Cmn.In("ConfigInfo:ResetSettings()");
      try
      {
        // Calls Reset on every registered item; an exception from one item ends the loop, so items
        // after it are not reset.
        foreach (SettingItem item in _hsSettingItems.Values)
        {
          item.Reset();
        }
      }
      catch (Exception ex)
      {
        Cmn.ExceptionHandler(ex, "ConfigInfo:ResetSettings()");
      }
      Cmn.Out("ConfigInfo:ResetSettings():Ret=Void");
    }

    /// <summary>
    /// 変更があった設定項目のみを保存する
    /// </summary>
    public void SaveSettings()
    {
      Cmn.In("ConfigInfo:SaveSettings()");
      try
      {
        StringBuilder sb = new StringBuilder();
        // Save is called on every registered item whatever its modify flag, so skipping unchanged
        // items depends on SettingItem.Save. The results for all items are joined into a single
        // trace message.
        foreach (SettingItem item in _hsSettingItems.Values)
        {
          if (item != null)
          {
            sb.Append(item.Name);
            if (item.Save())
            {
              sb.Append(" の設定を保存しました。");
            }
            else
            {
              sb.Append(" の設定は保存できませんでした。");
            }
          }
        }
        Cmn.Trace(sb.ToString(), CustomTraceCategory.Variable);
      }
      catch (Exception ex)
      {
        Cmn.ExceptionHandler(ex, "ConfigInfo:SaveSettings()");
      }
      Cmn.Out("ConfigInfo:SaveSettings():Ret=Void");
    }

    /// <summary>
    /// 引数にて渡された項目名に対応した選択肢の値を返却する
    /// </summary>
    /// <param name="name">項目名</param>
    /// <returns></returns>
    public string GetCurrentDataByItemName(string name)
    {
      Cmn.In("ConfigInfo:GetCurrentDataByItemName()");
      string data = string.Empty;
      try
      {
        // An unregistered name returns an empty string. A null name throws inside the indexer,
        // which is caught and also gives an empty string.
        if (_hsSettingItems != null)
        {
          SettingItem item = (SettingItem)_hsSettingItems[name];
          if (item != null)
          {
            data = item.CurrentData;
          }
        }
        return data;
      }
      catch (Exception ex)
      {
        Cmn.ExceptionHandler(ex, "ConfigInfo:GetCurrentDataByItemName()");
        return data;
      }
      finally
      {
        Cmn.Out("ConfigInfo:GetCurrentDataByItemName():END");
      }
    }

    /// <summary>
    /// 対象項目の値を取得する
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    private int GetReadValue(SettingItem item)
    {
      // -1 is the failure marker that ReadoutValueUpdate checks for, so a stored value of -1
      // cannot be told apart from a failure. A null tag or item list also returns -1, without any
      // trace.
      int ret = -1;
      if (item == null)
      {
        return ret;
      }
      try
      {
        string currData = item.CurrentData;
        SettingTag tag = item.SettingTag;

        if (tag != null)
        {
          ItemListTag items = tag.ItemListTag;
          if (items != null)
          {
            StringBuilder sb = new StringBuilder();
            sb.Append("設定項目 ( ");
            sb.Append(item.Name);
            sb.Append(" )  ");

            // Maps the item's current display text back to its stored values and reads entry "1".
            // For example, if entry "1" is "3", the method returns 3. A missing entry "1" gives
            // null, which fails TryParse and returns -1. A null table throws, and the catch
            // returns the still-unchanged -1.
            Hashtable value = items.GetValueByItemText(currData);
            if (value.Count >= 1)
            {
              string strValue = (string)value["1"];
              // A non-numeric value is traced and gives -1, the failure marker.
              if (Int32.TryParse(strValue,out ret))
              {
                sb.Append("設定値を取得しました。");
              }
              else
              {
                ret = -1;
                sb.Append("【ERROR】設定値を数値に変換できません。");
              }
              sb.Append(" ( ");
              sb.Append(strValue);
              sb.Append(" )");
            }
            else
            {
              sb.Append("【ERROR】設定値を取得できません。");
            }

            Cmn.Trace(sb.ToString(), CustomTraceCategory.Function);
          }  
        }
      }
      catch (Exception ex)
      {
        Cmn.ExceptionHandler(ex);
      }
      return ret;
    }

    /// <summary>
    /// 読上げ設定情報を更新する
    /// </summary>
    /// <returns></returns>
    public bool ReadoutValueUpdate()
    {
      // The four values are read in a fixed order, and the method returns false at the first one
      // that gives -1. Fields updated before that point keep their new values and later ones keep
      // their old ones. For example, if speed fails, Kind is updated but Speed, Pitch and Volume
      // are not. A setting missing from the file yields -1, and so false.
      int val = 0;

      // 読上げ種別
      // 声の性別(声種別)
      val = GetReadValue(_readVoiceType);
      if (val != -1)
      {
        _readInfo.Kind = val;
      }
      else
      {
        Cmn.Trace("「声の性別」の値を取得できません。", CustomTraceCategory.Variable);
        return false;
      }

      // 読上げ速度
      val = GetReadValue(_readSpeedType);
      if (val != -1)
      {
        _readInfo.Speed = val;
      }
      else
      {
        Cmn.Trace("「読上げ速度」の値を取得できません。", CustomTraceCategory.Variable);
        return false;
      }

      // 声の高さ
      val = GetReadValue(_readVoicePitch);
      if (val != -1)
      {
        _readInfo.Pitch = val;
      }
      else
      {
        Cmn.Trace("「声の高さ」の値を取得できません。", CustomTraceCategory.Variable);
        return false;
      }

      // 読上げ音量
      val = GetReadValue(_readVolume);
      if (val != -1)
      {
        _readInfo.Volume = val;
      }
      else
      {
        Cmn.Trace("「読上げ音量」の値を取得できません。", CustomTraceCategory.Variable);
        return false;
      }

      return true;
    }

    /// <summary>
    /// 音読サンプル文を返します。
    /// </summary>
    public string ReadoutSampleText
    {
      // Null if loading failed before the sample-text step ran.
      get { return _readoutSampleText; }
    }

    /// <summary>
    /// 音読設定情報
    /// </summary>
    public ReadInfo CurrentReadInfo
    {
      // Returns a copy holding the values from the last successful steps of ReadoutValueUpdate, or
      // all zeros before any call.
      get { return _readInfo; }
    }
  }

  #region データ定義
  /// <summary>
  /// 設定項目情報を取得する際に使用する、取得先情報
  /// </summary>
  class DataTag
  {
    /// <summary>
    /// Every field stays null unless the matching child element appears in the parsed XML.
    /// </summary>
    private string _file;// 設定XMLファイル
    private string _xpath;// 選択肢を含む階層情報
    private string _section;// iniファイルの場合、どのSection内のKeyを参照するか
    private string _key;// 選択肢リスト1つを格納しているキーの名称
    private string _value;// 現在有効な設定項目値をセットしている対象オブジェクト

    /// <summary>
    /// プロパティ:File
    /// </summary>
    public string File
    {
      get { return _file; }
      set { _file = value; }
    }

    /// <summary>
    /// プロパティ:XPath
    /// </summary>
    public string Xpath
    {
      get { return _xpath; }
      set { _xpath = value; }
    }

    /// <summary>
    /// プロパティ:Section
    /// </summary>
    public string Section
    {
      get { return _section; }
      set { _section = value; }
    }

    /// <summary>
    /// プロパティ:Key
    /// </summary>
    public string Key
    {
      get { return _key; }
      set { _key = value; }
    }

    /// <summary>
    /// プロパティ:Value
    /// </summary>
    public string Value
    {
      get { return _value; }
      set { _value = value; }
    }

    /// <summary>
    /// XML 文字列からオブジェクトを作成します。
    /// </summary>
    /// <param name="xml">xml文字列</param>
    /// <returns>作成された DataTag</returns>
    public static DataTag XmlParser(string xml)
    {
      // Each child element is optional, and a missing one leaves its property null. Any parse
      // failure is swallowed and the object is returned with the properties set so far, all null
      // if LoadXml itself failed.
      DataTag ret = new DataTag();
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(xml);
        // The paths start at a root element named Data, so XML with any other root parses without
        // error but sets nothing.
        XmlNode node = doc.SelectSingleNode("Data/File");
        if (node != null)
        {
          ret.File = node.InnerText;
        }
        node = doc.SelectSingleNode("Data/XPath");
        if (node != null)
        {
          ret.Xpath = node.InnerText;
        }
        node = doc.SelectSingleNode("Data/Section");
        if (node != null)
        {
          ret.Section = node.InnerText;
        }
        node = doc.SelectSingleNode("Data/Key");
        if (node != null)
        {
          ret.Key = node.InnerText;
        }
        node = doc.SelectSingleNode("Data/Value");
        if (node != null)
        {
          ret.Value = node.InnerText;
        }
      }
      catch
      {
        // パースに失敗した場合
      }
      return ret;
    }

    /// <summary>
    /// XML データに変換する
    /// </summary>
    /// <param name="doc">XmlDocument</param>
    /// <returns>作成された XmlElement</returns>
    public XmlElement ToXmlData(XmlDocument doc)
    {
      // The element is created by doc but not inserted into it, so the caller must append it. Null
      // properties are left out entirely, while an empty string is written as an empty element.
      // Passing the result back through XmlParser therefore restores the same nulls and empty
      // strings. Children are written in the order File, XPath, Section, Key, Value.
      XmlElement dataEle = doc.CreateElement("Data");
      if (this.File != null)
      {
        XmlElement fileEle = doc.CreateElement("File");
        XmlText fileText = doc.CreateTextNode(this.File);
        fileEle.AppendChild(fileText);
        dataEle.AppendChild(fileEle);
      }
      if (this.Xpath != null)
      {
        XmlElement xpathEle = doc.CreateElement("XPath");
        XmlText xpathText = doc.CreateTextNode(this.Xpath);
        xpathEle.AppendChild(xpathText);
        dataEle.AppendChild(xpathEle);
      }
      if (this.Section != null)
      {
        XmlElement sectionEle = doc.CreateElement("Section");
        XmlText sectionText = doc.CreateTextNode(this.Section);
        sectionEle.AppendChild(sectionText);
        dataEle.AppendChild(sectionEle);
      }
      if (this.Key != null)
      {
        XmlElement keyEle = doc.CreateElement("Key");
        XmlText keyText = doc.CreateTextNode(this.Key);
        keyEle.AppendChild(keyText);
        dataEle.AppendChild(keyEle);
      }
      if (this.Value != null)
      {
        XmlElement valueEle = doc.CreateElement("Value");
        XmlText valueText = doc.CreateTextNode(this.Value);
        valueEle.AppendChild(valueText);
        dataEle.AppendChild(valueEle);
      }
      return dataEle;
    }
  }
  #endregion
}
