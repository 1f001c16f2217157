// Stand-in for the UniGif asset (a GIF decoder). There is no GIF to decode offline, and no decoder
// here: GetTextureListCoroutine yields once and then calls back with an empty texture list.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UniGif
{
    public class GifTexture
    {
        public Texture2D m_texture2d;
        public float m_delaySec;

        public GifTexture(Texture2D texture2d, float delaySec) { m_texture2d = texture2d; m_delaySec = delaySec; }
    }

    // Callback arguments: textures, loop count, width, height.
    public static IEnumerator GetTextureListCoroutine(byte[] bytes, Action<List<GifTexture>, int, int, int> callback,
        FilterMode filterMode = FilterMode.Bilinear, TextureWrapMode wrapMode = TextureWrapMode.Clamp, bool debugLog = false)
    {
        yield return null;
        callback?.Invoke(new List<GifTexture>(), 0, 0, 0);
    }
}
