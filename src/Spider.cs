/*
 * Lowers and raises a spider on a tiled-sprite rope. One tweened value from 0 to 400 sets both the
 * rope height and the spider's local Y as its negative, so the two stay matched.
 */
using Libs;
using UnityEngine;
using UnityEngine.UI;

namespace TELRELOR
{
    public class Spider : MonoBehaviour
    {
        [Space(10)]
        public tk2d.tk2dTiledSprite rope;

        public GameObject spider;

        private void Awake()
        {
            Assert.IsAssigned(rope);
            Assert.IsAssigned(spider);
        }

        void OnEnable()
        {
            // Resets to the top before the tween starts.
            SetSpider(0);
            // After 2 seconds, eases over 6 seconds each way and ping-pongs without end until
            // disabled.
            LeanTween.value(spider, SetSpider, 0, 400, 6).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong().setRepeat(-1).setDelay(2);
        }

        void OnDisable()
        {
            LeanTween.cancel(spider);
        }

        void SetSpider(float y)
        {
            rope.dimensions = new Vector2(rope.dimensions.x, y);
            spider.SetLocalPositionY(-y);
        }
       
    }
}
