/*
 * Reports one-time progress events to Google Analytics under the category FirstPass, each with the
 * current spin count as its label. Nothing is reported unless the
 * NewInstallationForFirstPassEvents pref is true.
 */
using UnityEngine;
using SolvoTix;

namespace TELRELOR
{
	static public class FirstPass{
		public enum Events{
			[Beebyte.Obfuscator.SkipRenameAttribute]
			SecondMachine,
			[Beebyte.Obfuscator.SkipRenameAttribute]
			EndFirstMachine,
			[Beebyte.Obfuscator.SkipRenameAttribute]
			EndSecondMachine,
			[Beebyte.Obfuscator.SkipRenameAttribute]
			Login
		};

		static public bool NewInstallationForFirstPassEvents {
			get {
				return Utils.GetBoolPref("newInstallationForFirstPassEvents", false);
			}

			set {
				Utils.SetBoolPref("newInstallationForFirstPassEvents", value);
			}
		}

		static public void SendEvent(Events evnt){
			// A per-event pref such as firstPass_Login marks the event as done; it is set even
			// when the string overload returns without sending.
			if (Utils.GetBoolPref("firstPass_"+evnt , false) == false){
				SendEvent(evnt.ToString());
				Utils.SetBoolPref("firstPass_"+evnt, true);
			}
		}

		static public void SendEvent(string action){
			if (NewInstallationForFirstPassEvents == false)
				return;

			GameManager gm = CSingleton<GameManager>.Instance;

			int spins = (int) gm.globalStats.GetStat (GlobalStatsConstants.SPINS);

			Utils.GoogleAnalyticsEvent("FirstPass", action, spins.ToString(), 1);
		}

	}
}
