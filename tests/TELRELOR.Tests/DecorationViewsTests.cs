/*
 * Tests that build single view components by hand in the engine, with no scene loaded. Each test
 * starts from EngineHost.Reset and makes objects inactive with Inactive and Child. It sets public
 * fields, then calls SetActive(true) so the components start with those values. EngineHost.Frame,
 * Run and RunUntil then advance engine time. Private members that the components keep to
 * themselves are reached by reflection. Expected positions and scales are traced from the
 * components' own timings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SolvoTix;
using TELRELOR;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	[Collection("engine")]
	public class DecorationViewsTests
	{
		// An inactive object with the parts added in order; the caller fills references, then activates.
		static GameObject Inactive(string name, params Type[] parts)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			foreach (Type t in parts)
			{
				go.AddComponent(t);
			}
			return go;
		}

		static GameObject Child(GameObject parent, string name, params Type[] parts)
		{
			var go = new GameObject(name);
			// Passing false keeps the child's local values, so it sits at the parent's origin. It
			// stays inactive in the hierarchy until the parent is activated.
			go.transform.SetParent(parent.transform, false);
			foreach (Type t in parts)
			{
				go.AddComponent(t);
			}
			return go;
		}

		[Fact]
		public void DecorationsLoopAsTheirCodeSays()
		{
			EngineHost.Reset();
			var mouse = Inactive("mouse", typeof(Mouse));
			var spiderGo = Inactive("spider");
			var spider = spiderGo.AddComponent<Spider>();
			spider.rope = Child(spiderGo, "rope").AddComponent<tk2dTiledSprite>();
			spider.spider = Child(spiderGo, "body");
			var shine = Inactive("shine", typeof(tk2dSprite), typeof(Shine));
			// Alpha is set to 1 before activation, so the 0 checked after activation shows that
			// Shine reset it.
			shine.GetComponent<tk2dSprite>().SetAlpha(1f);
			var anim = Inactive("anim", typeof(tk2dSprite)).AddComponent<SpriteAnimation>();
			anim.sprites = new List<string> { "a", "b", "c" };
			foreach (GameObject go in new[] { mouse, spiderGo, shine, anim.gameObject })
			{
				go.SetActive(true);
			}
			Assert.Equal(-745f, mouse.transform.localPosition.x);
			Assert.Equal(0f, shine.GetComponent<tk2dSprite>().color.a);

			var shown = new List<string>();
			// Records each sprite change over 45 frames, with repeats dropped. Getting a, b, c, a,
			// b shows the animation wraps back to its first sprite.
			for (int i = 0; i < 45; i++)
			{
				string s = anim.GetComponent<tk2dSprite>().CurrentSprite.name;
				if (shown.Count == 0 || shown[shown.Count - 1] != s)
				{
					shown.Add(s);
				}
				EngineHost.Frame();
			}
			Assert.Equal(new[] { "a", "b", "c", "a", "b" }, shown.GetRange(0, 5));
			Assert.Equal(315f, shine.transform.localEulerAngles.z, 2);

			// Spider times are traced from the start: rope length 200 with the body at −200, then
			// 400 three seconds later, then back to 0 after six more.
			EngineHost.Run(5f - 1.5f);
			Assert.Equal(200f, spider.rope.dimensions.y, 0);
			Assert.Equal(-200f, spider.spider.transform.localPosition.y, 0);
			EngineHost.Run(3f);
			Assert.Equal(400f, spider.rope.dimensions.y, 0);
			EngineHost.Run(6f);
			Assert.Equal(0f, spider.rope.dimensions.y, 0);

			// The mouse walks from −745 to 425 and flips its x scale to −1, then walks back and
			// flips it to 1.
			Assert.True(EngineHost.RunUntil(() => mouse.transform.localPosition.x >= 425f, 12f));
			Assert.Equal(-1f, mouse.transform.localScale.x);
			Assert.True(EngineHost.RunUntil(() => mouse.transform.localPosition.x <= -745f, 8f));
			Assert.Equal(1f, mouse.transform.localScale.x);
		}

		[Fact]
		public void MovementFallsAfterItsWaitAndFallsTwiceAsFastInQuickSpin()
		{
			// Points TELRELOR_DATA at a new, uniquely named temporary folder before the reset
			// creates a GameManager.
			Environment.SetEnvironmentVariable("TELRELOR_DATA", Path.Combine(Path.GetTempPath(), "telrelor-test-" + Guid.NewGuid().ToString("N")));
			EngineHost.Reset();
			CSingleton<GameManager>.Instance.QuickSpin = true;
			var normal = Inactive("normal").AddComponent<Movement>();
			var quick = Inactive("quick").AddComponent<Movement>();
			// QuickSpin is on for both objects, but only quick opts into the fast speed, so the
			// two fall at different rates.
			quick.useFastSpeedForFastSpins = true;
			foreach (Movement m in new[] { normal, quick })
			{
				m.transform.localPosition = new Vector3(0, 2950, 0);
				m.gameObject.SetActive(true);
			}

			EngineHost.Run(4.1f);

			// By 4.1 s the quick one has fallen and deactivated. The normal one is more than 1000
			// below its start but still active, and it deactivates within 4 more seconds without
			// passing −50.
			Assert.False(quick.gameObject.activeSelf);
			Assert.True(normal.gameObject.activeSelf);
			Assert.True(normal.transform.localPosition.y < 2950f - 1000f);
			Assert.True(EngineHost.RunUntil(() => !normal.gameObject.activeSelf, 4f));
			Assert.True(normal.transform.localPosition.y > -50f);
		}

		[Fact]
		public void ProgressBarShowsTheGivenWidthFractionAndStartsEmpty()
		{
			EngineHost.Reset();
			var go = Inactive("bar");
			var bar = go.AddComponent<ProgressBar>();
			bar.progress = Child(go, "progress").AddComponent<tk2dClippedSprite>();
			bar.progress.ClipRect = new Rect(0, 0, 1, 1);
			go.SetActive(true);
			// Activation empties the bar whatever clip it had. SetProgress then sets the clip
			// width to the fraction, and 0.4 gives bounds 40 wide.
			Assert.Equal(new Rect(0, 0, 0, 1), bar.progress.ClipRect);

			bar.SetProgress(0.4f);

			Assert.Equal(new Rect(0, 0, 0.4f, 1), bar.progress.ClipRect);
			Assert.Equal(40f, bar.progress.GetBounds().size.x, 3);
		}

		static Slider MakeSlider(GameObject go)
		{
			var slider = go.AddComponent<Slider>();
			slider.minY = -100;
			slider.maxY = 100;
			return slider;
		}

		[Fact]
		public void SliderClampsItsPlaceAndReportsTheFraction()
		{
			EngineHost.Reset();
			var go = Inactive("slider");
			go.transform.localPosition = new Vector3(30, 0, 0);
			var slider = MakeSlider(go);
			var reported = new List<float>();
			slider.OnSlideMove += reported.Add;
			go.SetActive(true);

			// WannaMove adds to the current fraction: 0.25 + 0.5 reports 0.75, and 0.75 + 1 clamps
			// to 1. Fraction 1 puts y at minY (−100), and the frame restores x to 30 after it was
			// set to 80.
			slider.InitToPosition(0.25f);
			EngineHost.Frame();
			slider.WannaMove(0.5f);
			go.transform.localPosition = new Vector3(80, go.transform.localPosition.y, 0);
			EngineHost.Frame();
			slider.WannaMove(1f);
			EngineHost.Frame();
			EngineHost.Frame();

			Assert.Equal(new[] { 0.75f, 1f }, reported);
			Assert.Equal(new Vector3(30, -100, 0), go.transform.localPosition);
		}

		[Fact]
		public void DraggingMovesTheSliderAndTheDragObjectFollowsThenCoasts()
		{
			EngineHost.Reset();
			var cam = Inactive("Main Camera", typeof(Camera));
			cam.tag = "MainCamera";
			// An orthographic size of half the screen height makes one world unit one pixel, so a
			// 20-pixel touch move is a 20-unit drag.
			cam.GetComponent<Camera>().orthographicSize = Screen.height / 2f;
			cam.SetActive(true);
			var slider = MakeSlider(Inactive("slider"));
			var go = Inactive("list");
			var drag = go.AddComponent<DragObject>();
			drag.slider = slider;
			Child(go, "items", typeof(MeshRenderer)).transform.localScale = new Vector3(100, 400, 1);
			slider.gameObject.SetActive(true);
			go.SetActive(true);
			slider.InitPositionToMax();
			Assert.Equal(200f, drag.InitDrag(200, 0));
			EngineHost.Frame();
			Assert.Equal(0f, go.transform.localPosition.y);

			Input.touches = new[] { new Touch { position = new Vector2(640, 360) } };
			Assert.True(go.GetComponent<tk2dUIItem>().SimulateDown());
			Input.touches = new[] { new Touch { position = new Vector2(640, 380) } };
			EngineHost.Frame();
			// The touch moves up 20 pixels: the list rises 20 and the slider drops from its max of
			// 100 to 80.
			Assert.Equal(80f, slider.transform.localPosition.y, 3);
			Assert.Equal(20f, go.transform.localPosition.y, 3);

			go.GetComponent<tk2dUIItem>().SimulateUp();
			Input.touches = new Touch[0];
			// After release the list coasts to between 150 and 190 within 1.5 s, then stays put.
			EngineHost.Run(1.5f);
			float y = go.transform.localPosition.y;
			Assert.InRange(y, 150f, 190f);
			EngineHost.Run(0.5f);
			Assert.Equal(y, go.transform.localPosition.y);

			// A mouse drags it too, with no touch.
			Input.mousePosition = new Vector3(640, 360, 0);
			Assert.True(go.GetComponent<tk2dUIItem>().SimulateDown());
			Input.mousePosition = new Vector3(640, 340, 0);
			EngineHost.Frame();
			Assert.Equal(y - 20f, go.transform.localPosition.y, 3);
		}

		[Fact]
		public void DisabledButtonTakesNoInputAndShowsItsDisabledSprite()
		{
			EngineHost.Reset();
			var go = Inactive("button", typeof(tk2dUIItem), typeof(tk2dUIUpDownButton));
			var up = Child(go, "up", typeof(tk2dSprite));
			go.GetComponent<tk2dUIUpDownButton>().upStateGO = up;
			var button = go.AddComponent<DisabledButton>();
			button.normalSpriteName = "btn";
			button.disabledSpriteName = "btn_off";
			go.SetActive(true);
			int clicks = 0;
			button.UiItem.OnClick += () => clicks++;
			string Shown() => up.GetComponent<tk2dSprite>().CurrentSprite.name;

			// Disabled, the button refuses clicks and shows the disabled sprite.
			button.EnableButton(false);
			Assert.False(button.UiItem.SimulateClick());
			Assert.Equal("btn_off", Shown());

			button.EnableButton(true);
			Assert.True(button.UiItem.SimulateClick());
			Assert.Equal("btn", Shown());

			// A true second argument refuses clicks but keeps the normal sprite. Only the click
			// made while enabled is counted.
			button.EnableButton(false, true);
			Assert.False(button.UiItem.SimulateClick());
			Assert.Equal("btn", Shown());
			Assert.Equal(1, clicks);
		}

		[Fact]
		public void HighlightTimerReplaysTheHighlightEveryPeriod()
		{
			EngineHost.Reset();
			var go = Inactive("badge", typeof(MeshRenderer));
			var hl = go.AddComponent<Highlight>();
			hl.value = 2f;
			hl.timeValue = 0.25f;
			var timer = go.AddComponent<HighlightTimer>();
			timer.mode = HighlightMode.highlight;
			timer.time = 1f;
			go.SetActive(true);

			// With a period of 1, nothing has played at 0.9 s. At 1.25 s the highlight runs at
			// scale 2. At 1.6 s it has ended with scale back to one, and by 2.25 s the next one
			// runs.
			EngineHost.Run(0.9f);
			Assert.False(hl.Running);
			EngineHost.Run(0.35f);
			Assert.True(hl.Running);
			Assert.Equal(2f, go.transform.localScale.x, 1);
			EngineHost.Run(0.35f);
			Assert.False(hl.Running);
			Assert.Equal(Vector3.one, go.transform.localScale);
			EngineHost.Run(0.65f);
			Assert.True(hl.Running);
		}

		[Fact]
		public void HighlightPlaysOnEnableAndDisableUndoesTheEffect()
		{
			EngineHost.Reset();
			var shake = Inactive("shake", typeof(MeshRenderer)).AddComponent<Highlight>();
			var fade = Inactive("fade", typeof(tk2dSprite)).AddComponent<Highlight>();
			shake.mode = HighlightMode.shake;
			shake.value = 10f;
			fade.mode = HighlightMode.alpha;
			fade.setAlpha = 0.2f;
			foreach (Highlight hl in new[] { shake, fade })
			{
				hl.timeValue = 0.5f;
				hl.playOnEnable = true;
				hl.transform.localPosition = new Vector3(5, 0, 0);
				hl.gameObject.SetActive(true);
			}

			// After 0.5 s the shake has moved x by its value, from 5 to 15, and the fade has
			// reached alpha 0.2. Deactivating puts back x 5 and alpha 1.
			EngineHost.Run(0.5f);
			Assert.Equal(15f, shake.transform.localPosition.x, 1);
			Assert.Equal(0.2f, fade.GetComponent<tk2dSprite>().color.a, 1);

			shake.gameObject.SetActive(false);
			fade.gameObject.SetActive(false);
			EngineHost.Run(0.25f);
			Assert.Equal(5f, shake.transform.localPosition.x);
			Assert.Equal(1f, fade.GetComponent<tk2dSprite>().color.a);
		}

		[Fact]
		public void ToolbarTakesItsItemsAndHidesThemForABonusGame()
		{
			EngineHost.Reset();
			var go = Inactive("toolbar");
			var toolbar = go.AddComponent<Toolbar>();
			toolbar.toolbarObjects = Child(go, "toolbarObjects");
			toolbar.excludeInHide = Child(go, "excludeInHide");
			toolbar.excludeInHide.SetActive(false);
			toolbar.wannaHide.Add(new GameObject("other"));
			var item = Child(toolbar.toolbarObjects, "home", typeof(tk2dCameraAnchor));
			Child(toolbar.toolbarObjects, "bet");
			go.SetActive(true);
			EngineHost.Frame();

			// After one frame the toolbar has moved toolbarObjects' children onto itself and
			// stripped their camera anchors.
			Assert.Equal(0, toolbar.toolbarObjects.transform.childCount);
			Assert.Same(go.transform, item.transform.parent);
			Assert.Null(item.GetComponent<tk2dCameraAnchor>());

			// Hiding for a bonus game turns off the toolbar items and every wannaHide object, and
			// turns on excludeInHide, which had been off.
			toolbar.HideStuffForBonusGame();
			Assert.False(item.activeSelf);
			Assert.False(toolbar.wannaHide[0].activeSelf);
			Assert.True(toolbar.excludeInHide.activeSelf);
		}

		[Fact]
		public void TextViewsFitAndMirrorTheirText()
		{
			EngineHost.Reset();
			var scaledGo = Inactive("scaled", typeof(tk2dTextMesh));
			scaledGo.GetComponent<tk2dTextMesh>().text = "0123456789";
			var scaled = scaledGo.AddComponent<TextMeshScaled>();
			scaled.maxXSize = 100;
			var go = Inactive("title", typeof(tk2dTextMesh));
			var text = go.AddComponent<TextMeshSizedWithShadow>();
			text.size = 100;
			text.shadowText = Child(go, "shadow", typeof(tk2dTextMesh)).AddComponent<TextMeshSized>();
			var fps = Inactive("fps", typeof(tk2dTextMesh));
			var off = Inactive("fpsOff", typeof(tk2dTextMesh));
			off.AddComponent<FPSDisplay>();
			off.SetActive(true);
			// Debug mode is on only while fps gets its FPSDisplay; off got its display with debug
			// off. The finally block restores the flag for the tests that follow. Off compares
			// equal to null later because its object was destroyed.
			CScriptableSingleton<ConfigDebug>.Instance.debugMode = true;
			try
			{
				fps.AddComponent<FPSDisplay>();
				fps.SetActive(true);
			}
			finally
			{
				CScriptableSingleton<ConfigDebug>.Instance.debugMode = false;
			}
			foreach (GameObject g in new[] { scaledGo, go })
			{
				g.SetActive(true);
			}
			// Ten characters fit within maxXSize 100 only at scale 0.5.
			Assert.Equal(0.5f, scaledGo.GetComponent<tk2dTextMesh>().scale.x, 3);

			// Text set directly reaches the shadow on the next frame. SetText updates the shadow
			// at once, and ten characters at size 100 scale it to 0.5.
			text.TextMesh.text = "abc";
			EngineHost.Frame();
			Assert.Equal("abc", text.shadowText.Text);
			Assert.Equal(100f, text.shadowText.size);
			text.SetText("abcdefghij");
			Assert.Equal("abcdefghij", text.shadowText.Text);
			Assert.Equal(0.5f, text.shadowText.TextMesh.scale.x, 3);

			EngineHost.Run(3f);
			// 33.3 ms is 1000 / 30, the frame time at 30 frames a second.
			Assert.Equal("30 fps (33.3 ms)", fps.GetComponent<tk2dTextMesh>().text);
			Assert.True(off == null);
		}

		[Fact]
		public void AudioActionPlaysOnceOrLoopsAndStops()
		{
			EngineHost.Reset();
			var action = Inactive("sound").AddComponent<AudioAction>();
			action.gameObject.SetActive(true);
			// The object had no parts, so this AudioSource came with AudioAction.
			var source = action.GetComponent<AudioSource>();
			bool ended = false;

			action.PlayClip("coin", () => ended = true);
			Assert.True(action.IsPlaying());
			Assert.Equal("coin", source.clip.name);
			Assert.False(source.loop);
			EngineHost.Frame();
			// A clip played once calls its end callback after a single frame here.
			Assert.True(ended);

			action.PlayClipLoop("music");
			Assert.True(source.loop);
			Assert.Equal("music", source.clip.name);

			action.Stop();
			Assert.False(action.IsPlaying());
		}

		[Fact]
		public void VignetteHandsItsScaledValuesToTheShader()
		{
			EngineHost.Reset();
			var go = Inactive("Main Camera", typeof(Camera));
			var vignette = go.AddComponent<CC_FastVignette2>();
			vignette.center = new Vector2(0.3f, 0.6f);
			vignette.sharpness = 50;
			vignette.darkness = 40;
			go.SetActive(true);

			// The camera's render step, which the engine stand-in does not draw.
			typeof(CC_FastVignette2).GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(vignette, new object[] { new RenderTexture(8, 8, 0), new RenderTexture(8, 8, 0) });

			var material = (Material)typeof(CC_Base).GetProperty("material", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vignette);
			Vector4 data = material.GetVector("_Data");
			// Center passes through unchanged, sharpness 50 is scaled to 0.5, and darkness 40
			// stays 40.
			Assert.Equal(new[] { 0.3f, 0.6f, 0.5f, 40f }, new[] { data.x, data.y, data.z, data.w });
		}

		[Fact]
		public void AnimationPlayRandomNeverRepeatsTheLastIdWhenAskedNotTo()
		{
			var picker = ScriptableObject.CreateInstance<AnimationPlayRandom>();
			foreach (var f in new[] { ("animationId", (object)"idle"), ("animationsCount", 3), ("withRepeating", true) })
			{
				// The three fields are private, so reflection sets the parameter name, the number
				// of animations (3) and withRepeating.
				typeof(AnimationPlayRandom).GetField(f.Item1, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(picker, f.Item2);
			}
			var animator = new GameObject("cat").AddComponent<Animator>();
			var seen = new HashSet<int>();
			int last = -1;
			for (int i = 0; i < 60; i++)
			{
				// Each state entry writes an integer from 0 to 2 into the "idle" parameter. Over
				// 60 entries no value follows itself and all three appear; the starting last of −1
				// matches none.
				picker.OnStateEnter(animator, new AnimatorStateInfo(), 0);
				int id = animator.GetInteger("idle");
				Assert.NotEqual(last, id);
				seen.Add(id);
				last = id;
			}
			Assert.Equal(new HashSet<int> { 0, 1, 2 }, seen);
		}
	}
}
