/*
 * Shows and hides the smiley menu through the AlphaHelper on the same object and keeps its smiley
 * items clickable only while it is fully shown. Items are disabled on enable and in WannaHide, and
 * enabled again when AlphaHelper reports that a show is done, so a tap cannot land during the
 * fade-in. WannaShow starts a show only when the helper is not already visible.
 */
using UnityEngine;
using Lean;
using System.Collections.Generic;
using SolvoTix;
using P31RestKit;
using Libs;

/// <summary>
/// 表情菜单的SCRIPT
/// </summary>
namespace TELRELOR
{
    public class SmileysMenu : MonoBehaviour
    {
        [Space(10f)]
        public List<tk2d.tk2dUIItem> smileys = new List<tk2d.tk2dUIItem>();

        private AlphaHelper _alphaHelper;
        /// <summary>
        /// Looked up on first use and cached; if the object has no AlphaHelper, every caller gets
        /// null.
        /// </summary>
        private AlphaHelper AlphaHelper
        {
            get
            {
                if (_alphaHelper == null)
                {
                    _alphaHelper = GetComponent<AlphaHelper>();
                }
                return _alphaHelper;
            }
        }

        private void Awake()
        {
        }

        private void OnEnable()
        {
            AlphaHelper.OnShowDoneEvent += OnShowDoneEvent;
            foreach (tk2d.tk2dUIItem smiley in smileys)
            {
                smiley.enabled = false;
            }
        }

        private void OnDisable()
        {
            AlphaHelper.OnShowDoneEvent -= OnShowDoneEvent;
        }

        public bool IsVisible()
        {
            return AlphaHelper.Visible();
        }

        public void WannaShow()
        {
            if (!AlphaHelper.Visible())
            {
                AlphaHelper.Show(null, 0.1f);
            }
        }
        public void WannaHide()
        {
            foreach (tk2d.tk2dUIItem smiley in smileys)
            {
                smiley.enabled = false;
            }
            // Items are disabled before the fade starts, so nothing can be tapped while the menu
            // fades out.
            AlphaHelper.Hide(null);
        }

        private void OnShowDoneEvent()
        {
            foreach (tk2d.tk2dUIItem smiley in smileys)
            {
                smiley.enabled = true;
            }
        }

        private void OnDestroy()
        {
            _alphaHelper = null;
        }

    }
}
