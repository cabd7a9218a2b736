/*
 * Declares three enums: window kinds, game states from starting to changing, and win or lose item
 * types.
 */
using UnityEngine;

namespace TELRELOR
{
    public enum WindowType
    {
        /// <summary>
        /// Because none is 0, a default WindowType value means no window.
        /// </summary>
        none,
        buyBricks,
        loginWindow,
        myCasino,
        myCasinoDollars,
        newLevel,
        messages,
        rateUs,
        newVersion,
        winTable,
        megaWin,
        donePlaying,
        tournamentDone,
        backToTournament,
        dialog,
        cardInfo,
        shopInfo,
        bonusGame,
        suitcaseOpening,
        crossSellPromo,
        resetInfoDialog
    }

    /// <summary>
    /// The numeric value of each state follows its declaration order, so reordering members changes
    /// stored or compared values.
    /// </summary>
    public enum gameState
    {
        starting,
        shaking,
        revealing,
        waiting,
        choosing,
        ending,
        changing
    }

    public enum itemType
    {
        win,
        lose
    }
}
