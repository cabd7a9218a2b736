/*
 * Shows the detail window for one boost card: its title, icon, level, description, rarity, type,
 * effect and refresh values, progress toward the next level, and an upgrade button whose state
 * depends on that progress and on dollars. InitCardInfo must pick the boost before the window is
 * enabled, because OnEnable fills every display from it through InitValues. Outside the tutorial,
 * an upgrade click raises the level locally and sends a getBonus request. Its reply triggers a
 * user-info request, and that reply reparses the boosts and starts the upgrade animation
 * coroutine. In the tutorial the upgrade is applied to tutorial values and animated at once, and
 * the two upgrade flags stop user-info replies from animating unless a click is pending and no
 * animation is running.
 */
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using tk2d;
using UnityEngine;

namespace TELRELOR
{
  /// <summary>
  /// Overrides the Window hooks Awake, OnEnable, OnDisable, OnDestroy and OnHideWindowEnd, and each
  /// override calls the base version first.
  /// </summary>
  public class MyCardInfoWindow : Window
  {

    /// <summary>
    /// Disabled for the whole upgrade animation. WannaDeactivateCloseButton and
    /// WannaActivateCloseButton switch its UIItem, its BoxCollider and its sprite together.
    /// </summary>
    [Header("Buttons")]
    [Tooltip("Reference to close button - component UIItem ")]
    [SerializeField]
    private tk2dUIItem closeButton;
    [Tooltip("Reference to close button - sliced sprite ")]
    [SerializeField]
    private tk2dSlicedSprite closeButtonSprite;

    /// <summary>
    /// Its enabled flag is the state that WannaActivate and WannaDeactivate check to skip repeated
    /// calls. OnEnable also reads it to decide whether to start the pulse.
    /// </summary>
    [SerializeField]
    [Tooltip("Reference to Buy button - component UIItem")]
    private tk2dUIItem buyButton;
    /// <summary>
    /// Shows either the formatted next-level price or the max-level text, and its local x moves
    /// between -43.9 and 28 to match.
    /// </summary>
    [SerializeField]
    [Tooltip("Reference to text mesh on buy button - value how much we pay")]
    [Space(10)]
    private tk2dTextMesh buyTextValue;
    [SerializeField]
    [Tooltip("Reference to text mesh on buy button - EXAMPLE: vylepsit .. etc. lokalizacie")]
    private tk2dTextMesh buyTextName;
    [SerializeField]
    [Tooltip("Reference to sprite on buy button")]
    private tk2dSlicedSprite buyButtonSprite;
    [SerializeField]
    [Tooltip("Reference to Dollar sprite on buy button")]
    private tk2dSprite buyDollarSprite;
    /// <summary>
    /// Pulses while the buy button is active. It is stopped on deactivation and when the button is
    /// pressed down.
    /// </summary>
    [SerializeField]
    [Tooltip("Reference to highlight on button")]
    private Highlight highlight;
    /// <summary>
    /// Pulses only while AnimatedCardUpgrade runs.
    /// </summary>
    [SerializeField]
    [Tooltip("Level text highlight")]
    private Highlight levelHighlight;

    /// <summary>
    /// Shown instead of the buy button when the boost card is not activated.
    /// </summary>
    [Tooltip("Reference to No Cards Element")]
    [SerializeField]
    private GameObject noCards;

    /// <summary>
    /// Faded from 1 to 0 before the upgrade numbers change and from 0 to 1 after, each over 0.49 s.
    /// </summary>
    [Tooltip("Upgrade button alpha helper - alpha helper is on button")]
    [SerializeField]
    private AlphaHelper upgradeButtonAlpha;

    [Header("Texts")]
    [SerializeField]
    [Tooltip("Reference to text mesh - title of boost in window")]
    private tk2dTextMesh title;

    [SerializeField]
    [Tooltip("Reference to text mesh - level text of boost in window")]
    private tk2dTextMesh levelText;

    [Tooltip("Reference to text mesh - info text of boost in window")]
    [SerializeField]
    private tk2dTextMesh infoText;


    [Header("Properties Static Display Texts")]
    [SerializeField]
    [Tooltip("Reference to text mesh of Static Display - Rarity of boost")]
    private tk2dTextMesh rarity;

    [SerializeField]
    [Tooltip("Reference to text mesh of Static Display - Type of boost")]
    private tk2dTextMesh type;

    [Header("Properties Upgradable Display Texts")]
    [SerializeField]
    [Tooltip("Reference to text mesh of Refresh - refresh time text")]
    private tk2dTextMesh refreshTime;

    [SerializeField]
    [Tooltip("Reference to text mesh of Effect - text of effect , EXAMPLE : 1 Spin")]
    private tk2dTextMesh effect;

    [SerializeField]
    [Tooltip("Reference to text mesh of Refresh property bonus")]
    private tk2dTextMesh bonusOfUpgradeRefresh;

    [SerializeField]
    [Tooltip("Reference to text mesh of Effect property bonus")]
    private tk2dTextMesh bonusOfUpgradeEffect;

    [Header("Properties Display Elements")]
    [Tooltip("Reference to Display Refresh")]
    [SerializeField]
    private GameObject displayRefresh;

    [SerializeField]
    [Tooltip("Reference to Display Refresh Bonus")]
    private GameObject displayRefreshBonus;

    [SerializeField]
    [Tooltip("Reference to Display Effect")]
    private GameObject displayEffect;

