/*
 * Turns XML suitcase settings into loot tables and rolls a suitcase's contents from them. Infos
 * maps each suitcase Type to an Info, which holds the dollar and brick ranges and chances, the
 * list of Boost entries with per-rarity totals, and per-type sprite names and layout positions.
 * The Suitcase constructor looks up its Info in gm.suitcaseInfos, rolls dollars, bricks and then
 * each boost, and queues every positive result as an Item. Rolled boosts are activated and
 * credited on gm.boosts during construction, and a "getBonus" hit follows. Callers then drain the
 * queue through GetNextItem.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TELRELOR {

    public class Suitcase : ObjectGM
    {
        #region suitcase settings

        /// <summary>
        /// Lookup from suitcase Type to its settings, filled from the "suitcase" children of one
        /// XML element.
        /// </summary>
        public class Infos : IXmlInfo
        {
            #region private variables

            private Dictionary<Type, Info> suitcaseInfos;

            #endregion

            #region object life

            /// <summary>
            /// The dictionary is created before Load because Load only adds to it; a null element
            /// leaves it empty, so every GetInfo call returns null.
            /// </summary>
            public Infos(XElement xElement)
            {
                this.suitcaseInfos = new Dictionary<Type, Info>();
                Load(xElement);
            }

            #endregion

            /// <summary>
            /// Each direct "suitcase" child becomes one Info keyed by its Type. Dictionary.Add
            /// throws on a repeated key, so two elements with the same type throw here. That
            /// includes two whose type is missing or undefined, since both map to none.
            /// </summary>
            public void Load(XElement xElement)
            {
                if (xElement == null)
                    return;

                var enumSuitcaseInfos = xElement.Elements("suitcase");
                if (enumSuitcaseInfos != null)
                {
                    foreach (var suitcaseInfo in enumSuitcaseInfos)
                    {
                        Info info = new Info(suitcaseInfo);
                        if (info != null)
                            this.suitcaseInfos.Add(info.Type, info);
                    }
                }
            }

            #region get methods

            /// <summary>
            /// Returns null for a type with no loaded entry. The Suitcase constructor logs that
            /// case and leaves its queue empty.
            /// </summary>
            public Info GetInfo(Type type)
            {
                Info info = null;
                if (this.suitcaseInfos.TryGetValue(type, out info))
                    return info;

                return null;
            }

            #endregion
        }

        public enum SpriteSize
        {
            small,
            medium,
            large
        }

        /// <summary>
        /// The explicit numbers are what the "type" attribute in the XML must hold for each kind.
        /// </summary>
        public enum Type
        {
            none = 0,
            tutorial = 1,
            tattered = 2,
            leather = 3,
            large = 4,
            silver = 5,
            gold = 6,
            diamond = 7
        }

        /// <summary>
        /// Loot table and presentation data for one suitcase type, read from a single "suitcase"
        /// element.
        /// </summary>
        public class Info : IXmlInfo
        {
            #region private variables

            private Type type;
            private int dollarsMin;
            private int dollarsMax;
            private int dollarsChance;
            private int bricksMin;
            private int bricksMax;
            private int bricksChance;
            private List<Boost> boosts;
            private int normalBoostsMin;
            private int normalBoostsMax;
            private int rareBoostsMin;
            private int rareBoostsMax;
            private int legendaryBoostsMin;
            private int legendaryBoostsMax;

            #endregion

            #region object life

            /// <summary>
            /// The list must exist before Load runs, because Load appends to it.
            /// </summary>
            public Info(XElement xElement)
            {
                this.boosts = new List<Boost>();
                Load(xElement);
            }

            #endregion

            #region get methods

            public Type Type { get { return this.type; } }
            public int DollarsMin { get { return this.dollarsMin; } }
            public int DollarsMax { get { return this.dollarsMax; } }
            public int DollarsChance { get { return this.dollarsChance; } }
            public int BricksMin { get { return this.bricksMin; } }
            public int BricksMax { get { return this.bricksMax; } }
            public int BricksChance { get { return this.bricksChance; } }
            public List<Boost> Boosts { get { return this.boosts; } }
            public int NormalBoostsMin { get { return this.normalBoostsMin; } }
            public int NormalBoostsMax { get { return this.normalBoostsMax; } }
            public int RareBoostsMin { get { return this.rareBoostsMin; } }
            public int RareBoostsMax { get { return this.rareBoostsMax; } }
            public int LegendaryBoostsMin { get { return this.legendaryBoostsMin; } }
            public int LegendaryBoostsMax { get { return this.legendaryBoostsMax; } }

            #endregion


            #region loading

            /// <summary>
            /// Nothing is reset first. A second call appends more boosts and adds to the rarity
            /// totals again, and it keeps the previous dollar and brick values when those elements
            /// are absent.
            /// </summary>
            public void Load(XElement xElement)
            {
                if (xElement == null)
                    return;

                int typeInt = xElement.IntAttribute("type", 0);
                // Integers that are not members of Type fall back to none; for example, type="9"
                // loads as none.
                this.type = Enum.IsDefined(typeof(Type), typeInt) ? (Type)typeInt : Type.none;

                // Without a "dollars" element, dollarsChance stays 0, so ContainsItem(0) is never
                // true and no dollars are rolled. The same holds for bricks below. The chance
                // falls back to 100 only when the element exists.
                XElement dollarsElement = xElement.Element("dollars");
                if (dollarsElement != null)
                {
                    dollarsMin = dollarsElement.IntAttribute("min", 0);
                    dollarsMax = dollarsElement.IntAttribute("max", 0);
                    dollarsChance = dollarsElement.IntAttribute("chance", 100);
                }

                XElement bricksElement = xElement.Element("bricks");
                if (bricksElement != null)
                {
                    bricksMin = bricksElement.IntAttribute("min", 0);
                    bricksMax = bricksElement.IntAttribute("max", 0);
                    bricksChance = bricksElement.IntAttribute("chance", 100);
                }

                var boostElements = xElement.Elements("boost");
                if (boostElements != null)
                {
                    foreach (var element in boostElements)
                    {
                        Boost boost = new Boost(element);
                        boosts.Add(boost);

                        // The totals are sums of each boost's own range. For example, normal
                        // boosts with 1–2 and 0–3 give NormalBoostsMin 1 and NormalBoostsMax 5. A
                        // rarity outside these three cases adds to no total.
                        switch (boost.Rarity)
                        {
                            case BoostCategory.normal:
                                normalBoostsMin += boost.Min;
                                normalBoostsMax += boost.Max;
                                break;
                            case BoostCategory.rare:
                                rareBoostsMin += boost.Min;
                                rareBoostsMax += boost.Max;
                                break;
                            case BoostCategory.legendary:
                                legendaryBoostsMin += boost.Min;
                                legendaryBoostsMax += boost.Max;
                                break;
                        }
                    }
                }
            }			

            #endregion

            #region public methods
            
            /// <summary>
            /// Builds "Kufr", then a size letter, then a two-digit type number, then the open
            /// suffixes. For example, large gold opened with cover gives "KufrL05_Open_Cover", and
            /// small leather gives "KufrS02".
            /// </summary>
            public string SpriteName(SpriteSize spriteSize, bool open = false, bool cover = false)
            {
                string name = "Kufr";

                switch (spriteSize)
                {
                    case SpriteSize.small:
                        name += "S";
                        break;
                    case SpriteSize.medium:
                    default:
                        name += "M";
                        break;
                    case SpriteSize.large:
                        name += "L";
                        break;
                }

                // Leather and none have no case of their own and take the default "02". Tutorial
                // shares "01" with tattered.
                switch (type)
                {
                    case Type.tutorial:
                    case Type.tattered:
                        name += "01";
                        break;
                    case Type.large:
                        name += "03";
                        break;
                    case Type.silver:
                        name += "04";
                        break;
                    case Type.gold:
                        name += "05";
                        break;
                    case Type.diamond:
                        name += "06";
                        break;

                    default:
                        name += "02";
                        break;
                }

                // The open and cover suffixes apply only to the large size, and cover is ignored
                // unless open is also true.
                if (spriteSize == SpriteSize.large)
                {
                    if (open)
                    {
                        name += "_Open";
                        if (cover)
                        {
                            name += "_Cover";
                        }
                    }
                }

                return name;
            }



            /// <summary>
            /// Per-type offset returned as a fixed Vector3. Silver and gold share one value, and
            /// leather and none take the default.
            /// </summary>
            public Vector3 OpenSuitcaseOffset()
            {
                switch (type)
                {
                    case Type.tutorial:
                    case Type.tattered:
                        return new Vector3(-5, 83f, 0);
                    case Type.large:
                        return new Vector3(-5f, 72f, 0);
                    case Type.silver:
                        return new Vector3(-4f, 70f, 0);
                    case Type.gold:
                        return new Vector3(-4f, 70f, 0);
                    case Type.diamond:
                        return new Vector3(-4f, 66f, 0);
                    default:
                        return new Vector3(-5, 77f, 0);
                }
            }


            /// <summary>
            /// The z value is +0.01 here and -0.01 in TagPosition, so the cover and the tag sit on
            /// opposite sides of z = 0.
            /// </summary>
            public Vector3 CoverPosition()
            {
                switch (type)
                {
                    case Type.tutorial:
                    case Type.tattered:
                        return new Vector3(-77f, 14f, 0.01f);
                    case Type.large:
                        return new Vector3(-85f, 29f, 0.01f);
                    case Type.silver:
                        return new Vector3(-85f, 41f, 0.01f);
                    case Type.gold:
                        return new Vector3(-85f, 41f, 0.01f);
                    case Type.diamond:
                        return new Vector3(-85f, 49f, 0.01f);
                    default:
                        return new Vector3(-82f, 27f, 0.01f);
                }
            }


            /// <summary>
            /// Only the y value differs between types: 65 for the default and the small types, 85
            /// for silver and gold, 95 for diamond.
            /// </summary>
            public Vector3 TagPosition()
            {
                switch (type)
                {
                    case Type.tutorial:
                    case Type.tattered:
                        return new Vector3(-145f, 65f, -.01f);
                    case Type.large:
                        return new Vector3(-145f, 65f, -.01f);
                    case Type.silver:
                        return new Vector3(-145f, 85f, -.01f);
                    case Type.gold:
                        return new Vector3(-145f, 85f, -.01f);
                    case Type.diamond:
                        return new Vector3(-145f, 95f, -.01f);
                    default:
                        return new Vector3(-145f, 65f, -.01f);
                }
            }

            #endregion


            #region string

            public override string ToString()
            {
                string description = "Suitcase type " + type + ":\n";

                // A line is dropped when its minimum or its chance is not positive, even if the
                // maximum is positive. For example, dollars with min 0 and max 10 print nothing.
                description += (dollarsMin <= 0 || dollarsChance <= 0) ? string.Empty :
                "Dollars " + dollarsMin + " - " + dollarsMax + " " + dollarsChance + "% chance\n";

                description += (bricksMin <= 0 || bricksChance <= 0) ? string.Empty :
                "Bricks " + bricksMin + " - " + bricksMax + " " + bricksChance + "% chance\n";

                foreach (Boost boost in boosts)
                    description += boost.ToString() + "\n";

                return description;
            }

            #endregion


            #region boost settings

            /// <summary>
            /// One boost entry of a suitcase. Either a fixed BoostType is given, or the id is none
            /// and a random boost of the rarity is picked at roll time.
            /// </summary>
            public class Boost : IXmlInfo
            {
                #region private variables

                private BoostType id;
                private BoostCategory rarity;
                private int min;
                private int max;
                private int chance;

                #endregion

                #region object life

                public Boost(XElement xElement)
                {
                    Load(xElement);
                }

                #endregion

                #region get methods

                public BoostType Id { get { return this.id; } }
                public BoostCategory Rarity { get { return this.rarity; } }
                public int Min { get { return this.min; } }
                public int Max { get { return this.max; } }
                public int Chance { get { return this.chance; } }

                #endregion

                #region loading

                public void Load(XElement xElement)
                {
                    if (xElement == null)
                        return;

                    int idInt = xElement.IntAttribute("id", 0);
                    // An id that is missing or not defined becomes none, which the Suitcase
                    // constructor reads as "choose randomly by rarity".
                    this.id = Enum.IsDefined(typeof(BoostType), idInt) ? (BoostType)idInt : BoostType.none;

                    int rarityInt = xElement.IntAttribute("rarity", 0);
                    // An undefined rarity falls back to the enum's zero value rather than being
                    // rejected.
                    this.rarity = Enum.IsDefined(typeof(BoostCategory), rarityInt) ? (BoostCategory)rarityInt : default(BoostCategory);

                    min = xElement.IntAttribute("min", 0);
                    max = xElement.IntAttribute("max", 0);
                    // A missing chance attribute means 100, which ContainsItem always passes.
                    chance = xElement.IntAttribute("chance", 100);
                }

                #endregion

                #region string

                public override string ToString()
                {
                    // The id is shown only when it is not none. The count part is shown only when
                    // min and chance are both positive.
                    return "Boost" + (id == BoostType.none ? string.Empty : " id " + id) +
                        " rarity " + rarity +
                        ((min <= 0 || chance <= 0) ? string.Empty : " count " + min + " - " + max + " " + chance + "% chance");
                }

                #endregion
            }

            #endregion

        } // Suitcase.Info


        #region items from suitcase

        /// <summary>
        /// One rolled reward handed out by GetNextItem. Inside this class, Type refers to the
        /// nested enum, not to Suitcase.Type.
        /// </summary>
        public class Item
        {
            public enum Type
            {
                dollars = 0,
                bricks = 1,
                boost = 2
            }

            /// <summary>
            /// The constructor always sets type, so the field default of boost matters only if
            /// fields are written directly. Dollar and brick items pass BoostType.none.
            /// </summary>
            public Item(Type type, BoostType boostType, int count)
            {
                this.type = type;
                this.boostType = boostType;
                this.count = count;
            }


            public Type type = Type.boost;
            public BoostType boostType;
            public int count;
        }

        #endregion



        public Info info;
        /// <summary>
        /// FIFO order of rewards: dollars first, then bricks, then boosts in the order they appear
        /// in the XML.
        /// </summary>
        private Queue<Item> items;
        #endregion




        #region object life

        /// <summary>
        /// All rolls happen here, once, at construction. For an unknown type or missing settings it
        /// logs an error and returns with an empty queue, so no boosts are touched and no hit is
        /// sent.
        /// </summary>
        public Suitcase(Type type, TCPConnection tcp)
        {
            // The queue is created before the early returns so that Empty and GetNextItem still
            // work on a failed suitcase.
            this.items = new Queue<Item>();
            if (type == Type.none)
            {
                Debug.LogError("Suitcase.Type.none");
                return;
            }
            info = gm.suitcaseInfos.GetInfo(type);
            if (info == null)
            {
                Debug.LogError("No SuitcaseInfo for given SuitcaseType");
                return;
            }

            this.items = new Queue<Item>();


            {
                int itemCount = 0;
                // The chance is rolled before the count. For example, with chance 40, min 5 and
                // max 10, there is a 40% chance of a count from 5 to 10.
                if (this.ContainsItem(info.DollarsChance))
                {
                    itemCount = ItemCount(info.DollarsMin, info.DollarsMax);
                        // Only the dollar amount is passed through gm.GetValueByLevelCoeffient,
                        // and the > 0 check applies to the result of that call. Bricks and boosts
                        // are not scaled.
                        itemCount = gm.GetValueByLevelCoeffient(itemCount);
                    if (itemCount > 0)
                        this.items.Enqueue(new Item(Item.Type.dollars, BoostType.none, itemCount));
                }
            }


            {
                int itemCount = 0;
                if (this.ContainsItem(info.BricksChance))
                {
                    itemCount = ItemCount(info.BricksMin, info.BricksMax);
                    if (itemCount > 0)
                        this.items.Enqueue(new Item(Item.Type.bricks, BoostType.none, itemCount));
                }
            }


            //  boosts
            if (info.Boosts != null)
            {
                foreach (Info.Boost boost in info.Boosts)
                {
                    if (boost == null)
                        continue;

                    // Each boost entry rolls its own chance independently, so one suitcase can
                    // yield several boosts or none.
                    if (!this.ContainsItem(boost.Chance))
                        continue;

                    BoostType boostType = BoostType.none;

                    if (boost.Id != BoostType.none)
                    {

                        boostType = boost.Id;
                    }
                    else  // gets if boost type is none
                    {
                        // When no boost types of this rarity come back for gm.ActualLevel,
                        // boostType stays none and the entry yields nothing.
                        List<BoostType> boostTypes = gm.boosts.GetBoostTypesOfCategory(boost.Rarity, (int)gm.ActualLevel);
                        if (boostTypes.Count > 0)
                            boostType = boostTypes.RandomItem();
                    }

                    int itemCount = ItemCount(boost.Min, boost.Max);
                    // The count is rolled even for a boost that ends up discarded. The entry is
                    // kept only with a real boost type and a positive count.
                    if (boostType != BoostType.none && itemCount > 0)
                    {
                        // The boost is activated and credited now, before the player dequeues the
                        // item, so the reward counts even if the queue is never drained.
                        gm.boosts.items[boostType].Activate();
                        gm.boosts.items[boostType].ActualLevelProgress += itemCount;     // uprava poctu boostu
                        this.items.Enqueue(new Item(Item.Type.boost, boostType, itemCount));
                    }


                }


                // Runs once after the loop, even when no boost was rolled, and only when
                // tcp.CanHit() allows. It sends the user id and the current values from
                // gm.boosts.GetBoostsValues().
                if (tcp.CanHit())
                    tcp.Hit("getBonus", false, "uid", gm.UserId, "boosts2", gm.boosts.GetBoostsValues());
            }
        }

        #endregion



        #region get methods

        public int ItemsCount { get { return this.items.Count; } }
        public bool Empty { get { return this.items.Count <= 0; } }

        /// <summary>
        /// Returns false with a null item once the queue is empty; each successful call removes the
        /// item it returns.
        /// </summary>
        public bool GetNextItem(out Item item)
        {
            if (!this.Empty)
            {
                item = this.items.Dequeue();
                return true;
            }

            item = null;
            return false;
        }

        #endregion

        #region private methods

        /// <summary>
        /// The integer Random.Range excludes its upper bound, giving 0..99. A chance of 100 or more
        /// therefore always succeeds, and 0 or less never does.
        /// </summary>
        private bool ContainsItem(int chance)
        {
            return UnityEngine.Random.Range(0, 100) < chance;
        }

        /// <summary>
        /// max + 1 makes max reachable; for example, min 2 and max 5 give 2..5. Negative results
        /// are clamped to 0, which callers treat as "no item".
        /// </summary>
        private int ItemCount(int min, int max)
        {
            int itemCount = UnityEngine.Random.Range(min, max + 1);
            return itemCount > 0 ? itemCount : 0;
        }

        #endregion


    }  // Class Suitcase



}  // namespace TELRELOR
