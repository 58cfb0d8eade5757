/*
 * Judges key presses against note times for each lane and keeps the score.
 * Generator.SetupGenerator calls Setup to build the timing windows for the game mode. SetupNote
 * must then run to fill each JudgeLine's queue, create a fresh Record and work out when judging
 * ends. Each frame, Update reads input, fails notes whose window has passed and, at the end time,
 * writes the Record into ResultData and raises onEndJudge. Single notes finish on the press; long
 * notes hand off to a coroutine that pays out hold ticks and judges the release.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class Judgement : Singleton<Judgement>
{
    // 노트 판정 결과
    public enum JUDGE
    {
        /// <summary>
        /// Perfect to Miss are 0 to 4 and index JUDGE_PER_RATE, judgeRates, JUDGE_PER_SCORE and
        /// JudgeUI's tables. Count (5) sizes them, and None (-1) means the time fell outside every
        /// window.
        /// </summary>
        None = -1,
        Perfect, Great, Good, Bad, Miss, Count
    }

    // 성과표 클래스
    public class Record
    {
        /// <summary>
        /// Score for a play where every note is recorded Perfect.
        /// </summary>
        private static readonly double MAX_SCORE = 350000.0; // max score
        /// <summary>
        /// Accuracy points per recorded judgement. Perfect's 10 is the per-note maximum for Rate,
        /// and a tenth of each value scales the note's share of the score.
        /// </summary>
        private static readonly int[] JUDGE_PER_RATE = new int[] { 10, 7, 4, 1, 0 };
        // score rate

        private static readonly float[] GRADE_VALUE = new float[]
        {
            75, 86, 91, 97, 100, 200
        };

        /// <summary>
        /// Each note's score share is MAX_SCORE / MAX_NOTE times a tenth of its rate. With 100
        /// notes: Perfect 3500, Great 2450, Good 1400, Bad 350, Miss 0.
        /// </summary>
        private readonly double[] JUDGE_PER_SCORE;
        /// <summary>
        /// MAX_NOTE is one recorded judgement per note. MAX_COMBO counts every combo step,
        /// long-note ticks included.
        /// </summary>
        private readonly int MAX_NOTE;
        private readonly int MAX_COMBO;

        /// <summary>
        /// Incremented on every AddJudge call, so long-note ticks add to the Perfect count.
        /// </summary>
        private Dictionary<JUDGE, int> judgeCount;
        private int hitNoteCount, highCombo;

        // score calc var
        private int ratePoint;
        private double scorePoint;

        /// <summary>
        /// A judgement at or beyond this resets the combo.
        /// </summary>
        private JUDGE cutJudge;

        public int Combo { get; private set; }
        public float Rate { get; private set; }
        public int Score { get; private set; }

        public Record(JUDGE cutJudge, int maxNote, int maxCombo)
        {
            judgeCount = new Dictionary<JUDGE, int>();
            for (JUDGE judge = JUDGE.Perfect; judge < JUDGE.Count; judge++)
                judgeCount[judge] = 0;

            MAX_NOTE = maxNote;
            MAX_COMBO = maxCombo;

            hitNoteCount = 0;
            highCombo = 0;

            ratePoint = 0;
            scorePoint = 0.0;

            Combo = 0;
            Rate = 0.0f;
            Score = 0;

            // With no notes every share is 0, avoiding a division by zero.
            double jpsStd = MAX_NOTE <= 0 ? 0.0 : MAX_SCORE / MAX_NOTE;
            JUDGE_PER_SCORE = new double[(int)JUDGE.Count];
            for (int i = 0; i < JUDGE_PER_SCORE.Length; i++)
            {
                JUDGE_PER_SCORE[i] = jpsStd * (JUDGE_PER_RATE[i] * 0.1f);
            }
            this.cutJudge = cutJudge;
        }

        // 판정 기록하는 함수
        public void AddJudge(JUDGE judge, JUDGE recordJudge)
        {
            judgeCount[judge]++;
            // In PLUS mode cutJudge is Bad, so Bad also breaks the combo.
            if (judge >= cutJudge)
                Combo = 0;
            else
                Combo++;

            if (highCombo < Combo)
                highCombo = Combo;

            // add score only when a record judge is given
            if (recordJudge != JUDGE.None)
            {
                // Rate is a percentage with two decimals. After Perfect, Great and Good, ratePoint
                // is 21 of 30, which rounds to 7000 and becomes 70.00.
                hitNoteCount++;
                ratePoint += JUDGE_PER_RATE[(int)recordJudge];
                float maxRate = hitNoteCount * JUDGE_PER_RATE[0];
                Rate = Mathf.RoundToInt((ratePoint / maxRate) * 10000f) * 0.01f;

                scorePoint += JUDGE_PER_SCORE[(int)recordJudge];
                // Because ticks count toward Perfect, this reaches MAX_COMBO only when every combo
                // step was Perfect. The score is then set to exactly MAX_SCORE, so rounding in the
                // per-note shares cannot leave it short.
                if (judgeCount[JUDGE.Perfect] >= MAX_COMBO)
                    scorePoint = MAX_SCORE;

                Score = Mathf.RoundToInt((float)scorePoint);
            }
        }

        // 결과를 결과 데이터 구조체에 저장하는 함수
        public void SetupResult(ResultData result)
        {
            result.maxCombo = MAX_COMBO;
            result.noteScore.highCombo = highCombo;
            // Sums Perfect through Bad, including long-note ticks.
            result.noteScore.hitCount = judgeCount.Where(d => d.Key < JUDGE.Miss).Select(d => d.Value).Sum();
            result.noteScore.perfect = judgeCount[JUDGE.Perfect];
            result.noteScore.miss = judgeCount[JUDGE.Miss];
            result.noteScore.great = judgeCount[JUDGE.Great];
            result.noteScore.good = judgeCount[JUDGE.Good];
            result.noteScore.bad = judgeCount[JUDGE.Bad];
            // Full combo means the best streak covered every combo step.
            result.isFullCombo = MAX_COMBO <= highCombo;
            result.rate = Rate;
            result.score = Score;
            // The rank is the index of the first bound above the rate: 90 gives 2, and 100 passes
            // every bound up to 200 and gives 5.
            for (int i = 0; i < GRADE_VALUE.Length; i++)
            {
                if (result.rate < GRADE_VALUE[i])
                {
                    result.rank = (RANK)i;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Source of the game mode, plus mode and rate-display settings.
    /// </summary>
    [SerializeField] private ClosetBundle closetBundle;
    [SerializeField] private ResultData result;

    // 판정 라인 배열
    [SerializeField] private JudgeLine[] judgeLines;
    [SerializeField] private DirectWav hitSource;

    [Header("Event")]
    [SerializeField] private UnityEvent<JUDGE, int> onHitNote;
    [SerializeField] private UnityEvent onMissNote;
    [SerializeField] protected UnityEvent onEndJudge;

    protected Music music;

    // 오토 플레이 플래그
    [SerializeField] private bool isAutoPlay;
    // 플러스 모드 플래그
    [SerializeField] private bool isPlusMode;

    /// <summary>
    /// When set, HitNote also sends the rate to the combo UI.
    /// </summary>
    private bool isShowRate;

    // 판정 타입을 저장하는 배열
    private JUDGE[] judgeTypes;
    // 성과표
    private Record record;

    // 콤보 UI
    protected ComboUI comboUI;
    // 판정 UI
    protected JudgeUI judgeUI;

    // 노트 세팅 여부를 나타내는 플래그
    protected bool isSetupNote;
    // 남아있는 노트 카운트
    protected int remainingNote;

    // 모든 노트의 판정이 끝나는 시점(밀리초)
    private double lastNoteMilliSec;

    #region Hit Condition
    // 최근 노트를 누른 시간
    private double lastInputMilliSec;
    /// <summary>
    /// Together with lastInputMilliSec, this throttles the hit sound in UserInput.
    /// </summary>
    private int lastHitNoteIndex;
    #endregion

    // 프레임 계산 단위(60FPS 한 프레임)
    protected const double ONE_FRAME_MILLISEC = 16.67;
    // 노트 하나의 판정 밀리초
    private double JUDGE_FRAME_MILLISEC;
    // 노트 판정 범위(밀리초)
    private Dictionary<JUDGE, double> judgeMillSec;
    // 성과를 비판정으로 처리하는 기준 판정
    protected JUDGE cutJudge;
    // 롱 노트의 간격
    private double longNoteOffsetTime;

    // 각 판정 사이의 간격 표준 프레임
    private readonly double[] judgeRates = new double[] { 1.0, 1.3, 2.0, 2.3, 2.5 };

    // 판정의 관대함 조절 변수
    private float addingRatio;

    // 누비보이카드
    private CARD noobProCard = CARD.None;
    /// <summary>
    /// Chance in percent that a combo-breaking judgement becomes Perfect; 0 disables it.
    /// </summary>
    private int noobProPersent;

    protected void Start()
    {
        music = Music.Instance;

        comboUI = Singleton<ComboUI>.Instance;
        judgeUI = Singleton<JudgeUI>.Instance;

        // 판정 타입 초기화
        judgeTypes = new JUDGE[(int)JUDGE.Count];
        // Holds each JUDGE from Perfect to Miss at its own index.
        for (int i = 0; i < judgeTypes.Length; i++)
            judgeTypes[i] = (JUDGE)i;

        if (closetBundle.closet != null)
        {
            isShowRate = closetBundle.closet.isShowRate;
        }
    }

    // 게임 모드에 맞게 판정 범위를 설정하는 함수
    public void Setup()
    {
        // 플러스 모드 반영
        isPlusMode = closetBundle.closet.isPlusMode;

        // The base window is 4 frames of 16.67 ms. PLUS narrows it to 2.5 frames and lets Bad
        // break the combo, while MINUS widens it to 5.5 frames.
        GAMEMODE mode = closetBundle.closet.gameMode;
        switch (mode)
        {
            case GAMEMODE.OFF:
            case GAMEMODE.AUTO:
                JUDGE_FRAME_MILLISEC = 66.68;
                cutJudge = JUDGE.Miss;
                break;
            case GAMEMODE.PLUS:
                JUDGE_FRAME_MILLISEC = 41.675;
                cutJudge = JUDGE.Bad;
                break;
            case GAMEMODE.MINUS:
                JUDGE_FRAME_MILLISEC = 91.685;
                cutJudge = JUDGE.Miss;
                break;
        }

        judgeMillSec = new Dictionary<JUDGE, double>();
        for (JUDGE judge = JUDGE.Perfect; judge < JUDGE.Count; judge++)
        {
            // Each entry is the half-width around the note time. In OFF mode the windows are
            // Perfect ±66.68, Great ±86.68, Good ±133.36, Bad ±153.36 and Miss ±166.7 ms.
            judgeMillSec[judge] = JUDGE_FRAME_MILLISEC * judgeRates[(int)judge];
        }
        // Spacing between hold ticks in IELongNote: four times Music.notePerMilliSec.
        longNoteOffsetTime = Music.Instance.notePerMilliSec * 4.0;
    }

    public void UpdateJudgeMillSecRate(float ratio)
    {
        // Cumulative: a ratio of 10 adds 0.1 to every multiplier, so the OFF Perfect window
        // becomes about ±73.35 ms. Setup rebuilds the table without this total, but the next call
        // here applies the whole running total again.
        addingRatio += ratio;
        for (JUDGE judge = JUDGE.Perfect; judge < JUDGE.Count; judge++)
        {
            judgeMillSec[judge] = JUDGE_FRAME_MILLISEC * (judgeRates[(int)judge] + (addingRatio * 0.01f));
        }
    }

    /// <summary>
    /// 노트 판정을 하기 전에 이 함수의 호출이 필수적입니다!!!
    /// </summary>
    /// <param name="notes"> 현재 판정할 노트 리스트</param>
    public void SetupNote(List<Note> notes)
    {
        // 판정 범위 내 노트만 들어오게 필터링
        List<Note> filtered = new List<Note>();
        // Playback time comes from the sample position as a fraction of the track length.
        double currentMilliSec =
            ((double)music.currentSample / (double)music.maxSample) * (music.maxTime * 1000.0);
        foreach (Note note in notes)
        {
            // Keeps notes whose head has not yet passed the Miss window and starts no later than
            // music.endMilliSec.
            if ((currentMilliSec - note.data.headMilliSec > judgeMillSec[JUDGE.Miss]) == false &&
                note.data.headMilliSec <= music.endMilliSec)
            {
                filtered.Add(note);
            }
        }
        // Only the local reference changes; the caller's list keeps its notes.
        notes = filtered;

        // 각 인덱스 판정 라인의 노트 리스트 초기화
        foreach (JudgeLine judgeLine in judgeLines)
        {
            judgeLine.noteList.Clear();
        }

        // 외부에서 들어온 노트 리스트를 바탕으로 판정 라인의 리스트 셋업
        foreach (Note note in notes)
        {
            // Each note's index must be a valid lane. Each queue keeps the order of the list
            // passed in, and judging always looks at the front.
            judgeLines[note.data.index].noteList.Enqueue(note);
        }

        // 최대 달성 가능한 콤보
        int maxCombo = 0;
        for (int i = 0; i < notes.Count; i++)
            maxCombo += notes[i].comboCount;

        // 성과표 객체 생성
        record = new Record(cutJudge, notes.Count, maxCombo);

        // 마지막 노트 판정이 끝나는 시점을 계산
        double musicEndMilliSec = music.maxTime * 1000.0;
        // Starting at -2000 means an empty list ends judging at -2000 ms plus the Miss window, so
        // it ends at once.
        double lastMilliSec = -2000.0;
        for (int i = 0; i < notes.Count; i++)
        {
            if (lastMilliSec < notes[i].data.tailMilliSec)
                lastMilliSec = notes[i].data.tailMilliSec;
        }
        // Notes that run past the track end are capped at the track end; otherwise one Miss window
        // of slack follows the last tail.
        if (lastMilliSec > musicEndMilliSec)
        {
            lastNoteMilliSec = musicEndMilliSec;
        }
        else
        {
            lastNoteMilliSec = lastMilliSec + judgeMillSec[JUDGE.Miss];
        }

        // 해당 처리가 끝난 이후 각종 체크를 하라는 플래그
        isSetupNote = true;
        // 체크할 남은 노트의 숫자를 초기화
        remainingNote = notes.Count;

        // Resets the sound throttle so the first hit is not held back by a time gap.
        lastInputMilliSec = -9999.0;
        lastHitNoteIndex = -1;
    }

    // Auto Play 스위치 토글 함수
    public void SwitchAutoPlay(bool isAutoPlay)
    {
        this.isAutoPlay = isAutoPlay;
    }

    public void SwitchPlusMode(bool isPlusMode)
    {
        this.isPlusMode = isPlusMode;
        // Also writes the closet's game mode, but the timing windows only change when Setup runs
        // again.
        closetBundle.closet.gameMode = isPlusMode ? GAMEMODE.PLUS : GAMEMODE.OFF;
    }

    public double GetPerfectJudgeMilliSec()
    {
        try
        {
            // Before Setup builds the table, the lookup throws and 0 is returned.
            return judgeMillSec[JUDGE.Perfect];
        }
        catch(System.Exception)
        {
            return 0.0;
        }
    }

    protected void Update()
    {
        // Nothing is judged while music is unset or a window is open. Input runs before MissCheck,
        // so a press in a window's last frame counts before the note is failed.
        if (music.isSetMusic == false || Windows.isShowing)
            return;

        UserInput();
        MissCheck();
        EndJudgeCheck();
    }

    // hit note
    protected virtual void HitNote(JUDGE judge, JUDGE recordJudge)
    {
        record.AddJudge(judge, recordJudge);
        // The event chosen follows the same cutJudge rule that resets the combo in Record.
        if (judge >= cutJudge)
        {
            onMissNote?.Invoke();
        }
        else
        {
            onHitNote?.Invoke(judge, record.Combo);
        }

        comboUI.OnCombo(record.Combo);
        comboUI.OnScore(record.Score);
        if (isShowRate)
            comboUI.OnRate(record.Rate);

        // 판정 UI 연출
        judgeUI.OnJudge(judge);
    }

    // judge
    protected virtual JUDGE TryJudge(double noteTime, double ratio = 1.0)
    {
        // Windows are tried from narrowest to widest, and the first one containing the current
        // time wins. With noteTime 1000, current 1070 and OFF mode, 1070 is past Perfect's 1066.68
        // but within Great, so the result is Great. ratio scales every window.
        double currentMilliSec = music.currentMilliSec;
        JUDGE result = JUDGE.None;

        for (JUDGE judge = JUDGE.Perfect; judge < JUDGE.Count; judge++)
        {
            double minMilliSec = noteTime - judgeMillSec[judge] * ratio;
            double maxMilliSec = noteTime + judgeMillSec[judge] * ratio;
            if (minMilliSec <= currentMilliSec && currentMilliSec <= maxMilliSec)
            {
                result = judge;
                break;
            }
        }

        // 기준 판정 이하일 때 누비보이카드가 확률적으로 발동
        if (result >= cutJudge && noobProPersent > 0 && Random.value * 100f < noobProPersent)
        {
            result = JUDGE.Perfect;
            NoteGenerator.Instance.ActiveCard(noobProCard);
        }

        // 오토 체크 표시가 되어 있을 경우 무조건 Perfect
        if (isAutoPlay)
            result = JUDGE.Perfect;

        return result;
    }

    IEnumerator IELongNote(Note longNote, JudgeLine line, JUDGE hitJudge, KeyCode key)
    {
        // The head press already counted one combo step, so comboCount 4 leaves 3 ticks.
        int hitCount = longNote.comboCount - 1;
        double headMilliSec = longNote.data.headMilliSec;
        double tailMilliSec = longNote.data.tailMilliSec;
        double nextHitTime = headMilliSec + longNoteOffsetTime;
        // A hold that is never released fails once the time passes the tail by two Miss windows.
        double lastMilliSec = tailMilliSec + judgeMillSec[JUDGE.Miss] * 2.0;
        // In plus mode the last tick is held back so that it can only come from the release
        // judgement.
        int lastPressHitCount = isPlusMode ? 1 : 0;

        while (hitCount > 0)
        {
            if (Generator.isPauseGame == false)
            {
                double currentMilliSec = music.currentMilliSec;
                if (hitCount > lastPressHitCount)
                {
                    // A tick pays out each offset step after the head, or every frame once the
                    // tail has passed, until only the held-back ticks remain.
                    if (currentMilliSec >= tailMilliSec || currentMilliSec >= nextHitTime)
                    {
                        hitCount--;
                        nextHitTime += longNoteOffsetTime;

                        // Only the final tick records the head's judgement, so a long note adds
                        // one recorded judgement like a single note.
                        HitNote(JUDGE.Perfect, hitCount <= 0 ? hitJudge : JUDGE.None);
                        line.HitEffect();
                    }
                }

                bool isUp = false;
                // Autoplay releases at the tail; a player releases by letting go of the key.
                if (isAutoPlay == true && tailMilliSec <= currentMilliSec)
                {
                    isUp = true;
                }
                else if (isAutoPlay == false)
                {
                    isUp = Input.GetKey(key) == false;
                }

                if (isUp)
                {
                    // The release is judged against the tail, with windows 1.6 times wider in plus
                    // mode. A release outside them breaks the note with a Miss.
                    if (TryJudge(tailMilliSec, isPlusMode ? 1.6f : 1.0f) == JUDGE.None)
                    {
                        HitNote(JUDGE.Miss, JUDGE.Miss);
                        longNote.OneAwayLongNote();
                        break;
                    }
                    else
                    {
                        // A release in time pays out every remaining tick as Perfect, and the last
                        // one records the head's judgement.
                        for (int i = 0; i < hitCount; i++)
                        {
                            HitNote(JUDGE.Perfect, i == hitCount - 1 ? hitJudge : JUDGE.None);
                        }
                        line.HitEffect();
                        longNote.HitEnd();
                        break;
                    }
                }

                if (currentMilliSec > lastMilliSec)
                {
                    HitNote(JUDGE.Miss, JUDGE.Miss);
                    break;
                }
            }

            yield return null;
        }

        // Every exit path, including running out of ticks, counts the note as finished.
        RemoveRemaining(longNote);
    }

    protected void UserInput()
    {
        double currentMilliSec = music.currentMilliSec;

        for (int i = 0; i < judgeLines.Length; i++)
        {
            JudgeLine judgeLine = judgeLines[i];
            KeyCode key = judgeLine.mainKey;

            // The lane only shows pressed for a real key hold, never during autoplay.
            judgeLine.Press(isAutoPlay == false && Input.GetKey(key));
            if (judgeLine.noteList.Count > 0)
            {
                bool isDown = false;
                double noteTime = judgeLine.noteList.Peek().data.headMilliSec;
                // Autoplay presses once the front note's head time is reached.
                if (isAutoPlay == true && noteTime <= currentMilliSec)
                {
                    isDown = true;
                }
                else if (isAutoPlay == false)
                {
                    isDown = Input.GetKeyDown(key);
                }

                if (isDown)
                {
                    Note peekNote = judgeLine.noteList.Peek();
                    JUDGE judge = TryJudge(noteTime);
                    // A press outside every window is ignored; the note stays queued until it is
                    // hit or MissCheck fails it.
                    if (judge != JUDGE.None)
                    {
                        bool isSingle = peekNote.data.type == NOTE.Single;
                        Note note = judgeLine.noteList.Dequeue();
                        // A combo-breaking judgement still consumes the note, as a failure.
                        if (judge >= cutJudge)
                        {
                            HitNote(judge, judge);
                            note.HitFail();
                            RemoveRemaining(note);
                        }
                        else
                        {
                            bool isSameIndex = lastHitNoteIndex == note.noteIndex;
                            float time = Mathf.Abs((float)(currentMilliSec - lastInputMilliSec));
                            // The hit sound plays only when this note's noteIndex is not below the
                            // last one. It also needs at least 70 ms since the last input for the
                            // same index, or 30 ms for a different index.
                            if (note.noteIndex >= lastHitNoteIndex)
                            {
                                if ((isSameIndex && time >= 70.0f) || (isSameIndex == false && time >= 30.0f))
                                {
                                    hitSource.Play();
                                }
                                lastHitNoteIndex = note.noteIndex;
                            }
                            lastInputMilliSec = currentMilliSec;

                            // Long notes record None here; their recorded judgement comes at the
                            // end of IELongNote.
                            HitNote(judge, isSingle ? judge : JUDGE.None);
                            note.HitSuccess();
                            judgeLine.HitEffect();
                            if (isSingle)
                            {
                                RemoveRemaining(note);
                            }
                            else
                            {
                                StartCoroutine(IELongNote(note, judgeLine, judge, key));
                            }
                        }
                    }
                }
            }
        }
    }

    // miss check
    protected void MissCheck()
    {
        foreach (JudgeLine judgeLine in judgeLines)
        {
            if (judgeLine.noteList.Count > 0)
            {
                Note note = judgeLine.noteList.Peek();
                double noteMilliSec = note.data.headMilliSec;
                // At most one note per lane fails each frame, once the time is past its head by
                // more than the Miss window.
                if ((music.currentMilliSec - noteMilliSec) > judgeMillSec[JUDGE.Miss])
                {
                    note = judgeLine.noteList.Dequeue();
                    note.HitFail();
                    HitNote(JUDGE.Miss, JUDGE.Miss);
                    RemoveRemaining(note);
                }
            }
        }
    }

    // 모든 노트의 판정이 끝나면 결과를 저장하고 종료 이벤트를 실행함
    protected void EndJudgeCheck()
    {
        // 처리 불가능한 경우만 걸러냄
        if (isSetupNote == false)
            return;

        // 마지막 노트 처리가 끝나는 시점이 되면 채점 활성화
        if (lastNoteMilliSec <= music.currentMilliSec)
        {
            // 더 이상 이 함수를 실행시키지 않도록 플래그 처리
            isSetupNote = false;

            // 채점한 결과를 구조체에 저장
            record.SetupResult(result);

            // 이후 동작 수행
            onEndJudge?.Invoke();
        }
    }

    private void RemoveRemaining(Note note)
    {
        // When the last note finishes, the end time is pulled back to that note's head or tail.
        // EndJudgeCheck then fires without waiting out the Miss-window slack.
        remainingNote--;
        if (remainingNote <= 0)
        {
            if (note.type == NOTE.Long)
            {
                lastNoteMilliSec = note.data.tailMilliSec;
            }
            else if (note.type == NOTE.Single)
            {
                lastNoteMilliSec = note.data.headMilliSec;
            }
        }
    }

    public float IndexToLocalX(int index)
    {
        // Gives the lane's local x so other code can place things over a lane.
        return judgeLines[index].transform.localPosition.x;
    }

    /// <summary>
    /// 누비보이카드 정보를 여기에 추가합니다.
    /// </summary>
    public void AddNoobProCard(CARD noobProCard, int noobProPersent)
    {
        // Replaces any card added before; the percent is read in TryJudge.
        this.noobProCard = noobProCard;
        this.noobProPersent = noobProPersent;
    }
}