    [SerializeField]
    [Tooltip("Reference to Display Effect Bonus")]
    private GameObject displayEffectBonus;

    /// <summary>
    /// EnableHighlight shows this helper and the effect helper and pulses their alpha when the
    /// progress reaches the next level size.
    /// </summary>
    [Tooltip("Reference to Display Refresh highlight alpha helper")]
    [SerializeField]
    private AlphaHelper displayRefreshAlpha;

    [Tooltip("Reference to Display Effect highlight alpha helper")]
    [SerializeField]
    private AlphaHelper displayEffectAlpha;


    [Header("Etc")]
    [Tooltip("Reference to boost sprite")]
    [SerializeField]
    private tk2dSprite icon;

    [Tooltip("Reference to progress bar on window")]
    [SerializeField]
    private ProgressBarCards progressBar;   

    /// <summary>
    /// RefreshPage is called on it after every upgrade, so the card list shows the new level.
    /// </summary>
    [SerializeField]
    [Tooltip("Reference to my cards window")]
    private MyCardsWindow myCardsWindow;

    /// <summary>
    /// Used only in the tutorial upgrade, to show the reduced dollar total and to hide the cards
    /// indicator.
    /// </summary>
    [Tooltip("Reference to level select controller")]
    [SerializeField]
    private LevelSelectController levelSelectController;

    [Header("Materials + MeshRenderers")]
    [SerializeField]
    [Tooltip("Material originalnly")]
    private Material originalMaterial;

    /// <summary>
    /// While the window is enabled, its _Distortion is driven from 0 to 1 and back by a looping
    /// tween. It is reset to 0 on disable and destroy.
    /// </summary>
    [SerializeField]
    [Tooltip("Reference to reflect material - (ShinyReflect)")]
    private Material reflectMaterial;

    /// <summary>
    /// Receives the same _Distortion as reflectMaterial, plus a _Value3 that lags it by 0.15.
    /// </summary>
    [Tooltip("Reference to second reflect material - diferent settings - (ShinyReflect2)")]
    [SerializeField]
    private Material reflectMaterialProperties;

    [Tooltip("Boost icon renderer on which we will change material")]
    [SerializeField]
    private MeshRenderer boostSpriteRenderer;

    [Tooltip("Propertie 1 renderer on which we will change material")]
    [SerializeField]
    private MeshRenderer propertie1Renderer;

    [Tooltip("Propertie 2 renderer on which we will change material")]
    [SerializeField]
    private MeshRenderer propertie2Renderer;

    /// <summary>
    /// Set by InitCardInfo. Every display and upgrade method reads it, so it must be assigned
    /// before OnEnable runs.
    /// </summary>
    private Boost boost;

    /// <summary>
    /// Key for the gm.boosts lookup, and the value that GetBonusEffectText switches on to pick the
    /// unit affix.
    /// </summary>
    private BoostType boostType;


    /// <summary>
    /// Taken from the singleton in Awake and cleared in OnDestroy. Its OnGetBonus and OnUserInfo
    /// events are subscribed only while the window is enabled.
    /// </summary>
    private TCPConnection tcp;

    // Upgrade is in progress - when upgrading ('animating') some values are still old, after animation we need to refresh them again
    private bool upgradeCoroutineInProgress;
    private bool upgradeClickCheck; // when click on buy, we need to get new info , when comes back we gonna know if click happened, and than animate and finish it


    [Header("Particle system")]
    [Tooltip("Particles for upgrading Effect on boost")]
    [SerializeField]
    private ParticleSystem starsEffects;

    [Tooltip("Particles for upgrading Refresh on boost")]
    [SerializeField]
    private ParticleSystem starsRefresh;

    [Tooltip("Particles progress bar - not used for now")]
    [SerializeField]
    private ParticleSystem starsProgressBar;

    [SerializeField]
    [Tooltip("Particles upgrading level - not used for now")]
    private ParticleSystem starsLevel;


    [Header("Audio")]
    [SerializeField]
    [Tooltip("Upgrading of boost audio")]
    private AudioSource upgradingClip;

    // used only in animating upgrade
    float lastRefreshTime = 0;


