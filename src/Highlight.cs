/*
 * Plays a highlight effect on its GameObject, chosen by HighlightMode. The effects are LeanTween
 * tweens of position, scale, rotation, colour or alpha, coroutines for blinking and
 * shake-rotation, or per-frame movement in Update for fly and rotation. StartEffect stops any
 * running effect, records the start position and a baseline scale, and sets up the new mode.
 * StopEffect cancels and restores things according to the current mode. value, timeValue,
 * repeatValue and setAlpha mean different things in each mode, and events report enable and
 * disable, start, stop and grey-level changes.
 */
using UnityEngine;
using System.Collections;
using Libs;


namespace TELRELOR {
	public partial class Highlight : MonoBehaviour {
		 
		[Space(10)]
		public HighlightMode mode = HighlightMode.none;

		/// <summary>
		/// The amount per mode: an offset for upDown, leftRight and shake, a scale factor for the
		/// pulse modes and blendAway, the starting grey level for the lightUp modes, degrees per
		/// second for rotation and rotate, and the end scale for scaleY.
		/// </summary>
		public float value;
		/// <summary>
		/// The duration of one tween leg, or the blink interval for onOff.
		/// </summary>
		public float timeValue;

		/// <summary>
		/// The repeat count for the looping tweens; zero or negative loops without end.
		/// </summary>
		public int repeatValue = -1;

		/// <summary>
		/// The alpha that the alpha mode ping-pongs to and that alphaChoose fades to.
		/// </summary>
		public float setAlpha;

		[Space(10)]
		public bool playOnEnable;

		/// <summary>
		/// Cleared by StopEffect and by the completion handlers of the one-shot modes; ShakeRotate
		/// polls it to know when to finish.
		/// </summary>
		private bool effectActive = false;

		tk2d.tk2dBaseSprite sprite;
		Vector3 startPos;
		LTDescr rotTween;
		Color originalColor;
		/// <summary>
		/// The radius of the circle that fly traces around startPos.
		/// </summary>
		float flyRadius = 20.0f;
		tk2d.tk2dTextMesh textMesh;
		Vector3 rotationAngles;

		private LTDescr curLean;

		public bool Running {
			get { return effectActive; }
		}

		public event System.Action<bool> OnHighlightEnable;
		public event System.Action<bool> OnHighlightDisable;
		public event System.Action<HighlightMode> OnEffectStart;
		public event System.Action OnEffectStop;
		public event System.Action<float, float, float> OnSpriteSetColor;

		/// <summary>
		/// If playOnEnable is set, the configured mode restarts each time the object is enabled.
		/// </summary>
		void OnEnable() {
			if (playOnEnable && mode != HighlightMode.none) {
				RestartEffect();
			}
			
			if (OnHighlightEnable != null) {
				OnHighlightEnable(playOnEnable);
			}
		}

		void OnDisable() {
			StopEffect();
			
			if (OnHighlightDisable != null) {
				OnHighlightDisable(playOnEnable);
			}
		}

        /// <summary>
        /// Start runs after the first OnEnable, so it overwrites any baseline that StartEffect
        /// already recorded with the current local scale.
        /// </summary>
        void Start() {
            trueSizeBeforeHighlights = gameObject.transform.localScale;
        }

        /// <summary>
        /// Update acts on mode alone, not on effectActive. For fly, at Time.time 0 the offset is
        /// (0,20), and one circle takes 2π seconds. For rotation, a value of 90 turns a quarter per
        /// second.
        /// </summary>
        void Update() {
			switch (mode) {
				case HighlightMode.fly:
					float x = flyRadius * Mathf.Sin(Time.time);
					float y = flyRadius * Mathf.Cos(Time.time);
					
					transform.localPosition = new Vector3(startPos.x + x, startPos.y + y, startPos.z);
					break;
				
				case HighlightMode.rotation:
					rotationAngles.z += Time.deltaTime * value;
					transform.eulerAngles = rotationAngles;
					break;
			}
		}

		/// <summary>
		/// Sets an equal grey on the sprite's red, green and blue, with alpha 1, and reports the
		/// level to OnSpriteSetColor.
		/// </summary>
		private void SetColor(float v) {
			if (!sprite) return;
			sprite.color = new Color(v, v, v);
			
			if (OnSpriteSetColor != null) {
				OnSpriteSetColor(v, v, v);
			}
		}
		
