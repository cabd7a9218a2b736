/*
 * Sets up the win-table page that shows the bonus-game and wild symbols and builds the order in
 * which normal symbols are listed. Start checks the three inspector references after base setup.
 * InitPage sets the sprites and fills sortedItems by descending full-line payout, with the 'M'
 * special item moved to the front when the machine has one. OnDestroy empties the list and drops
 * the sprite references.
 */
using UnityEngine;
using SolvoTix;
using tk2d;
using System.Linq;
using System.Collections.Generic;

namespace TELRELOR
{
    public class WinTableSymbols : WinTablePage
    {
        [Space(10)]
        public tk2dTextMesh bonusNumText;
        public tk2dSprite bonusSprite;
        public tk2dSprite wildSprite;

        /// <summary>
        /// Filled by InitPage, so it is empty or unset until that has run; the 'M' item, when
        /// present, is first regardless of its payout.
        /// </summary>
        protected List<KeyValuePair<char, SlotItemInfo>> sortedItems;
        
        public override void Start()
        {
            base.Start();

            Libs.Assert.IsAssigned(bonusNumText);
            Libs.Assert.IsAssigned(bonusSprite);
            Libs.Assert.IsAssigned(wildSprite);
        }

        public override void Awake()
        {
            base.Awake();
        }

        public override void InitPage()
        {
            base.InitPage();

            // Without a bonus game prefab, the bonus sprite is deactivated and the number text
            // shows the translated "none" text instead.
            if (gm.BonusGamePrefab != null)
            {
                bonusSprite.SetSprite(gm.MachineCollectionData, gm.machine.GetSpriteName('G'));
            }
            else
            {
                bonusSprite.Deactivate();
                bonusNumText.text = CTranslation.Instance.GetText("WinTable.BonusGameNone");
            }

            wildSprite.SetSprite(gm.MachineCollectionData, gm.machine.GetSpriteName('W'));

            // paytable order
            int fullLineLength = gm.machine.NumberOfSlots;

            sortedItems = gm.machine.NormalItems.ToList();
            // Comparing next against first sorts descending: full-line values 50 and 200 put the
            // 200 item first. Indexing by NumberOfSlots needs each winValues to hold at least
            // NumberOfSlots + 1 entries.
            sortedItems.Sort((KeyValuePair<char, SlotItemInfo> firstPair, KeyValuePair<char, SlotItemInfo> nextPair) =>
            {
                return nextPair.Value.winValues[fullLineLength].CompareTo(firstPair.Value.winValues[fullLineLength]);
            });

            if (gm.machine.specialItems.ContainsKey('M')) // M
            {
                // Done after the sort so the payout order cannot push this item back down.
                sortedItems.MoveToFront(gm.machine.specialItems.Single(p => p.Key == 'M'));
            }
        }

        public override void Refresh()
        {
            base.Refresh();
        }

        public override void Show(bool show, bool leftSide, System.Action OnEnd)
        {
            base.Show(show, leftSide, OnEnd);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            sortedItems.ClearItems();

            bonusSprite = null;
            wildSprite = null;
        }
    }
}
