using System.IO;
using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// Where a machine's bundle is fetched from and kept. A bundle counts as downloaded while its
    /// file exists and the stored version matches the machine's bundleVersion.
    /// </summary>
    public class BundleManager
    {
        private Urls urls;

        public BundleManager(Urls urls)
        {
            this.urls = urls;
        }

        private string GetMachineFileName(MachineInfo machineInfo)
        {
            return "machine" + machineInfo.assetNum + "_" + machineInfo.bundleVersion + ".unity3d";
        }

        public string GetMachineUrlForDownload(MachineInfo machineInfo)
        {
            return urls.Get("bundles") + GetMachineFileName(machineInfo);
        }

        public string GetMachineLocalFileName(MachineInfo machineInfo)
        {
            return Path.Combine(Application.persistentDataPath, GetMachineFileName(machineInfo));
        }

        public bool IsMachineDownloaded(MachineInfo machineInfo)
        {
            if (Storage.GetInt("bundle_" + machineInfo.assetNum, 0) != machineInfo.bundleVersion)
            {
                return false;
            }
            return File.Exists(GetMachineLocalFileName(machineInfo));
        }

        public void SetMachineToDownloaded(MachineInfo machineInfo)
        {
            Storage.SetInt("bundle_" + machineInfo.assetNum, machineInfo.bundleVersion);
            Storage.Save();
        }
    }
}
