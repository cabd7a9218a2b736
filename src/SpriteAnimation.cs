/*
 * Cycles the tk2d sprite on this object through the names in sprites, one every changeSpeed
 * seconds, wrapping from the last name back to the first. The coroutine starts on enable and every
 * coroutine on this component stops on disable, so enabling it again restarts at the first name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite animation
/// <see cref="tk2dAnimationSprite"/>
/// </summary>
namespace TELRELOR
{
    public class SpriteAnimation : MonoBehaviour
    {
        tk2d.tk2dBaseSprite sprite;
        [Space(10f)]
        public float changeSpeed = 0.1f;
        public List<string> sprites = new List<string>();

        private void OnEnable()
        {
            StartCoroutine(Animate());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private System.Collections.IEnumerator Animate()
        {
            sprite = GetComponent<tk2d.tk2dBaseSprite>();
            int i = 0;
            // Count is read once, so names added while it runs are never shown; an empty list
            // throws at the first modulo.
            int cnt = sprites.Count;
            while (true)
            {
                if (!gameObject.activeSelf)
                {
                    yield break;
                }

                // Example: with three names, i = 4 shows sprites[1].
                sprite.SetSprite(sprites[i % cnt]);
                yield return new WaitForSeconds(changeSpeed);
                i++;
            }
        }
        private void OnDestroy()
        {
            sprite = null;
        }
    }
}