    /// <summary>
    /// Asserts every serialized reference, then puts the buy button into its disabled look before
    /// the first show.
    /// </summary>
    public override void Awake()
    {
      base.Awake();
      Libs.Assert.IsAssigned(closeButton);
      Libs.Assert.IsAssigned(closeButtonSprite);
      Libs.Assert.IsAssigned(buyButton);
      Libs.Assert.IsAssigned(buyTextValue);
      Libs.Assert.IsAssigned(buyTextName);
      Libs.Assert.IsAssigned(buyButtonSprite);
      Libs.Assert.IsAssigned(buyDollarSprite);
      Libs.Assert.IsAssigned(highlight);
      Libs.Assert.IsAssigned(noCards);
      Libs.Assert.IsAssigned(title);
      Libs.Assert.IsAssigned(icon);
      Libs.Assert.IsAssigned(progressBar);
      Libs.Assert.IsAssigned(levelText);
      Libs.Assert.IsAssigned(infoText);
      Libs.Assert.IsAssigned(rarity);
      Libs.Assert.IsAssigned(type);
      Libs.Assert.IsAssigned(refreshTime);
      Libs.Assert.IsAssigned(effect);
      Libs.Assert.IsAssigned(bonusOfUpgradeRefresh);
      Libs.Assert.IsAssigned(bonusOfUpgradeEffect);
      Libs.Assert.IsAssigned(displayRefresh);
      Libs.Assert.IsAssigned(displayRefreshBonus);
      Libs.Assert.IsAssigned(displayEffect);
      Libs.Assert.IsAssigned(displayEffectBonus);
      Libs.Assert.IsAssigned(displayEffectAlpha);
      Libs.Assert.IsAssigned(displayRefreshAlpha);
      Libs.Assert.IsAssigned(myCardsWindow);
      Libs.Assert.IsAssigned(levelSelectController);
      Libs.Assert.IsAssigned(originalMaterial);
      Libs.Assert.IsAssigned(reflectMaterial);
      Libs.Assert.IsAssigned(reflectMaterialProperties);
      Libs.Assert.IsAssigned(boostSpriteRenderer);
      Libs.Assert.IsAssigned(propertie1Renderer);
      Libs.Assert.IsAssigned(propertie2Renderer);
      Libs.Assert.IsAssigned(upgradeButtonAlpha);
      Libs.Assert.IsAssigned(starsEffects);
      Libs.Assert.IsAssigned(starsRefresh);
      Libs.Assert.IsAssigned(starsProgressBar);
      Libs.Assert.IsAssigned(starsLevel);
      Libs.Assert.IsAssigned(upgradingClip);
      Libs.Assert.IsAssigned(levelHighlight);

      // Acts only if buyButton.enabled is still true. After this, a later WannaActivate is not
      // skipped by its own early return.
      WannaDeactivate();

      // Fetched here so it already exists when OnEnable subscribes to its events.
      tcp = CSingleton<TCPConnection>.Instance;
    }

    public override void OnEnable()
    {
      base.OnEnable();

      // Runs first because it may call WannaActivate, which sets the buyButton.enabled value read
      // below for the pulse.
      InitValues();

      // Cancels any tween left on the icon object, so only one looping tween drives the materials
      // after the window is enabled again.
      LeanTween.cancel(boostSpriteRenderer.gameObject);
      boostSpriteRenderer.material = reflectMaterial;

      propertie1Renderer.material = reflectMaterialProperties;
      propertie2Renderer.material = reflectMaterialProperties;

      // Calls SetReflectMaterialValue every frame with a value that goes from 0 to 1 over 3 s and
      // back, endlessly.
      LeanTween.value(boostSpriteRenderer.gameObject, SetReflectMaterialValue, 0, 1, 3).setLoopPingPong();

      if (buyButton.enabled)
      {
        highlight.StartEffect(HighlightMode.pulse);
      }

      // These subscriptions mirror the removals in OnDisable, so each show adds exactly one
      // handler per event.
      closeButton.OnClick += OnClickClose;
      buyButton.OnClick += UpgradeCard;
      buyButton.OnDown += DisablePulse;

      tcp.OnGetBonus += OnGetBonus;
      tcp.OnUserInfo += OnGetUserInfo;
    }

    /// <summary>
    /// Removes the same handlers that OnEnable added, then stops the shine tween and resets
    /// distortion to 0.
    /// </summary>
    public override void OnDisable()
    {
      base.OnDisable();

      closeButton.OnClick -= OnClickClose;
      buyButton.OnClick -= UpgradeCard;
      buyButton.OnDown -= DisablePulse;

      tcp.OnGetBonus -= OnGetBonus;
      tcp.OnUserInfo -= OnGetUserInfo;

      DisableReflectTween();
    }

    public override void OnDestroy()
    {
      base.OnDestroy();

      DisableReflectTween();

      tcp = null;
    }

    // setovanie pre jednotlive karty - co boost bude to tu inicializujeme
    public void InitCardInfo(BoostType boostTypeInit)
    {
      // The boost found under this type becomes the window's current boost. The displays are
      // filled later, by InitValues in OnEnable.
      var b = gm.boosts[boostTypeInit];

      boostType = boostTypeInit;
      boost = b;

      // ActivatedCard is cast to bool. A card that is not activated gets no buy button and shows
      // the noCards element instead.
      if (!(bool)boost.ActivatedCard)
      {
        buyButton.gameObject.SetActive(false);
        noCards.SetActive(true);
      }
      else
      {

        buyButton.gameObject.SetActive(true);
        noCards.SetActive(false);
      }

    }

    /// <summary>
    /// Once hiding finishes, raycasts are narrowed to the tutorial layer again when a tutorial is
    /// active.
    /// </summary>
    public override void OnHideWindowEnd()
    {
      base.OnHideWindowEnd();
      SetLayerToTutorial();
    }

    #region Helpers and etc

    private void DisableReflectTween()
    {
      LeanTween.cancel(boostSpriteRenderer.gameObject);
      SetReflectMaterialValue(0);
    }

