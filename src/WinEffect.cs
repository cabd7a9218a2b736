/*
 * Plays a reward burst for dollars and wins. The icons of each group scatter around their group,
 * the "+ amount" text bounces larger, and everything then flies to a destination marker while the
 * whole effect fades out. Show cancels any run in progress and starts the ShowDelayed coroutine,
 * which builds only the groups with a positive amount. A single alpha tween ends the effect and
 * calls the stored OnEnd once.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace TELRELOR
{
	public class WinEffect : MonoBehaviour
	{
		public GameObject dollars;
		public tk2dTextMesh dollarsText;
		public tk2dTextMesh dollarsTextShadow;
		public List<GameObject> dollarsIcons = new List<GameObject>();
		public Transform dollarsDestinationTransform;

		public GameObject wins;
		public tk2dTextMesh winsText;
		public tk2dTextMesh winsTextShadow;
		public List<GameObject> winsIcons = new List<GameObject>();
		public Transform winsDestinationTransform;

		public AlphaHelper alphaHelper;
		public AudioSource audioSource;

		IEnumerator showCoroutine;

		Action OnEnd;

		Vector3 dollarsTextPositionStart;
		Vector3 winsTextPositionStart;

		Vector3 dollarsDestination;
		Vector3 winsDestination;

		/// <summary>
		/// Timing: the explosion lasts 1 s; flight and fade start at explosionDuration +
		/// travelDelay = 1.4 s and last 1 s, so the effect ends at 2.4 s, or 2.9 s with the initial
		/// delay.
		/// </summary>
		float initialDelay = 0.5f;
		float explosionDuration = 1f;
		float travelDelay = 0.4f;
		float travelDuration = 1f;
		float explosionRadius = 100f;
		float alphaMin = 0f;
		float alphaMax = 1f;

		Vector3 textScaleStart = new Vector3(0.5f, 0.5f, 1f);
		Vector3 textScaleExplosion = new Vector3(2f, 2f, 1f);
		Vector3 textScaleEnd = new Vector3(1f, 1f, 1f);

		/// <summary>
		/// Dollar icons go 0.5 → 1 → 0.5 in scale, win icons 1 → 2 → 1, and text 0.5 → 2 → 1.
		/// </summary>
		Vector3 dollarsScaleStart = new Vector3(0.5f, 0.5f, 1f);
		Vector3 dollarsScaleExplosion = new Vector3(1f, 1f, 1f);
		Vector3 dollarsScaleEnd = new Vector3(0.5f, 0.5f, 1f);

		Vector3 winsScaleStart = new Vector3(1f, 1f, 1f);
		Vector3 winsScaleExplosion = new Vector3(2f, 2f, 1f);
		Vector3 winsScaleEnd = new Vector3(1f, 1f, 1f);

		void Awake()
		{
			Libs.Assert.IsAssigned(dollars);
			Libs.Assert.IsAssigned(dollarsText);
			Libs.Assert.IsAssigned(dollarsTextShadow);
			Libs.Assert.IsAssigned(dollarsDestinationTransform);
			if (dollarsIcons.Count < 1)
			{
				Debug.LogError("winEffect dollarsIcons empty!");
			}
			Libs.Assert.IsAssigned(wins);
			Libs.Assert.IsAssigned(winsText);
			Libs.Assert.IsAssigned(winsTextShadow);
			Libs.Assert.IsAssigned(winsDestinationTransform);
			if (winsIcons.Count < 1)
			{
				Debug.LogError("winEffect winsIcons empty!");
			}
			Libs.Assert.IsAssigned(alphaHelper);
			Libs.Assert.IsAssigned(audioSource);

			dollars.SetActive(false);
			wins.SetActive(false);
			// Start positions are cached so every run resets the text from the same point. The
			// destinations take x and y from the markers but keep each group's own z.
			dollarsTextPositionStart = dollarsText.transform.position;
			winsTextPositionStart = winsText.transform.position;
			dollarsDestination = new Vector3(dollarsDestinationTransform.position.x, dollarsDestinationTransform.position.y, dollars.transform.position.z);
			winsDestination = new Vector3(winsDestinationTransform.position.x, winsDestinationTransform.position.y, wins.transform.position.z);
		}

		public void Show(long dollarsValue, long winsValue, bool delay, Action OnEnd = null)
		{

			// Stopping the coroutine and cancelling every tween lets Show be called again
			// mid-animation. A replaced OnEnd from the earlier run is never invoked.
			if (showCoroutine != null)
			{
				StopCoroutine(showCoroutine);
			}

			LeanTween.cancel(gameObject);
			LeanTween.cancel(dollarsText.gameObject);
			LeanTween.cancel(winsText.gameObject);
			foreach (GameObject dollarsIcon in dollarsIcons)
			{
				LeanTween.cancel(dollarsIcon);
			}
			foreach (GameObject winsIcon in winsIcons)
			{
				LeanTween.cancel(winsIcon);
			}
			dollars.SetActive(false);
			wins.SetActive(false);

			this.OnEnd = OnEnd;

			showCoroutine = ShowDelayed(dollarsValue, winsValue, delay);
			StartCoroutine(showCoroutine);
		}

		IEnumerator ShowDelayed(long dollarsValue, long winsValue, bool delay)
		{
			if (delay)
			{
				yield return new WaitForSeconds(initialDelay);
			}
			// A group is built only for a positive amount; zero or negative values leave it
			// hidden.
			if (dollarsValue > 0)
			{
				dollars.SetActive(true);
				dollarsText.text = "+ " + Utils.GetNumber(dollarsValue);
				dollarsTextShadow.text = dollarsText.text;
				dollarsText.transform.position = dollarsTextPositionStart;
				dollarsText.transform.localScale = textScaleStart;
				foreach (GameObject dollarsIcon in dollarsIcons)
				{
					// Every icon restarts at the group's position before TweenIcons scatters it.
					dollarsIcon.transform.position = dollars.transform.position;
					dollarsIcon.transform.localScale = dollarsScaleStart;
				}
				TweenText(dollarsText.gameObject, dollarsDestination);
				TweenIcons(dollarsIcons, dollarsScaleExplosion, dollarsDestination, dollarsScaleEnd);
			}
			if (winsValue > 0)
			{
				wins.SetActive(true);
				winsText.text = "+ " + Utils.GetNumber(winsValue);
				winsTextShadow.text = winsText.text;
				winsText.transform.position = winsTextPositionStart;
				winsText.transform.localScale = textScaleStart;
				foreach (GameObject winsIcon in winsIcons)
				{
					winsIcon.transform.position = wins.transform.position;
					winsIcon.transform.localScale = winsScaleStart;
				}
				TweenText(winsText.gameObject, winsDestination);
				TweenIcons(winsIcons, winsScaleExplosion, winsDestination, winsScaleEnd);
			}
			if (dollarsValue > 0 || winsValue > 0)
			{
				alphaHelper.SetAlpha(alphaMax);
				// This fade's completion is what ends the run: it hides both groups, calls OnEnd
				// once and clears the coroutine reference.
				LeanTween.value(gameObject, alphaHelper.SetAlpha, alphaMax, alphaMin, travelDuration).setEase(LeanTweenType.easeInQuad).setDelay(explosionDuration + travelDelay).setOnComplete(() =>
				{
					dollars.SetActive(false);
					wins.SetActive(false);

					if (OnEnd != null)
					{
						OnEnd();
						OnEnd = null;
					}

					showCoroutine = null;
				});
				audioSource.Play();
			}
			else if (OnEnd != null)
			{
				OnEnd();
				OnEnd = null;
			}
		}

		void TweenText(GameObject text, Vector3 destination)
		{
			// The bounce scale runs first; the move and final scale wait until the explosion and
			// travelDelay have passed, so the tweens on the text never overlap.
			LeanTween.scale(text, textScaleExplosion, explosionDuration).setEase(LeanTweenType.easeOutBounce);
			LeanTween.move(text, destination, travelDuration).setEase(LeanTweenType.easeInOutQuad).setDelay(explosionDuration + travelDelay);
			LeanTween.scale(text, textScaleEnd, travelDuration).setEase(LeanTweenType.easeInOutQuad).setDelay(explosionDuration + travelDelay);
		}

		void TweenIcons(List<GameObject> icons, Vector3 scaleExplosion, Vector3 destination, Vector3 scaleEnd)
		{
			foreach (GameObject icon in icons)
			{
				// Each icon moves to a random local point within explosionRadius (100 units) of
				// its parent, then after 1.4 s flies in world space to the shared destination.
				LeanTween.moveLocal(icon, UnityEngine.Random.insideUnitCircle * explosionRadius, explosionDuration).setEase(LeanTweenType.easeOutQuint);
				LeanTween.scale(icon, scaleExplosion, explosionDuration).setEase(LeanTweenType.easeOutQuint);
				LeanTween.move(icon, destination, travelDuration).setEase(LeanTweenType.easeInOutQuad).setDelay(explosionDuration + travelDelay);
				LeanTween.scale(icon, scaleEnd, travelDuration).setEase(LeanTweenType.easeInOutQuad).setDelay(explosionDuration + travelDelay);
			}
		}
	}
}
