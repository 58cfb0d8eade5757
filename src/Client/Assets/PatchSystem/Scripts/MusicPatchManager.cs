/*
 * Runs the startup sequence: it checks the server version, downloads and applies resource patches,
 * then starts loading game data, while Update draws one combined progress bar. Start checks
 * connectivity and calls IECheckVersion, which either launches the client updater or fills
 * patchBundles and totalSize. IEUpdatePatch then checks free disk space and runs IEPatch, which
 * downloads bundles two at a time and unzips them one by one, and finally starts the package load.
 * Each step reports failure by setting isStopForce and errorMessage, which callers check after
 * each stage to show a popup and skip the remaining patch work.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using WJMAX.Version;

public class MusicPatchManager : MonoBehaviour
{
    // 공유된 필드를 열거형으로 관리.
    private enum RESULT
    {
        Processing,
        Success,
        Fail,
        Error
    }
    private enum PROCESS
    {
        CheckUpdate,
        PatchDownload,
        Validation,
        ApplyPatch,
        LoadData
    }

    [Header("Web")]
    [SerializeField] private Image progressImage;    // 진행도 표시 기본 이미지.
    [SerializeField] private TMP_Text commentText;   // 상단에 표시할 코멘트. (다운로드 중... 잠시만 기다려 주세요...)
    [SerializeField] private TMP_Text progressText;  // 진행도 (nn.n%).
    [SerializeField] private TMP_Text sizeText;      // 진행도 (47MB / 100MB).

    [Header("Bundle")]
    [SerializeField] private VersionBundle versionBundle;
    [SerializeField] private BundlePackage package;

    [Header("Audio")]
    [SerializeField] private AudioSource completeSe;
    [SerializeField] private AudioSource errorSe;
    
    // 상수 영역.
    private const float BYTE_TO_MB = 1048576.0F;
    /// <summary>
    /// Formatted with a bundle name to build that bundle's archive download address.
    /// </summary>
    private const string URL_FORMAT = "https://patchserver.example/WJMAX_PatchServer/archive/refs/heads/{0}.zip";

    // 멤버 필드.
    private DownloadPatch[] patchBundles;       // 패치 파일, 지울폴더, 언집 경로가 담긴 배열.
    /// <summary>
    /// IEDownloadPatchFile fills each entry up to 1.9, and UnzipFile fills the matching
    /// patchProgress entry up to 0.1, so one finished bundle totals 2.0 across both arrays.
    /// </summary>
    private float[] downloadProgress = null;    // 다운로드된 데이터 양 (0.0 ~ 1.0)을 캐싱해놓는 배열.
    private float[] patchProgress = null;       // 언집된 패치러 양.
    /// <summary>
    /// Sum of the patch list sizes in bytes; zero hides the size text.
    /// </summary>
    private ulong totalSize = 0;                // 업데이트할 파일의 총 용량.
    /// <summary>
    /// Once set, later stages are skipped and errorMessage is shown.
    /// </summary>
    private bool isStopForce = false;           // 강제로 멈춰야 하는...
    private string errorMessage;                // 강제종료되었을때 나오는 에러 메시지.
    /// <summary>
    /// Set in Start from Application.dataPath, and ConvertZipPath depends on it.
    /// </summary>
    private string ZIP_PATH_FORMAT;
    private VersionData serverData;

    /// <summary>
    /// Set when the server requires a client update, which stops Start from running the patch step.
    /// </summary>
    private bool isUpdateClient = false;


    private void Update()
    {
        // Both arrays stay null until patching or data loading begins, so a placeholder is shown
        // meanwhile.
        if (downloadProgress == null || patchProgress == null)
        {
            commentText.text = "패치 파일 확인중...";
            progressImage.fillAmount = 0;
            progressText.text = "0%";
            sizeText.text = string.Empty;
            return;
        }

        // 전체 데이터.
        // 로드된 데이터 + 압축을 푼 파일.
        float totalProgress = (downloadProgress.Sum() + patchProgress.Sum());
        
        // 최종 퍼센트 (0.0 ~ 1.0)
        int totalLength = downloadProgress.Length + patchProgress.Length;
        // Each bundle adds at most 2.0 (1.9 download plus 0.1 unzip) over two slots, so completion
        // gives 1.0; with 3 bundles that is 6.0 over length 6. During data loading there is one
        // download slot and no patch slot, so this is the package progress alone.
        float progress = totalProgress / totalLength;
        
        // 백분율로 환원.
        progressImage.fillAmount = progress;
        progressText.text = string.Format("{0:0.0}%", progress * 100);

        // 용량 텍스트 처리.
        if(totalSize <= 0)
        {
            sizeText.text = string.Empty;
            return;
        }
        // The done part is the total size scaled by overall progress, so the unzip share also
        // counts toward the megabytes shown.
        sizeText.text = string.Format("{0} / {1}", ToSize(totalSize, progress), ToSize(totalSize, 1));
    }
    
    private IEnumerator Start()
    {
        // 유저 데이터 체크.
        User.Instance.Check();
        Setting.Instance.Check();

        // 파일 경로 문자열 생성.
        ZIP_PATH_FORMAT = Application.dataPath + "/{0}.zip";
        patchBundles = Array.Empty<DownloadPatch>();
        isStopForce = false;

        yield return new WaitForSeconds(1.0F);

        // 먼저 서버와 연결할 수 있는지 확인.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            // 인터넷이 연결되어 있지 않다.
            isStopForce = true;
            yield return StartCoroutine(ShowPopup("인터넷이 연결되어 있지 않습니다\n버전 체크를 생략합니다"));
        }

        // 서버 패치 정보를 가져온다.
        if(!isStopForce)
        {
            commentText.text = "최신 업데이트 확인중...";
            yield return StartCoroutine(IECheckVersion());
            if(isStopForce)
            {
                // 도중에 업데이트 확인을 실패할 수 있다.
                yield return StartCoroutine(ShowPopup(errorMessage));
            }
        }
        
        // When a client update was triggered the patch step never runs, and the updater popup
        // takes over.
        if(!isUpdateClient)
        {
            // Started without waiting, so Start returns while patching continues.
            StartCoroutine(IEUpdatePatch());
        }
    }

    private IEnumerator IEUpdatePatch()
    {
        // With no connection, a failed check or an empty patch list, this skips straight to the
        // music check and data load.
        if(!isStopForce && patchBundles.Length != 0)
        {
            // 업데이트가 필요하다면 용량 체크.
            if(!isStopForce)
            {
                // 임시 파일 용량까지 체크해 두 배로 체크한다.
                ulong needSize = 0;
                // Each bundle needs 2.2 times its size: the zip and its extracted files, plus 20%
                // headroom. A 100 MB bundle reserves 220 MB.
                for(int i = 0; i < patchBundles.Length; i++)
                {
                    ulong bundleSize = patchBundles[i].size * 2;
                    bundleSize += (ulong)(patchBundles[i].size * 0.2F); // 패치 용량의 20%만큼 추가적으로 체크.
                    needSize += bundleSize;
                }
                CheckDriveSize(needSize);
                if(isStopForce)
                {
                    yield return StartCoroutine(ShowPopup(errorMessage));
                }
            }

            // 업데이트.
            if(!isStopForce)
            {
                // Runs IEPatch inline, and its errors come back through isStopForce.
                yield return IEPatch();
                if(!isStopForce)
                {
                    completeSe.Play();
                    SystemPopup.Instance.Show("업데이트가 완료되었습니다!");
                }
                else
                {
                    yield return StartCoroutine(ShowPopup(errorMessage));
                }
            }
        }

        // With no music folders the game cannot run, so confirming the popup closes the app.
        if(MusicDB.GetFolderNames().Length == 0)
        {
            Popup.Instance.Show("게임을 실행할 음악 파일이 없습니다.\n게임을 종료합니다.", () =>
            {
                Application.Quit();
                return;
            });
        }
        else
        {
            commentText.text = "데이터 로드 중...";

            // 배열 초기화.
            totalSize = 0;
            // One slot for package progress and none for unzip, so Update shows the package value
            // alone; totalSize 0 hides the size text.
            downloadProgress = new float[1];
            patchProgress = Array.Empty<float>();
            
            // 게임 데이터 로드 시작.
            package.StartInitialize((p, isDone) =>
            {
                downloadProgress[0] = p;
                if(isDone)
                {
                    commentText.text = "게임이 곧 시작됩니다.";
                }
            });
        }
    }

    private IEnumerator IECheckVersion()
    {
        bool isConnected = false;

        // 서버 버전 확인.
        using UnityWebRequest request = UnityWebRequest.Get("https://patchserver.example/WJMAX_PatchServer/raw/server/ServerVersion.txt");
        request.SendWebRequest();

        // 업데이트 정보를 받는다.
        while(!request.isDone)
        {
            yield return null;
        }

        // 최신 정보 취득 완료.
        switch(request.result)
        {
            // Any of these failures skips the patch step, and every other result counts as
            // connected.
            case UnityWebRequest.Result.ConnectionError:
            case UnityWebRequest.Result.DataProcessingError:
            case UnityWebRequest.Result.ProtocolError:
            {
                isStopForce = true;
                errorMessage = "최신 버전을 확인할 수 없습니다.\n업데이트 체크를 생략합니다.";
                break;
            }
            default:
            {
                isConnected = true;
                break;
            }
        }

        if (isConnected)
        {
            // 서버 버전 데이터.
            serverData = JsonUtility.FromJson<VersionData>(request.downloadHandler.text);

            // 클라이언트 버전 확인.
            if (versionBundle.Init(serverData))
            {
                // A true result from Init means the client itself must update, and resource
                // patches are not fetched in that case.
                isUpdateClient = true;

                // 클라이언트 버전을 최신화해야한다. 클라이언트 업데이트 시작.
                Popup.Instance.Show("클라이언트 업데이트 확인\n자동 업데이트를 시작합니다.", () =>
                {
                    // The app quits half a second after the updater is launched, which happens
                    // only once the popup is confirmed.
                    Windows.StartUpdater();     // 외부 유틸리티.
                    
                    // 안전하게 0.5초 후에 종료.
                    Invoke(nameof(Quit), 0.5F);
                });
            }
            else
            {
                // 클라이언트 버전이 최신이므로 리소스 파일 업데이트를 체크한다.
                patchBundles = versionBundle.GetPatchList();
                for (int i = 0; i < patchBundles.Length; i++)
                {
                    // Sizes add into totalSize, which Update shows as the download total.
                    totalSize += patchBundles[i].size;
                }
            }
        }
    }

    private void Quit()
    {
        // 클라이언트 업데이트 시작.
        Application.Quit();
    }

    private void CheckDriveSize(ulong needSize)
    {
        DriveInfo[] drives = DriveInfo.GetDrives();

        // 드라이브 이름을 비교.
        string pathRoot = Path.GetPathRoot(Application.dataPath);
        foreach (DriveInfo d in drives)
        {
            // Drives are matched by root path ignoring case; if none matches, the check passes
            // without error.
            if (d.Name.Equals(pathRoot, StringComparison.OrdinalIgnoreCase))
            {
                ulong availableBytes = (ulong)d.AvailableFreeSpace; // 여유 용량 바이트 단위로.
                ulong patchBytes = needSize;                         // 패치 파일 필요 용량.
                // For example, 300 MB needed with 250 MB free stops patching, and both sizes
                // appear in the message.
                if (availableBytes < patchBytes)
                {
                    // 용량이 부족하다.
                    errorMessage = string.Format("패치 파일 내려받기 실패.\n {0}드라이브의 용량이 부족합니다.\n필요 용량:{1} 남은 용량:{2}", 
                        pathRoot[0],
                        ToSize(patchBytes, 1),
                        ToSize(availableBytes, 1));
                    isStopForce = true;
                    return;
                }
                print("용량이 충분함");
                return;
            }
        }
        return;
    }

    private IEnumerator IEPatch()
    {
        commentText.text = "패치 파일 다운로드 중...";

        int cnt = patchBundles.Length;
        downloadProgress = new float[cnt];
        patchProgress = new float[cnt];
        // One slot per bundle in each array, so Update switches to real progress as soon as these
        // exist.
        downladedByte = new double[cnt];
        
        // 동시간에 연결되는 패치 파일의 개수.
        const int DOWNLOAD_SIZE = 2;   
        
        // 실제 다운로드.
        int index = 0;
        // Downloads run in batches of DOWNLOAD_SIZE: with 5 bundles the batches are 2, 2 and 1,
        // and each batch must finish before the next one starts.
        while(index < cnt)
        {
            // count 수만큼 실행시킨다.
            int downloadCount = 0;
            int finishCount = 0;
            for(int i = 0; i < DOWNLOAD_SIZE; i++)
            {
                if(index < cnt)
                {
                    StartCoroutine(IEDownloadPatchFile(index, () =>
                    {
                        // Each download calls back once when it ends, with or without an error, so
                        // the wait below ends when both have finished.
                        finishCount++;
                    }));
                    index++;
                    downloadCount++;
                }
            }

            // 이번에 실행시킨 패치 파일이 전부 다운로드될때까지 기다린다.
            while(finishCount < downloadCount)
            {
                yield return null;
            }
        }
        // isStopForce is checked only after every batch has run, so one failed download does not
        // halt the others.
        if(isStopForce)
            yield break;
        print("패치 파일 다운로드 완료!");

        // 압축 해제.
        int unzipIdx = 0;
        while(unzipIdx < cnt)
        {
            // Unzipping is synchronous and runs in bundle order; the frames waited between bundles
            // let Update redraw the progress bar.
            UnzipFile(unzipIdx);

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            unzipIdx++;
        }
    }
    
    /// <summary>
    /// Bytes received per bundle, written during each download.
    /// </summary>
    private double[] downladedByte;
    private IEnumerator IEDownloadPatchFile(int index, Action onEnd)
    {
        // 파일이 이미 존재한다.
        if(File.Exists(ConvertZipPath(patchBundles[index].bundleName)))
        {
            // An existing zip counts as fully downloaded and is not fetched again.
            downloadProgress[index] = 1.9F;
        }
        else
        {
            using UnityWebRequest request = UnityWebRequest.Get(string.Format(URL_FORMAT, patchBundles[index].bundleName));
            request.SendWebRequest();
            
            // 용량 캐싱 (ulong -> double 데이터 타입 변환).
            double maxSize = patchBundles[index].size * 0.001; // 1000 * 1Kb 단위로.

            print($"{patchBundles[index].bundleName} : {patchBundles[index].size}");
            while(!request.isDone)
            {
                // Both sides are scaled by 0.001, so the ratio is downloadedBytes / size, filling
                // 1.9 of the bundle's 2.0 share. For example, 30 MB of 60 MB gives 0.5, stored as
                // 0.95.
                downloadProgress[index] = Mathf.Clamp((float)(request.downloadedBytes * 0.001 / maxSize), 0, 1) * 1.9F;
                downladedByte[index] = request.downloadedBytes;
                yield return null;
            }

            // Set to the full download share even on error.
            downloadProgress[index] = 1.9F;
            if(request.error != null)
            {
                errorMessage = $"패치 파일 받기 에러\n{patchBundles[index].bundleName}파일을 받을 수 없습니다.";
                isStopForce = true;
            }
            else
            {
                // 파일 쓰기.
                bool isEndWrite = false;
                // The write is asynchronous, so this coroutine polls the flag each frame; onEnd
                // fires only after the file is written or the write has failed.
                WriteZip(request, index, () => isEndWrite = true);
                while(!isEndWrite)
                {
                    yield return null;
                }
            }
        }

        onEnd?.Invoke();
    }

    // 파일 쓰기.
    private async void WriteZip(UnityWebRequest request, int index, Action onCallback)
    {
        string path = ConvertZipPath(patchBundles[index].bundleName);
        try
        {
            // The whole downloaded body is written at once, replacing any file at that path.
            await File.WriteAllBytesAsync(path, request.downloadHandler.data);
        }
        catch
        {
            // 파일을 쓸 수 없다.
            isStopForce = true;
            errorMessage = $"패치 파일 쓰기 실패\n{patchBundles[index].bundleName}파일을 경로에 쓸 수 없습니다.\n{path}";
        }

        // Called after success or failure, so the polling loop in IEDownloadPatchFile always ends.
        onCallback?.Invoke();
    }

    private void UnzipFile(int index)
    {
        string removePath = string.Empty;
        try
        {
            // 지울 폴더 처리.
            foreach(string removeFolder in patchBundles[index].removeFolders)
            {
                // Listed folders are deleted recursively before extraction; a failure here records
                // an error, and extraction below runs either way.
                removePath = Paths.GetFolderPath(removeFolder);
                if(Directory.Exists(removePath))
                {
                    // 경로가 유효하다.
                    Directory.Delete(removePath, true);
                }
            }
        }
        catch(Exception e)
        {
            errorMessage = "파일 수정 실패\n경로가 유효하지 않습니다.\n" + removePath + "\n" + e.Message;
            isStopForce = true;
        }

        // 압축파일 언집.
        string zipPath = ConvertZipPath(patchBundles[index].bundleName);
        string unZipPath = patchBundles[index].unZipPath;
        string upperFolder = string.Empty;
        // A normalized root with a trailing separator, used to keep every extracted path inside
        // unZipPath.
        string unZipRoot = GetFolderRoot(unZipPath);

        using (var stream = File.Open(zipPath, FileMode.Open))
        using (ZipArchive zipArchive = new ZipArchive(stream))
        {
            // Minus one because the first entry is skipped as the top folder, so the last counted
            // entry brings progress to exactly 0.1.
            float totalLength = zipArchive.Entries.Count - 1;
            int entryCount = 0;

            foreach(var entry in zipArchive.Entries)
            {
                // The first entry is taken as the archive's top folder, and its name is stripped
                // from all later entries; for example, Top/Songs/a.ogg is written to
                // unZipPath/Songs/a.ogg.
                if(string.IsNullOrEmpty(upperFolder))
                {
                    // 최상위 폴더는 무시한다.
                    upperFolder = entry.FullName;
                    continue;
                }

                string targetPath = Path.Combine(unZipPath, entry.FullName.Replace(upperFolder, string.Empty));
                string fileName = Path.GetFileName(targetPath);

                // Entries whose resolved path would leave unZipRoot are skipped but still counted,
                // so progress still reaches 0.1.
                if(!IsInsideFolder(unZipRoot, targetPath))
                {
                    // 언집 경로 밖을 가리키는 항목은 건너뛴다.
                    entryCount++;
                    patchProgress[index] = (entryCount / totalLength) * 0.1F;
                    continue;
                }

                // An empty file name means the entry path ends in a separator, which marks a
                // folder.
                if(fileName.Length > 0)
                {
                    // 파일.
                    using (Stream output = File.Open(targetPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    using (Stream input = entry.Open())
                    {
                        // 압축파일에서 복사.
                        input.CopyTo(output);
                    }
                }
                else
                {
                    // 폴더.
                    Directory.CreateDirectory(targetPath);
                }
                
                // 압축 해제 수치화.
                entryCount++;
                patchProgress[index] = (entryCount / totalLength) * 0.1F;
            }
        }

        // The zip is deleted only after all entries are written, and the bundle is then recorded
        // through versionBundle.
        File.Delete(zipPath);
        versionBundle.UpdateClient(patchBundles[index].bundleName);
    }


    private IEnumerator ShowPopup(string comment)
    {
        // 팝업창 보여주기.
        errorSe.Play();

        bool isConfirm = false;
        Popup.Instance.Show(comment, () =>
        {
            isConfirm = true;
        });
        // Holds the calling coroutine until the popup is confirmed.
        while(!isConfirm)
        {
            yield return null;
        }
    }

    private string ToSize(ulong value, float ratio)
    {
        // Converts bytes to MB scaled by ratio, switching to GB at 1024 MB or more. For example,
        // 1,610,612,736 bytes at ratio 1 is 1536 MB, shown as 1.50GB, and at ratio 0.5 it is
        // 768.0MB.
        float MB = value / BYTE_TO_MB * ratio;
        
        // MB 단위.
        if (MB < 1024)
        {
            return $"{MB:0.0}MB";
        }
        return $"{MB / 1024:0.00}GB";
    }
    private string GetFolderRoot(string folder)
    {
        // Combining with "." and resolving gives an absolute path. The trailing separator stops a
        // sibling such as Songs2 from matching the prefix Songs.
        string root = Path.GetFullPath(Path.Combine(folder ?? string.Empty, "."));
        if(!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        return root;
    }
    private bool IsInsideFolder(string root, string path)
    {
        string fullPath = Path.GetFullPath(path);
        // The root itself, written without a trailing separator, also counts as inside, and the
        // comparison ignores case.
        if(!fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()) && string.Equals(fullPath + Path.DirectorySeparatorChar, root, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }
    private string ConvertZipPath(string bundleName)
    {
        return string.Format(ZIP_PATH_FORMAT, bundleName);
    }
}
