/*
 * When a level finishes loading, frees unused memory, loads the scene named in
 * GameManagerStatics.sceneToLoad on top of the current one, and prepares the machine in game mode.
 * It then tells the loading controller the scene is ready and destroys its camera and itself, so
 * each loader object runs once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

namespace TELRELOR
{
	public class LoaderScene : MonoBehaviour
	{
		public GameObject sceneCamera;
		
		void OnLevelWasLoaded(int level)
		{
			StartCoroutine(LoadLevelSelect());
		}

		IEnumerator LoadLevelSelect()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(0.1f);

			yield return Resources.UnloadUnusedAssets();
			GC.Collect();
			GC.WaitForPendingFinalizers();

			// Names other than levelSelect and game leave sceneMode as it was, and the game-mode
			// check further down reads that earlier value.
			switch (GameManagerStatics.sceneToLoad)
			{
				case "levelSelect":
					GameManagerStatics.sceneMode = SceneMode.levelSelect;
					break;
				case "game":
					GameManagerStatics.sceneMode = SceneMode.game;
					break;
			}

			yield return new WaitForSeconds(0.1f);
			SceneManager.LoadScene(GameManagerStatics.sceneToLoad, LoadSceneMode.Additive);

			// Checks once per physics step until an object tagged sceneController exists, so the
			// added scene's objects can be found by tag below.
			while (true)
			{
				yield return new WaitForFixedUpdate();
				if (GameObject.FindGameObjectWithTag("sceneController") != null)
				{
					break;
				}
			}

			if (GameManagerStatics.sceneMode == SceneMode.game)
			{
				Machine machine = Utils.GetComponentByObjectTag<Machine>("machine");
				yield return StartCoroutine(machine.PrepareMachine());
			}

			yield return new WaitForEndOfFrame();
			LoadingController lc = Utils.GetComponentByObjectTag<LoadingController>("loading");
			if (lc)
			{
				lc.LevelWasLoaded(GameManagerStatics.sceneToLoad);
			}

			// Cleared only after LevelWasLoaded has received the name as its argument.
			GameManagerStatics.sceneToLoad = null;

			GameObject.Destroy(sceneCamera);
			sceneCamera = null;
			GameObject.Destroy(gameObject);
		}
	}
}
