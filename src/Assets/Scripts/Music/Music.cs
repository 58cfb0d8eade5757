/*
 * Holds the timing model of the current song and drives its audio and video together through one
 * shared Music.Instance. SetupMusic must run before playback or any position math, because it
 * derives the bar, beat and 64th-note lengths from bpm and the beat meter and fills the static
 * heights. Notes convert between song time and scroll height with MilliSecToHeight and
 * HeightToMilliSec. The current time subtracts startDelayTime, so it reads negative during the
 * lead-in.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

public class Music : ScriptableObject
{
    public MusicSheet sheet { get; private set; }
    public bool isSetMusic { get; private set; }

    public AudioSource audio;
    public VideoPlayer video;

    private static Music instance = null;

    public int bpm, beatMeter, keyCount;
    public double offsetMillSec, maxTime;
    public double barPerSec, beatPerSec, notePerSec;
    public double barPerMilliSec, beatPerMilliSec, notePerMilliSec;

    public float startDelayTime;

    public static readonly float FIXED_BAR_WIDTH = 500;
    public static readonly float FIXED_BAR_HEIGHT = 1280;
    public static readonly float FIXED_BEAT_HEIGHT = FIXED_BAR_HEIGHT / 4;

    public static readonly double SYNC_MILLISEC = 80d;
    public static readonly int FIXED_SYNC_SAMPLE = 3749;

    public event Action onPlayMusic = null, onPauseMusic = null, onStopMusic = null;

    // =================================================== Method ===================================================

    public void InitMusic(AudioSource audio, VideoPlayer video)
    {
        this.audio = audio;
        this.video = video;
    }

    public void SetupMusic(MusicBundle bundle)
    {
        this.sheet = bundle.sheet;
        if (audio != null)
        {
            this.audio.clip = bundle.audioClip;
        }

        this.bpm = bundle.info.bpm;
        // These enum values are offset: a key value of 0 gives 4 lanes, and a beatMeter value of 1
        // gives 4 beats per bar.
        this.keyCount = (int)sheet.key + 4;
        this.beatMeter = (int)bundle.info.beatMeter + 3;

        this.maxTime = bundle.audioClip.length;

        // Despite the names, these fields hold durations. With bpm 120 and 4 beats, barPerSec = 4
        // / 2 = 2 seconds per bar, barPerMilliSec is 2000, beatPerMilliSec is 500 and
        // notePerMilliSec is 2000 / 64 = 31.25, the length of one 64th of a bar.
        this.barPerSec = beatMeter / (bpm / 60d);
        this.barPerMilliSec = barPerSec * 1000d;
        this.beatPerSec = barPerSec / beatMeter;
        this.beatPerMilliSec = barPerMilliSec / beatMeter;
        this.notePerSec = barPerSec / 64d;
        this.notePerMilliSec = barPerMilliSec / 64d;

        // Must come after bpm and beatMeter are set, because the static heights depend on both.
        CalculateSize();

        if (bundle is PlayMusicBundle)
        {
            PlayMusicBundle playBundle = bundle as PlayMusicBundle;
            this.video.url = playBundle.isPlayHidden ? playBundle.hiddenUrl : playBundle.videoUrl;
            this.video.time = 0;
            this.video.Prepare();
        }

        isSetMusic = true;
    }

    public void ClearMusic()
    {
        if (this.video != null)
            this.video.url = string.Empty;
        if (this.audio != null)
            this.audio.clip = null;

        // Drops every subscriber, so listeners must subscribe again after each clear.
        this.onPlayMusic = null;
        this.onPauseMusic = null;
        this.onStopMusic = null;

        this.sheet = null;
        this.isSetMusic = false;
    }

    /// <summary>
    /// Works as a toggle. If no samples have played it starts from the beginning; a playing clip is
    /// paused; a paused clip resumes, using Play instead of UnPause when its time is back at zero.
    /// </summary>
    public void OnPlayMusic()
    {
        if (audio.timeSamples <= 0)
        {
            video.Play();
            audio.Play();
            isPlayingSelf = true;
            onPlayMusic?.Invoke();
        }
        else
        {
            if (audio.isPlaying)
            {
                OnPauseMusic();
            }

            else
            {
                video.Play();
                if (audio.time <= 0)
                    audio.Play();
                else
                    audio.UnPause();
                isPlayingSelf = true;
                onPlayMusic?.Invoke();
            }
        }
    }

    public void OnPauseMusic()
    {
        video.Pause();
        audio.Pause();
        this.isPlayingSelf = false;
        onPauseMusic?.Invoke();
    }

    public void OnStopMusic()
    {
        this.video.time = 0;
        this.audio.time = 0;
        this.video.Pause();
        this.audio.Stop();
        this.isPlayingSelf = false;
        onStopMusic?.Invoke();
    }

    public void OnChangeMusicSlide(float value)
    {
        if (!isSetMusic)
            return;

        // value is a fraction of the clip length: 0.5 of a 120 s clip puts the audio at 60 s and
        // the video at 60.2 s.
        video.time = (float)(maxTime * value) + 0.2f;
        audio.time = (float)(maxTime * value);
    }

    public void CalculateSize()
    {
        SCREEN_RATIO = Screen.height / 1080f;
        // With bpm 120 and UserSpeed 1, BEAT_HEIGHT = 1280 × 0.5 / 4 = 160, and BAR_HEIGHT is 640
        // for 4 beats. A higher UserSpeed stretches the scroll. Rerun this after speed or bpm
        // changes.
        BEAT_HEIGHT = (float)(FIXED_BAR_HEIGHT * (60d / bpm * User.Instance.UserSpeed) / 4f);
        BAR_HEIGHT = BEAT_HEIGHT * beatMeter;
    }

    public double HeightToMilliSec(float height)
    {
        return (height * beatPerMilliSec) / BEAT_HEIGHT;
    }

    /// <summary>
    /// Inverse of HeightToMilliSec: 1000 ms at 500 ms per beat with BEAT_HEIGHT 160 gives 320.
    /// </summary>
    public float MilliSecToHeight(double milliSec)
    {
        return (float)((milliSec / beatPerMilliSec) * BEAT_HEIGHT);
    }

    // =================================================== Propety ===================================================

    public static Music Instance
    {
        // Created with CreateInstance on first access rather than loaded as an asset, so its
        // fields stay at defaults until InitMusic and SetupMusic run.
        get
        {
            if (instance == null)
                instance = ScriptableObject.CreateInstance<Music>();

            return instance;
        }
    }

    public static float SCREEN_RATIO { get; private set; }
    public static float BAR_HEIGHT { get; private set; }
    public static float BEAT_HEIGHT { get; private set; }

    public bool isPlaying { get { return audio.isPlaying; } }

    public double currentSec { get { return audio.time - startDelayTime; } }

    public double currentMilliSec
    {
        // Example: with audio.time 3, no delay left and User.SyncMilliSec 0, the result is 3000 −
        // 80 = 2920 ms. With startDelayTime still 2 and the audio at 0, it reads −2080.
        get { return (audio.time - startDelayTime) * 1000 - (SYNC_MILLISEC + User.SyncMilliSec); }
    }

    public double endMilliSec { get { return audio.clip.length * 1000; } }
    public int currentSample { get { return audio.timeSamples - (int)(startDelayTime * frequency); } }
    public int frequency { get { return audio.clip.frequency; } }
    public int maxSample { get { return audio.clip.samples; } }
    public bool isPlayingSelf { get; private set; }
}
