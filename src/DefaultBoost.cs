/*
 * Loads the base boost from which other boosts take their scalars and tables. Unlike Boost.Load,
 * it falls back to fixed constants for missing attributes and fills the tables without clearing
 * them. It does not read sprite, descKey or mode, and it does not reset the level state.
 */
using P31RestKit;
using System.Xml.Linq;
using GameDataEditor;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
namespace TELRELOR
{
	public class DefaultBoost:Boost
	{
		/// <summary>
		/// The parameterless base constructor runs first, so the tables are empty when the
		/// overriding Load fills them, and Sprite stays unset.
		/// </summary>
		public DefaultBoost (XElement xel)
		{
			Name = "defaultBoost";
			Load (xel);
		}

		/// <summary>
		/// Entries are added without clearing, so a second call with the same levels makes
		/// Dictionary.Add throw. An entry without a level attribute counts as level 1.
		/// </summary>
		public override void Load(XElement xel)
		{
			if (xel == null)
				return;
			
			Id = xel.IntAttribute ("id", 0);
			StartLevel = xel.IntAttribute ("startLevel", 1);
			MaxUpgradeLevel = xel.IntAttribute ("maxUpgradeLevel", 1);
			Category = (BoostCategory)xel.IntAttribute ("category", 0);
			Weight = xel.IntAttribute ("weight", 100);
			Attack = xel.BoolAttribute ("attack", false);
			ShopInitialPrice = xel.IntAttribute ("shopInitialPrice", 10);
			ShopPriceIncrease = xel.FloatAttribute ("shopPriceIncrease", 1.1f);

			var timeDictNode = xel.Element ("refreshTimes");
			if (timeDictNode != null) {
				var times = timeDictNode.Elements ("time");
				foreach (var time in times) {
					int lvl = time.IntAttribute ("lvl", 1);
					int val = time.IntAttribute ("val", 0);
					refreshTimes.Add (lvl, val);
				}
			}

			var sizesDictNode = xel.Element ("levelSizes");
			if (sizesDictNode != null) {
				var sizes = sizesDictNode.Elements ("lvl");
				foreach (var size in sizes) {
					int lvl = size.IntAttribute ("num", 1);
					int val = size.IntAttribute ("val", 0);
					levelSizes.Add (lvl, val);
				}
			}

			var valuesDictNode = xel.Element ("values");
			if (valuesDictNode != null) {
				var valList = valuesDictNode.Elements ("value");
				foreach (var val in valList) {
					int lvl = val.IntAttribute ("lvl", 1);
					float theval = val.FloatAttribute ("val", 0f);
					values.Add (lvl, theval);
				}
			}
				
			var cardPricesDictNode = xel.Element ("cardPrices");
			if (cardPricesDictNode != null) {
				var sizes = cardPricesDictNode.Elements ("lvl");
				foreach (var size in sizes) {
					int lvl = size.IntAttribute ("num", 1);
					int val = size.IntAttribute ("val", 0);
					cardPrices.Add (lvl, val);
				}
			}
		}

	}
}
