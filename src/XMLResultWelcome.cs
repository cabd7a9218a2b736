/*
 * Wraps game-server XML replies in typed result objects. Each XMLResult subclass passes its root
 * element to the base constructor and overrides ParseOthers to copy named child elements into
 * properties. Most overrides call base.ParseOthers first and then read their own fields through
 * the ChildIntValue, ChildLongValue, ChildStringValue and ChildDoubleValue helpers. Money, level
 * and id values are held in CodeStage AntiCheat Obscured types rather than plain ints and strings.
 * List-style replies build child objects from repeated elements: casinos keyed by id, win
 * messages, and tournament ranks.
 */
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
    /// <summary>
    /// Result of the welcome call, holding two online counters read from the reply.
    /// </summary>
    public class XMLResultWelcome : XMLResult
    {
        public XMLResultWelcome(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        public int OnlineTournaments { get; private set; }

        public int Online1vs1 { get; private set; }

        /// <summary>
        /// The base result is ignored and true is always returned. The two counters come from the
        /// onlineTournament and online1x1 child elements.
        /// </summary>
        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            OnlineTournaments = xel.ChildIntValue("onlineTournament");
            Online1vs1 = xel.ChildIntValue("online1x1");

            return true;
        }
    }

    /// <summary>
    /// Result of a user update; the only field it adds is the uid the server sends back.
    /// </summary>
    public class XMLResultUpdateUser : XMLResult
    {
        public XMLResultUpdateUser(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        public ObscuredString UID { get; private set; }
        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);
            UID = xel.ChildStringValue("uid");

            return true;
        }
    }

    /// <summary>
    /// Full player profile: level progress, the three currencies, bonuses, boost strings, ad limits
    /// and medal counts.
    /// </summary>
    public class XMLResultUserInfo : XMLResult
    {
        public XMLResultUserInfo(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        public ObscuredString UID { get; private set; }
        public ObscuredInt Level { get; private set; }
        public ObscuredLong ActLevelWin { get; private set; }
        public ObscuredLong ActLevelWinSize { get; private set; }
        public ObscuredLong Winnings { get; private set; }
        public ObscuredLong Dollars { get; private set; }
        public ObscuredLong Bricks { get; private set; }
        public ObscuredInt HBonus { get; private set; }
        public ObscuredInt SBonus { get; private set; }
        public ObscuredInt LBonus { get; private set; }
        public ObscuredString Boosts { get; private set; }
        public ObscuredString Boosts2 { get; private set; }
        public ObscuredString DailyBoosts { get; private set; }
        public ObscuredString CasinoData { get; private set; }
        public ObscuredInt UnreadMessages { get; private set; }
        public ObscuredInt HourBonusTimeSeconds { get; private set; }
        public ObscuredInt MinimalSecondsBetweenAds { get; private set; }
        public ObscuredInt AdsMinimalLevel { get; private set; }
        public ObscuredInt CrossSellPromoN { get; private set; }
        public int ResetValue { get; private set; }

        public int GoldMedails { get; private set; }
        public int SilverMedails { get; private set; }
        public int BronzeMedails { get; private set; }

        /// <summary>
        /// Reads every profile field in one pass. Values with an explicit second argument pass that
        /// value as the default to the helper. Fields without one rely on the helper's own default.
        /// </summary>
        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            UID = xel.ChildStringValue("uid");
            Level = xel.ChildIntValue("level", 1);
            // actLevelWin and actLevelWinSize are read as ints and widened into the ObscuredLong
            // properties. Winnings, dollars and bricks use ChildLongValue instead.
            ActLevelWin = xel.ChildIntValue("actLevelWin", 0);
            ActLevelWinSize = xel.ChildIntValue("actLevelWinSize", 0);
            Winnings = xel.ChildLongValue("wins", 0);
            Dollars = xel.ChildLongValue("dollars", 0);
            Bricks = xel.ChildLongValue("bricks", 0);
            HBonus = xel.ChildIntValue("hBonus");
            SBonus = xel.ChildIntValue("sBonus");
            LBonus = xel.ChildIntValue("lBonus", 1);
            // LBonus is kept at 1 or more whatever the server sends, so a value of 0 or -3 becomes
            // 1.
            if (LBonus < 1)
                LBonus = 1;
            Boosts = xel.ChildStringValue("boosts");
            Boosts2 = xel.ChildStringValue("boosts2");
            DailyBoosts = xel.ChildStringValue("dailyBoosts");
            CasinoData = xel.ChildStringValue("casinoData");
            // The element name is matched literally, doubled s included. XMLResultMessages reads
            // the same name, so both results report the same unread count.
            UnreadMessages = xel.ChildIntValue("unreadMessagess");
            // The default 4 * 60 * 60 is 14400 seconds, which is four hours.
            HourBonusTimeSeconds = xel.ChildIntValue("hourBonusTimeSeconds", 4 * 60 * 60);
            // The default 3 * 60 is 180 seconds. The check below then replaces whatever was parsed
            // with 30 whenever ConfigDebug.debugMode is set.
            MinimalSecondsBetweenAds = xel.ChildIntValue("minimalSecondsBetweenAds", 3 * 60);
            if (CScriptableSingleton<ConfigDebug>.Instance.debugMode)
                MinimalSecondsBetweenAds = 30;
            AdsMinimalLevel = xel.ChildIntValue("adsMinimalLevel", 3);
            CrossSellPromoN = xel.ChildIntValue("crossSellPromoN", 13);

            // The appliedReset element is stored as ResetValue, with 0 as the default.
            ResetValue = xel.ChildIntValue("appliedReset", 0);

            GoldMedails = xel.ChildIntValue("medalGold", 0);
            SilverMedails = xel.ChildIntValue("medalSilver", 0);
            BronzeMedails = xel.ChildIntValue("medalBronze", 0);

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultServerTime : XMLResult
    {
        /// <summary>
        /// Holds the server clock sent as a numeric timeStamp.
        /// </summary>
        public XMLResultServerTime(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        /// <summary>
        /// IsValid is true only when the parsed stamp is strictly positive, so a zero or negative
        /// stamp marks the reply as unusable.
        /// </summary>
        public ObscuredBool IsValid { get; private set; }
        public ObscuredDouble TimeStamp { get; private set; }

        /// <summary>
        /// Recomputed on every get from TimeStamp through Utils.TimeStampToDateTime; nothing is
        /// cached.
        /// </summary>
        public System.DateTime ServerTime
        {
            get
            {
                return Utils.TimeStampToDateTime(TimeStamp);
            }
        }

        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            TimeStamp = xel.ChildDoubleValue("timeStamp");
            IsValid = TimeStamp > 0;

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultRankInfo : XMLResult
    {
        /// <summary>
        /// Player ranking reply: medal counts and a position, each defaulting to 0.
        /// </summary>
        public XMLResultRankInfo(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        public int GoldMedails { get; private set; }
        public int SilverMedails { get; private set; }
        public int BronzeMedails { get; private set; }
        public ObscuredInt Position { get; private set; }

        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            GoldMedails = xel.ChildIntValue("medalGold", 0);
            SilverMedails = xel.ChildIntValue("medalSilver", 0);
            BronzeMedails = xel.ChildIntValue("medalBronze", 0);
            Position = xel.ChildIntValue("position", 0);

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultCasino : IXmlInfo
    {
        /// <summary>
        /// A single casino entry. It is not an XMLResult, so construction simply runs Load on the
        /// given element.
        /// </summary>
        public XMLResultCasino(System.Xml.Linq.XElement xel)
        {
            Load(xel);
        }

        public int ID { get; private set; }
        public string Name { get; private set; }
        public int MinLevel { get; private set; }
        public int MaxBet { get; private set; }
        public int UsersCount { get; private set; }

        /// <summary>
        /// A null element returns at once, leaving ID 0, Name null and the numbers 0.
        /// XMLResultCasinosList then stores such an entry under key 0.
        /// </summary>
        public void Load(System.Xml.Linq.XElement xel)
        {
            if (xel == null)
                return;
            ID = xel.ChildIntValue("casinoId");
            Name = xel.ChildStringValue("name");
            MinLevel = xel.ChildIntValue("minLevel");
            MaxBet = xel.ChildIntValue("maxBet");
            UsersCount = xel.ChildIntValue("usersCount");
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultCasinosList : XMLResult
    {
        /// <summary>
        /// Filled by ParseOthers and keyed by casinoId, so an id can appear only once.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, XMLResultCasino> casinos = new System.Collections.Generic.Dictionary<int, XMLResultCasino>();

        public XMLResultCasinosList(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        /// <summary>
        /// Returns false when the casinos wrapper element is absent. Each casino child is turned
        /// into an XMLResultCasino and added under its id.
        /// </summary>
        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            System.Xml.Linq.XElement xcasinos = xel.Element("casinos");
            if (xcasinos == null)
                return false;

            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xcasino_s = xcasinos.Elements("casino");
            if (xcasino_s != null)
            {
                // Walks the sequence with the non-generic enumerator. Each item is cast back to
                // XElement with as before being parsed.
                System.Collections.IEnumerator enumer = xcasino_s.GetEnumerator();
                while (enumer.MoveNext())
                {
                    System.Xml.Linq.XElement xcasino = enumer.Current as System.Xml.Linq.XElement;
                    XMLResultCasino casino = new XMLResultCasino(xcasino);
                    // Dictionary.Add throws ArgumentException if two casino elements share an id,
                    // or if two lack one and both get key 0. Parsing stops at that point.
                    casinos.Add(casino.ID, casino);
                    casino = null;
                }
                xcasino_s = null;
            }

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultGetBonus : XMLResult
    {
        public XMLResultGetBonus(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        public ObscuredInt Level { get; private set; }
        public ObscuredLong ActLevelWin { get; private set; }
        public ObscuredLong ActLevelWinSize { get; private set; }
        public ObscuredLong Winnings { get; private set; }
        public ObscuredLong Dollars { get; private set; }
        public ObscuredLong Bricks { get; private set; }
        public ObscuredInt HBonus { get; private set; }
        public ObscuredInt LBonus { get; private set; }
        public ObscuredInt SBonus { get; private set; }
        public ObscuredString Boosts { get; private set; }

        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            Level = xel.ChildIntValue("level", 1);
            ActLevelWin = xel.ChildIntValue("actLevelWin", 0);
            ActLevelWinSize = xel.ChildIntValue("actLevelWinSize", 0);
            Winnings = xel.ChildLongValue("wins", 0);
            Dollars = xel.ChildLongValue("dollars", 0);
            Bricks = xel.ChildLongValue("bricks", 0);
            HBonus = xel.ChildIntValue("hBonus", 0);
            LBonus = xel.ChildIntValue("lBonus", 1);
            if (LBonus < 1)
                LBonus = 1;
            SBonus = xel.ChildIntValue("sBonus", 0);
            Boosts = xel.ChildStringValue("boosts");

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultPurInfo : XMLResult
    {
        public ObscuredString productId;
        public ObscuredString token;
        public ObscuredInt status;
        public ObscuredInt bricks;

        public XMLResultPurInfo(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            productId = xel.ChildStringValue("productId");
            token = xel.ChildStringValue("token");
            status = xel.ChildIntValue("status", 0);
            bricks = xel.ChildIntValue("bricks", 0);

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultMessages : XMLResult
    {
        /// <summary>
        /// Filled in document order with the messages whose type this parser recognises.
        /// </summary>
        public System.Collections.Generic.List<XMLResultMessage> messages = new System.Collections.Generic.List<XMLResultMessage>();

        public XMLResultMessages(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }
        public int UnreadMessages { get; private set; }

        /// <summary>
        /// Unlike the casino and tournament lists, a missing messages element still returns true
        /// and leaves the list empty.
        /// </summary>
        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);
            UnreadMessages = xel.ChildIntValue("unreadMessagess");

            System.Xml.Linq.XElement xmessages = xel.Element("messages");
            if (xmessages != null)
            {
                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xmessage_s = xmessages.Elements("message");
                foreach (System.Xml.Linq.XElement xmessage in xmessage_s)
                {
                    string messageType = xmessage.ChildStringValue("type");
                    // Only messages of type "wins" become XMLResultMessageWin. Any other type is
                    // skipped and never reaches the list.
                    switch (messageType)
                    {
                        case "wins":
                            XMLResultMessageWin win = new XMLResultMessageWin(xmessage);
                            messages.Add(win);
                            win = null;
                            break;
                    }
                }

                xmessage_s = null;
                xmessages = null;
            }

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultMessage : XMLResult
    {
        /// <summary>
        /// Base class for one message entry, built directly from a message element.
        /// </summary>
        public XMLResultMessage(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        public string MessageType { get; private set; }
        protected string DefaultContent { get; set; }
        public string TranslationKey { get; protected set; }
        public System.DateTime Time { get; private set; }
        public bool New { get; private set; }

        /// <summary>
        /// Does not call base.ParseOthers, so only the fields assigned here are filled from the
        /// element.
        /// </summary>
        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            MessageType = xel.ChildStringValue("type");
            DefaultContent = xel.ChildStringValue("content");
            TranslationKey = xel.ChildStringValue("key");
            // time is read as a long, 0 when absent, and converted with the same helper that
            // XMLResultServerTime uses.
            Time = Utils.TimeStampToDateTime(xel.ChildLongValue("time", 0));
            // New is true only when read is present and equal to 0. A missing read element falls
            // back to 1 and counts as already read.
            New = (xel.ChildIntValue("read", 1) == 0);
            return true;
        }

        /// <summary>
        /// The base version returns the raw content text. XMLResultMessageWin overrides it to
        /// format the text with machine and score values.
        /// </summary>
        public virtual string GetMessage()
        {
            return DefaultContent;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultMessageWin : XMLResultMessage
    {
        public XMLResultMessageWin(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        /// <summary>
        /// Private fields taken from the nested values element. GetMessage uses all of them except
        /// UsersCount.
        /// </summary>
        int AutomatId { get; set; }
        int Position { get; set; }
        int UsersCount { get; set; }
        int Wins { get; set; }
        int Dollars { get; set; }

        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            // The numbers sit under a values child. If it is missing, the fields keep 0 while
            // type, content and key are still parsed by the base.
            System.Xml.Linq.XElement xvalues = xel.Element("values");
            if (xvalues != null)
            {
                AutomatId = xvalues.ChildIntValue("automatId");
                Position = xvalues.ChildIntValue("position");
                UsersCount = xvalues.ChildIntValue("usersCount");
                Wins = xvalues.ChildIntValue("wins");
                Dollars = xvalues.ChildIntValue("dollars");
                xvalues = null;
            }

            return true;
        }

        /// <summary>
        /// Builds the display text with four arguments: machine name, position, wins and dollars.
        /// The template comes from the translation for TranslationKey when that key exists,
        /// otherwise from DefaultContent.
        /// </summary>
        public override string GetMessage()
        {
            GameManager gm = CSingleton<GameManager>.Instance;
            // AutomatId is looked up as an asset number. An unknown machine gives an empty name
            // instead of null.
            MachineInfo mi = gm.GetMachineInfoByAssetNum(AutomatId);
            string mname = mi == null ? System.String.Empty : mi.name;
            mi = null;
            gm = null;

            string formatMessage = null;
            SolvoTix.CTranslation trans = CSingleton<SolvoTix.CTranslation>.Instance;
            if (trans.KeyExists(TranslationKey))
            {
                formatMessage = trans.GetText(TranslationKey, mname, Utils.GetNumber(Position), Utils.GetNumber(Wins), Utils.GetNumber(Dollars));
            }
            else
            {
                // string.Format places the name, position, wins and dollars at indexes 0 to 3 of
                // the server-provided content.
                formatMessage = string.Format(DefaultContent, mname, Utils.GetNumber(Position), Utils.GetNumber(Wins), Utils.GetNumber(Dollars));
            }
            trans = null;
            return formatMessage;
        }
    }

    #region Tournaments

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultTournamentHistory : XMLResult
    {
        /// <summary>
        /// Past tournament list, one XMLResultTournamentRank per tournament element.
        /// </summary>
        public XMLResultTournamentHistory(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        public System.Collections.Generic.List<XMLResultTournamentRank> tournaments = new System.Collections.Generic.List<XMLResultTournamentRank>();

        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            // Returns false when the tournaments wrapper is missing. An empty wrapper returns true
            // with an empty list.
            System.Xml.Linq.XElement xtournaments = xel.Element("tournaments");
            if (xtournaments == null)
                return false;

            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> xTournament_s = xtournaments.Elements("tournament");
            foreach (System.Xml.Linq.XElement xTournament in xTournament_s)
            {
                XMLResultTournamentRank tournament = new XMLResultTournamentRank(xTournament);
                tournaments.Add(tournament);
            }

            xtournaments = null;

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultTournamentRank : XMLResultMessageWin
    {
        /// <summary>
        /// Inherits from XMLResultMessageWin but replaces its parsing entirely.
        /// </summary>
        public XMLResultTournamentRank(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        /// <summary>
        /// Position, Wins and Dollars here hide the base class's private properties of the same
        /// names. The inherited GetMessage still reads the base ones, which this class never sets.
        /// </summary>
        public string Id { get; set; }
        public int ByuIn { get; set; }
        public int Position { get; set; }
        public int Wins { get; set; }
        public int Dollars { get; set; }

        /// <summary>
        /// Skips base.ParseOthers, so MessageType, TranslationKey, content and AutomatId are not
        /// read. The ByuIn property is filled from the buyIn element.
        /// </summary>
        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            Id = xel.ChildStringValue("id");
            ByuIn = xel.ChildIntValue("buyIn");
            Position = xel.ChildIntValue("position");
            Wins = xel.ChildIntValue("wins");
            Dollars = xel.ChildIntValue("dollars");

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultTournament : XMLResult
    {
        /// <summary>
        /// The parameterless constructor goes through the base's no-element constructor and does
        /// not read any XML here.
        /// </summary>
        public XMLResultTournament() : base()
        {

        }

        public XMLResultTournament(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        /// <summary>
        /// Common base for tournament replies. The protected setter lets subclasses change the id
        /// after parsing.
        /// </summary>
        public ObscuredString TournamentId { get; protected set; }

        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);
            TournamentId = xel.ChildStringValue("tournamentId");

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultTournamentUpdatePoints : XMLResultTournament
    {
        public XMLResultTournamentUpdatePoints(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        /// <summary>
        /// Adds the uid that chips came from and the chip count on top of the tournament id.
        /// </summary>
        public ObscuredString SuckerFromUid { get; private set; }
        public ObscuredInt SuckerChips { get; private set; }

        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            SuckerFromUid = xel.ChildStringValue("suckerFromUid");
            // Defaults to -1 rather than 0.
            SuckerChips = xel.ChildIntValue("suckerChips", -1);

            return true;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    public class XMLResultTournamentGetAction : XMLResultTournament
    {
        public XMLResultTournamentGetAction(System.Xml.Linq.XElement xmlRoot) : base(xmlRoot)
        {

        }

        public ObscuredString ActionType { get; private set; }
        public ObscuredString FromUid { get; private set; }
        public ObscuredInt Value { get; private set; }

        /// <summary>
        /// Reads a tournament action: its type, the uid it came from and its value from val. The
        /// tournament id is filled first by the base call.
        /// </summary>
        protected override bool ParseOthers(System.Xml.Linq.XElement xel)
        {
            base.ParseOthers(xel);

            this.ActionType = xel.ChildStringValue("type");
            FromUid = xel.ChildStringValue("fromUid");
            Value = xel.ChildIntValue("val");

            return true;
        }
    }

    #endregion
}
