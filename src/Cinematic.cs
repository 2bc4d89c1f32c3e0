/*
 * Plays an intro cutscene as a run of fading UI frames while the game is paused under its own
 * pause ident. Start hides every frame and starts ShowFrames. ShowFrames keeps each frame on
 * screen for its m_frameTimes entry, measured in real time because the game is paused. It then
 * fades the whole object out, unpauses and raises OnComplete. SkipFrame is the input hook: a first
 * tap only flashes the skip hint, and a second tap while the hint is still visible ends the
 * cutscene at once.
 */
using UnityEngine;
using System.Collections;
using System;

public class Cinematic : MonoBehaviour
{
    public static event Action OnComplete;
    private const string PAUSE_IDENT = "Cinematic_Pause";

    public UIWidget[] m_frames;
    /// <summary>
    /// Display time in seconds for each frame, indexed like m_frames; it needs at least as many
    /// entries as m_frames.
    /// </summary>
    public float[] m_frameTimes;
    public UIWidget m_skipLabel;
    
    /// <summary>
    /// Index of the frame on screen; reaching m_frames.Length ends the loop in ShowFrames.
    /// </summary>
    private int m_curFrame;
    private float m_nextFrameTime;
    private bool clicked;

    private void Start()
    {
        AudioController.playMusic("Cinematic_Wedding");
        foreach(UIWidget widget in m_frames)
        {
            widget.alpha = 0;
            widget.gameObject.SetActive(false);
        }

        StartCoroutine(ShowFrames());
        Pause.PauseGame(PAUSE_IDENT);
        m_skipLabel.alpha = 0;
    }

    private IEnumerator ShowFrames()
    {
        ShowFrame(m_curFrame);
        m_nextFrameTime = Time.realtimeSinceStartup + m_frameTimes[m_curFrame];

        while (m_curFrame < m_frames.Length)
        {
            while (Time.realtimeSinceStartup < m_nextFrameTime)
            {
                if (m_curFrame >= m_frames.Length) break;
                yield return null;
            }

            NextFrame();
        }

        // All frames are done: the whole cutscene fades over 0.25 s, and the coroutine waits the
        // same real time before deactivating it.
        TweenAlpha tween = TweenAlpha.Begin(gameObject, 0.25f, 0);
        tween.delay = 0.00f;
        tween.ignoreTimeScale = true;
        yield return StartCoroutine(Utils.WaitForRealSeconds(0.25f));

        gameObject.SetActive(false);
        Pause.UnPauseGame(PAUSE_IDENT);
        OnComplete();
        // Handlers are static and outlive this object, so they are cleared to keep a later
        // cutscene from calling them again.
        OnComplete = null;
    }

    public void SkipFrame()
    {
        // The hint counts as hidden while its alpha is under 0.05. It shows at full alpha, holds
        // for 1.5 s, then fades over 0.5 s, so a second tap within about two seconds skips.
        if (m_skipLabel.alpha < 0.05f)
        {
            m_skipLabel.gameObject.SetActive(true);
            m_skipLabel.alpha = 1.0f;
            TweenAlpha tween = TweenAlpha.Begin(m_skipLabel.gameObject, 0.5f, 0);
            tween.method = UITweener.Method.EaseIn;
            tween.ignoreTimeScale = true;
            tween.delay = 1.5f;
        }
        else
        {
            // Stopping ShowFrames keeps it from reaching its own fade, unpause and OnComplete
            // steps after this skip.
            StopAllCoroutines();
            gameObject.SetActive(false);
            Pause.UnPauseGame(PAUSE_IDENT);
            OnComplete();
            OnComplete = null;
        }
    }

    private void NextFrame()
    {
        if (m_curFrame < m_frames.Length)
        {
            // The old frame fades out over 0.25 s while the next one waits 0.25 s before fading
            // in, so the two do not overlap.
            HideFrame(m_curFrame);
            m_curFrame++;

            if (m_curFrame < m_frames.Length)
            {
                ShowFrame(m_curFrame);
                m_nextFrameTime = Time.realtimeSinceStartup + m_frameTimes[m_curFrame];
            }

            // Music changes when the frame index reaches 4 or 5.
            if (m_curFrame == 4)
            {
                AudioController.playMusic("Cinematic_Rage");
            }
            if (m_curFrame == 5)
            {
                AudioController.playMusic("Cinematic_Rage");
            }
        }
    }

    private void ShowFrame(int frameNum)
    {
        UIWidget widget = m_frames[frameNum];
        widget.gameObject.SetActive(true);

        // The first frame appears at full alpha with no fade.
        if (frameNum == 0)
        {
            widget.alpha = 1;
        }
        else
        {
            widget.alpha = 0;
            TweenAlpha tween = TweenAlpha.Begin(widget.gameObject, 0.25f, 1);
            tween.ignoreTimeScale = true;
            tween.delay = 0.25f;
        }
    }

    private void HideFrame(int frameNum)
    {
        UIWidget widget = m_frames[frameNum];
        TweenAlpha tween = TweenAlpha.Begin(widget.gameObject, 0.25f, 0);
        tween.delay = 0.00f;
        tween.ignoreTimeScale = true;
        EventDelegate.Add(tween.onFinished, OnFrameTweenOut);
    }

    /// <summary>
    /// Runs from the fade-out tween's finish event. UITweener.current is the tween that just
    /// finished, so its frame is deactivated. The handler is then removed so a reused tween on the
    /// same object does not fire it again.
    /// </summary>
    private void OnFrameTweenOut()
    {
        UITweener.current.gameObject.SetActive(false);
        EventDelegate.Remove(UITweener.current.onFinished, OnFrameTweenOut);
    }
}
