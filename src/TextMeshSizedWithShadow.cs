/*
 * Keeps a second TextMeshSized, the shadow, in step with this text: SetText, Refresh and Update
 * copy the main text to it, and Refresh also copies the size. Update compares the two texts every
 * frame, so a change made straight on the TextMesh still reaches the shadow. ScaleToSize scales
 * both meshes, while the position and visibility helpers act on the shadow alone.
 */
using UnityEngine;
using Libs;
using Lean;

namespace TELRELOR {
    public class TextMeshSizedWithShadow : TextMeshSized {
        [Space(10f)]
        public TextMeshSized shadowText;

        protected override void Awake() {
            base.Awake();
            Assert.IsAssigned(shadowText);
        }

        protected override void Update () {
            base.Update();
            // The comparison avoids calling SetText on the shadow every frame when nothing
            // changed.
            if(TextMesh.text != shadowText.Text)
                shadowText.SetText(TextMesh.text);
        }

        public override void SetText(string txt) {
            base.SetText(txt);
            shadowText.SetText(txt);
        }

        public void RefreshShadowText(){
            shadowText.SetText(TextMesh.text);
        }

        protected override void Refresh() {
            base.Refresh();
            shadowText.SetText(TextMesh.text);
            shadowText.SetSize(size, false);
        }

        public void SetShadowPosition(float y)
        {
            shadowText.gameObject.SetLocalPositionY(y);
        }

        public void ShowShadow(bool show) {
            shadowText.SetActive(show);
        }

        public void ScaleToSize(float sz) {
            TextMesh.ScaleToSize(sz);
            shadowText.TextMesh.ScaleToSize(sz);
        }

    }

}