    /// <summary>
    /// Both materials get the same distortion, while _Value3 is the value minus 0.15, clamped at 0.
    /// For example, 0.1 gives 0, 0.65 gives 0.5 and 1 gives 0.85.
    /// </summary>
    private void SetReflectMaterialValue(float value)
    {
      reflectMaterial.SetFloat("_Distortion", value);

      reflectMaterialProperties.SetFloat("_Distortion", value);
      var shiftedValue = value - 0.15f < 0 ? 0 : value - 0.15f;
      reflectMaterialProperties.SetFloat("_Value3", shiftedValue);
    }

  
    /// <summary>
    /// Turns off both the UIItem and its BoxCollider, swaps in the disabled sprites and stops the
    /// pulse. The early return keeps repeated calls from redoing this.
    /// </summary>
    private void WannaDeactivate()
    {
      if (!buyButton.enabled)
      {
        return;
      }

      buyButton.enabled = false;
      buyButton.GetComponent<BoxCollider>().enabled = false;
      // The colour is opaque white in both states, so only the two sprite names differ between
      // active and inactive.
      PrepareButton(new Color(1.0f, 1.0f, 1.0f, 1.0f), "Btn_D_L", "DolarIconBigDisabled");
      highlight.StopEffect();

      // Resets the button scale to one after the highlight stops, as EnablePulse also does.
      buyButton.transform.localScale = Vector3.one;
    }

    private void WannaActivate()
    {
      if (buyButton.enabled)
      {
        return;
      }

      buyButton.enabled = true;
      buyButton.GetComponent<BoxCollider>().enabled = true;
      PrepareButton(new Color(1.0f, 1.0f, 1.0f, 1.0f), "Btn_G_L", "DolarIconBig");
      highlight.StartEffect(HighlightMode.pulse);
    }

    private void WannaDeactivateCloseButton()
    {
      if (!closeButton.enabled)
      {
        return;
      }

      closeButton.enabled = false;
      closeButton.GetComponent<BoxCollider>().enabled = false;
      closeButtonSprite.SetSprite("Btn_D_M");
    }

    private void WannaActivateCloseButton()
    {
      if (closeButton.enabled)
      {
        return;
      }

      closeButton.enabled = true;
      closeButton.GetComponent<BoxCollider>().enabled = true;
      closeButtonSprite.SetSprite("Btn_B_M");
    }

    private void PrepareButton(Color color, string buttonSprite, string dollarSprite)
    {
      buyButtonSprite.color = color;
      buyButtonSprite.SetSprite(buttonSprite);
      buyDollarSprite.color = color;
      buyDollarSprite.SetSprite(dollarSprite);
      buyTextValue.color = color;
      buyTextName.color = color;
    }

    /// <summary>
    /// Colours the price and name red when gm.ActualDollars is below boost.CardPrices, and white
    /// otherwise.
    /// </summary>
    private void RefreshButtonTextColors()
    {

      if (gm.ActualDollars < boost.CardPrices)
      {
        buyTextValue.color = Color.red;
        buyTextName.color = Color.red;
      }
      else
      {
        buyTextValue.color = Color.white;
        buyTextName.color = Color.white;
      }
    }

    /// <summary>
    /// Has two paths. During the tutorial step tut_BoostUpgrade, it upgrades with no progress check
    /// and no request. Outside any tutorial, it checks progress and asks the server. During any
    /// other tutorial step a click does nothing.
    /// </summary>
    private void UpgradeCard()
    {
      if (GameManagerStatics.tutorialActive
        && GameManagerStatics.tutorialActiveId == "tut_BoostUpgrade")
      {
        LeanTween.dispatchEvent((int)CEvents.TutorialUpgradeBoost);


        // Read before the level is raised, so price and level size belong to the level being
        // bought.
        var nextLevelInfo = boost.GetBoostInfo(boost.ActualLevel + 1);



        // Shows the total after the price is taken off. For example, DollarsWon 500 and cardPrice
        // 200 show 300, and DollarsWon then becomes 300.
        levelSelectController.SetActualDollarsText((int)gm.tutorialGameValues.DollarsWon - nextLevelInfo.cardPrice);
        gm.tutorialGameValues.DollarsWon -= (ObscuredInt)nextLevelInfo.cardPrice;
        // Surplus progress carries over: progress 12 with levelSize 10 leaves 2 at the new level.
        boost.ActualLevelProgress -= (ObscuredInt)nextLevelInfo.levelSize;
        boost.ActualLevel += 1;

        gm.tutorialGameValues.UpgradeWildWithoutSave();

        // The animation starts directly here, since the tutorial path sends no request and
        // receives no user-info reply.
        RefreshUpgradeCardButton();
        StartCoroutine(AnimatedCardUpgrade());
        myCardsWindow.RefreshPage();

        // Leaves the button disabled even if RefreshUpgradeCardButton just enabled it. The
        // coroutine refreshes it again when it ends.
        WannaDeactivate();
        levelSelectController.EnableCardsIndicator(false);
      }

      else if (!GameManagerStatics.tutorialActive)
      {

        var nextLevelInfo = boost.GetBoostInfo(boost.ActualLevel + 1);

        // Only progress is checked here. The dollar condition is checked when
        // RefreshUpgradeCardButton decides whether the button is enabled.
        if (boost.ActualLevelProgress >= nextLevelInfo.levelSize)
        {
          // Disabled before the request, so the button cannot fire again while the reply is
          // pending.
          WannaDeactivate();

          boost.ActualLevelProgress -= (ObscuredInt)nextLevelInfo.levelSize;
          int cardPrice = nextLevelInfo.cardPrice;
          // The local level is raised before GetBoostsValues is called, so the boosts string sent
          // below already holds the new level and reduced progress.
          boost.ActualLevel += 1; // 1 pridame vysledky zmenia nam vsetko, checkuje sa spravne v upgradeCoroutineInProgress 

          // Marks a pending click, so the user-info reply that follows starts the animation.
          upgradeClickCheck = true;


          // Sends the price as negative dollars; a cardPrice of 250 is sent as "-250".
          tcp.Hit("getBonus", false, new string[] { "uid", (string)gm.UserId, "dollars", (-cardPrice).ToString(), "boosts2", gm.boosts.GetBoostsValues() });
        }
      }
    }

