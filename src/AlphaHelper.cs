/*
 * Fades a whole object tree as one: SetAlpha sets one alpha on every tk2d sprite and text mesh
 * beneath, and Show and Hide tween it through Fade. Each fade cancels the running one, so a Hide
 * during a Show carries on from the alpha reached so far.
 */
using System;
using UnityEngine;

namespace TELRELOR
{
	/// <summary>
	/// Fades all tk2d sprites and text meshes under the object together. Show activates the object
	/// and fades in; Hide fades out and deactivates it. Without showOnAwake the object starts
	/// transparent.
	/// </summary>
	public class AlphaHelper : MonoBehaviour
	{
		public bool showOnAwake;

		public event Action OnShowDoneEvent;

		/// <summary>
		/// Last alpha set on the tree; Visible and the Hide overloads without fromAlpha start from
		/// it.
		/// </summary>
		private float alpha = 1f;
		private const float defaultTime = 0.3f;

		void Awake()
		{
			if (!showOnAwake)
			{
				SetAlpha(0f);
			}
		}

		public void SetAlpha(float a)
		{
			alpha = a;
			// Passing true includes inactive children, so parts switched on later already carry
			// the current alpha.
			foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>(true))
			{
				sprite.SetAlpha(a);
			}
			foreach (tk2dTextMesh textMesh in GetComponentsInChildren<tk2dTextMesh>(true))
			{
				textMesh.SetAlpha(a);
			}
		}

		public bool Visible()
		{
			return gameObject.activeInHierarchy && alpha > 0f;
		}

		public void Show(Action OnEnd = null, float time = defaultTime)
		{
			Show(1f, OnEnd, time);
		}

		public void Show(float toAlpha, Action OnEnd, float time)
		{
			bool wasActive = gameObject.activeSelf;
			gameObject.SetActive(true);
			// An object that was inactive starts from 0, so an alpha left from before it was
			// hidden does not flash for a frame.
			Fade(wasActive ? alpha : 0f, toAlpha, time, () =>
			{
				if (OnEnd != null)
				{
					OnEnd();
				}
				if (OnShowDoneEvent != null)
				{
					OnShowDoneEvent();
				}
			});
		}

		public void Hide(float time = defaultTime)
		{
			Hide(null, alpha, 0f, time);
		}

		public void Hide(float fromAlpha, float time)
		{
			Hide(null, fromAlpha, 0f, time);
		}

		public void Hide(Action OnEnd)
		{
			Hide(OnEnd, alpha, 0f, defaultTime);
		}

		public void Hide(Action OnEnd, float fromAlpha, float toAlpha, float time)
		{
			Fade(fromAlpha, toAlpha, time, () =>
			{
				// Deactivation happens only when the tween completes; a fade cancelled by a later
				// Show leaves the object active.
				gameObject.SetActive(false);
				if (OnEnd != null)
				{
					OnEnd();
				}
			});
		}

		private void Fade(float from, float to, float time, Action OnEnd)
		{
			LeanTween.cancel(gameObject);
			SetAlpha(from);
			LeanTween.value(gameObject, SetAlpha, from, to, time).setOnComplete(OnEnd);
		}
	}
}
