/*
 * Keeps the screen awake while touches arrive or the machine auto-spins, and returns sleep control
 * to the system once no touch is seen for the timeout.
 */
using UnityEngine;
using System.Collections;

namespace TELRELOR
{
public class ScreenWatcher : MonoBehaviourGM 
{
	[Space(10)]
	public Machine machine;
	float startTime;
	bool isActive;
	int timeOut = 240;

	void Start()
	{
		Libs.Assert.IsAssigned(machine);
		startTime = Time.time;
		// The cast applies before the multiply, so a value of 2.5 becomes 2 and gives 120 seconds.
		timeOut = (int)gm.ScreenTimeOut * 60;
		Prolong();
		StartCoroutine(ScreenWatch());
	}
    
	void Update()
	{
		if( Input.touchCount > 0) 
			Prolong();
	}
	void Prolong()
	{
		startTime = Time.time;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		isActive = true;
	}
	
	IEnumerator ScreenWatch() 
	{
		while( true) 
		{
			yield return new WaitForSeconds(0.5f);
			if ( isActive && (Time.time - startTime) >= timeOut )
			{
				// Auto-spin counts as activity and restarts the timer.
				if ( machine.autoSpin)
				{
					Prolong();
					continue;
				}
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
				isActive = false;	
			}	
		}
	}
	public override void OnDestroy()
	{
		base.OnDestroy();
		machine = null;
		StopAllCoroutines();
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		isActive = false;
	}
}
}
