/*
 * Parses a tournament's final result from text: the player's position and prize, each set to -111
 * when its element is missing.
 */
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Libs;
using UnityEngine;

namespace TELRELOR
{
    public class XMLResultTournamentWin : XMLResult
    {
        public XMLResultTournamentWin(string ctext) : base(ctext)
        {
        }

        public ObscuredInt position { get; private set; }

        public ObscuredInt prize { get; private set; }


        protected override bool ParseOthers(XElement xel)
        {
            base.ParseOthers(xel);

            position = xel.ChildIntValue("position", -111);
            prize = xel.ChildIntValue("prize", -111);

            return true;
        }
    }
}
