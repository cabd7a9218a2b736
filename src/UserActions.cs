/*
 * Singleton that logs purchase actions to the server through a "ua" hit carrying the user id. The
 * value is a semicolon-separated record: action code, timestamp, subtype, count and target. Init
 * caches the TCPConnection instance that both log methods use, and OnDestroy clears it.
 */
using UnityEngine;
using SolvoTix;
using MiniJSON;
using System;
using CodeStage.AntiCheat.Examples;
using CodeStage.AntiCheat.ObscuredTypes;
using P31RestKit;

using Beebyte.Obfuscator;

namespace TELRELOR
{
	[CSingletonAttribute(false), SkipRename]
	public class UserActions : CSingleton<UserActions>
	{
	  /// <summary>
	  /// These enums are sent as their integer positions, so reordering their members changes the
	  /// logged codes.
	  /// </summary>
	  public enum UserAction
	  {
	    brickBuy,
	    dollarBuy,
	  }

		public enum BrickBuy
	  {
	    items,
	    dollars,
	    chips,
	    suitcases
	  }

		public enum DollarBuy
	  {
	    buyCard1X,
	    buyCard10X
	  }		


    #region Members (1) 

    private TCPConnection tcp;

    #endregion Members 


    #region Overrides (1) 

    protected override void Init() 
    {
      // Both log methods depend on this cached reference being set by Init.
      tcp = CSingleton<TCPConnection>.Instance;
    }

    #endregion Overrides 


    #region Methods (3) 

  
    // Public Methods (2) 
    
    /// <summary>
    /// Log buy action brick
    /// </summary>
    /// <param name='what'>
    /// what: cardN, winsToReach, suitcaseN, bonusN, jokesN
    /// </param>
    public void LogBrickBuyAction(BrickBuy type, int howMany, int what)
    {
    	long ts = (long)Utils.DateTimeToTimestamp(System.DateTime.UtcNow);
      // For example, LogBrickBuyAction(BrickBuy.chips, 3, 7) with a timestamp of 1000 gives
      // "0;1000;2;3;7".
      string values = string.Format("{0};{1};{2};{3};{4}", (int)UserAction.brickBuy, ts, (int)type, howMany, what);
      tcp.Hit("ua", false, new string[] { "uid", 	GameManager.Instance.UserId, 
      																		"val", 	values });
    }    
    
    /// <summary>
    /// Log buy action dollars
    /// </summary>
    public void LogDollarBuyAction(DollarBuy type, int howMany, int what)
    {
    	long ts = (long)Utils.DateTimeToTimestamp(System.DateTime.UtcNow);
      // Same layout with action code 1; for example, buyCard10X is sent as type 1.
      string values = string.Format("{0};{1};{2};{3};{4}", (int)UserAction.dollarBuy, ts, (int)type, howMany, what);
      tcp.Hit("ua", false, new string[] { "uid", 	GameManager.Instance.UserId, 
      																		"val", 	values });
    }    

		
		// Protected Methods (1) 
		
		/// <summary>
    /// just to make sure our reference is not hold
    /// </summary>
    protected override void OnDestroy()
    {
      base.OnDestroy();

      // cleanup
      tcp = null;
    }
    #endregion Methods 
	}
}