    // callback after 1 upgrade - request fresh user info
    private void OnGetBonus(XMLResultGetBonus gb)
    {
      // Reacts to every getBonus result received while the window is enabled, not only to ones
      // caused by this window.
      tcp.UserInfoHit();
    }

    /// <summary>
    /// Parses boosts from every user-info reply, even with no pending click, so the current boost
    /// object may hold fresh values.
    /// </summary>
    private void OnGetUserInfo(XMLResultUserInfo ui)
    {
      // z boosts2 naparsujeme boosty
      gm.boosts.ParseBoosts2(ui.Boosts2);

      // The stored boosts string is replaced only when the reply carries a non-empty one.
      if (!string.IsNullOrEmpty(ui.Boosts2))
        CSingleton<GameManager>.Instance.ActualBoostsValues = ui.Boosts2;

      // ak animacia neprebieha, tak zaciname , ak  uz si na to residy, si po animacii, iny upgrade neprebieha
      if (!upgradeCoroutineInProgress && upgradeClickCheck)
      {
        StartCoroutine(AnimatedCardUpgrade());
      }
    }

    //  Level & Upgrades, Animations, Text, 
    private IEnumerator AnimatedCardUpgrade()
    {
      // The whole timeline takes about 3.2 s: a 0.5 s fade-out, 1.2 s of level flashing, 1.0 s
      // after the new numbers appear, and a 0.5 s fade-in. The close button stays disabled until
      // it ends.
      WannaDeactivateCloseButton();

      upgradeCoroutineInProgress = true;

      // The 0.49 s fade finishes just inside the 0.5 s wait that follows.
      LeanTween.value(upgradeButtonAlpha.gameObject, upgradeButtonAlpha.SetAlpha, 1, 0, 0.49f);
      yield return new WaitForSeconds(0.5f);

      // Text (na konci inicializovat)
      levelText.text = CSingleton<CTranslation>.Instance.GetText("Base.Level", boost.ActualLevel);
      // A card that is not activated always shows level 0.
      if (!(bool)boost.ActivatedCard)
      {
        levelText.text = CSingleton<CTranslation>.Instance.GetText("Base.Level", 0);
      }
      infoText.text = CSingleton<CTranslation>.Instance.GetText(boost.DecriptionKey, boost.FloatValue) + " " + CSingleton<CTranslation>.Instance.GetText("LevelSelect.UnlockAtLevel", boost.StartLevel);

      // Stars effects
      if (displayEffect.activeSelf && displayEffectBonus.activeSelf)
      {
        // Stars play only when both the effect display and its bonus were visible, which is the
        // state from before the displays are refreshed below.
        starsEffects.Play();
      }

      if (displayRefresh.activeSelf && displayRefreshBonus.activeSelf)
      {
        starsRefresh.Play();
      }

      // Level Highlight
      levelHighlight.StartEffect(HighlightMode.pulse);

      // Blikanie Levelu
      var originalLevelTextColor = levelText.color;
      // Blends the level colour between its original value and white every 0.5 s until the tween
      // is cancelled near the end.
      LeanTween.value(levelText.gameObject, SetlevelTextColor, originalLevelTextColor, Color.white, 0.5f).setLoopPingPong();

      // Audio 
      upgradingClip.PlayWithVolumeCheck("suitcaseItemBoost");

      // The new numbers are written only after this pause, while the level flashes.
      yield return new WaitForSeconds(1.2f);

      // Reset to the bare number first, because SetEffectDisplay adds the unit affix to whatever
      // text is already there.
      effect.text = boost.IntValue.ToString();

      // Counts the refresh time shown from the previous value to the new one over 1 s; 90 to 60
      // runs from 01:30 down to 01:00. The stored value is then updated, so the next upgrade
      // starts from here.
      LeanTween.value(this.gameObject, SetTimeFromTween, lastRefreshTime, (int)boost.RefreshTime, 1);
      lastRefreshTime = (int)boost.RefreshTime;


      SetTypeTranslation();
      SetEffectDisplay();
      SetEffectBonus();
      SetRarityTranslation();
      SetRefreshBonus();
      // Passing true changes only the last argument handed to the progress bar.
      SetProgressBar(true);


      yield return new WaitForSeconds(1.0f);

      // Updates only the price and max-level texts while the button is still faded out. Its
      // enabled state is refreshed after the fade-in.
      RefreshUpgradeCardButtonTexts();
      LeanTween.value(upgradeButtonAlpha.gameObject, upgradeButtonAlpha.SetAlpha, 0, 1, 0.49f);

      yield return new WaitForSeconds(0.5f);
      RefreshUpgradeCardButton();
      myCardsWindow.RefreshPage();

      // Cleared before the close button returns and before upgradeClickCheck, which is reset last.
      upgradeCoroutineInProgress = false;

      levelHighlight.StopEffect();
      levelText.transform.localScale = Vector3.one;
      LeanTween.cancel(levelText.gameObject);
      SetlevelTextColor(originalLevelTextColor); // farby som len zatail, nie do originalu dal,krivo bolo vidno


      WannaActivateCloseButton();
      if (GameManagerStatics.tutorialActive)
      {
        LeanTween.dispatchEvent((int)CEvents.OnSetSuitcaseElements);
      }

      // Reset at the end, so later user-info replies without a click do not animate again.
      upgradeClickCheck = false;
    }

