/*
 * Holds the tutorial reward values (wins, dollars, bricks, a card string and a sent-to-server
 * flag) and saves them as one pipe-separated string under the "tutorialGameValues" Storage key.
 * ParseBoosts2 applies the card string to the GameManager boosts. Every property setter marks the
 * data dirty, so Save writes only after a change. SendToServer waits for the next user-info reply.
 * If the server has no Boosts2 yet, it upgrades the wild, reports the rewards in a getBonus
 * request and, on a successful reply, sets the sent flag and saves.
 */
using System;
using UnityEngine;
using Beebyte.Obfuscator;
using CodeStage.AntiCheat.ObscuredTypes;
using SolvoTix;
using TELRELOR;

namespace TELRELOR
{
public class TutorialGameValues 
{
    #region Members (2) 

    /// <summary>
    /// Every property setter sets this flag, and Load and Save clear it; Save does nothing while it
    /// is false.
    /// </summary>
    private bool dataInvalidated;
    /// <summary>
    /// This version is written as the first saved field and also prefixes the string passed to
    /// ParseBoosts2; saved records with a version below 2 have no card field.
    /// </summary>
    private int version = 2;
    
    private ObscuredInt winsNeed = 105;
    private ObscuredInt winsWon = 1;
    private ObscuredInt dollarsWon = 10000;
    private ObscuredInt bricksWon = 35;
    private ObscuredString initialTutorialCards = "1:1:1,3:1:1,4:1:1,6:1:1";

    private ObscuredBool sentToServer = false;

    #endregion Members 

    #region Properties (5) 

    public ObscuredInt WinsNeed {
      get {
        return winsNeed;
      }
    }

    public ObscuredInt WinsWon {
      get {
        return winsWon;
      }
      set {
        winsWon = value;
        dataInvalidated = true;
      }
    } 
    
    public ObscuredInt DollarsWon {
      get {
        return dollarsWon;
      }
      set {
        dollarsWon = value;
        dataInvalidated = true;
      }
    } 
    
    public ObscuredInt BricksWon {
      get {
        return bricksWon;
      }
      set {
        bricksWon = value;
        dataInvalidated = true;
      }
    } 
    
    
    public ObscuredString InitialTutorialCards 
    {
      get {
        return initialTutorialCards;
      }
      set {
        initialTutorialCards = value;
        dataInvalidated = true;
      }
    }

    public ObscuredBool SentToServer 
    {
      get {
        return sentToServer;
      }
      protected set {
        sentToServer = value;
        dataInvalidated = true;
      }
    }
            
    #endregion Properties 


    #region Methods (13) 

  
    // Public Methods (9) 

    public void AddWild()
    {
      // The setter marks the data dirty, so the Save below always writes.
      InitialTutorialCards = "1:1:1,3:1:1,4:1:2,6:1:1";
      ParseBoosts2();
      Save();
    }

    public void UpgradeWildWithoutSave()
    {
      // This sets the same cards as UpgradeWild but does not save, so the data stays dirty until
      // some later Save call.
      InitialTutorialCards = "1:1:1,3:1:1,4:2:0,6:1:1";
      ParseBoosts2();
    }

    public int GetPriceOfWildUpgrade()
    {
      Boost boost = GameManager.Instance.boosts.items[BoostType.crazyWild];
      // The price comes from level 2 of the crazyWild boost's info, with cardPrice cast to int.
      return (int)(boost.GetBoostInfo(2)).cardPrice;
    }

    public void UpgradeWild()
    {
      InitialTutorialCards = "1:1:1,3:1:1,4:2:0,6:1:1";
      ParseBoosts2();
      Save();
    }


    /// <summary>
    /// Parse and apply user boosts
    /// </summary>
    private void ParseBoosts2() 
    {
			// With version 2 the argument is "2;" followed by the card string.
			GameManager.Instance.boosts.ParseBoosts2(version.ToString() + ";" + (string)initialTutorialCards);
    }

