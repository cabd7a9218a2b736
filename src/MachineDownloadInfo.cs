/*
 * Download panel over a machine card: SetState switches between a greyed sprite with a download
 * button, a progress bar reset to 0, and a hidden panel with the sprite in full colour, while
 * SetProgress forwards download progress to the bar.
 */
using UnityEngine;
using tk2d;
using Libs;

namespace TELRELOR {
	public class MachineDownloadInfo : MonoBehaviour {

		[Space (10)]
		public tk2dSprite		machineSprite;
		public tk2dUIItem		downloadButton;
		public ProgressBar		progressBar;

		void Awake () {
			Assert.IsAssigned(machineSprite);
			Assert.IsAssigned(downloadButton);
			Assert.IsAssigned(progressBar);
		}

		public enum DownloadState {
			notDownloaded,
			startDownloading,
			downloaded
		}

		/// <summary>
		/// notDownloaded dims the sprite to 60 percent; startDownloading leaves the sprite colour
		/// as it was; downloaded restores full colour and deactivates the whole panel.
		/// </summary>
		public void SetState (DownloadState state) {
			switch(state){
				case DownloadState.notDownloaded:
					machineSprite.SetColor(0.6f,0.6f,0.6f,1f);
					downloadButton.enabled = true;
					downloadButton.gameObject.Activate();
					progressBar.Deactivate();
					gameObject.Activate();
					break;
				case DownloadState.startDownloading:
					downloadButton.enabled = false;
					downloadButton.gameObject.Deactivate();
					progressBar.SetProgress(0f);
					progressBar.Activate();
					gameObject.Activate();
					break;
				case DownloadState.downloaded:
					machineSprite.SetColor(1f,1f,1f,1f);
					downloadButton.enabled = false;
					downloadButton.gameObject.Deactivate();
					gameObject.Deactivate();
					break;
			}
		}

		public void SetProgress (float pr) {
			progressBar.SetProgress(pr);
		}


	}
}
