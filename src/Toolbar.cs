/*
 * Moves every child of toolbarObjects under this object in Start, removing any tk2dCameraAnchor on
 * the way, and keeps them in a list so HideStuffForBonusGame can deactivate them together. That
 * method also deactivates each object in wannaHide and activates excludeInHide unless the daily
 * bonus is loading the bonus game.
 */
using UnityEngine;
using Libs;
using Lean;
using System.Collections.Generic;

namespace TELRELOR {
    public class Toolbar : MonoBehaviour {

        [Space(10f)]
        public GameObject toolbarObjects;
        //special things that are not toolbar items but can move with
        [Space(10f)]
        public GameObject excludeInHide;
        public List<GameObject> wannaHide = new List<GameObject>();

        private List<GameObject> itemsToHide = new List<GameObject>();

        //DEZE INIT MOET GEBEUREN VOOR OnEnable WORDT AANGEROEPEN VOOR EEN GEGEVEN OBJECT
        private void Awake() {
            Assert.IsAssigned(toolbarObjects);
            Assert.IsAssigned(excludeInHide);
        }

        private void Start() {
            // Always takes child 0, because reparenting removes it from toolbarObjects and the
            // next child moves into its place; stepping forward by index would skip every other
            // child.
            while(toolbarObjects.transform.childCount > 0) {
                GameObject child = toolbarObjects.transform.GetChild(0).gameObject;
                SetParent(child);
                itemsToHide.Add(child);
                child=null;
            }

        }
        private void SetParent(GameObject go){
            tk2d.tk2dCameraAnchor anchor = go.GetComponent<tk2d.tk2dCameraAnchor>();
            // Destroy takes effect at the end of the frame, so the anchor component still exists
            // for the rest of this frame.
            if(anchor){
                Destroy(anchor);
                anchor = null;
            }
            go.transform.parent = gameObject.transform;
        }

        public void HideStuffForBonusGame() {
            foreach (GameObject go in itemsToHide) {
                go.Deactivate();
            }
            // excludeInHide stays as it is when the daily bonus loads the bonus game.
            if (!GameManagerStatics.dailyBonusLoadBonusGame) {
                excludeInHide.Activate();
            }
            foreach (GameObject go in wannaHide) {
                go.Deactivate();
            }


        }
        private void OnDestroy() {
            itemsToHide.ClearItems();
            itemsToHide = null;
        }
    }

}
