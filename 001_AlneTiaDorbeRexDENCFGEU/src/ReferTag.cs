/*
 * Reads and writes one setting value kept in an outside file that a Refer element describes.
 * XmlParser builds the object from the element's ID attribute and its Data child. On each read or
 * write, the file kind is worked out again from the extension and the path is combined with the
 * data folder. For XML files, an XPath picks the node whose text is read or replaced. For INI
 * files, FindIniKey scans the lines for the key inside its section, and that single line is read
 * or rewritten. Errors are not caught here; they reach the caller after the exit trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using AlneTia.ALMEVIKControl;

namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// 外部参照アイテム（Refer 1件）
    /// </summary>
    /// <remarks>
    /// 設定値を保持するファイル（Data/File）とその中の位置を示す。XMLファイルは XPath で選ぶノードの値、
    /// INIファイルは Section 内の Key の値。相対のファイル名はデータフォルダ内を指す。
    /// </remarks>
    class ReferTag
    {
        #region [private field]
        private string _id = string.Empty;
        /// <summary>
        /// An empty DataTag stands in when the Refer has no Data child, so the properties below
        /// still have an object to read.
        /// </summary>
        private DataTag _data = new DataTag();
        #endregion

        #region [property]
        /// <summary>
        /// 参照ID（ItemのValueのReferIDに対応）
        /// </summary>
        public string ID
        {
            get { return _id; }
        }

        /// <summary>
        /// 参照先ファイルの形式（拡張子で判別）
        /// </summary>
        private SettingFileType FileType
        {
            get
            {
                // A missing file name is treated as having no extension, which gives Unknown.
                string ext = Path.GetExtension(_data.File ?? string.Empty);
                // The extension check ignores case, so "SET.XML" counts as XML.
                if (String.Compare(ext, ".xml", true) == 0)
                {
                    return SettingFileType.XML;
                }
                if (String.Compare(ext, ".ini", true) == 0)
                {
                    return SettingFileType.INI;
                }
                return SettingFileType.Unknown;
            }
        }

        /// <summary>
        /// 参照先ファイルのパス
        /// </summary>
        private string FilePath
        {
            // Path.Combine returns the second path unchanged when it is rooted, so an absolute
            // File bypasses the data folder.
            get { return Path.Combine(ALMEVIKUtils.DenNoSinDataFolder, _data.File); }
        }
        #endregion

        #region [static function]
        /// <summary>
        /// Refer要素からオブジェクトを生成する。
        /// </summary>
        /// <param name="element">Refer要素（ID属性と子要素Data）</param>
        /// <returns>外部参照アイテム</returns>
        public static ReferTag XmlParser(XmlElement element)
        {
            Cmn.In("ReferTag:XmlParser()");
            ReferTag ret = new ReferTag();
            // GetAttribute returns an empty string, not null, when ID is absent.
            ret._id = element.GetAttribute("ID");
            // Only the first direct child element named Data is used.
            XmlNode data = element.SelectSingleNode("Data");
            if (data != null)
            {
                ret._data = DataTag.XmlParser(data.OuterXml);
            }
            Cmn.Out("ReferTag:XmlParser():END");
            return ret;
        }
        #endregion

        #region [interface]
        /// <summary>
        /// 参照先ファイルに現在保存されている値を取得する。
        /// </summary>
        /// <returns>設定値（見つからない場合はnull）</returns>
        public string ReadSettingData()
        {
            Cmn.In("ReferTag:ReadSettingData()");
            string ret = null;
            try
            {
                if (FileType == SettingFileType.XML)
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, loading does not fetch external resources such as a DTD.
                    doc.XmlResolver = null;
                    doc.Load(FilePath);
                    // Only the first node the XPath matches is read. No match leaves ret null.
                    XmlNode node = doc.SelectSingleNode(_data.Xpath);
                    if (node != null)
                    {
                        // InnerText joins the text of all descendants of the node.
                        ret = node.InnerText;
                    }
                }
                else if (FileType == SettingFileType.INI)
                {
                    // The same encoding is used here and when writing, so a rewrite keeps the
                    // file's encoding.
                    List<string> lines = new List<string>(File.ReadAllLines(FilePath, ALMEVIKUtils.GetDefaultEncoding()));
                    int idx = FindIniKey(lines);
                    if (idx >= 0)
                    {
                        string line = lines[idx];
                        // The value is everything after the first '=', trimmed. For example,
                        // "Speed = 5 " gives "5". FindIniKey only returns lines with '=' after the
                        // first character.
                        ret = line.Substring(line.IndexOf('=') + 1).Trim();
                    }
                }
                else
                {
                    // An unknown kind is thrown inside the try, so the finally still writes the
                    // exit trace with Ret= and null.
                    throw new Exception("設定ファイルの形式が不明です。 : " + _data.File);
                }
                return ret;
            }
            finally
            {
                Cmn.Out("ReferTag:ReadSettingData():Ret=" + ret);
            }
        }

        /// <summary>
        /// 参照先ファイルに値を保存する。
        /// </summary>
        /// <param name="data">保存する値</param>
        public void WriteSettingData(string data)
        {
            Cmn.In("ReferTag:WriteSettingData()");
            try
            {
                if (FileType == SettingFileType.XML)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    // Whitespace is preserved, so the saved file keeps its layout and only the
                    // chosen node changes.
                    doc.PreserveWhitespace = true;
                    doc.Load(FilePath);
                    XmlNode node = doc.SelectSingleNode(_data.Xpath);
                    if (node == null)
                    {
                        throw new Exception("設定値の位置が見つかりません。 : " + _data.File + " " + _data.Xpath);
                    }
                    // Setting InnerText replaces every child of the node with one text node.
                    node.InnerText = data;
                    doc.Save(FilePath);
                }
                else if (FileType == SettingFileType.INI)
                {
                    List<string> lines = new List<string>(File.ReadAllLines(FilePath, ALMEVIKUtils.GetDefaultEncoding()));
                    int idx = FindIniKey(lines);
                    if (idx < 0)
                    {
                        throw new Exception("設定値の位置が見つかりません。 : " + _data.File + " [" + _data.Section + "] " + _data.Key);
                    }
                    // The whole line is replaced by Key=value using the tag's Key. For example, "
                    // speed = 3" becomes "Speed=5" when Key is "Speed"; all other lines stay as
                    // read.
                    lines[idx] = _data.Key + "=" + data;
                    File.WriteAllLines(FilePath, lines.ToArray(), ALMEVIKUtils.GetDefaultEncoding());
                }
                else
                {
                    throw new Exception("設定ファイルの形式が不明です。 : " + _data.File);
                }
            }
            finally
            {
                Cmn.Out("ReferTag:WriteSettingData():END");
            }
        }
        #endregion

        #region [private function]
        /// <summary>
        /// INIファイルの行から Section 内の Key の行を探す（大文字小文字は区別しない）。
        /// </summary>
        /// <returns>行番号（見つからない場合は-1）</returns>
        private int FindIniKey(List<string> lines)
        {
            // Before any header, section is null. A key above the first header therefore matches
            // only when Section is null, because null never equals even an empty string here.
            string section = null;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                // Headers are recognised after trimming, so "  [Voice]  " sets the section to
                // "Voice".
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (line.IndexOf('=') > 0 &&
                    String.Compare(section, _data.Section, true) == 0 &&
                    String.Compare(line.Substring(0, line.IndexOf('=')).Trim(), _data.Key, true) == 0)
                {
                    // The first match wins; a repeat of the key later in the same section is never
                    // seen.
                    return i;
                }
            }
            return -1;
        }
        #endregion
    }
}