		/// <summary>
		/// Scales the recorded original colour by v. The three-argument Color sets alpha to 1.
		/// </summary>
		void SetOriginColor(float v) {
			if (!sprite) return;
			sprite.color = new Color(v * originalColor.r, v * originalColor.g, v * originalColor.b);
		}

		/// <summary>
		/// Only y is tweened; x and z are held at 1.
		/// </summary>
		void SetScaleY(float s) {
			if (!sprite) return;
			sprite.scale = new Vector3(1.0f, s, 1);
		}
		
		void SetOriginColorText(float v) {
			if (!textMesh) return;
			textMesh.color = new Color(v * originalColor.r, v * originalColor.g, v * originalColor.b);
		}

		/// <summary>
		/// Turns the renderer on and then flips it at once, so the first interval is hidden. It
		/// flips again every wtime seconds until the coroutine is stopped.
		/// </summary>
		IEnumerator OnOffEffect(float wtime) {
			gameObject.GetComponent<Renderer>().enabled = true;
			while (true) {
				gameObject.GetComponent<Renderer>().enabled = !gameObject.GetComponent<Renderer>().enabled;
				yield return new WaitForSeconds(wtime);
			}			
		}
		
		/// <summary>
		/// Each round runs a burst of 20 ping-pong rotations to 3 degrees, 0.05 s each, polls the
		/// completion flag every frame, then pauses for 1 s. It exits with the rotation reset once
		/// effectActive is false.
		/// </summary>
		System.Collections.IEnumerator ShakeRotate() {
			bool tweenRunning;
			while (true) {
				tweenRunning = true;
			
				if (effectActive == false) {
					gameObject.transform.rotation = Quaternion.identity;
					yield break;
				}
				
				// To the left, back to middle  
				LeanTween.rotateZ(gameObject, 3, 0.05f).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong().setRepeat(20).setOnComplete(()=> {
						tweenRunning = false;
					});
				while (tweenRunning) {
					yield return new WaitForEndOfFrame();
				}
				
				if (effectActive == false) {			
					gameObject.transform.rotation = Quaternion.identity;
					yield break;
				}
				
				// Wait some seconds for repetition
				yield return new WaitForSeconds(1f);
			}
		}

		/// <summary>
		/// Kept so that StopEffect can stop this blinking coroutine.
		/// </summary>
		System.Collections.IEnumerator onOffEnumerator;
		Vector3 trueSizeBeforeHighlights;
		
		/// <summary>
		/// Restarts only under the same conditions OnEnable uses, so it does nothing when
		/// playOnEnable is off.
		/// </summary>
		public void RestartEffect() {
			if (playOnEnable && mode != HighlightMode.none) {
				StartEffect(mode);
			}
		}
		
		/// <summary>
		/// Cleanup depends on the current mode; modes with no case here get only effectActive
		/// cleared and the stop event.
		/// </summary>
		public void StopEffect() {
			effectActive = false;

			switch (mode) {
				case HighlightMode.shake:
					LeanTween.cancel(gameObject);
					// The object returns to the position that StartEffect captured.
					gameObject.transform.localPosition = startPos;
					break;
				
				case HighlightMode.pulse:
					LeanTween.cancel(gameObject);
					break;
				
				case HighlightMode.lightUp:
				case HighlightMode.lightUpFast:
					LeanTween.cancel(gameObject);
					if (sprite) {
						sprite.color = new Color(1f,1f,1f);
						// The sprite reference is dropped, so the next start fetches it again.
						sprite = null;
					}
					break;
				
				case HighlightMode.lightUpOriginColor:
					LeanTween.cancel(gameObject);
					if (sprite) {
						sprite.color = originalColor;
						sprite = null;
					}
					break;
				
				case HighlightMode.lightUpOriginColorText:
					LeanTween.cancel(gameObject);
					if (textMesh) {
						textMesh.color = originalColor;
					}
					textMesh = null;
					break;
				
				case HighlightMode.alpha:
					LeanTween.cancel(gameObject);
					if (sprite) {
						// alpha restores full opacity, but alphaOnce below leaves the sprite fully
						// transparent.
						sprite.SetAlpha(1);
					}
					sprite = null;
					break;
				
				case HighlightMode.alphaOnce:
					LeanTween.cancel(gameObject);
					if (sprite) {
						sprite.SetAlpha(0);
					}
					sprite = null;
					break;
			
				case HighlightMode.fly:
					// Setting mode to none stops the Update movement; the object stays where it
					// was.
					mode = HighlightMode.none;
					break;

				case HighlightMode.rotate:
					if (rotTween != null) {
						rotTween.cancel();
						rotTween = null;
					}
					transform.rotation = Quaternion.identity;
					break;
				
				// Acts only while the blink coroutine is running: the renderer is shown again and
				// the GameObject is deactivated.
				case HighlightMode.onOff:
					if (onOffEnumerator != null) {
						StopCoroutine(onOffEnumerator);
						onOffEnumerator = null;
						gameObject.GetComponent<Renderer>().enabled = true;
						this.gameObject.Deactivate();
					}
					break;
					
				case HighlightMode.scaleY:
					LeanTween.cancel(gameObject);
					if (sprite) {
						sprite.scale = Vector3.one;
					}
					sprite = null;
					break;
			}
			
			if (OnEffectStop != null) {
				OnEffectStop();
			}
		}
		
