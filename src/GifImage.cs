using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Create the animation of the Gif. It is attached to the RawImage component.
/// </summary>
public class GifImage : RawImage {

    /// <summary>
    /// The gif state.
    /// </summary>
    public enum State {
        /// <summary>Not Loading or has not loaded.</summary>
        None,
        /// <summary>Loading.</summary>
        Loading,
        /// <summary>Load complete. Play or Stop.</summary>
        Ready,
        /// <summary>Playing.</summary>
        Playing,
        /// <summary>Pause. Resume or Stop.</summary>
        Pause
    }

    /// <summary>
    /// Gets the now state.
    /// <para>You can not change it. (Can only be set inside this class.)</para>
    /// </summary>
    /// <value>The now state.</value>
    public State nowState
    {
        get; private set;
    }

    /// <summary>
    /// Filter Mode for textures.
    /// </summary>
    public FilterMode m_filterMode = FilterMode.Point;

    /// <summary>
    /// Wrap Mode for textures.
    /// </summary>
    public TextureWrapMode m_wrapMode = TextureWrapMode.Clamp;

    /// <summary>If true, rotate when loading. (Reset rotation is after a load is complete.)</summary>
    public bool m_rotateOnLoading = false;

    /// <summary>If true, output debug log when needed.</summary>
    public bool m_outputDebugLog = false;

    /// <summary>
    /// Gets the loop count.
    /// <para>0: infinite loop</para>
    /// </summary>
    /// <value>The loop count.</value>
    public int loopCount
    {
        get; private set;
    }

    /// <summary>
    /// Gets the width.
    /// </summary>
    /// <value>The width.</value>
    public int width
    {
        get; private set;
    }

    /// <summary>
    /// Gets the height.
    /// </summary>
    /// <value>The height.</value>
    public int height
    {
        get; private set;
    }

    /// <summary>
    /// Gif texture list.
    /// Set the value after getting the texture with UniGif.GetTextureListCoroutine.
    /// </summary>
    private List<UniGif.GifTexture> m_gifTextureList;

    /// <summary>
    /// This is the time to switch the animation.
    /// </summary>
    private float m_delayTime;

    /// <summary>
    /// The index of GIF Animation.
    /// </summary>
    private int m_gifTextureIndex;

    /// <summary>
    /// It checks whether the loop count exceeds the number of loops.
    /// </summary>
    private int m_nowLoopCount;

    void OnDestroy()
    {
        base.OnDestroy();
        Clear();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        switch(nowState) {
        case State.None:
            break;
        case State.Loading:
            // It is animation as loading
            if(m_rotateOnLoading) transform.Rotate(0f, 0f, 30*Time.deltaTime, Space.World);
            break;
        case State.Ready:
            break;
        case State.Playing:
            // It is animation when playing
            if(m_gifTextureList == null || m_gifTextureList.Count <= 0) return;
            if(m_delayTime > Time.time) return;
            m_gifTextureIndex++;
            if(m_gifTextureIndex >= m_gifTextureList.Count) {
                m_gifTextureIndex = 0;
                if(loopCount > 0) {
                    m_nowLoopCount++;
                    if(m_nowLoopCount >= loopCount) {
                        // State change waiting for loop end
                        Stop();
                        return;
                    }
                }
            }
            // RawImage is animated by changing Texture
            texture = m_gifTextureList[m_gifTextureIndex].m_texture2d;
            m_delayTime = Time.time + m_gifTextureList[m_gifTextureIndex].m_delaySec;
            break;
        case State.Pause:
            break;
        }
    }

    /// <summary>
    /// Gets the GIF texture from bytes. (Coroutine Start)
    /// When "autoPlay" is false, should call "Play" method later.
    /// </summary>
    /// <param name="bytes">Gif binary data.</param>
    /// <param name="autoPlay">When true, call "Play" method automatically when the acquisition is completed. (Default is true)</param>
    public void SetGifFromBytes( byte[] bytes, bool autoPlay = true )
    {
        StartCoroutine(SetGifFromBytesCoroutine(bytes, autoPlay));
    }

    public IEnumerator SetGifFromBytesCoroutine(byte[] bytes, bool autoPlay = true)
    {
        if(bytes == null) { Debug.LogError("bytes is null."); yield break; }
        if(nowState == State.Loading) { Debug.LogWarning("Already loading."); yield break; }
        Clear();
        nowState = State.Loading;

        yield return StartCoroutine(UniGif.GetTextureListCoroutine(bytes, (gifTexList, loopCount, width, height) => {
            if(gifTexList != null) {
                m_gifTextureList = gifTexList;
                this.loopCount = loopCount;
                this.width = width;
                this.height = height;
                nowState = State.Ready;
                if(m_rotateOnLoading) transform.localEulerAngles = Vector3.zero;
                if(autoPlay) Play();
            } else {
                Debug.LogError("Gif texture get error.");
                nowState = State.None;
            }
        }, m_filterMode, m_wrapMode, m_outputDebugLog));
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        //Set the texture
        texture = null;
        //releasing resources
        if(m_gifTextureList != null) {
            for(int i = 0; i < m_gifTextureList.Count; i++) {
                if(m_gifTextureList[i] != null) {
                    if(m_gifTextureList[i].m_texture2d != null) {
                        Object.Destroy(m_gifTextureList[i].m_texture2d);
                        m_gifTextureList[i].m_texture2d = null;
                    }
                    m_gifTextureList[i] = null;
                }
            }
            m_gifTextureList.Clear();
            m_gifTextureList = null;
        }
        nowState = State.None;
    }

    // For animation control from the outside (start)
    /// <summary>
    /// Play GIF animation.
    /// </summary>
    public void Play()
    {
        if(nowState != State.Ready) { Debug.LogWarning("State is not READY."); return; }
        if(m_gifTextureList == null || m_gifTextureList.Count <= 0) {
            Debug.LogError("Raw Image or GIF Texture is nothing.");
            return;
        }

        nowState = State.Playing;
        texture = m_gifTextureList[0].m_texture2d;
        m_delayTime = Time.time + m_gifTextureList[0].m_delaySec;
        m_gifTextureIndex = 0;
        m_nowLoopCount = 0;
    }

    /// <summary>
    /// Stop this instance.
    /// </summary>
    public void Stop()
    {
        if(nowState != State.Playing && nowState != State.Pause) {
            Debug.LogWarning("State is not Playing and Pause.");
            return;
        }

        nowState = State.Ready;
    }

    /// <summary>
    /// Pause this instance.
    /// </summary>
    public void Pause()
    {
        if(nowState != State.Playing) { Debug.LogWarning("State is not Playing."); return; }

        nowState = State.Pause;
    }

    /// <summary>
    /// Resume this instance.
    /// </summary>
    public void Resume()
    {
        if(nowState != State.Pause) { Debug.LogWarning("State is not Pause."); return; }

        nowState = State.Playing;
    }
    // For animation control from the outside (end)
}
