/*
 * Declares four enums with no logic: the win, draw or lose outcome of a rock bonus game, three
 * boost rarity tiers, the boost kinds, and five bookmark tabs.
 */
namespace TELRELOR
{
  public enum BonusGameRockWinType
  {
    win,
    draw,
    lose
  }

  public enum BoostCategory
  {
    /// <summary>
    /// As the first member, normal has value 0, so it is the default for an unset BoostCategory.
    /// </summary>
    normal,
    rare,
    legendary
  }

  
  public enum BoostType
  {
    /// <summary>
    /// none comes first, so it equals 0 and is what an unassigned BoostType holds.
    /// </summary>
    [Beebyte.Obfuscator.SkipRename]
   
    none,
    [Beebyte.Obfuscator.SkipRename]
   
    freeze,
    [Beebyte.Obfuscator.SkipRename]
   
    sucker,
    [Beebyte.Obfuscator.SkipRename]
   
    fastSpins,
    [Beebyte.Obfuscator.SkipRename]
   
    crazyWild,
    [Beebyte.Obfuscator.SkipRename]
   
    multiWilds,
    [Beebyte.Obfuscator.SkipRename]
   
    slot,
    [Beebyte.Obfuscator.SkipRename]
   
    fire,
    [Beebyte.Obfuscator.SkipRename]
   
    fireBall,
    [Beebyte.Obfuscator.SkipRename]
   
    freeSpin,
    [Beebyte.Obfuscator.SkipRename]
   
    maxBet,
    [Beebyte.Obfuscator.SkipRename]
   
    refresh,
    [Beebyte.Obfuscator.SkipRename]
   
    speedUp,
    [Beebyte.Obfuscator.SkipRename]
   
    winSpin,
    [Beebyte.Obfuscator.SkipRename]
   
    bonusGameSpin
  }
  
  public enum Bookmarks
  {
    /// <summary>
    /// shop is 0, the default Bookmarks value.
    /// </summary>
    shop,
    myCards,
    casinos,
    messages,
    settings
  }
}
