// Stand-in for the Unity engine: cameras, screen, and plain records for sound, animation, particles,
// lights, renderers, text and sprites. Not Unity's code: nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and writable here; Unity reports the real screen or window size.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.camera)
                    .FirstOrDefault(c => c != null && c.enabled);
            }
        }

        /* Half the view's width and height at a depth */
        Vector2 Half(float depth)
        {
            float h = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector2(h * Screen.width / Screen.height, h);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 h = Half(l.z);
            if (h.y == 0) return new Vector3(0, 0, l.z);
            return new Vector3((l.x / h.x + 1) / 2 * Screen.width, (l.y / h.y + 1) / 2 * Screen.height, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector2 h = Half(s.z);
            Vector3 l = new Vector3((s.x / Screen.width * 2 - 1) * h.x, (s.y / Screen.height * 2 - 1) * h.y, s.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool loop, ignoreListenerVolume, isPlaying;
        public AudioClip clip;
        /* Stand-in only: how many times a sound was started */
        public int plays;

        /// <summary>
        /// isPlaying stays true here until Stop, with or without a clip. Unity clears it when a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; plays++; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { plays++; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { plays++; }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools;
        /* Stand-in only: the state last played */
        public string state;
        /* Stand-in only: the clips that its controller holds */
        public AnimationClip[] clips = new AnimationClip[0];

        /* Playing a clip it holds calls the clip's events on the object's behaviours at their times, while it plays */
        public void Play(string stateName)
        {
            state = stateName;
            float start = Time.time;
            foreach (AnimationClip clip in clips.Where(c => c.name == stateName))
                foreach (AnimationEvent e in clip.events)
                    Host.When(() => Time.time >= start + e.time, () =>
                    {
                        if (this && state == stateName) Host.SendToObject(gameObject, e.functionName, null);
                    });
        }
        public void SetBool(string name, bool value) { (bools = bools ?? new Dictionary<string, bool>())[name] = value; }
        public bool GetBool(string name) { bool v; return bools != null && bools.TryGetValue(name, out v) && v; }

        internal override Component Copy()
        {
            Animator a = (Animator)base.Copy();
            if (bools != null) a.bools = new Dictionary<string, bool>(bools);
            return a;
        }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
        }

        public bool enableEmission = true;
        public float startLifetime = 1f;
        /* Stand-in only: particles emitted by hand */
        public int emitted;

        public void Emit(int count) { emitted += count; }
        /// <summary>
        /// No particle is ever alive here: the count and GetParticles give 0, and SetParticles does
        /// nothing. Unity reports and updates live particles.
        /// </summary>
        public int particleCount { get { return 0; } }
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        /* Stand-in only: the beam's two ends */
        public Vector3[] positions;

        public void SetPosition(int index, Vector3 position) { (positions = positions ?? new Vector3[2])[index] = position; }
        /// <summary>
        /// Ignored here; Unity sets the line's widths.
        /// </summary>
        public void SetWidth(float start, float end) { }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    /* Art is blank here */
    public class Sprite : Object { }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// These draw nothing here; Unity draws them in the editor's Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
