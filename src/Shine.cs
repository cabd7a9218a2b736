/*
 * Spins its object clockwise at 30 degrees per second and sets its sprite fully transparent each
 * time it is enabled.
 */
using UnityEngine;
using Libs;

namespace TELRELOR {
	public class Shine : MonoBehaviour {
		float rotateSpeed = 30;
		tk2d.tk2dSprite sprite;
		
		void Awake () {
			sprite = gameObject.GetComponent<tk2d.tk2dSprite>();
			Assert.IsAssigned(sprite);
		}
		
		void Update () {
			transform.Rotate(0, 0, -rotateSpeed * Time.deltaTime);
		}
		
		void OnEnable() {
			sprite.SetAlpha(0);
		}
		
		void OnDestroy() {
			sprite = null;			
		}
	}
}
