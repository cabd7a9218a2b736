/*
 * Lists the visual highlight animation modes an element can use, with none as the default value 0.
 */
using UnityEngine;

namespace TELRELOR
{
    public enum HighlightMode
    {
        none,
        upDown,
        shakeRotate,
        pulse,
        lightUp,
        lightUpFast,
        shake,
        fly,
        rotate,
        lightUpOriginColor,
        onOff,
        leftRight,
        lightUpOriginColorText,
        highlight,
        blendAway,
        rotation,
        alpha,
        alphaOnce,
        scaleY,
        pulseOnce,
        shakeOnce,
        /// <summary>
        /// The trailing comma after alphaChoose is legal C# and adds no member.
        /// </summary>
        alphaChoose,
    }
}
