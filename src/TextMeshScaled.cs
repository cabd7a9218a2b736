using UnityEngine;


/// <summary>
/// Scale a text mesh to fit a maximum width.
/// </summary>
namespace TELRELOR {
/// <summary>
/// Scales the text mesh to fit maxXSize; a value of 0 or less turns fitting off.
/// </summary>
public class TextMeshScaled : MonoBehaviour {
    //TEXT THAT IS SCALED IN AN IDLE MENU

    [Space(10f)]
    public float maxXSize;
    public float maxScale = 1.0f;

    tk2d.tk2dTextMesh textMesh;

    void Awake () {
        textMesh = GetComponent<tk2d.tk2dTextMesh>();
        Libs.Assert.IsAssigned(textMesh);
        CheckScale();
    }

    /// <summary>
    /// Awake fits only the starting text; call this again after changing it.
    /// </summary>
    public void CheckScale() {
        if(maxXSize > 0)
        Exts.ScaleCheckSize(textMesh, textMesh.text, maxXSize, maxScale);

    }

    private void OnDestroy() {
        textMesh = null;
    }

}

}
