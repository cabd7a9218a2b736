/*
 * Wraps the AudioSource that the component requires so other code can play a named clip once, play
 * it in a loop, or play the stored soundName, with an optional callback. The callback is scheduled
 * through LeanTween after the clip's length. Every method looks the AudioSource up again with
 * GetComponent, so no reference is cached. Playback goes through the PlayWithVolumeCheck
 * extensions, and Stop, IsPlaying and FadeOut read or drive the same source.
 */
using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// Звуковой компонент для анимации.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioAction : MonoBehaviour
    {
        public string soundName;

        /// <summary>
        /// Однократное проигрывание определённого аудио клипа.
        /// </summary>
        public void PlayClip(string clipName, System.Action OnEnd = null)
        {
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().PlayWithVolumeCheck(clipName);
            // The callback is timed from the clip the source holds after the play call. When the
            // source has no clip, the callback is never scheduled, so the caller gets no end
            // notification.
            if (OnEnd != null && GetComponent<AudioSource>().clip != null)
            {
                LeanTween.delayedCall(GetComponent<AudioSource>().clip.length, OnEnd);
            }
        }

        /// <summary>
        /// Зацикленное проигрывание аудио клипа.
        /// </summary>
        public void PlayClipLoop(string clipName)
        {
            GetComponent<AudioSource>().loop = true;
            GetComponent<AudioSource>().PlayWithVolumeCheck(clipName);
        }

        /// <summary>
        /// Plays the clip named by soundName without touching the loop flag, so a loop set earlier
        /// by PlayClipLoop stays in effect.
        /// </summary>
        public void Play(System.Action OnEnd)
        {
            if (GetComponent<AudioSource>() == null)
            {
                return;
            }           
            GetComponent<AudioSource>().PlayWithVolumeCheck(soundName);

            
            if (OnEnd != null)
            {
                // GetClipLength returns 0 when there is no source or no clip, so OnEnd is then
                // scheduled with no delay instead of being skipped.
                LeanTween.delayedCall(GetClipLength(), OnEnd);
            }
        }

        /// <summary>
        /// Проигрывание определённого аудио клипа с пользовательскими настройками громкости звука.
        /// </summary>
        public void PlaySetVolume(string clipName)
        {
            if (GetComponent<AudioSource>() == null)
            {
                return;
            }
            if (GetComponent<AudioSource>().clip == null)
            {
                return;
            }
            GetComponent<AudioSource>().PlayWithVolumeCheckVolumeOnly(clipName);
        }

        /// <summary>
        /// Длина звукового клипа.
        /// </summary>
        public float GetClipLength()
        {
            if (GetComponent<AudioSource>() == null)
            {
                return 0f;
            }
            if (GetComponent<AudioSource>().clip == null)
            {
                return 0f;
            }
            return GetComponent<AudioSource>().clip.length;
        }

        /// <summary>
        /// Полная остановка клипа звукового компонента.
        /// </summary>
        public void Stop()
        {
            GetComponent<AudioSource>().Stop();
            // Setting timeSamples to 0 puts the playback position back at the first sample of the
            // clip.
            GetComponent<AudioSource>().timeSamples = 0;
        }

        /// <summary>
        /// Проигрывает ли в данный момент аудио звковой компонент.
        /// </summary>
        public bool IsPlaying()
        {
            return GetComponent<AudioSource>().isPlaying;
        }

        /// <summary>
        /// Постепенный уход громкости звука в 0 до полной остановки аудио звукового компонента.
        /// </summary>
        public void FadeOut(float time, System.Action OnEnd)
        {
            GetComponent<AudioSource>().FadeOut(time, OnEnd);
        }
    }
}
