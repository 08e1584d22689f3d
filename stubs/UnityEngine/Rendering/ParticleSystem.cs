// Stands in for Unity's ParticleSystem: it holds its settings and its playing state and simulates nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;
        public int maxParticles { get; set; } = 1000;
        public bool isPlaying { get; private set; }

        internal Vector3 m_shapeBox = Vector3.one;

        public ShapeModule shape { get { return new ShapeModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Does nothing here, unlike Unity, which fast-forwards the system by t seconds. isPlaying
        /// also changes only through Play and Stop, not when the duration runs out.
        /// </summary>
        public void Simulate(float t) { }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { constantMax = constant; }

            public float constantMax { get; set; }
        }

        // Views of the system's values, as Unity's modules are.
        public struct EmissionModule
        {
            readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system) { m_system = system; }

            public MinMaxCurve rate { get { return new MinMaxCurve(m_system.emissionRate); } set { m_system.emissionRate = value.constantMax; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_system;

            internal ShapeModule(ParticleSystem system) { m_system = system; }

            public Vector3 box { get { return m_system.m_shapeBox; } set { m_system.m_shapeBox = value; } }
        }
    }
}
