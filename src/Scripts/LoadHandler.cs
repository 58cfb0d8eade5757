/*
 * Reads files from a local folder through UnityWebRequest and returns Unity objects. Each subclass
 * lists its extensions in priority order, builds the request for the current path and extension,
 * and turns a finished request into an AudioClip, a Sprite or plain text. Download returns the
 * first successfully loaded file of the first matching extension, or null. Downloads returns every
 * loaded file, calling back once for each extension that has files. Both set the path and
 * extention fields before GetWebRequest and GetFile read them.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace DB.Handler 
{
    abstract class LoadHandler    
    {
        protected string folder;

        /// <summary>
        /// Shared by the download loop and the subclass hooks, so two downloads running at once on
        /// one instance would overwrite each other's path.
        /// </summary>
        protected string path;
        protected string extention;

        protected LoadHandler(string folder) { this.folder = folder; }


        protected abstract string[] GetExtention();
        protected abstract UnityWebRequest GetWebRequest();
        protected abstract object GetFile(UnityWebRequest request);

        public IEnumerator Download(Action<object> onEndedLoad)
        {
            bool isSuccess = false;
            // Extensions are compared with Equals, so case must match: a ".PNG" file is not found
            // by the ".png" entry. A missing folder makes Directory.GetFiles throw before any
            // callback.
            var files = from path in Directory.GetFiles(Paths.GetFolderPath(this.folder)) select new { path = path, extention = Path.GetExtension(path)};

            foreach (var extention in this.GetExtention())
            {
                var matched = from file in files where file.extention.Equals(extention) select file;
                if (!matched.Any())
                    continue;

                // Only the first file with this extension is requested; if that request fails, the
                // loop moves on to the next extension, not the next file.
                this.path = matched.First().path;
                this.extention = extention;

                using (var request = this.GetWebRequest())
                {
                    yield return request.SendWebRequest();
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        onEndedLoad?.Invoke(this.GetFile(request));
                        isSuccess = true;
                        break;
                    }
                }
            }
            // Null also results from an empty folder or from every request failing.
            if (!isSuccess)
            {
                onEndedLoad?.Invoke(null);
            }
        }


        /// <summary>
        /// Skips .meta files. A folder holding a.jpg and b.png gives a SpriteHandler two callbacks,
        /// one per extension in list order. Files that fail to load are left out, so an array can
        /// be empty.
        /// </summary>
        public IEnumerator Downloads(Action<object[]> onEndedLoad)
        {
            var done = false;
            var files = from path in Directory.GetFiles(Paths.GetFolderPath(this.folder))
                               select new {
                                   path = path,
                                   extention = Path.GetExtension(path) }
                            into file where file.extention != ".meta" select file;

            foreach (var extention in this.GetExtention())
            {
                var matched = from file in files where file.extention.Equals(extention) select file;
                if (matched.Any())
                {
                    List<object> results = new List<object>();
                    this.extention = extention;

                    foreach (var file in matched)
                    {
                        this.path = file.path;

                        using (var request = this.GetWebRequest())
                        {
                            yield return request.SendWebRequest();
                            if (request.result == UnityWebRequest.Result.Success)
                            { 
                                   results.Add(this.GetFile(request));

                            }
                        }
                    }
                    onEndedLoad?.Invoke(results.ToArray());

                    done = true;
                }
            }

            // Null is sent only when no extension matched any file.
            if (!done)
            {
                onEndedLoad?.Invoke(null);
            }
        }
    }

    class AudioHandler : LoadHandler
    {
        /// <summary>
        /// Maps each extension to the AudioType that the multimedia request needs; its keys are the
        /// extensions tried.
        /// </summary>
        private Dictionary<string, AudioType> extentions;
        public AudioHandler(string folder) : base(folder)
        {
            this.extentions = new Dictionary<string, AudioType>();
            this.extentions.Add(".ogg", AudioType.OGGVORBIS);
            this.extentions.Add(".mp3", AudioType.MPEG);
            this.extentions.Add(".wav", AudioType.WAV);
        }

        protected override string[] GetExtention()
        {
            return this.extentions.Keys.ToArray();
        }

        protected override UnityWebRequest GetWebRequest()
        {
            return UnityWebRequestMultimedia.GetAudioClip(this.path, this.extentions[this.extention]);
        }

        protected override object GetFile(UnityWebRequest request)
        {
            var clip = DownloadHandlerAudioClip.GetContent(request);
            // The clip is named after the file, including its extension.
            clip.name = Path.GetFileName(this.path);
            return clip;
        }
    }

    class SpriteHandler : LoadHandler
    {
        private string[] extentions = new string[] { ".jpg", ".jpeg", ".png" };
        public SpriteHandler(string folder) : base(folder) { }

        protected override string[] GetExtention()
        {
            return this.extentions;
        }

        protected override UnityWebRequest GetWebRequest()
        {
            return UnityWebRequestTexture.GetTexture(this.path);
        }

        protected override object GetFile(UnityWebRequest request)
        {
            var texture = DownloadHandlerTexture.GetContent(request);
            // The sprite covers the whole texture with a centred pivot and is always named Album.
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = "Album";
            return sprite;
        }
    }

    class SheetHandler : LoadHandler
    {
        private string[] extentions = new string[] { ".txt" };
        public SheetHandler(string folder) : base(folder) { }

        protected override string[] GetExtention()
        {
            return this.extentions;
        }

        protected override UnityWebRequest GetWebRequest()
        {
            return UnityWebRequest.Get(path);
        }

        protected override object GetFile(UnityWebRequest request)
        {
            return request.downloadHandler.text;
        }
    }

    class InfoHandler : LoadHandler
    {
        private string[] extentions = new string[] { ".info" };
        public InfoHandler(string folder) : base(folder) { }

        protected override string[] GetExtention()
        {
            return this.extentions;
        }

        protected override UnityWebRequest GetWebRequest()
        {
            return UnityWebRequest.Get(this.path);
        }

        protected override object GetFile(UnityWebRequest request)
        {
            return request.downloadHandler.text;
        }
    }
}
