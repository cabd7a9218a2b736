/*
 * Singleton curtain for scene changes. Show(true) slides a camera-anchored curtain from the open
 * offset 0 to the closed offset -810, runs onHalf, begins unloading unused assets and fades in the
 * table, after which the loader counts as shown. When a level has loaded, LevelWasLoaded anchors
 * the curtain to the new main camera and calls Show(false): the table fades out, the curtain
 * opens, UI raycasts are restored and the scene controller's OnSceneVisible runs. LoadingVisible
 * is true from the start of showing until hiding completes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolvoTix;

namespace TELRELOR
{
    [CSingleton(true)]
    [Beebyte.Obfuscator.SkipRename]
    public partial class LoadingController : CSingleton<LoadingController>
    {
        [Space(10f)]
        public AlphaHelper table;
        public tk2dCameraAnchor curtain;

        /// <summary>
        /// Length of each curtain slide and table fade; a hide plays them one after the other,
        /// about 0.7 s in total.
        /// </summary>
        private float animationTime = 0.35f;

        private bool shown;
        private float curtainClosed = -810f;
        private float curtainOpened = 0;

        /// <summary>
        /// Holds onHalf until the curtain has closed; it is run once there and then cleared.
        /// </summary>
        private System.Action ActionOnHalf;

        public static bool LoadingVisible;

        void Start()
        {
            Libs.Assert.IsAssigned(table);
            Libs.Assert.IsAssigned(curtain);

            // The table starts fully transparent, so its first fade-in begins from invisible.
            table.SetAlpha(0);
        }
        
        protected override void Init ()
        {
            // The loader starts with the curtain and table inactive and the curtain at the open
            // offset.
            SetToOpen();
        }

        private void EnableObjects(bool en)
        {
            curtain.gameObject.SetActive(en);
            table.gameObject.SetActive(en);
        }

        private void SetToOpen()
        {
            EnableObjects(false);
            curtain.SetOffsetY(curtainOpened);
        }

        private void OnShowDone(object act)
        {
            shown = true;

            Utils.CallAction(act);
        }

        private void OnLoadingHidden(object act)
        {
            curtain.SetOffsetY(curtainOpened);

            shown = false;

            EnableObjects(false);
            LoadingVisible = false;
            
            Utils.CallAction(act);
            
            tk2dUICamera c = Camera.main.GetComponent<tk2dUICamera>();
            // A mask of -1 covers every layer, which undoes the loader-only mask set while the
            // curtain was moving.
            c.AssignRaycastLayerMask(-1);
            
            // If the stored flag tut_tut_casino01 is set and tut_tut_players is not, raycasts are
            // narrowed to the layer named tutorial instead.
            if (Storage.GetBool("tut_tut_casino01", false) && !Storage.GetBool("tut_tut_players", false))
            {
                // Enable the raycast for the tutorial
                c = Camera.main.GetComponent<tk2dUICamera>();
                c.AssignRaycastLayerMask(1 << LayerMask.NameToLayer("tutorial"));
            }
        }

        private void OnCurtainsClosed(object act)
        {
            // The curtain is set exactly to the closed offset before the scene-change work runs.
            curtain.SetOffsetY(curtainClosed);
            
            if (ActionOnHalf != null)
            {
                ActionOnHalf();
                ActionOnHalf = null;
            }
            
            StartCoroutine(UnloadUnusedAssets());
            
            table.gameObject.Activate();
            
            // After a 0.04 s delay the table fades in; onEnd is passed to OnShowDone, which marks
            // the loader as shown and then calls it.
            LeanTween.value(table.gameObject, table.SetAlpha, 0, 1, animationTime).setEase(LeanTweenType.easeInOutQuad).setDelay(0.04f).setOnCompleteParam(act).setOnComplete(OnShowDone);
        }

        public void InitCortainsCameraAnchor()
        {
            if (Camera.main)
            {
                curtain.AnchorCamera = Camera.main;
            }
        }

        public void LevelWasLoaded(string name)
        {
            // Ignored unless a Show(true) has completed, so a level that loads without the curtain
            // leaves everything alone.
            if (!shown)
            {
                return;
            }
            
            if (Camera.main)
            {
                InitCortainsCameraAnchor();

                tk2dUICamera c = Camera.main.GetComponent<tk2dUICamera>();
                if (c)
                {
                    // Until OnLoadingHidden resets the mask, only this object's layer receives
                    // raycasts.
                    c.AssignRaycastLayerMask(1 << this.gameObject.layer);
                }
            }

            MonoBehaviourSceneController sc = Utils.GetComponentByObjectTag<MonoBehaviourSceneController>("sceneController");
            Libs.Assert.IsAssigned(sc);

            // The scene controller is found by the tag sceneController, and its OnSceneVisible
            // becomes the callback run once hiding ends.
            Show(false, null, sc.OnSceneVisible);
        }

        private IEnumerator UnloadUnusedAssets()
        {
            // Waits half the animation time, about 0.175 s, before unloading.
            yield return new WaitForSeconds(animationTime * 0.5f);
            
            Resources.UnloadUnusedAssets();
        }
        
        protected override void OnDestroy ()
        {
            base.OnDestroy();
            
            ActionOnHalf = null;
        }
    }
}

namespace TELRELOR
{
    public partial class LoadingController
    {
        /// <summary>
        /// Showing closes the curtain (onHalf runs once it is closed), then fades the table in and
        /// calls onEnd; when already shown both run at once. Hiding fades the table out, opens the
        /// curtain and calls onEnd.
        /// </summary>
        public void Show(bool show, Action onHalf, Action onEnd)
        {
            // When the loader is already shown, both callbacks run at once and nothing animates.
            if (show && shown)
            {
                Utils.CallAction(onHalf);
                Utils.CallAction(onEnd);
            }
            else if (show)
            {
                LoadingVisible = true;
                ActionOnHalf = onHalf;
                curtain.gameObject.SetActive(true);
                // Input is limited to the loader's own layer while the transition runs.
                Camera.main.GetComponent<tk2dUICamera>().AssignRaycastLayerMask(1 << gameObject.layer);

                LeanTween.value(curtain.gameObject, curtain.SetOffsetY, curtainOpened, curtainClosed, animationTime).setEase(LeanTweenType.easeInOutQuad).setOnCompleteParam(onEnd).setOnComplete(OnCurtainsClosed);
            }
            else
            {
                LeanTween.value(table.gameObject, table.SetAlpha, 1, 0, animationTime).setEase(LeanTweenType.easeInOutQuad);
                // The curtain waits one animation time, so it only starts to open after the table
                // has faded out.
                LeanTween.value(curtain.gameObject, curtain.SetOffsetY, curtainClosed, curtainOpened, animationTime).setEase(LeanTweenType.easeInOutQuad).setDelay(animationTime).setOnCompleteParam(onEnd).setOnComplete(OnLoadingHidden);
            }
        }
    }
}
