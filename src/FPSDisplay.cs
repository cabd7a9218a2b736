/*
 * In debug mode, shows a smoothed frame rate and frame time on this object's text mesh; outside
 * debug mode the object destroys itself in Awake.
 */
using UnityEngine;
using SolvoTix;

namespace TELRELOR
{
    public class FPSDisplay : MonoBehaviour
    {
        private float deltaTime = 0.0f;

        private tk2dTextMesh textMesh;

        void Awake ()
        {
            if (!CScriptableSingleton<ConfigDebug>.Instance.debugMode)
            {
                Destroy(gameObject);
            }

            textMesh = GetComponent<tk2dTextMesh>();
        }

        void Update()
        {
            // Moves the average 10% toward the latest frame time: an average of 0.02 and a frame
            // of 0.03 give 0.021.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;

            // An average of 0.02 s is shown as "50 fps (20.0 ms)".
            textMesh.text = string.Format("{0:0.} fps ({1:0.0} ms)", fps, msec);
        }

        void OnDestroy ()
        {
            textMesh = null;
        }
    }
}
