/*
 * Start only asserts that debugText is assigned; Awake and Update have empty bodies, so nothing is
 * drawn.
 */
using UnityEngine;

namespace TELRELOR
{
    public class DebugInfo : MonoBehaviourGM
    { 
        public tk2d.tk2dTextMesh debugText;
        public float refreshTime = 0.5f;

        void Start()
        {
            Libs.Assert.IsAssigned(debugText);
        }

        void Awake()
        {

        }

        void Update()
        {

        }
    }
} 
