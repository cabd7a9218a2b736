/*
 * Scrolls the material's texture left at 0.5 texture units per second and lets callers set its
 * alpha. Disabling resets the offset and sets the color to opaque white.
 */
using Libs;
using UnityEngine;
using UnityEngine.UI;

namespace TELRELOR
{
    public class RibbonArrows : MonoBehaviour
    {
        public Material material;

      
        public void Awake()
        {
            Assert.IsAssigned(material);
        }

        public void Update()
        {
            material.mainTextureOffset += Vector2.left * Time.deltaTime * 0.5f;
        }

        public void OnDisable()
        {
            material.mainTextureOffset = Vector2.zero;
            material.color = new Color(1, 1, 1, 1);
        }

        public void SetAlpha(float alpha)
        {
            // Values outside 0–1 are clamped; for example, 1.4 becomes 1.
            alpha = Mathf.Clamp01(alpha);
            var color = material.color;
            color.a = alpha;
            material.color = color;
        }
    }

}