    private void SetTimeFromTween(float value)
    {
      // The tweened float is cut to whole seconds before formatting.
      refreshTime.text = SecondsIntoMMSS((int)value);
    }


    private void SetlevelTextColor(Color color)
    {
      levelText.color = color;
    }

    /// <summary>
    /// Called when the buy button is pressed down, so the pulse stops under the finger.
    /// </summary>
    private void DisablePulse()
    {
      highlight.StopEffect();
    }

    /// <summary>
    /// Resets the scale before restarting the pulse, as WannaDeactivate does when stopping it.
    /// </summary>
    private void EnablePulse()
    {
      buyButton.transform.localScale = Vector3.one;
      highlight.StartEffect(HighlightMode.pulse);
    }

    /// <summary>
    /// Fills every display from the current boost. Rarity and type start as UNKNOWN and keep that
    /// text if the category or mode matches no case in the translation methods.
    /// </summary>
    private void InitValues()
    {
      if (GameManagerStatics.tutorialActive
        && GameManagerStatics.tutorialActiveId == "tut_BoostWild")
      {
        // Only the tutorial step tut_BoostWild raises this event and restricts raycasts to the
        // tutorial layer.
        LeanTween.dispatchEvent((int)CEvents.OnShowWildTutorialInfoWindow);
        SetLayerToTutorial();   // robime to , lebo v e nam problem, nechytal, rychlejsie klikol na close button
      }

      // Text
      title.text = CSingleton<CTranslation>.Instance.GetText("Boosts." + Utils.UppercaseFirst(boost.Name)).ToUpper();
      // The icon sprite name is the boost's Sprite with the prefix L_.
      icon.SetSprite("L_" + boost.Sprite);
      levelText.text = CSingleton<CTranslation>.Instance.GetText("Base.Level", boost.ActualLevel);
      if (!(bool)boost.ActivatedCard)
      {
        levelText.text = CSingleton<CTranslation>.Instance.GetText("Base.Level", 0);
      }

      // rozdelim text upozornenia aby bolo jasne odkedy sa to odomyka - LevelSelect.UnlockAtLevel
      infoText.text = CSingleton<CTranslation>.Instance.GetText(boost.DecriptionKey, boost.FloatValue) +
        " " + CSingleton<CTranslation>.Instance.GetText("LevelSelect.UnlockAtLevel", boost.StartLevel);

      rarity.text = "UNKNOWN";
      type.text = "UNKNOWN";
      // Seeds the starting value for the first upgrade's refresh-time count.
      lastRefreshTime = (int)boost.RefreshTime;
      refreshTime.text = SecondsIntoMMSS((int)boost.RefreshTime);
      // Holds the bare number, which SetEffectDisplay then extends with its affix, so this must
      // run first.
      effect.text = boost.IntValue.ToString();

      SetEffectDisplay();
      SetTypeTranslation();
      SetRarityTranslation();
      SetRefreshBonus();
      SetEffectBonus();
      SetProgressBar(false);
      RefreshUpgradeCardButton();

      // In the tutorial the button is forced on after the normal refresh, whatever the progress
      // and dollars.
      if (GameManagerStatics.tutorialActive)
      {
        WannaActivate();
      }
    }

    // len pri Inicializacii, a upgrade
    private void RefreshUpgradeCardButton()
    {
      // Below max level, the button is enabled only when both progress and dollars cover the next
      // level. For example, progress 10 with size 10 and 300 dollars with price 250 enables it,
      // while progress 8 disables it even though the price is still shown. At max level the button
      // shows the max-level text. Above max, neither branch runs.
      if (boost.ActualLevel < boost.MaxUpgradeLevel)
      {
        var nextLevelInfo = boost.GetBoostInfo(boost.ActualLevel + 1);
        if (boost.ActualLevelProgress >= nextLevelInfo.levelSize && gm.ActualDollars >= nextLevelInfo.cardPrice)
        {
          WannaActivate();
        }
        else
        {
          WannaDeactivate();
        }

        buyTextValue.text = Utils.GetNumber(nextLevelInfo.cardPrice);
        // The price sits at -43.9 with the name text visible, and the max-level text moves to 28
        // with the name text hidden.
        buyTextValue.gameObject.SetLocalPositionX(-43.9f);
        buyTextName.gameObject.SetActive(true);

      }
      else if (boost.ActualLevel == boost.MaxUpgradeLevel)
      {
        WannaDeactivate();
        buyTextValue.text = CSingleton<CTranslation>.Instance.GetText("Base.MaxLevel");
        buyTextValue.gameObject.SetLocalPositionX(28);
        buyTextName.gameObject.SetActive(false);
      }
    }

