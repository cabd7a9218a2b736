/*
 * Slides its object down in local y at a random speed that starts after a random delay, and
 * deactivates the object once y reaches -50.
 */
using UnityEngine;
using System.Collections;

namespace TELRELOR {
	public class Movement : MonoBehaviour {
       [Space(10)]
        public bool useFastSpeedForFastSpins = false;
		
		float moveSpeed = 0f;

		void Update() {
			Vector3 pos = transform.localPosition;
			// The speed stays 0 until the delay coroutine sets it, so the object holds still at
			// first.
			pos.y -= moveSpeed * Time.deltaTime;
			
			if (pos.y <= -50) {
				gameObject.SetActive(false);
				return;
			}
			
			transform.localPosition = pos;
		}

		void OnEnable() {

            // Waits up to 2 s normally, or up to 1 s when useFastSpeedForFastSpins is on and the
            // game is in quick spin.
            float maxWaitTime = (!useFastSpeedForFastSpins || !SolvoTix.CSingleton<GameManager>.Instance.QuickSpin) ?  2f : 1f;

			StartCoroutine(SetRandomSpeed(Random.Range(0f, maxWaitTime)));
		}

		/// <summary>
		/// Resetting the speed and stopping the coroutine means the next enable starts a fresh
		/// delay.
		/// </summary>
		void OnDisable() {
			moveSpeed = 0f;

			StopAllCoroutines();
		}



		IEnumerator SetRandomSpeed(float wtime) {
			yield return new WaitForSeconds(wtime);
			
			// The speed is 500 to 700 units per second, doubled under the same quick-spin
			// condition.
			float sp = Random.Range(500f, 700f);

            if (useFastSpeedForFastSpins && SolvoTix.CSingleton<GameManager>.Instance.QuickSpin) {
				sp *= 2f;
			}

			moveSpeed = sp;
		}
	}
}
