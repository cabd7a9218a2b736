/*
 * Exercises three decoration components in the shared engine host: Parallax, RibbonArrows and
 * DialogLights. Each helper builds its component on an inactive GameObject, fills the public
 * fields, then activates it. Each test calls EngineHost.Reset and then drives time with
 * EngineHost.Frame or EngineHost.Run. The parallax tests check the half-speed shift, the wrap of
 * an edge tile to the opposite end and the reordering of the transforms list. The ribbon tests
 * check texture scrolling, alpha clamping and material restore, and the dialog-light tests check
 * how the bulb steps from light to light.
 */
using System.Collections.Generic;
using TELRELOR;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
    /// <summary>
    /// The "engine" collection keeps these tests from running in parallel with other tests that use
    /// the same engine host and singletons.
    /// </summary>
    [Collection("engine")]
    public class DecorationsTests
    {
        // Three tiles 600 wide at x -600, 0 and 600, children of the parallax, as a scene holds them.
        static Parallax MakeParallax(Transform follow, float wantedSpriteSize)
        {
            var go = new GameObject("parallax");
            // The object stays inactive while the fields and tiles are set, so the component's
            // Awake and OnEnable only run on activation, with everything already in place.
            go.SetActive(false);
            var p = go.AddComponent<Parallax>();
            p.followTransform = follow;
            p.wantedSpriteSize = wantedSpriteSize;
            for (int i = 0; i < 3; i++)
            {
                var tile = new GameObject("tile" + i);
                tile.AddComponent<Renderer>();
                tile.transform.SetParent(go.transform, false);
                // With wantedSpriteSize 0, the right-edge test expects a wrap of 600, the width
                // given by this scale.
                tile.transform.localScale = new Vector3(600, 100, 1);
                tile.transform.position = new Vector3(-600 + 600 * i, 0, 0);
                p.transforms.Add(tile.transform);
            }
            go.SetActive(true);
            return p;
        }

        [Fact]
        public void ParallaxTilesShiftAgainstTheFollowedTransform()
        {
            EngineHost.Reset();
            var follow = new GameObject("camera").transform;
            var p = MakeParallax(follow, 600);
            // A copy is needed because the component reorders p.transforms when a tile wraps, and
            // the assertions refer to each tile by its first index.
            var tiles = new List<Transform>(p.transforms);
            // This first frame runs with the target at the origin, so the move to x 10 is the only
            // motion the next frame sees.
            EngineHost.Frame();

            follow.position = new Vector3(10, 0, 0);
            EngineHost.Frame();

            // Each tile is expected to move by half the target's move, in the same direction: 10
            // gives +5, so -600 becomes -595, 0 becomes 5 and 600 becomes 605.
            Assert.Equal(-595f, tiles[0].position.x, 3);
            Assert.Equal(5f, tiles[1].position.x, 3);
            Assert.Equal(605f, tiles[2].position.x, 3);
        }

        [Fact]
        public void ATilePassingTheLeftEdgeWrapsToTheRightEnd()
        {
            EngineHost.Reset();
            var follow = new GameObject("camera").transform;
            var p = MakeParallax(follow, 600);
            var tiles = new List<Transform>(p.transforms);
            EngineHost.Frame();

            follow.position = new Vector3(-1000, 0, 0);
            EngineHost.Frame();

            // Moving the target to -1000 shifts every tile by -500, to -1100, -500 and 100; the
            // first tile is past the left edge and goes to the right end at 100 + 600 = 700.
            Assert.Equal(-500f, tiles[1].position.x, 3);
            Assert.Equal(100f, tiles[2].position.x, 3);
            Assert.Equal(700f, tiles[0].position.x, 3);
            // The wrapped tile moves to the end of the list, so the list stays ordered from left
            // to right.
            Assert.Equal(new[] { tiles[1], tiles[2], tiles[0] }, p.transforms);
        }

        [Fact]
        public void ATilePassingTheRightEdgeWrapsToTheLeftEndByItsRenderedWidth()
        {
            EngineHost.Reset();
            var follow = new GameObject("camera").transform;
            var p = MakeParallax(follow, 0);
            var tiles = new List<Transform>(p.transforms);
            EngineHost.Frame();

            follow.position = new Vector3(1000, 0, 0);
            EngineHost.Frame();

            // Moving the target to 1000 shifts the tiles by +500, to -100, 500 and 1100; the last
            // tile jumps to -100 - 600 = -700, with the 600 taken from the tile width because
            // wantedSpriteSize is 0.
            Assert.Equal(-100f, tiles[0].position.x, 3);
            Assert.Equal(500f, tiles[1].position.x, 3);
            Assert.Equal(-700f, tiles[2].position.x, 3);
            Assert.Equal(new[] { tiles[2], tiles[0], tiles[1] }, p.transforms);
        }

        static RibbonArrows MakeRibbon()
        {
            var go = new GameObject("ribbon");
            go.SetActive(false);
            var r = go.AddComponent<RibbonArrows>();
            r.material = new Material((Shader)null);
            go.SetActive(true);
            return r;
        }

        [Fact]
        public void RibbonArrowsScrollHalfATexturePerSecond()
        {
            EngineHost.Reset();
            var r = MakeRibbon();

            EngineHost.Run(1f);

            // One second of play is expected to scroll the texture offset by -0.5, on x only.
            Assert.Equal(-0.5f, r.material.mainTextureOffset.x, 3);
            Assert.Equal(0f, r.material.mainTextureOffset.y, 3);
        }

        [Fact]
        public void RibbonArrowsKeepAlphaInRangeAndRestoreTheMaterialWhenDisabled()
        {
            EngineHost.Reset();
            var r = MakeRibbon();
            EngineHost.Run(0.5f);

            // A negative alpha is clamped to 0.
            r.SetAlpha(-1f);
            Assert.Equal(0f, r.material.color.a);

            // Deactivating is expected to reset the offset to 0 and alpha to 1 within the same
            // call, without another frame.
            r.gameObject.SetActive(false);
            Assert.Equal(0f, r.material.mainTextureOffset.x);
            Assert.Equal(1f, r.material.color.a);
        }

        static DialogLights MakeDialogLights(GameObject bulb, params GameObject[] lights)
        {
            var go = new GameObject("dialog");
            go.SetActive(false);
            var d = go.AddComponent<DialogLights>();
            d.lights = new List<GameObject>(lights);
            d.bulbLight = bulb;
            go.SetActive(true);
            return d;
        }

        static GameObject Light(string name, float x)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(x, 20, 1);
            return go;
        }

        /// <summary>
        /// The lights sit at y 20 and z 1; whichever light the bulb is on, it is expected to be
        /// active at y 27 and z 0.8.
        /// </summary>
        static void AssertAt(float x, GameObject bulb)
        {
            Assert.True(bulb.activeSelf);
            Assert.Equal(x, bulb.transform.position.x, 3);
            Assert.Equal(27f, bulb.transform.position.y, 3);
            Assert.Equal(0.8f, bulb.transform.position.z, 3);
        }

        [Fact]
        public void DialogLightsMoveTheBulbToTheNextLightEachTimeItGoesOut()
        {
            EngineHost.Reset();
            var bulb = new GameObject("bulb");
            MakeDialogLights(bulb, Light("l0", 10), Light("l1", 30));
            // The bulb is only placed and shown on the first frame, not when the component is
            // activated.
            Assert.False(bulb.activeSelf);

            EngineHost.Frame();
            AssertAt(10, bulb);

            EngineHost.Frame();
            AssertAt(10, bulb);

            // Turning the bulb off is what advances it: the next frame shows it on the next light,
            // and after the last light it goes back to the first.
            bulb.SetActive(false);
            EngineHost.Frame();
            AssertAt(30, bulb);

            bulb.SetActive(false);
            EngineHost.Frame();
            AssertAt(10, bulb);
        }

        [Fact]
        public void DialogLightsStartAgainFromTheFirstLightWhenReenabled()
        {
            EngineHost.Reset();
            var bulb = new GameObject("bulb");
            var d = MakeDialogLights(bulb, Light("l0", 10), Light("l1", 30), Light("l2", 50));
            EngineHost.Frame();
            bulb.SetActive(false);
            EngineHost.Frame();
            AssertAt(30, bulb);

            // Disabling and re-enabling the component resets its place in the list, so the next
            // frame uses the first light again even though the bulb was on the second.
            d.gameObject.SetActive(false);
            d.gameObject.SetActive(true);
            EngineHost.Frame();

            AssertAt(10, bulb);
        }
    }
}
