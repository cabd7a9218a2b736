using System;
using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// One page of the pay table. The page fills itself once at Start (InitPage) and shows or
    /// hides by activating its object.
    /// </summary>
    public class WinTablePage : MonoBehaviourGM
    {
        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
            InitPage();
            Refresh();
        }

        public virtual void InitPage()
        {
        }

        public virtual void Refresh()
        {
        }

        public virtual void Show(bool show, bool leftSide, Action OnEnd)
        {
            gameObject.SetActive(show);
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
    }
}