		/// <summary>
		/// Cancels the tracked tween and clears every event subscriber, so listeners are not held
		/// past destruction.
		/// </summary>
		void OnDestroy() {
			if (curLean != null) {
				LeanTween.cancel(gameObject, curLean.id);
				curLean = null;
			}
			
			sprite = null;
			textMesh = null;

			OnHighlightEnable = null;
			OnHighlightDisable = null;
			OnEffectStart = null;
			OnEffectStop = null;
			OnSpriteSetColor = null;
		}

		public void StartEffect(HighlightMode newMode) {
			// Only the tracked tween is cancelled here; the rest depend on StopEffect.
			if (curLean != null) {
				LeanTween.cancel(gameObject, curLean.id);
				curLean = null;
			}
			// This must run before mode is overwritten, because StopEffect chooses its cleanup
			// from the old mode.
			if (effectActive) {
				StopEffect();
			}

			mode = newMode;
			effectActive = true;
			// Position-based modes and fly work relative to this captured position.
			startPos = transform.localPosition;
			// The baseline scale is set only once, so restarts do not compound an already-tweened
			// scale.
			if (trueSizeBeforeHighlights == Vector3.zero) {
				trueSizeBeforeHighlights = transform.localScale;
			}
			// repeatValue -1 loops until StopEffect.
			int loops = repeatValue > 0 ? repeatValue : -1;

			switch (mode) {
				case HighlightMode.upDown:
					// Ping-pongs between startPos.y and value above it.
					curLean = LeanTween.moveLocalY(gameObject, startPos.y + value, timeValue).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong().setRepeat(loops);
					break;

				case HighlightMode.leftRight:
					curLean = LeanTween.moveLocalX(gameObject, startPos.x + value, timeValue).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong().setRepeat(loops);
					break;

				case HighlightMode.shakeRotate:
					StartCoroutine(ShakeRotate());
					break;

				case HighlightMode.pulse:
					transform.localScale = trueSizeBeforeHighlights;
					// Tweens from the baseline, not the current scale. For example, value 1.1 on a
					// (1,1,1) baseline pulses to (1.1,1.1,1.1).
					LeanTween.scale(gameObject, trueSizeBeforeHighlights * value, timeValue).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong().setRepeat(loops);
					break;

				case HighlightMode.pulseOnce:
				case HighlightMode.highlight:
					// One swell and back, then the effect is over.
					transform.localScale = trueSizeBeforeHighlights;
					// Completion restores the scale and clears effectActive directly, so
					// OnEffectStop is not raised.
					curLean = LeanTween.scale(gameObject, trueSizeBeforeHighlights * value, timeValue).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong().setRepeat(2).setOnComplete(() => {
						transform.localScale = trueSizeBeforeHighlights;
						effectActive = false;
					});
					break;

				case HighlightMode.lightUp:
				case HighlightMode.lightUpFast:
					sprite = GetComponent<tk2d.tk2dBaseSprite>();
					// The grey level goes from value up to 1; lightUpFast uses half of timeValue
					// for each leg.
					LeanTween.value(gameObject, SetColor, value, 1f, mode == HighlightMode.lightUpFast ? timeValue * 0.5f : timeValue).setLoopPingPong().setRepeat(loops);
					break;

				case HighlightMode.lightUpOriginColor:
					sprite = GetComponent<tk2d.tk2dBaseSprite>();
					if (sprite) {
						// The original colour is recorded before tweening, so StopEffect can put
						// it back.
						originalColor = sprite.color;
					}
					LeanTween.value(gameObject, SetOriginColor, value, 1f, timeValue).setLoopPingPong().setRepeat(loops);
					break;

				case HighlightMode.lightUpOriginColorText:
					textMesh = GetComponent<tk2d.tk2dTextMesh>();
					if (textMesh) {
						originalColor = textMesh.color;
					}
					LeanTween.value(gameObject, SetOriginColorText, value, 1f, timeValue).setLoopPingPong().setRepeat(loops);
					break;

				case HighlightMode.shake:
					LeanTween.moveLocalX(gameObject, startPos.x + value, timeValue).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong().setRepeat(loops);
					break;

				case HighlightMode.shakeOnce:
					// With no positive repeatValue it defaults to 4 repeats, and then the position
					// is restored.
					curLean = LeanTween.moveLocalX(gameObject, startPos.x + value, timeValue).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong().setRepeat(repeatValue > 0 ? repeatValue : 4).setOnComplete(() => {
						transform.localPosition = startPos;
						effectActive = false;
					});
					break;

				case HighlightMode.fly:
					// Update moves it around startPos.
					break;

				case HighlightMode.rotate:
					// Stored so that StopEffect can cancel it and reset the rotation.
					rotTween = LeanTween.rotateAroundLocal(gameObject, Vector3.forward, value, timeValue).setRepeat(loops);
					break;

				case HighlightMode.rotation:
					// Seeds the angle that Update keeps adding to.
					rotationAngles = transform.eulerAngles;
					break;

				case HighlightMode.onOff:
					onOffEnumerator = OnOffEffect(timeValue);
					StartCoroutine(onOffEnumerator);
					break;

				case HighlightMode.blendAway:
					transform.localScale = trueSizeBeforeHighlights;
					// Scale and fade run for the same time, but only the fade's completion clears
					// effectActive.
					LeanTween.scale(gameObject, trueSizeBeforeHighlights * value, timeValue).setEase(LeanTweenType.easeOutCubic);
					curLean = LeanTween.alpha(gameObject, 0f, timeValue).setOnComplete(() => {
						effectActive = false;
					});
					break;

				case HighlightMode.alpha:
					sprite = GetComponent<tk2d.tk2dBaseSprite>();
					// Ping-pongs alpha between fully opaque and setAlpha.
					LeanTween.value(gameObject, (float a) => { if (sprite) sprite.SetAlpha(a); }, 1f, setAlpha, timeValue).setLoopPingPong().setRepeat(loops);
					break;

				case HighlightMode.alphaOnce:
					sprite = GetComponent<tk2d.tk2dBaseSprite>();
					// A single fade to transparent, with no loop.
					LeanTween.value(gameObject, (float a) => { if (sprite) sprite.SetAlpha(a); }, 1f, 0f, timeValue);
					break;

				case HighlightMode.alphaChoose:
					// Fades once to setAlpha and stays there.
					tk2d.tk2dBaseSprite chosen = GetComponent<tk2d.tk2dBaseSprite>();
					if (chosen) {
						// Starts from the sprite's current alpha; StopEffect has no case for this
						// mode, so the alpha stays put.
						curLean = LeanTween.value(gameObject, (float a) => chosen.SetAlpha(a), chosen.color.a, setAlpha, timeValue);
					}
					break;

				case HighlightMode.scaleY:
					sprite = GetComponent<tk2d.tk2dBaseSprite>();
					LeanTween.value(gameObject, SetScaleY, 1f, value, timeValue).setLoopPingPong().setRepeat(loops);
					break;
			}

			if (OnEffectStart != null) {
				OnEffectStart(mode);
			}
		}
	}
}
