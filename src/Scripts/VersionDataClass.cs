/*
 * Serializable version records. A Patch describes one bundle, a DownloadPatch adds the folder to
 * unzip into, and VersionData holds the patch list together with the client version. The copy
 * constructor and Copy build new objects, so changing a copy's scalar fields leaves the source
 * untouched.
 */
using System;
using System.Collections.Generic;

namespace WJMAX.Version
{
    [Serializable]
    public class Patch
    {
        public string bundleName;

        public ulong size;

        /// <summary>
        /// 번들 버전
        /// </summary>
        public int bundleVersion;
        /// <summary>
        /// 적용된 곡 버전
        /// </summary>
        public int applyVersion;
        /// <summary>
        /// 패치 후 제거할 폴더
        /// </summary>
        public string[] removeFolders;

        public Patch() {}

        public Patch(Patch copy)
        {
            this.bundleName = copy.bundleName;
            this.size = copy.size;
            this.bundleVersion = copy.bundleVersion;
            this.applyVersion = copy.applyVersion;
            // The removeFolders array is shared with the source, not cloned; a null array becomes
            // empty, so callers can loop over it.
            this.removeFolders = copy.removeFolders;
            if (this.removeFolders == null)
            {
                this.removeFolders = new string[0];
            }
        }
    }

    [Serializable]
    public class DownloadPatch : Patch
    {
        public string unZipPath;

        public DownloadPatch(){}

        public DownloadPatch(Patch copy) : base(copy)
        { 
            // Always the Music folder under the data path, whatever the patch.
            unZipPath = string.Format("{0}/{1}", UnityEngine.Application.dataPath, "Music");
        }
    }


    [Serializable]
    public class VersionData
    {
        public List<Patch> patchList;
        public int clientVersoin;

        public VersionData()
        {
            patchList = new List<Patch>();
        }

        public VersionData Copy()
        {
            VersionData copy = new VersionData();
            copy.patchList = new List<Patch>();
            // Each Patch is copied, but each copy still shares its removeFolders array with the
            // original.
            for(int i = 0; i < this.patchList.Count; i++)
            {
                copy.patchList.Add(new Patch(this.patchList[i]));
            }
            copy.clientVersoin = this.clientVersoin;

            return copy;
        }
    }
}
