/*
 * Holds a mine bonus game's four bet coefficients, read as integers from XML attributes in Load
 * into ObscuredInt fields. Each property multiplies its stored value by the GameManager's current
 * bonus game win coefficient and rounds, e.g. 3 times 1.2 gives 3.6, returned as 4.
 */
using UnityEngine;
using System.Xml.Linq;
using SolvoTix;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR{
public class BonusGameMineInfo : BonusGameInfo{
	ObscuredInt dbc = 1;
	ObscuredInt gbc = 1;
	ObscuredInt sbc = 1;
	ObscuredInt bbc = 1;
	public BonusGameMineInfo(XElement node): base(node){}

	public ObscuredInt diamondsBetCoeff{ get{ return Mathf.RoundToInt (dbc*CSingleton<GameManager>.Instance.GetBonusGameWinCoefficient ()); } }
	public ObscuredInt goldBetCoeff{ get{ return Mathf.RoundToInt (gbc*CSingleton<GameManager>.Instance.GetBonusGameWinCoefficient ()); } }
	public ObscuredInt silverBetCoeff{ get{ return Mathf.RoundToInt (sbc*CSingleton<GameManager>.Instance.GetBonusGameWinCoefficient ()); } }
	public ObscuredInt bronzeBetCoeff{ get{ return Mathf.RoundToInt (bbc*CSingleton<GameManager>.Instance.GetBonusGameWinCoefficient ()); } }

	public override void Load(XElement node){
		base.Load(node);

		// A missing attribute yields 0, replacing the initial 1, so that coefficient then reads 0.
		dbc = node.IntAttribute("diamondsBetCoeff",0);
		gbc = node.IntAttribute("goldBetCoeff",0);
		sbc = node.IntAttribute("silverBetCoeff",0);
		bbc = node.IntAttribute("bronzeBetCoeff",0);
	}
}
}
