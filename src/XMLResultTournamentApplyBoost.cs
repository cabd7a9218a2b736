/*
 * Holds the result of applying a tournament boost, adding a source id, a float value and an
 * optional guid to the boost item fields. It is built either from server XML, where ParseOthers
 * splits the value element, or locally from a BoostType and the current tournament id.
 */
using System.Globalization;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Libs;

namespace TELRELOR
{
    public class XMLResultTournamentApplyBoost : XMLResultTournamentBoostItem
    {
        public XMLResultTournamentApplyBoost(XElement xmlRoot) : base(xmlRoot)
        {
        }

        public XMLResultTournamentApplyBoost(BoostType bt) : base(null)
        {
            TournamentId = GameManagerStatics.tournamentId;
            BoostItem = bt;
        }

        public ObscuredString FromId { get; private set; }

        public ObscuredFloat Value { get; private set; }

        public ObscuredString Guid { get; private set; }

        /// <summary>
        /// Parses with invariant culture, so "." is the decimal separator; text that cannot be
        /// parsed yields 0.
        /// </summary>
        private float GetFloatValue(string sVal)
        {
            float v = 0;
            if (float.TryParse(sVal, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            {
                return v;
            }
            else
            {
                return 0;
            }
        }

        protected override bool ParseOthers(XElement xel)
        {
            base.ParseOthers(xel);

            FromId = xel.ChildStringValue("fromId");

            var valueText = xel.ChildStringValue("value");
            Value = 0.0f;
            if (!string.IsNullOrEmpty(valueText))
            {
                // A value such as "20.4,<guid>" is split at commas: part 0 is the number and part
                // 1 the guid, and any further parts are ignored. Without a comma, Guid stays
                // unset.
                if (valueText.IndexOf(',') != -1)
                {
                    var parts = valueText.Split(',');
                    Value = GetFloatValue(parts[0]);
                    Guid = parts[1];
                }
                else
                {
                    Value = GetFloatValue(valueText);
                }
            }

            // <RESULT>20.4,864678b6-404c-4e80-870b-d71a65249f2a</RESULT>


            return true;
        }
    }
}
