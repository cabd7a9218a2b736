using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace SolvoTix
{
	/// <summary>
	/// The game's texts by key, in the languages of Resources/Translations.xml
	/// (&lt;translations&gt;&lt;language code="en"&gt;&lt;text key="..."&gt;...&lt;/text&gt;...). The first language is the default.
	/// </summary>
	[CSingleton(true)]
	public class CTranslation : CSingleton<CTranslation>
	{
		public enum TextShowModifier
		{
			none,
			scale,
			scaleToWidth,
			scaleToParentSprite
		}

		public event Action<CTranslation> OnLanguageChanged;

		public string CurrentLanguage { get; private set; }

		private Dictionary<string, Dictionary<string, string>> languages;
		private List<string> supportedLanguages;
		private Dictionary<string, string> texts;

		protected override void Init()
		{
			languages = new Dictionary<string, Dictionary<string, string>>();
			supportedLanguages = new List<string>();

			XElement root = XElement.Parse(Resources.Load<TextAsset>("Translations").text);
			foreach (XElement lang in root.Elements("language"))
			{
				string code = (string)lang.Attribute("code");
				Dictionary<string, string> dict = new Dictionary<string, string>();
				foreach (XElement text in lang.Elements("text"))
				{
					dict[(string)text.Attribute("key")] = text.Value;
				}
				languages[code] = dict;
				supportedLanguages.Add(code);
			}

			SetLanguage();
		}

		public List<string> GetSuppotedLanguages()
		{
			return supportedLanguages;
		}

		/// <summary>
		/// Without a code, or with one not supported, the default language is used.
		/// </summary>
		public void SetLanguage(string code = null)
		{
			if (string.IsNullOrEmpty(code) || !languages.ContainsKey(code))
			{
				code = supportedLanguages[0];
			}
			CurrentLanguage = code;
			texts = languages[code];
		}

		public void ChangeLanguage(string code)
		{
			SetLanguage(code);
			if (OnLanguageChanged != null)
			{
				OnLanguageChanged(this);
			}
		}

		public bool KeyExists(string key)
		{
			return key != null && texts.ContainsKey(key);
		}

		/// <summary>
		/// The text formatted with args; a missing key gives the key itself.
		/// </summary>
		public string GetText(string key, params object[] args)
		{
			if (!KeyExists(key))
			{
				return key;
			}
			string text = texts[key];
			if (args == null || args.Length == 0)
			{
				return text;
			}
			return string.Format(text, args);
		}
	}
}