    // po vylepseni animacia uz (po xml hite uz sa nahodi nove cisla), za tym sa dolezu nove cisla aj len tu refreshuje tuto stavu tlacidlo , co bolo per aktivovane/deaktivovane pri inicializacii, 
    //   a ani refreshi ostale texty
    private void RefreshUpgradeCardButtonTexts()
    {
      // Sets the same texts and positions as RefreshUpgradeCardButton, but leaves the button's
      // enabled state alone.
      if (boost.ActualLevel < boost.MaxUpgradeLevel)
      {
        var nextLevelInfo = boost.GetBoostInfo(boost.ActualLevel + 1);

        buyTextValue.text = Utils.GetNumber(nextLevelInfo.cardPrice);
        buyTextValue.gameObject.SetLocalPositionX(-43.9f);
        buyTextName.gameObject.SetActive(true);

      }
      else if (boost.ActualLevel == boost.MaxUpgradeLevel)
      {
        buyTextValue.text = CSingleton<CTranslation>.Instance.GetText("Base.MaxLevel");
        buyTextValue.gameObject.SetLocalPositionX(28);
        buyTextName.gameObject.SetActive(false);
      }
    }

    // pri aktivacii number bude priamo v SetEffectDisplay,refreshen
    private void SetEffectDisplay()
    {
      // Both displays are switched on first, then the effect display is decided by the affix. A
      // single space hides it. A translated word longer than two characters goes before the
      // number. A two-character unit such as " s" goes after it, so 30 becomes "30 s".
      displayEffect.SetActive(true);
      displayRefresh.SetActive(true);

      string bonusEffectText = GetBonusEffectText(false);
      if (bonusEffectText.Equals(" "))
      {
        displayEffect.SetActive(false);
      }
      else if (bonusEffectText.Length > 2)
      {
        displayEffect.SetActive(true);
        effect.text = bonusEffectText + effect.text;
      }
      else
      {
        displayEffect.SetActive(true);
        effect.text += bonusEffectText;
      }
    }

    /// <summary>
    /// Attack wins over Mode. A mode outside the three cases leaves the text unchanged.
    /// </summary>
    private void SetTypeTranslation()
    {
      if (boost.Attack)
      {
        type.text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Attack");

      }
      else
      {
        switch (boost.Mode)
        {
          case Boost.BoostItemMode.booster:
            type.text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Boost");
            break;
          case Boost.BoostItemMode.count:
            type.text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Spin");
            break;
          case Boost.BoostItemMode.items:
            type.text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Symbol");
            break;
        }

      }
    }

    /// <summary>
    /// Rare blends cyan toward blue by 0.18, giving (0, 0.82, 1). Legendary sits halfway between
    /// Unity's red and yellow, about (1, 0.46, 0.008).
    /// </summary>
    private void SetRarityTranslation()
    {
      switch (boost.Category)
      {
        case BoostCategory.normal:
          rarity.text = CSingleton<CTranslation>.Instance.GetText("Boost.Rarity.Normal");
          rarity.color = Color.white;
          break;
        case BoostCategory.rare:
          rarity.text = CSingleton<CTranslation>.Instance.GetText("Boost.Rarity.Rare");
          rarity.color = Color.Lerp(Color.cyan, Color.blue, 0.18f);
          break;
        case BoostCategory.legendary:
          rarity.text = CSingleton<CTranslation>.Instance.GetText("Boost.Rarity.Legendary");
          rarity.color = Color.Lerp(Color.red, Color.yellow, 0.5f);
          break;
      }
    }

    /// <summary>
    /// Below max level the bar shows progress against the next level size, and the property
    /// highlight turns on once progress reaches that size. At max level the bar is hidden, its size
    /// is set to 0 and the highlight is turned off.
    /// </summary>
    private void SetProgressBar(bool upgrading)
    {
      if (boost.ActualLevel < boost.MaxUpgradeLevel)
      {
        progressBar.gameObject.SetActive(true);

        if (upgrading)
          progressBar.Setvalues((int)boost.ActualLevelProgress, boost.GetBoostInfo(boost.ActualLevel + 1).levelSize, true, true, true);
        else
          progressBar.Setvalues((int)boost.ActualLevelProgress, boost.GetBoostInfo(boost.ActualLevel + 1).levelSize, true, true, false);

        EnableHighlight(boost.ActualLevelProgress >= boost.GetBoostInfo(boost.ActualLevel + 1).levelSize);
      }
      else if (boost.ActualLevel == boost.MaxUpgradeLevel)
      {
        progressBar.gameObject.SetActive(false);
        progressBar.Setvalues((int)boost.ActualLevelProgress, 0, true, false, false);
        EnableHighlight(false);
      }
    }

    /// <summary>
    /// Cancels any running alpha tweens before starting new ones, so repeated true calls leave one
    /// loop per helper. Each loop goes from 0 to 0.6 over 1.5 s and back. False hides both helpers,
    /// stops their tweens and sets alpha to 0.
    /// </summary>
    public void EnableHighlight(bool value)
    {
      if (value)
      {
        displayEffectAlpha.gameObject.SetActive(true);
        displayRefreshAlpha.gameObject.SetActive(true);

        displayEffectAlpha.SetAlpha(0);
        displayRefreshAlpha.SetAlpha(0);

        LeanTween.cancel(displayEffectAlpha.gameObject);
        LeanTween.cancel(displayRefreshAlpha.gameObject);

        LeanTween.value(displayEffectAlpha.gameObject.gameObject, displayEffectAlpha.SetAlpha, 0, 0.6f, 1.5f)
          .setLoopPingPong();

        LeanTween.value(displayRefreshAlpha.gameObject.gameObject, displayRefreshAlpha.SetAlpha, 0, 0.6f, 1.5f)
          .setLoopPingPong();
      }
      else
      {
        displayEffectAlpha.gameObject.SetActive(false);
        displayRefreshAlpha.gameObject.SetActive(false);

        LeanTween.cancel(displayEffectAlpha.gameObject);
        LeanTween.cancel(displayRefreshAlpha.gameObject);
        displayEffectAlpha.SetAlpha(0);
        displayRefreshAlpha.SetAlpha(0);
      }
    }

