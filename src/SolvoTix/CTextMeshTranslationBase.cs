using System;
using UnityEngine;

namespace SolvoTix
{
	/// <summary>
	/// Shows the text of key in the current language and again whenever the language changes. A
	/// key without a text passes null to SetText.
	/// </summary>
	public abstract class CTextMeshTranslationBase : MonoBehaviour
	{
		[Serializable]
		public class ShowModifier
		{
			public CTranslation.TextShowModifier modifier;
			public float value;
		}

		public string key;
		public ShowModifier showModifier = new ShowModifier();

		protected virtual void Awake()
		{
			CSingleton<CTranslation>.Instance.OnLanguageChanged += OnLanguageChanged;
		}

		protected virtual void Start()
		{
			Refresh();
		}

		protected abstract void SetText(string text);

		private void OnLanguageChanged(CTranslation translation)
		{
			Refresh();
		}

		private void Refresh()
		{
			CTranslation translation = CSingleton<CTranslation>.Instance;
			SetText(translation.KeyExists(key) ? translation.GetText(key) : null);
		}

		protected virtual void OnDestroy()
		{
			if (!CSingleton<CTranslation>.IsNull)
			{
				CSingleton<CTranslation>.Instance.OnLanguageChanged -= OnLanguageChanged;
			}
		}
	}
}
