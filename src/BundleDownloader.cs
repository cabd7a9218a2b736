/*
 * Downloads a bundle file from a URL in a coroutine, saves it to a local path and reports through
 * optional callbacks. The MachineInfo overload gets the URL and local file name from gm.bundle and
 * passes them to the string overload, which starts the coroutine on this component. The coroutine
 * calls OnStart, reports progress while the request runs, and writes the file only when there is
 * no error, Content-Length equals the bytes received and Content-Type is application/octet-stream.
 * OnEnd then gets whether the file was written, and gm.UnloadAssets runs last.
 */
using System.IO;
using System.Collections;
using TELRELOR;
using UnityEngine;

namespace TELRELOR
{
	public class BundleDownloader : MonoBehaviourGM
	{
		public void DownloadBundle(MachineInfo machineInfo, System.Action OnStart, System.Action<float> OnProgress, System.Action<bool> OnEnd)
		{
			var bundleUrl     = gm.bundle.GetMachineUrlForDownload(machineInfo);
			var localFilename = gm.bundle.GetMachineLocalFileName(machineInfo);
			DownloadBundle(bundleUrl, localFilename, OnStart, OnProgress, OnEnd);
		}

		public void DownloadBundle(string bundleUrl, string localFilename, System.Action OnStart, System.Action<float> OnProgress, System.Action<bool> OnEnd)
		{
			// The coroutine belongs to this component, so destroying or deactivating its
			// GameObject stops the download before OnEnd is called.
			StartCoroutine(DoDownloadBundle(bundleUrl, localFilename, OnStart, OnProgress, OnEnd));
		}


		IEnumerator DoDownloadBundle(string bundleUrl, string localFilename, System.Action OnStart, System.Action<float> OnProgress, System.Action<bool> OnEnd)
		{
			bool downloadOk = false;
			using(var www = new WWW(bundleUrl))
			{
				if(OnStart != null)
					OnStart();

				while(!www.isDone)
				{
					yield return new WaitForFixedUpdate();

					// OnProgress runs after each fixed-step wait, so it may never see a value
					// while the request is still running if the request finishes in one step.
					if(OnProgress != null)
						OnProgress(www.progress);
				}
					
				yield return www;
				yield return new WaitForEndOfFrame();
				

				bool statusOk = false;
				string statusString = string.Empty;
				if(www.responseHeaders.Count > 0)
				{
					if(www.responseHeaders.ContainsKey("CONTENT-LENGTH"))
					{
						int checkBytes = -1;
						if(int.TryParse(www.responseHeaders["CONTENT-LENGTH"], out checkBytes))
						{
							// A header of "1024" with 1024 bytes received passes this check; a
							// header that does not parse as an int leaves statusOk false.
							statusOk = checkBytes == www.bytesDownloaded;
						}
					}

					if(statusOk)
					{
						bool contentOK = false;
						if(www.responseHeaders.ContainsKey("CONTENT-TYPE"))
						{
							// This is an exact string match, so a value with extra parameters
							// after the type fails.
							contentOK = www.responseHeaders["CONTENT-TYPE"] == "application/octet-stream";
						}
						
						statusOk = contentOK;
					}
				}
				
				if(www.error == null && statusOk) 
				{
					try 
					{
						// Any existing file at localFilename is overwritten; an exception here is
						// logged and leaves downloadOk false.
						File.WriteAllBytes(localFilename, www.bytes);
						downloadOk = true;
					} 
					catch (System.Exception e) 
					{
						Debug.LogError("## bundle error saving: " + e.Message);
					}
				} 
				else 
				{
					Debug.LogError("## WWW ERROR bundle download: " + bundleUrl + "   -> status" + statusString + "\n" + www.error);
				}
				
				www.Dispose();
			}

			yield return new WaitForFixedUpdate();

			// OnEnd is called on success and on failure.
			if(OnEnd != null)
				OnEnd(downloadOk);

			gm.UnloadAssets();
		}
	}
}
