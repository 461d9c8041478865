/*
 * Plays one-shot sound effects through the AudioSource on this object, unless sound is switched
 * off in prefs or an ad is showing. Awake stores the instance in a static field so that the static
 * Play can reach it. Start fetches the AudioSource, subscribes to pref updates and to ad open and
 * close events, and computes the muted flag.
 */
using Snow.Core;
using Snow.Services.Ads;
using UnityEngine;

namespace Gartafen.Services
{
[RequireComponent(typeof(AudioSource))]
public class Sound : Snow.Core.Service
{

    public static void Play( AudioClip audioClip, float vol = 1)
    {
        // sound is assigned in Awake, so this works only after an instance has woken.
        sound.play(audioClip, vol);
    }

    [SerializeField] PlayOptions _playOptions = new PlayOptions(1f, -1f);
    private static Sound sound;
    private bool _muted;
    private AudioSource _audioSource;

    void Awake()
    {
        sound = this;
    }

    protected override void Start()
    {
        base.Start();

        _audioSource = this.gameObject.GetComponent<AudioSource>();

        // When app.has reports is_first_launch, the enabled pref is set to true.
        if (app.has("is_first_launch"))
        {
            app.prefs.Set(Prefs.Enabled, true);
        }

        app.prefs.OnUpdate += RefreshMuted;
        RefreshMuted();

        // Mute for ad videos

        app.OnStart += delegate {
            Video.OnOpen += delegate
            {
                // Opening an ad mutes; closing it recomputes from prefs, so a user's off setting
                // still holds after the ad.
                _muted = true;
            };
            Video.OnClose += RefreshMuted;

            Interstitial.OnOpen += delegate
            {
                _muted = true;
            };
            Interstitial.OnClose += RefreshMuted;
        };
    }

    private void RefreshMuted()
    {
        // A missing pref reads as false, so by default the result is muted.
        _muted = !app.prefs.Get(Prefs.Enabled, false);
    }

    public void play(AudioClip clip, float volume)
    {
        play(clip, new PlayOptions(volume, -1));
    }

    public void play(AudioClip clip, PlayOptions options)
    {
        if (_muted)
        {
            return;
        }

        // -1 means keep the source's current pitch; a pitch that is set stays on the AudioSource
        // for later plays.
        if (options.Pitch != -1)
        {
            _audioSource.pitch = options.Pitch;
        }

        _audioSource.PlayOneShot( clip, options.Volume);
    }

    public void play(AudioClip clip)
    {
        play(clip, _playOptions);
    }

    public class Prefs
    {
        public const string Enabled = "sfx_enabled";
    }

    public class PlayOptions
    {
        public float Volume;
        public float Pitch;

        public PlayOptions(float volume, float pitch)
        {
            this.Volume = volume;
            this.Pitch = pitch;
        }
    }
}
}
