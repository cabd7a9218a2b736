/*
 * Runs a ten-row bonus round in which the player repeatedly picks the left or right button and
 * each winning pick moves a focus marker up one row. Awake hooks the buttons and fills winValues
 * with one payout per row. A click goes through EvalWin, ContinueEvalWin, AnimateInfo and then
 * OnEvalWin, which either advances the focus with MoveFocus or, on a loss, ends the round or
 * restores the buttons for another pick. actFocusPos, the number of rows reached, is the shared
 * state that HideGame and HideWindowDelayed turn into the payout by reading winValues[actFocusPos
 * - 1]. chosenButton and actualText are set in EvalWin, so PlayAgain and SetTextAlpha rely on
 * EvalWin having run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using SolvoTix;
using Libs;
using tk2d;


namespace TELRELOR
{
  public class BonusGameTomb : WindowGameTable
	{
    /// <summary>
    /// Tells which button a pick came from and which side counts as the winning one.
    /// </summary>
    enum ChooseMode
    {
      left = 0,
      right = 1
    }


    public GameObject CFX_EffectPrefab;
    public GameObject leftSide;
    public GameObject rightSide;
    public GameObject rows;
    public tk2dSprite focus;
    public tk2dUIItem leftButton;
    public tk2dUIItem rightButton;
    public tk2dSprite infoSprite;
    public String winSprite;
    public String lostSprite;

    float leftSidePos = -810;
    float rightSidePos = 810;
    float leftSideOffset = -20;

    /// <summary>
    /// leftInfoPos and rightInfoPos are the resting x positions that PlayAgain restores, and the
    /// two Move positions are where EvalWin slides the chosen button.
    /// </summary>
    float leftInfoPos = -136;
    float leftMoveInfoPos = -90;
    float rightInfoPos = 143;
    float rightMoveInfoPos = 120;

    /// <summary>
    /// The resting y of both buttons; EvalWin moves the chosen one to y -110 and PlayAgain puts it
    /// back here.
    /// </summary>
    float buttonsStartY = -220;

    float rightSideOffset;

    bool panelsShown;
    /// <summary>
    /// While this is true the next pick always wins, because ContinueEvalWin sets wantedDir to the
    /// side that was picked.
    /// </summary>
    bool firstTry = true;

    bool moveButtons;

    /// <summary>
    /// Remembered so that PlayAgain returns the chosen button to the x position of its own side.
    /// </summary>
    ChooseMode selectedDir;
    GameObject chosenButton;

    public tk2dTextMesh leftText;
    public tk2dTextMesh rightText;
    public tk2dTextMesh leftTextShade;
    public tk2dTextMesh rightTextShade;
    tk2dTextMesh actualText;
    tk2dTextMesh actualTextShade;
    /// <summary>
    /// The side that wins the current pick; a pick wins only when it equals selectedDir.
    /// </summary>
    ChooseMode wantedDir;

    [Space(10)]
    public tk2dSprite coverBonusGame;


    //============================================================================
    public override void Start()
    {
      base.Start();
      Assert.IsAssigned(CFX_EffectPrefab);
      Assert.IsAssigned(leftSide);
      Assert.IsAssigned(rightSide);
      Assert.IsAssigned(rows);
      Assert.IsAssigned(focus);
      Assert.IsAssigned(leftButton);
      Assert.IsAssigned(rightButton);
      Assert.IsAssigned(infoSprite);

      Assert.IsAssigned(coverBonusGame);
      // The cover shows the dollar icon for a daily-bonus round and the coin icon otherwise.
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
    public override void Awake()
    {
      base.Awake();

      leftButton.OnClick += ChooseLeft;
      rightButton.OnClick += ChooseRight;

      // Values are built in Awake, before Start, and actFocusPos 0 means no row has been reached
      // yet.
      InitWinValues();
      actFocusPos = 0;
    }
    //============================================================================
    protected override void InitWinValues()
    {
      // Clearing first keeps the list at exactly ten entries, so index i-1 always matches row i.
      winValues.Clear();
      if( bgi == null )
      {
        bgi = gm.bonusGames[gameName];
      }
      // The coefficient and the bet are both truncated to int; for example coef 2 and bet 50 give
      // row 3 a payout of 3*2*50 = 300.
      int coef = (int)bgi.betCoefficient;

      for( int i = 1; i <= 10; i++ )
      {
        // Rows are children named row1 to row10; if one is missing, SetText returns false but its
        // value is still added to the list.
        Transform trc = rows.transform.FindChild( "row" + i );
        int cur = i * coef * (int)gm.lastSpinBet;
        SetText( trc, cur );
        winValues.Add( cur );
      }
    }
    //============================================================================
    public override void Update()
    {
      base.Update();
    }
    //============================================================================
    bool SetText( Transform trcPar, int val )
    {
      // Returns false when the row, its rightText child or the text mesh is missing, and leaves
      // the text unchanged.
      if( trcPar == null )
      {
        return false;
      }
      
      Transform trc = trcPar.FindChild( "rightText" );
      if( trc == null )
      {
        return false;
      }
      
      tk2dTextMesh mesh = trc.gameObject.GetComponent<tk2dTextMesh>();
      if( mesh == null )
      {
        return false;
      }

      mesh.text = Utils.GetNumberWithSign( val );

      return true;
    }
    //============================================================================
    void ShowPanels( Action OnEnd )
    {
      // The flag makes the panels show only once per instance.
      if( panelsShown == true )
      {
        return;
      }

      panelsShown = true;

      // The close button is hidden only when no callback is given and the round is not a daily
      // bonus.
      if( OnEnd == null && !GameManagerStatics.dailyBonusLoadBonusGame )
      {
        ShowCloseButton( false, null );
      }
      ShowMachine( true, false, false, OnEnd );
    }
    //============================================================================
    void HideGame()
    {
      EnableButtons( false );
      clsButton.enabled = false;

		// actFocusPos 0 gives -1, which takes the no-win path with a 0.6 second delay; otherwise
		// the payout for the reached row is shown.
		ObscuredInt actFocusPos0 = (ObscuredInt)(actFocusPos - 1);
      if( (int)actFocusPos0 >= 0 )
      {
        Transform row = rows.transform.FindChild( "row" + ((int)actFocusPos0 + 1) );
        GameObject pointerText = row.transform.FindChild( "rightText" ).gameObject;
        Vector3 winEffectPos = pointerText.transform.position;
        // The effect is placed on the row's value text and shifted 0.4 on z toward the camera.
        winEffectPos.z -= 0.4f;
        int win = winValues[(int)actFocusPos0];

        ShowWinEffect( winEffectPos, () => { 
          winBonusEffect.ShowYouWin( WinBonusTime, Utils.GetNumberWithSign( win ), () => {HideWindowDelayed( 0.1f );});
        });
      }
      else
      {
        HideWindowDelayed( 0.6f );
      }
    }
    //============================================================================
    void HideWindowDelayed( float waitTime )
    {
      // The win is read again from actFocusPos when the delay ends; if WannaGoHome returns true
      // nothing else happens, otherwise the window is hidden and credits are added after it
      // closes.
      LeanTween.delayedCall( waitTime, () =>
        {
          int win = 0;
          int actFocusPos0 = actFocusPos - 1;
          if( actFocusPos0 >= 0 )
          {
            win = winValues[actFocusPos0];
          }

          if( WannaGoHome( win ) == true )
          {
            return;
          }

          CheckShowActualWin( win );

          ShowWindow( false, () =>
            {
              CheckAddCredits( win );
            }
          );
        }
      );
    }
    //============================================================================
    /// <summary>
    /// Puts the chosen button and its texts back in place and opens the next pick.
    /// </summary>
    void PlayAgain()
    {
      playerController.anim.SetBool( "win", false );
      // Undoes EvalWin's shrink to 0.01 and its move, and reactivates the button that
      // ContinueEvalWin deactivated.
      chosenButton.transform.localScale = Vector3.one;
      chosenButton.SetLocalPosition( selectedDir == ChooseMode.left ? leftInfoPos : rightInfoPos, buttonsStartY );
      chosenButton.Activate();
      actualText.transform.localScale = Vector3.one;
      actualTextShade.transform.localScale = Vector3.one;
      EnableButtons();
    }
    //============================================================================
    void EnableButtons( bool en )
    {
      rightButton.enabled = en;
      leftButton.enabled = en;
    }
    //============================================================================
    void EnableButtons()
    {
      EnableButtons( true );
      moveButtons = true;
    }
    //============================================================================
    void ChooseLeft()
    {
      EvalWin( ChooseMode.left );
    }
    //============================================================================
    void ChooseRight()
    {
      EvalWin( ChooseMode.right );
    }
    //============================================================================
    void OnEvalWin( bool win )
    {
      // A win moves up one row; after a loss, KillMe decides whether the round ends now with the
      // rows already reached or the player picks again.
      if( win == true )
      {
        MoveFocus();
      }
      else
      {
        if( KillMe() == true )
        {
          HideGame();
        }
        else
        {
          PlayAgain();
        }

      }
    }
    //============================================================================
    ChooseMode GetAnotherMode( ChooseMode mode )
    {
      if( mode == ChooseMode.left )
      {
        return ChooseMode.right;
      }
      else
      {
        return ChooseMode.left;
      }
    }
    //============================================================================
    void ContinueEvalWin( System.Object sdir )
    {
      // The boxed side comes from the setOnCompleteParam given in EvalWin.
      ChooseMode dir = (ChooseMode)sdir;

      // Stops any tweens still running on the button before it is hidden.
      LeanTween.cancel( chosenButton );
      chosenButton.Deactivate();

      if( firstTry == true )
      {
        wantedDir = dir;
        firstTry = false;
      }
      else
      {
        // After the first pick the outcome is decided here and not by the side clicked: when
        // WinActionWanted returns false the other side becomes the wanted one, so the pick loses.
        if( gm.WinActionWanted( WinAction.bonusGame, 0.5f ) == true )
        {
          wantedDir = dir;
        }
        else
        {
          wantedDir = GetAnotherMode( dir );
        }
      }


      selectedDir = dir;
      bool isWin =  wantedDir == dir;


      StartCoroutine( AnimateInfo( isWin, dir, delegate( bool win )
          {
            OnEvalWin( win );
          }
      ) );
    }
    //============================================================================
    void EvalWin( ChooseMode selDir )
    {
      // Both buttons stay disabled during the 0.4 second tween so a second pick cannot start.
      moveButtons = false;

      float time = 0.4f;

      EnableButtons( false );

      chosenButton = selDir == ChooseMode.left ? leftButton.gameObject : rightButton.gameObject;
      actualText = selDir == ChooseMode.left ? leftText : rightText;
      actualTextShade = selDir == ChooseMode.left ? leftTextShade : rightTextShade;


      Exts.CancelHightlight( chosenButton );
      // When the shrink completes, ContinueEvalWin receives selDir as its parameter.
      LeanTween.scale( chosenButton, new Vector3( 0.01f, 0.01f, 1 ), time ).setEase( LeanTweenType.easeInOutQuad ).setOnCompleteParam( selDir ).setOnComplete( ContinueEvalWin );
      LeanTween.scale( actualText.gameObject, new Vector3( 0.5f, 0.5f, 1 ), time ).setEase( LeanTweenType.easeInOutQuad );
      LeanTween.scale( actualTextShade.gameObject, new Vector3( 0.5f, 0.5f, 1 ), time ).setEase( LeanTweenType.easeInOutQuad );

      float x = ( selDir == ChooseMode.left ? leftMoveInfoPos : rightMoveInfoPos );
      float z = chosenButton.transform.localPosition.z;
      LeanTween.moveLocal( chosenButton, new Vector3( x, -110, z ), time ).setEase( LeanTweenType.easeInOutQuad );
    }
    //============================================================================
    IEnumerator AnimateInfo( bool isWin, ChooseMode dir, Action< bool > OnEnd )
    {
		     // Timing: a win waits 0.5 s before the first fade, while a loss waits 1.0 s and then
		     // another 0.5 s between the fades. The chosen text stays invisible during both fades.
		     playerController.anim.Play("idle");

      Activate( infoSprite );

      if( isWin == true )
      {
        infoSprite.spriteId = infoSprite.GetSpriteIdByName( winSprite );
      }
      else
      {
        infoSprite.spriteId = infoSprite.GetSpriteIdByName( lostSprite );
      }

      infoSprite.Kill();

		if( false == isWin )
      {
        yield return new WaitForSeconds( 0.5f );
      }

      yield return new WaitForSeconds( 0.5f );


      SetTextAlpha( 0 );

      yield return StartCoroutine( Exts.FadeToAlpha( infoSprite, 1, 0 ) );

		if( true == isWin )
      {
		  // Copies the current gameWin into the static ScaleAction.numberIsWin before the win
		  // animation flag is set.
		  ScaleAction.numberIsWin = (int)gameWin;
        playerController.anim.SetBool( "win", true );
      }
      else
      {
        yield return new WaitForSeconds( 0.5f );
      }

      yield return StartCoroutine( Exts.FadeToAlpha( infoSprite, 0.0f, 1f ) );
      SetTextAlpha( 1 );
      
      OnEnd( isWin );
    }
    //============================================================================
    void SetTextAlpha( float alphaValue )
    {
      // Alpha is set on both color and color2 of the text and of its shade, so the whole label and
      // its shadow fade together.
      Color col = actualText.color;
      Color col2 = actualText.color2;
      Color col3 = actualTextShade.color;
      Color col4 = actualTextShade.color2;

      col.a = alphaValue;
      col2.a = alphaValue;

      col3.a = alphaValue;
      col4.a = alphaValue;

      actualText.color = col;
      actualText.color2 = col2;

      actualTextShade.color = col3;
      actualTextShade.color2 = col4;
    }
    //============================================================================
    void MoveFocus()
    {
      // The counter is incremented before the lookup, so the focus moves to row actFocusPos;
      // reaching row 10 ends the round through HideGame with winValues[9].
      actFocusPos++;
      GameObject row = rows.transform.FindChild( "row" + actFocusPos ).gameObject;
      // The world-space height difference is added to the focus's local y, moving it level with
      // the target row.
      float offset = row.transform.position.y - this.focus.transform.position.y;

      Action OnEnd = null;

      if( actFocusPos == 10 )
      {
        OnEnd = HideGame;
      }
      else
      {
        OnEnd = PlayAgain;
      }

      LeanTween.moveLocalY( this.focus.gameObject, this.focus.transform.localPosition.y + offset, animationTime ).setOnComplete( OnEnd );
    }
    //============================================================================
    public void ShowWinEffect( Vector3 pos, Action OnEnd )
    {
      // The effect is parented to this window and turned 180 degrees about y.
      GameObject effect = Instantiate( CFX_EffectPrefab );
      effect.transform.parent = gameObject.transform;
      effect.transform.position = pos;

      effect.transform.rotation = Quaternion.identity;
      effect.transform.Rotate( 0, 180, 0 );

      if( OnEnd != null )
      {
        // OnEnd runs after the particle system's startLifetime in seconds.
        LeanTween.delayedCall( effect.GetComponent<ParticleSystem>().startLifetime, OnEnd );
      }
    }
    //============================================================================
    public override void OnDestroy()
    {
      base.OnDestroy();

      // Clears references when the window is destroyed.
      chosenButton = null;

      CFX_EffectPrefab = null;
    }//End of OnDestroy()
    //============================================================================
    public override void OnShowDone()
    {
      base.OnShowDone();
    }    
    //============================================================================
	}
}
