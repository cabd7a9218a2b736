/*
 * Restarts the Highlight effect on this object in the chosen mode every `time` seconds while the
 * object is enabled.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace TELRELOR
{
    public class HighlightTimer : MonoBehaviour
    {
        [Space(10f)] 
        public HighlightMode mode;

        [Space(10f)]
        public float time = 20f;

        private Highlight highlight;

        void Awake ()
        {
            highlight = GetComponent<Highlight>();
            Libs.Assert.IsAssigned(highlight);
        }
    
        private void OnEnable()
        {
            // Each enable starts a new loop, and OnDisable stops them all, so loops do not stack;
            // the first effect comes only after a full wait.
            StartCoroutine(StartPulse());
        }
        
        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private IEnumerator StartPulse()
        {
            while (true)
            {
                yield return new WaitForSeconds(time);
                
                // The effect is stopped before it is started again, so each cycle starts a fresh
                // run.
                highlight.StopEffect();
                highlight.StartEffect(mode);
            }
        }
        
        private void OnDestroy()
        {
            highlight = null;
        }
    }
}
