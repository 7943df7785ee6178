/*
 * Plays music and sound effects loaded from Resources under Sounds, through two AudioSources added
 * to this persistent object: one looping for music, one for one-shot effects. Volumes come from
 * GameDataController's etcData when each sound starts, and the music's volume is scaled by the
 * rate of the last PlayBGM. The fade coroutine is started by name so that later calls can stop it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// サウンド管理
/// BGMとSEを鳴らす。音量はGameDataControllerのetcDataに従う
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
    //サウンドの格納パス
    string prePath = "Sounds/";
    AudioSource _bgmSource;
    AudioSource _seSource;
    GameDataController _gdc;
    //再生中BGMの音量比率
    float _bgmRate = 1f;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _gdc = GameObject.Find("GameDataController").gameObject.GetComponent<GameDataController>();
        _bgmSource = gameObject.AddComponent<AudioSource>();
        _bgmSource.loop = true;
        _seSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// SE再生(delay秒後)
    /// </summary>
    public void PlaySE(string seName, float delay = 0f)
    {
        AudioClip clip = (AudioClip)Resources.Load(prePath + seName, typeof(AudioClip));
        if (0f < delay) {
            StartCoroutine(CoroutinePlaySE(clip, delay));
        } else {
            _seSource.volume = _gdc.etcData.volSe;
            _seSource.PlayOneShot(clip);
        }
    }

    IEnumerator CoroutinePlaySE(AudioClip clip, float delay)
    {
        yield return new WaitForSeconds(delay);
        // The volume is read after the wait, so a setting changed in the meantime applies.
        _seSource.volume = _gdc.etcData.volSe;
        _seSource.PlayOneShot(clip);
    }

    /// <summary>
    /// BGM再生 音量はBGMボリューム×rate
    /// </summary>
    public void PlayBGM(string bgmName, float rate)
    {
        // Stops a running fade so it cannot lower the new track; this string form stops only
        // coroutines started by name, as FadeOutBGM starts its own.
        StopCoroutine("CoroutineFadeOutBGM");
        _bgmRate = rate;
        _bgmSource.Stop();
        _bgmSource.clip = (AudioClip)Resources.Load(prePath + bgmName, typeof(AudioClip));
        _bgmSource.volume = _gdc.etcData.volBgm * _bgmRate;
        _bgmSource.Play();
    }

    /// <summary>
    /// BGMをtime秒でフェードアウトして止める
    /// </summary>
    public void FadeOutBGM(float time)
    {
        StopCoroutine("CoroutineFadeOutBGM");
        StartCoroutine("CoroutineFadeOutBGM", time);
    }

    IEnumerator CoroutineFadeOutBGM(float time)
    {
        float startVol = _bgmSource.volume;
        for (float t = 0f; t < time; t += Time.deltaTime) {
            // Linear ramp: with time 2 and a start volume of 0.8, at t = 1 the volume is 0.4. A
            // time of zero or less skips the loop and stops the music at once.
            _bgmSource.volume = startVol * (1f - t / time);
            yield return null;
        }
        _bgmSource.Stop();
    }

    /// <summary>
    /// 音量変更(設定スライダーから)
    /// </summary>
    public void ChangeVolume(float bgm, float se)
    {
        _bgmSource.volume = bgm * _bgmRate;
        _seSource.volume = se;
    }
}
