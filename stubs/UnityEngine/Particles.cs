// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2
    }

    // Simulates no particles: it holds its settings and whether it plays. The modules, as in the
    // engine, are views onto the system, so setting a copy changes the system.
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }
        }

        public struct MinMaxGradient
        {
            public Color colorMin;
            public Color colorMax;
            public Gradient gradient;

            public MinMaxGradient(Gradient gradient)
            {
                colorMin = Color.white;
                colorMax = Color.white;
                this.gradient = gradient;
            }

            public Color color
            {
                get { return colorMax; }
                set { colorMax = value; }
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxCurve startSize
            {
                get { return m_system.m_startSize; }
                set { m_system.m_startSize = value; }
            }

            public MinMaxGradient startColor
            {
                get { return m_system.m_startColor; }
                set { m_system.m_startColor = value; }
            }

            public ParticleSystemSimulationSpace simulationSpace
            {
                get { return m_system.m_simulationSpace; }
                set { m_system.m_simulationSpace = value; }
            }

            public float simulationSpeed
            {
                get { return m_system.m_simulationSpeed; }
                set { m_system.m_simulationSpeed = value; }
            }

            public int maxParticles
            {
                get { return m_system.m_maxParticles; }
                set { m_system.m_maxParticles = value; }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system)
            {
                m_system = system;
            }

            public bool enabled
            {
                get { return m_system.m_emissionEnabled; }
                set { m_system.m_emissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_system.m_rateOverTime; }
                set { m_system.m_rateOverTime = value; }
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_system;

            internal ShapeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public float radius
            {
                get { return m_system.m_shapeRadius; }
                set { m_system.m_shapeRadius = value; }
            }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxGradient color
            {
                get { return m_system.m_colorOverLifetime; }
                set { m_system.m_colorOverLifetime = value; }
            }
        }

        MinMaxCurve m_startSize = new MinMaxCurve(1f);
        MinMaxGradient m_startColor = new MinMaxGradient { colorMin = Color.white, colorMax = Color.white };
        ParticleSystemSimulationSpace m_simulationSpace;
        float m_simulationSpeed = 1f;
        int m_maxParticles = 1000;
        bool m_emissionEnabled = true;
        MinMaxCurve m_rateOverTime = new MinMaxCurve(10f);
        float m_shapeRadius = 1f;
        MinMaxGradient m_colorOverLifetime = new MinMaxGradient { colorMin = Color.white, colorMax = Color.white };
        bool m_isPlaying;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(this); }
        }

        public bool isPlaying
        {
            get { return m_isPlaying; }
        }

        // Play, Stop and Clear take the child systems along, as the engine does by default.
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.m_isPlaying = true;
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            ParticleSystem[] systems = withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
            foreach (ParticleSystem system in systems)
            {
                system.m_isPlaying = false;
            }
        }

        /// <summary>
        /// Empty in this stub; Unity's Clear removes the live particles of the system and, by
        /// default, of its children, though here there are none to remove.
        /// </summary>
        public void Clear()
        {
        }

        // No particles are alive.
        public int GetParticles(Particle[] particles)
        {
            return 0;
        }

        /// <summary>
        /// Ignores both arguments in this stub; Unity's SetParticles replaces the system's live
        /// particles with the first size entries of the array.
        /// </summary>
        public void SetParticles(Particle[] particles, int size)
        {
        }
    }
}