    /// <summary>
    /// Shows the next level's refresh time minus the current one; 50 to 60 shows "10 s". The bonus
    /// is hidden when the difference is 0 or the boost is at max level.
    /// </summary>
    private void SetRefreshBonus()
    {
      displayRefreshBonus.SetActive(true);

      if (boost.ActualLevel < boost.MaxUpgradeLevel)
      {
        var actualTime = (int)boost.RefreshTime;
        var nextLevelTime = (int)boost.GetBoostInfo(boost.ActualLevel + 1).refreshTime;

        var refreshBonus = nextLevelTime - actualTime;

        bonusOfUpgradeRefresh.text = refreshBonus + " s";

        if (refreshBonus == 0)
        {
          displayRefreshBonus.SetActive(false);
        }
      }
      else
      {
        displayRefreshBonus.SetActive(false);
      }
    }

    /// <summary>
    /// Shows the next level's IntValue minus the current one with a plus sign; 3 to 5 gives "+2"
    /// plus any short affix. The bonus is hidden when the difference is 0 or the boost is at max
    /// level.
    /// </summary>
    private void SetEffectBonus()
    {
      displayEffectBonus.SetActive(true);

      if (boost.ActualLevel < boost.MaxUpgradeLevel)
      {
        // Efekt

        var actualEffect = (int)boost.IntValue;
        var nextLevelEffect = (int)boost.GetBoostInfo(boost.ActualLevel + 1).intValue;

        var effectBonus = nextLevelEffect - actualEffect;
        bonusOfUpgradeEffect.text = "+" + effectBonus + GetBonusEffectText(true); // len short affixes
        if (effectBonus == 0)
        {
          displayEffectBonus.SetActive(false);
        }
      }
      else
      {
        displayEffectBonus.SetActive(false);
      }
    }

    /// <summary>
    /// Gives " s" for refresh and freeze and " %" for sucker. The spin-like types and speedUp get
    /// translated words. crazyWild, multiWilds, slot and any type not listed get a single space.
    /// With onlyShortAffixes, anything longer than two characters becomes a single space, so only "
    /// s" and " %" survive.
    /// </summary>
    private string GetBonusEffectText(bool onlyShortAffixes)
    {
      var text = " ";

      switch (boostType)
      {
        case BoostType.crazyWild:
          text = " ";
          break;
        case BoostType.multiWilds:
          text = " ";
          break;
        case BoostType.slot:
          text = " ";
          break;
        case BoostType.fastSpins:
          text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Spins");
          break;
        case BoostType.freeSpin:
          text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Spins");
          break;
        case BoostType.speedUp:
          text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Times");
          break;
        case BoostType.refresh:
          text = " s";
          break;
        case BoostType.maxBet:
          text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Spins");
          break;
        case BoostType.freeze:
          text = " s";
          break;
        case BoostType.sucker:
          text = " %";
          break;

        // pridane na poslednej booster 
        case BoostType.winSpin:
          text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Spins");
          break;
        case BoostType.bonusGameSpin:
          text = CSingleton<CTranslation>.Instance.GetText("Boost.Type.Spins");
          break;
      }

      // bonus k velkosti danej karty v upgraduje
      if (onlyShortAffixes && text.Length > 2)
      {
        text = " ";
      }

      return text;
    }

    /// <summary>
    /// Formats whole seconds as minutes and seconds with two digits each, and hours are dropped.
    /// 125 gives 02:05, and 3725 also gives 02:05.
    /// </summary>
    private string SecondsIntoMMSS(int value)
    {
      var remainingSeconds = value % 60;
      var showSeconds = remainingSeconds.ToString("00");
      var remainingMinutes = (value / 60) % 60;
      var showMinutes = remainingMinutes.ToString("00");
      return showMinutes + ":" + showSeconds;
    }


    /// <summary>
    /// Only the tutorial step tut_CloseMyCardInfo raises the event, and the window hides in every
    /// case.
    /// </summary>
    private void OnClickClose()
    {
      if (GameManagerStatics.tutorialActive
        && GameManagerStatics.tutorialActiveId == "tut_CloseMyCardInfo")
      {
        LeanTween.dispatchEvent((int)CEvents.TutorialCloseMyCards);
      }
      HideWindow();
    }


    // do tutorialu high prirotity 
    private void SetLayerToTutorial()
    {
      // Outside the tutorial nothing changes. Inside it, the UI camera's raycast mask is replaced
      // by the single bit of the tutorial layer, so layer 8 gives mask 256.
      if (GameManagerStatics.tutorialActive)
      {
        var mainCamera = Camera.main.GetComponent<tk2dUICamera>();

        var raycastMask = mainCamera.FilteredMask;
        raycastMask = 1 << LayerMask.NameToLayer("tutorial");
        mainCamera.AssignRaycastLayerMask(raycastMask);

        mainCamera = null;
      }
    }

    #endregion
  }
}
