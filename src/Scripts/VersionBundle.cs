/*
 * Tracks which content bundles the local install has, kept as encrypted JSON in ClientInfo.txt
 * under the data path, and compares that record with the server VersionData. Awake must run before
 * Init because it sets the file paths. Init clears the default data folder when the record is
 * legacy or missing, loads the record, sets musicVersion and reports whether the server client
 * version is newer. GetPatchList then lists out-of-date bundles, and UpdateClient marks each one
 * current and saves.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace WJMAX.Version
{
    public class VersionBundle : MonoBehaviour
    {
        /// <summary>
        /// Edited in the inspector and used only by the context-menu tools below.
        /// </summary>
        [SerializeField] private VersionData hubServerData;

        public VersionData server;

        public VersionData client;
        private string oldClientFilePath;
        private string clientFilePath;

        public static int musicVersion { get; private set; }
        public static string rootGamePath{ get; private set; }

        private void Awake()
        {
            // Path.Combine with a single argument just returns it, so this is the folder above the
            // data path.
            rootGamePath = Path.Combine(Path.GetDirectoryName(Application.dataPath));
            oldClientFilePath = Path.Combine(Application.dataPath, "ClientVersion.txt");
            clientFilePath = Path.Combine(Application.dataPath, "ClientInfo.txt");
        }

        public bool Init(VersionData server)
        {
            this.server = server;

            // A legacy ClientVersion.txt, or a missing ClientInfo.txt, deletes the legacy file and
            // the whole default data folder, so existing content is discarded whenever no current
            // record exists.
            if (File.Exists(this.oldClientFilePath) || !File.Exists(this.clientFilePath))
            {
                if (File.Exists(this.oldClientFilePath))
                    File.Delete(this.oldClientFilePath);

                if (Directory.Exists(Paths.defaultPath))
                    Directory.Delete(Paths.defaultPath, true);
            }

            if (!Directory.Exists(Paths.defaultPath))
            {
                Directory.CreateDirectory(Paths.defaultPath);
            }

            // An empty record is saved first, so the read below always finds a file.
            if (!File.Exists(this.clientFilePath))
            {
                this.client = new VersionData();
                this.Save();
            }

            using (var streamReader = new StreamReader(this.clientFilePath))
            {
                var value = streamReader.ReadToEnd().Trim();
                value = CryptManager.Decrypt(value);
                this.client = JsonUtility.FromJson<VersionData>(value);
            }

            // Takes the last patch in the list, not the largest: applyVersion values 3 then 5 give
            // 5, and an empty list gives -1.
            VersionBundle.musicVersion = this.client.patchList.Count <= 0 ? -1 : this.client.patchList.Last().applyVersion;
            return this.CheckClientUpdate();
        }

        /// <summary>
        /// A flag file containing "1" makes the client adopt the server client version, save and
        /// delete the flag. After that, a higher server version writes "0" to the flag and returns
        /// true: server 4 and client 3 give true.
        /// </summary>
        private bool CheckClientUpdate()
        {
            var path = Path.Combine(VersionBundle.rootGamePath, "UpdateFlag.txt");

            // update flag 파일 발견
            if (File.Exists(path))
            {
                bool needDelete = false;
                using (StreamReader streamReader = new StreamReader(path))
                {
                    if (streamReader.ReadToEnd().Trim() == "1")
                    {
                        this.client.clientVersoin = this.server.clientVersoin;
                        needDelete = true;
                        this.Save();
                    }
                }

                // Deletion waits until the reader is disposed, since the file stays open inside
                // the using block.
                if (needDelete)
                {
                    Debug.Log("Delete flag : " + path);
                    File.Delete(path);
                }
            }

            // 버전이 더 높다
            if (this.server.clientVersoin > this.client.clientVersoin)
            {
                // 업데이트 플래그 생성
                using (StreamWriter streamWriter = new StreamWriter(path))
                {
                    streamWriter.Write(0);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// update need file list
        /// </summary>
        public DownloadPatch[] GetPatchList()
        {
            // Patches are paired by index, so both lists must hold bundles in the same order.
            // Server entries beyond the client list are appended with bundleVersion 0, so they are
            // listed whenever their server version is above 0; the appended entries are saved only
            // by a later UpdateClient.
            List<DownloadPatch> list = new List<DownloadPatch>();
            for (int i = 0; i < this.server.patchList.Count; ++i)
            {
                if (i >= this.client.patchList.Count)
                {
                    Patch newPatch = new Patch(this.server.patchList[i]);
                    newPatch.bundleVersion = 0;
                    this.client.patchList.Add(newPatch);
                }

                var clientData = this.client.patchList[i];
                var serverData = this.server.patchList[i];

                if (clientData.bundleVersion < serverData.bundleVersion)
                {
                    list.Add(new DownloadPatch(serverData));
                }
            }

            return list.ToArray();
        }

        public void UpdateClient(string patchName)
        {
            // Indexes the server list with the client's index, relying on the alignment that
            // GetPatchList leaves.
            for (int i = 0; i < this.client.patchList.Count; ++i)
            {
                Patch clientPatch = this.client.patchList[i];
                Patch serverPatch = this.server.patchList[i];

                if (clientPatch.bundleName != patchName)
                    continue;

                clientPatch.bundleVersion = serverPatch.bundleVersion;
                // musicVersion only rises: at 5, a patch with applyVersion 3 still has its
                // bundleVersion updated but leaves musicVersion at 5.
                if (clientPatch.applyVersion < VersionBundle.musicVersion)
                    break;
                VersionBundle.musicVersion = clientPatch.applyVersion;

                Debug.Log("Update version : " + VersionBundle.musicVersion);
                break;
            }
            this.Save();
        }

        private void Save()
        {
            using (StreamWriter streamWriter = new StreamWriter(this.clientFilePath))
            {
                var value = JsonUtility.ToJson(this.client, true);
                streamWriter.Write(CryptManager.Encrypt(value));
            }
        }

        [ContextMenu("Create Server File")]
        private void CreateServerFile()
        {
            // The server file is written as plain JSON, unlike the encrypted client file.
            var path = Path.Combine(Path.GetDirectoryName(Application.dataPath), "ServerVersion.txt");
            using (var streamWriter = new StreamWriter(path))
            {
                var value = JsonUtility.ToJson(this.hubServerData, true);
                streamWriter.Write(value);
            }
        }


        [ContextMenu("Copy to client")]
        private void CopyHubToClient()
        {
            this.client = this.hubServerData.Copy();
        }

        [ContextMenu("Create client File")]
        private void CreateClientFile()
        {
            // Writes the encrypted client record to the folder above Assets rather than to
            // clientFilePath.
            var path = Path.Combine(Application.dataPath.Replace("/Assets", string.Empty), "ClientInfo.txt");
            using (var streamWriter = new StreamWriter(path))
            {
                var value = JsonUtility.ToJson(this.client, true);
                streamWriter.Write(CryptManager.Encrypt(value));
            }
        }
    }
}
