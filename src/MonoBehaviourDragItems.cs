/*
 * Base for a dragged list: Awake collects the DragItem components found by ActionOnChilds under
 * `items`, and each time the DragObject reports a new position, every collected item checks again
 * whether it lies inside its visible band. InitSlide resets the list to local Y 0, sets the slider
 * to its maximum and sets the drag height.
 */
using UnityEngine;
using System.Collections.Generic;
using SolvoTix;

namespace TELRELOR
{
    public class MonoBehaviourDragItems : MonoBehaviour
    {
        [Space(10f)]
        public DragObject items;

        public Slider slider;

        [Space(10f)]
        public int numItems = 5;
        public float yDf = 40f;

        private List<IDragItem> dragItems = new List<IDragItem>();

        protected virtual void Awake()
        {
            Libs.Assert.IsAssigned(items);
            Libs.Assert.IsAssigned(slider);

            items.gameObject.ActionOnChilds(CheckDragItem);
        }

        private void CheckDragItem(GameObject go)
        {
            DragItem item = go.GetComponent<DragItem>();
            if (item)
            {
                dragItems.Add(item);
                item = null;
            }
        }

        private void InitSlide()
        {
            foreach (TournamentPrize item in dragItems)
            {
                item.gameObject.Activate();
            }

            items.OnUpdatePosition = UpdateItems;

            items.gameObject.SetLocalPositionY(0);
            items.InitPositionToMax();
            // With numItems 5 and yDf 40, 200 is taken off the collider height to give sizeY, with
            // no Y offset.
            items.InitDrag(numItems * yDf, 0);

            UpdateItems(0);
        }

        /// <summary>
        /// The fraction is not used; each item works from its own position.
        /// </summary>
        private void UpdateItems(float pc)
        {
            foreach (IDragItem item in dragItems)
            {
                item.CheckActivation(false);
            }
        }

        protected virtual void OnDestroy()
        {
            dragItems.ClearItems<IDragItem>();
            dragItems = null;
        }
    }
}