    public void Load()
    {
      // The saved layout is version|wins|dollars|bricks|sent|cards; with the default field values
      // Save writes "2|1|10000|35|0|" followed by the default card string.
      string data = Storage.GetString("tutorialGameValues", null);

			// When nothing is stored, the default card string from the field initializer is
			// applied.
			if (string.IsNullOrEmpty(data)) 
			{
				ParseBoosts2();
				return;
			}
			
      string[] values = data.Split(new char[] { '|' });
      if (string.IsNullOrEmpty(values[0])) 
      {
				ParseBoosts2();
				return;
      }

      int parsingResult = 0;
      // If the first field is not a number, the version stays 1, so the card field is not read
      // below.
      int storedVersion = 1;
      if (Int32.TryParse(values[0], out parsingResult)) storedVersion = parsingResult;
    
      // Each field replaces its default only when it parses. The private fields are set directly,
      // so this does not mark the data dirty.
      if (Int32.TryParse(values[1], out parsingResult)) winsWon = parsingResult;
      if (Int32.TryParse(values[2], out parsingResult)) dollarsWon = parsingResult;
      if (Int32.TryParse(values[3], out parsingResult)) bricksWon = parsingResult;
      // A stored 1 means the bonus was sent; any other number reads as false.
      if (Int32.TryParse(values[4], out parsingResult)) sentToServer = (parsingResult == 1);

			if (storedVersion >= 2)
			{
				initialTutorialCards = values[5];
			}

      // The loaded cards are applied only when the bonus has not yet been sent, or when the
      // tutorialGame flag is set.
      if (!SentToServer || GameManagerStatics.tutorialGame) 
      {
      	ParseBoosts2();
      }

      // The loaded state now matches Storage, so Save writes nothing until a setter runs.
      dataInvalidated = false;
    }


    public void Save()
    {                         
      if (!dataInvalidated) return;
    
      // The field order must match the indices Load reads.
      string data = string.Format("{0}|{1}|{2}|{3}|{4}|{5}",
      	version,
        winsWon, 
        dollarsWon, 
        bricksWon, 
        sentToServer ? 1 : 0,
        initialTutorialCards);
      
      Storage.SetString("tutorialGameValues", data);

      dataInvalidated = false;
    }


		public void SendToServer()
		{
			// This only subscribes; the work happens when TCPConnection raises OnUserInfo.
			TCPConnection.Instance.OnUserInfo += OnGetUserInfo;
		}


		private void OnGetUserInfo(XMLResultUserInfo ui)
		{
			// On a null or error reply, UserInfoHit is called and the subscription is kept, so the
			// next reply is handled the same way.
			if (ui == null) 
			{
				TCPConnection.Instance.UserInfoHit();		
				return;
			}

			if (ui.Error > 0) 
			{
				TCPConnection.Instance.UserInfoHit();
				return;
			}
		
			// A valid reply unsubscribes the handler, so it acts once. The getBonus request sends
			// amounts above the starting values: wins minus 1, bricks minus 35, and dollars minus
			// the wild price and 10000, clamped at 0. For example, 15000 dollars with a price of
			// 2000 sends 3000, and a price of 6000 sends 0.
			TCPConnection.Instance.OnUserInfo -= OnGetUserInfo;

			// check we already get bonus
			if (string.IsNullOrEmpty(ui.Boosts2))
			{
				// init
				TCPConnection.Instance.OnGetBonus += OnGetBonus;
					
				// init and save wild booster
				UpgradeWild();

				// set
				TCPConnection.Instance.Hit("getBonus", false, 	
					new string[]{ 	"uid", 			GameManager.Instance.UserId,
													"wins", 		(winsWon-1).ToString(),
													"dollars", 	(dollarsWon - GetPriceOfWildUpgrade() - 10000 >= 0 ? dollarsWon - GetPriceOfWildUpgrade() - 10000 : 0).ToString(),
													"bricks", 	(bricksWon-35).ToString(),
													"boosts2", 	GameManager.Instance.boosts.GetBoostsValues() 	});
			}
		}


		private void OnGetBonus(XMLResultGetBonus obj)
		{
			// The handler unsubscribes before checking the reply, so it runs only once even when
			// the reply fails.
			TCPConnection.Instance.OnGetBonus -= OnGetBonus;
			
			if (obj == null) return;
			if (obj.Error > 0) return;

			// Only a successful reply reaches this point; the setter marks the data dirty, so the
			// following Save writes it.
			SentToServer = true;
			Save();
		}

    #endregion Methods 
}

}
