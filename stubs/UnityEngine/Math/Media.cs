// Stand-in for UnityEngine's Animator, Animation, audio and ParticleSystem: plain state, nothing played (see README).
using System.Collections.Generic;

namespace UnityEngine
{
  public class Animator : Behaviour
  {
    readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

    /// <summary>
    /// Does nothing in this stub, unlike Unity's Animator.Play, which switches to the named state.
    /// </summary>
    public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
    public void SetBool(string name, bool value) { _parameters[name] = value; }
    public void SetFloat(string name, float value) { _parameters[name] = value; }
  }

  public class Animation : Behaviour
  {
    public bool isPlaying { get; private set; }
    public bool Play(string animation) { isPlaying = true; return true; }
  }

  public class AudioClip : Object
  {
    public AudioClip() { }
  }

  public class AudioListener : Behaviour
  {
  }

  public class AudioSource : Behaviour
  {
    public float volume { get; set; } = 1f;
    public float pitch { get; set; } = 1f;
    public float time { get; set; }
    public bool isPlaying { get; private set; }

    /// <summary>
    /// isPlaying stays true until Stop here, unlike Unity, where it turns false once the clip ends.
    /// </summary>
    public void Play() { isPlaying = true; }
    public void Stop() { isPlaying = false; }
    public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
  }

  public class ParticleSystem : Component
  {
    float _duration = 5f;

    public struct MainModule
    {
      readonly ParticleSystem _system;
      internal MainModule(ParticleSystem system) { _system = system; }
      public float duration { get { return _system._duration; } set { _system._duration = value; } }
    }

    public MainModule main { get { return new MainModule(this); } }
    public bool isPlaying { get; private set; }

    public void Play() { isPlaying = true; }
  }
}
