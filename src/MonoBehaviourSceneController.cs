using UnityEngine;
using SolvoTix;

namespace TELRELOR
{
    /// <summary>
    /// Base of each scene's controller, the object tagged "sceneController". LoadingController
    /// calls OnSceneVisible once the loading curtain is gone.
    /// </summary>
    public class MonoBehaviourSceneController : MonoBehaviourGM
    {
        [Space(10f)]
        public Tutorial tutorial;

        protected TCPConnection tcp;

        public virtual void Awake()
        {
            gm.InitGameManager();

            tcp = CSingleton<TCPConnection>.Instance;
        }

        public virtual void Start()
        {
        }

        public virtual void OnSceneVisible()
        {
        }

        public virtual void LoadLevelSelectScene()
        {
            Utils.LoadTELRELORLevel("levelSelect");
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            tutorial = null;
            tcp = null;
        }
    }
}
