using UnityEngine;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// One casino building of the street. It is locked until the player reaches the casino's
    /// level; a click on an open casino takes the player inside.
    /// </summary>
    public class CasinoHouse : MonoBehaviourGM
    {
        public int casinoId;

        [Space(10)]
        public LevelSelectController levelSelectController;
        public tk2dUIItem uiItem;

        [Header("Lock")]
        public GameObject lockGroup;
        public tk2dTextMesh lockText;

        [Header("Players")]
        public GameObject playersBubble;
        public tk2dTextMesh playersText;

        private bool locked;

        void Awake()
        {
            Libs.Assert.IsAssigned(levelSelectController);
            Libs.Assert.IsAssigned(uiItem);
            Libs.Assert.IsAssigned(lockGroup);
            Libs.Assert.IsAssigned(lockText);
            Libs.Assert.IsAssigned(playersBubble);
            Libs.Assert.IsAssigned(playersText);

            lockGroup.Deactivate();
            playersBubble.Deactivate();
        }

        void OnEnable()
        {
            uiItem.OnClick += OnClick;
        }

        void OnDisable()
        {
            uiItem.OnClick -= OnClick;
        }

        /// <summary>
        /// All locks stand at the same height, the first casino's.
        /// </summary>
        public void SetLockPos(float y)
        {
            Vector3 pos = lockGroup.transform.position;
            lockGroup.transform.position = new Vector3(pos.x, y, pos.z);
        }

        /// <summary>
        /// Uses the casino's level from the last casinos list.
        /// </summary>
        public void RefreshLock(int level)
        {
            RefreshLock(level, gm.casinos.GetCasinoSavedLevel(casinoId));
        }

        public void RefreshLock(int level, int casinoLevel)
        {
            locked = level < casinoLevel && !CScriptableSingleton<ConfigDebug>.Instance.casinosAndMachinesUnlocked;

            lockGroup.SetActive(locked);
            if (locked)
            {
                lockText.text = CSingleton<CTranslation>.Instance.GetText("LevelSelect.UnlockAtLevel", casinoLevel);
            }
        }

        /// <summary>
        /// Locks the casino until the next RefreshLock, e.g. after the player's data was reset.
        /// </summary>
        public void InvalidateLock()
        {
            locked = true;
            lockGroup.Activate();
            lockText.text = string.Empty;
            playersBubble.Deactivate();
        }

        public void ShowPlayersBubble(XMLResultCasino casino)
        {
            playersText.text = Utils.GetBigNumberText(casino.UsersCount);
            playersBubble.Activate();
        }

        public void EnableUiItem(bool en)
        {
            uiItem.enabled = en;
        }

        void OnClick()
        {
            if (locked || Exterier.slidingCasinos)
            {
                return;
            }

            levelSelectController.WannaShowCasino(casinoId);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            levelSelectController = null;
        }
    }
}
