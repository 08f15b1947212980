// Stand-in for UnityEngine's ParticleSystem (the engine cannot run here): no particles, only the
// playback clock (time, playing, alive) with a duration and a loop flag, advanced once per frame.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float clock;
        bool playing, alive;

        public float duration { get; internal set; } = 5f;
        public bool loop { get; internal set; }

        // "play=1" in an asset file: the system is playing when it is loaded.
        internal bool playOnAwake { set { playing = alive = value; } }

        public float time { get => clock; set => clock = value; }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        // A finished system that does not loop starts again from 0.
        public void Play()
        {
            foreach (ParticleSystem ps in Systems(true))
            {
                if (!ps.loop && ps.clock >= ps.duration) ps.clock = 0f;
                ps.playing = ps.alive = true;
            }
        }

        public void Pause()
        {
            foreach (ParticleSystem ps in Systems(true)) ps.playing = false;
        }

        public bool IsAlive() => IsAlive(true);

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) if (ps.alive) return true;
            return false;
        }

        // Steps the clock by t (from 0 when restart) and leaves the system paused.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (restart) ps.clock = 0f;
                ps.Step(t);
                ps.alive = ps.loop || ps.clock < ps.duration;
                ps.playing = false;
            }
        }

        void Step(float t)
        {
            clock += t;
            if (loop && duration > 0f) clock %= duration;
            else if (!loop && clock >= duration) clock = duration;
        }

        internal override void Advance(float deltaTime)
        {
            if (!playing) return;
            Step(deltaTime);
            if (!loop && clock >= duration) playing = alive = false;
        }
    }
}
