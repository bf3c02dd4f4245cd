/*
 * Reads typed settings out of XML. A lookup first searches one control-specific element, then each
 * fallback element in list order, and the first match wins; every Query* method goes through Query
 * and turns the found element's text into a string, bool, number, color, font, size, file name or
 * image, using a fallback value when nothing is found. The prefix, control element and fallback
 * list are the shared state and are set together by setup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;

namespace AlneTia.ALMEVIKControl
{
	// XML定義の操作補助
	public class SettingInfoManager
	{
		private System.Xml.XmlElement controlSetting;
		private List<System.Xml.XmlElement> defaults;
		private string prefix;

		/// <summary>
		/// The argument is ignored and prefix stays null; until setup is called every lookup finds
		/// nothing, so the Query* methods return null or their defaults.
		/// </summary>
		public SettingInfoManager(string newControlType)
		{
			controlSetting = null;
			defaults = null;
		}

		public SettingInfoManager(string newPrefix, System.Xml.XmlElement newControlSetting, List<System.Xml.XmlElement> newDefaults)
		{
			setup(newPrefix, newControlSetting, newDefaults);
		}

		public void setup(string newPrefix, System.Xml.XmlElement newControlSetting, List<System.Xml.XmlElement> newDefaults)
		{
			prefix = newPrefix;
			controlSetting = newControlSetting;
			defaults = newDefaults;
		}

		public System.Xml.XmlElement Query(string key)
		{
			string xpath;
			System.Xml.XmlElement elem;
			if (controlSetting != null)
			{
				// In the control element a null prefix searches descendants at any depth
				// (".//Key"), while in the fallback elements it takes only a direct child ("Key").
				if (prefix == null)
					xpath = ".//" + key;
				else
					xpath = prefix + "//" + key;
				elem = (System.Xml.XmlElement)controlSetting.SelectSingleNode(xpath);
				if (elem != null)
					return elem;
			}
			if (defaults != null)
			{
				foreach (System.Xml.XmlElement defaultsPart in defaults)
				{
					if (prefix == null)
						xpath = key;
					else
						xpath = prefix + "//" + key;
					elem = (System.Xml.XmlElement)defaultsPart.SelectSingleNode(xpath);
					if (elem != null)
						return elem;
				}
			}
			return null;
		}

		public string QueryString(string key)
		{
			System.Xml.XmlElement elem = Query(key);
			return elem != null ? elem.InnerText : null;
		}

		public bool QueryBool(string key)
		{
			string text = QueryString(key);
			if (string.IsNullOrEmpty(text))
				return false;
			// Case-insensitive, so "True" and "TRUE" give true; anything else, missing or empty
			// gives false.
			return "true" == text.ToLower();
		}

		public int QueryInt(string key, int def)
		{
			System.Xml.XmlElement elem = Query(key);
			if (elem != null)
			{
				// Unparseable text returns def, as does a missing element: "12" gives 12, "abc"
				// gives def.
				try { return System.Convert.ToInt32(elem.InnerText); }
				catch (Exception) { return def; }
			}
			return def;
		}

		public double QueryDouble(string key, double def)
		{
			System.Xml.XmlElement elem = Query(key);
			if (elem != null)
			{
				try { return System.Convert.ToDouble(elem.InnerText); }
				catch (Exception) { return def; }
			}
			return def;
		}

		public System.Drawing.Color QueryColor(string key)
		{
			Color color = new Color();
			System.Xml.XmlElement elem = Query(key);
			if (elem != null)
			{
				string text = elem.InnerText;
				// Text with '#' is hex ARGB: "#FF0000FF" gives opaque blue, while "#0000FF" leaves
				// alpha 0. Other text is a color name; a missing element returns an empty Color.
				if (text[0] != '#')
					color = System.Drawing.Color.FromName(text);
				else
				{
					int val = System.Convert.ToInt32(text.Substring(1), 16);
					color = System.Drawing.Color.FromArgb(val);
				}
			}
			return color;
		}

		public System.Drawing.Font QueryFont(string key, double ratio)
		{
			string fontstyle = QueryString("FontStyle");
			System.Xml.XmlElement elem = Query(key);
			if (elem != null)
			{
				return ALMEVIKUtils.getFont(elem.InnerText, ratio, fontstyle);
			}
			return null;
		}

		public System.Drawing.Size QuerySize(string key)
		{
			System.Xml.XmlElement elem = Query(key);
			if (elem != null)
			{
				try
				{
					// A missing X or Y child, or a non-number, ends in the catch and returns a 0×0
					// Size.
					int x = System.Convert.ToInt32(elem.SelectSingleNode("X").InnerText);
					int y = System.Convert.ToInt32(elem.SelectSingleNode("Y").InnerText);
					return new System.Drawing.Size(x, y);
				}
				catch (Exception) { return new System.Drawing.Size(); }
			}
			return new System.Drawing.Size();
		}

		public System.String QueryFileName(string key)
		{
			System.Xml.XmlElement elem = Query(key);
			if (elem != null)
			{
				return elem.InnerText;
			}
			return null;
		}

		public System.Drawing.Image QueryImage(string key)
		{
			System.Xml.XmlElement elem = Query(key);
			if (elem != null)
			{
				elem = (XmlElement)elem.SelectSingleNode("FileName");
				if (elem != null)
				{
					string imageName = elem.InnerText;
					try
					{
						// Any load failure returns null; a returned Image belongs to the caller.
						return System.Drawing.Image.FromFile(imageName);
					}
					catch (Exception) { return null; }
				}
				return null;
			}
			return null;
		}
	}
}
