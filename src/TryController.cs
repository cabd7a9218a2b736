/*
 * Shows three tries as eye sprites plus separators and a background, fading them all together and
 * dimming one eye per used try; once all three are used, the next UseTry calls End on the linked
 * BonusGameCleopatra instead.
 */
using UnityEngine;
using Libs;
using tk2d;

namespace TELRELOR{
public class TryController : MonoBehaviour{
	public tk2dSprite[] separators=new tk2dSprite[2];
	public tk2dSprite[] eyes=new tk2dSprite[3];
	public tk2dSprite bgDisplay;
	public BonusGameCleopatra bgc;
	/// <summary>
	/// Starts at 0 and indexes eyes, so only 0 to 2 are used; it stops growing at 3.
	/// </summary>
	int nextTry;

	public bool HasTries{ get{ return nextTry<=2?true:false; } }
	/// <summary>
	/// True only after exactly one try has been used.
	/// </summary>
	public bool IsFirst{ get{ return nextTry==1?true:false; } }

	void Awake(){
		Assert.IsAssigned(separators);
		Assert.IsAssigned(eyes);
		Assert.IsAssigned(bgDisplay);
		Assert.IsAssigned(bgc);
	}

	/// <summary>
	/// OnEnd is handed to every sprite's animation, so it does not mark one single completion.
	/// </summary>
	public void AnimateAlpha(float from, float to, float time, System.Action OnEnd){
		for(int i=0; i<separators.Length; i++){
			separators[i].AnimateAlpha(from, to, time, OnEnd);
		}
		for(int i=0; i<eyes.Length; i++){
			eyes[i].AnimateAlpha(from, to, time,OnEnd);
		}
		bgDisplay.AnimateAlpha(from, to, time,OnEnd);
	}


	public void SetAlpha(float a){
		for(int i=0; i<separators.Length; i++){
			separators[i].SetAlpha(a);
		}
		for(int i=0; i<eyes.Length; i++){
			eyes[i].SetAlpha(a);
		}
		bgDisplay.SetAlpha(a);
	}

	/// <summary>
	/// Called each time the cups are ready to pick; the tries fade in the first time only.
	/// </summary>
	public void Enable(){
		// Skips the fade once the background is fully opaque, so repeated calls change nothing.
		if(bgDisplay.color.a < 1f){
			AnimateAlpha(0, 1, 0.6f, null);
		}
	}

	public void UseTry(){
		if(nextTry>2){
			bgc.End();
			return;
		}

		eyes[nextTry].AnimateAlpha(1, 0.3f, 0.6f, null);
		nextTry++;
	}
}
}
