/*
 * Scene controller for the board. On Awake it checks that a Windows reference is assigned. While
 * the component is enabled, it listens through LeanTween for the network new-version and
 * lost-connection events. The handlers and the scene overrides have empty bodies.
 */
using SolvoTix;
using UnityEngine;
using TELRELOR;
using Beebyte.Obfuscator;
using Libs;

namespace TELRELOR
{
    public class BoardController : MonoBehaviourSceneController
    {
        [Space(10f)]
        public Windows windows;

        public override void Awake()
        {
            base.Awake();

            // Awake runs base.Awake first, then fails the assertion if the windows field was not
            // set in the Inspector.
            Assert.IsAssigned(windows);
        }

        private void OnEnable()
        {
            // The listeners are added here and removed in OnDisable, so events reach this object
            // only while it is enabled.
            LeanTween.addListener(gameObject, CEvent.NetworkNewVersionAvailable, NewVersionClosed);
            LeanTween.addListener(gameObject, CEvent.NetworkLostConnection, LostConnectionClosed);
        }

        private void OnDisable()
        {
            LeanTween.removeListener(gameObject, CEvent.NetworkNewVersionAvailable, NewVersionClosed);
            LeanTween.removeListener(gameObject, CEvent.NetworkLostConnection, LostConnectionClosed);
        }

        public override void LoadLevelSelectScene()
        {
        }

        private void NewVersionClosed(LTEvent ev)
        {
        }

        private void LostConnectionClosed(LTEvent ev)
        {
        }
        public override void OnSceneVisible()
        {
        }
    }
}
