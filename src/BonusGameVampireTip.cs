/*
 * Runs a risk-or-take bonus in which each Risk draws a new win and Take pays out the current one.
 * Start computes minWin and maxWin from the bet coefficients and the last spin bet. GetNewWinValue
 * draws from the lower or the upper half of that range, counts numberOfTries down from 5 and
 * animates the value into winText. Take shows the win banner when gameWin is above zero, and
 * HideGame then pays gameWin through WannaGoHome or ShowWindow and CheckAddCredits.
 */
using UnityEngine;
using System;
using SolvoTix;
using Libs;
using tk2d;

using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
  public class BonusGameVampireTip : WindowGame
  {
    public AudioAction audioAction;
    public GameObject table;
    public GameObject buttons;

    public DisabledButton riskButton;
    public tk2dUIItem takeButton;

    public tk2dTextMesh infoText;
    public tk2dTextMesh triesText;
    public tk2dTextMesh winText;

    int minWin;
    int maxWin;

    /// <summary>
    /// Risks left; when it reaches 0, EnableButtons keeps the risk button off.
    /// </summary>
    int numberOfTries = 5;

    [Space(10)]
    public tk2dSprite coverBonusGame;

    /// <summary>
    /// The first draw always comes from the lower half.
    /// </summary>
    bool firstTime = true;


    //============================================================================
    public override void Start()
    {
      base.Start();
      InitWinValues();
      RefreshTries();

      Assert.IsAssigned( audioAction );
      Assert.IsAssigned( table );
      Assert.IsAssigned( buttons );
      Assert.IsAssigned( riskButton );
      Assert.IsAssigned( takeButton );
      Assert.IsAssigned( infoText );
      Assert.IsAssigned( triesText );
      Assert.IsAssigned( winText );
      Assert.IsAssigned( coverBonusGame );
      if( GameManagerStatics.dailyBonusLoadBonusGame == true )
      {
        coverBonusGame.SetSprite("Dolar_Icon");
      }
      else
      {
        coverBonusGame.SetSprite("Coin_Icon");
      }
    }
    //============================================================================
    public override void OnEnable()
    {
      base.OnEnable();
      // Handlers are added in OnEnable and removed in OnDisable, so re-enabling the window does
      // not attach them twice.
      riskButton.UiItem.OnClick += Risk;
      takeButton.OnClick += Take;
    }
    //============================================================================
    public override void OnDisable()
    {
      base.OnDisable();
	  
      riskButton.UiItem.OnClick -= Risk;
      takeButton.OnClick -= Take;
    }
    //============================================================================
    void EnableButtons( bool en )
    {
      riskButton.UiItem.enabled = en && numberOfTries > 0;
      takeButton.enabled = en;
    }
    //============================================================================
    protected override void InitWinValues()
    {
      if( bgi == null )
      {
        bgi = gm.bonusGames[gameName];
      }

      // For example, coefficients 1 and 10 with bet 20 give minWin 20 and maxWin 200, so the lower
      // draw is Range(20, 100) and the upper draw is Range(100, 200), both excluding their max.
      minWin = (int)bgi.betCoefficient * (int)gm.lastSpinBet;
      maxWin =  (int)bgi.betCoefficientMax * (int)gm.lastSpinBet;

    }
    //============================================================================
    void RefreshTries()
    {
      triesText.text = CTranslation.Instance.GetText( "BonusGame.Mine.Tries", Utils.GetNumber( numberOfTries ) );
    }
    //============================================================================
    int GetWinFromLower()
    {
      int retValue = UnityEngine.Random.Range( minWin, maxWin / 2 );
      // Only values above 50 are passed to RoundToNumber with 5.
      if( retValue > 50 )
      {
        retValue = Utils.RoundToNumber( retValue, 5 );
      }
      return retValue;
    }
    //============================================================================
    int GetWinFromHigher()
    {
      int retValue = UnityEngine.Random.Range( maxWin / 2, maxWin );
      if( retValue > 50 )
      {
        retValue = Utils.RoundToNumber( retValue, 5 );
      }
      return retValue;
    }
    //============================================================================
    void GetNewWinValue()
    {
      // With no tries left, clicks do nothing.
      if( numberOfTries == 0 )
      {
        return;
      }

      EnableButtons( false );
      // The last try disables the risk button before the count drops to 0.
      if( numberOfTries <= 1 )
      {
        riskButton.EnableButton( false, false );
      }

      if( firstTime == true )
      {
        firstTime = false;
        gameWin = (ObscuredInt)GetWinFromLower();
      }
      else
      {
        // Later draws come from the upper half only when WinActionWanted returns true.
        if( gm.WinActionWanted( WinAction.bonusGame, 0.5f ) == true )
        {
          gameWin = (ObscuredInt)GetWinFromHigher();
        }
        else
        {
          gameWin = (ObscuredInt)GetWinFromLower();
        }

      }
      numberOfTries--;
      RefreshTries();

      audioAction.PlayClip( "vampireBonusCounting", null );
      // Counts winText from 0 up to gameWin over animationTime, then fades out the counting sound
      // and re-enables the buttons.
      Exts.AnimateTextMeshWithSign( winText, animationTime, 0, (int)gameWin, () => { audioAction.FadeOut( 0.1f, null ); EnableButtons( true ); } );
    }
    //============================================================================
    void Risk()
    {
      
      GetNewWinValue();
    }
    //============================================================================
    void Take()
    {
      WannaHideGame();      
    }
    //============================================================================
    void WannaHideGame()
    {
      EnableButtons( false );

      // A zero win skips the banner and hides the game at once.
      if( (int)gameWin > 0 )
      {
        winBonusEffect.ShowYouWin( WinBonusTime, Utils.GetNumberWithSign( (int)gameWin ), HideGame );
      }
      else
      {
        HideGame();
      }
    }
    //============================================================================
    void HideGame()
    {
      clsButton.enabled = false;

      // The value is copied so the close callback pays the same amount that WannaGoHome was given.
      ObscuredInt val = gameWin;
      if( WannaGoHome( (int)val ) == true )
      {
        return;
      }
      ShowWindow( false, () => { CheckAddCredits( (int)val ); } );
    }
    //============================================================================
    public override void OnShowDone()
    {
      base.OnShowDone();
    }   
    //============================================================================


  }
}
