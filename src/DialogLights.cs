/*
 * Moves one bulb object over each entry of lights in turn, wrapping around the list, and waits
 * until the bulb is deactivated before moving it to the next entry. The cycle starts when the
 * component is enabled and stops when it is disabled.
 */
using Libs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TELRELOR
{
    public class DialogLights : MonoBehaviour
    {
        [Space(10)]
        public List<GameObject> lights;

        [Space(10)]
        public GameObject bulbLight;

        private void Awake()
        {
            Assert.IsAssigned(bulbLight);
            bulbLight.Deactivate();
        }

        void OnEnable()
        {
            StartCoroutine(AnimateLight());
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        IEnumerator AnimateLight()
        {
            yield return new WaitForEndOfFrame();

            int i = 0;

            while(true)
            {
                // The index wraps around the list: with 3 lights, i = 4 picks index 1. The bulb
                // sits 7 units above the light and 0.2 nearer on z.
                var pos = lights[i % lights.Count].transform.position;
                pos.y += 7;
                pos.z -= 0.2f;
                bulbLight.transform.position = pos;
                bulbLight.Activate();
                i++;
                // The coroutine waits here until something else hides the bulb; this class hides
                // it only in Awake.
                while (bulbLight.activeSelf)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

    }
}
