// Stand-in for the Unity engine: ParticleSystem and its modules as plain data. No rendering and no physics.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2
    }

    /// <summary>
    /// The modules are handles, as in Unity: setting a property on a copy of a module changes the system.
    /// </summary>
    public partial class ParticleSystem : Component
    {
        private bool _EmissionEnabled = true;
        private MinMaxCurve _RateOverTime = 10f;
        private MinMaxCurve _StartRotation;
        private bool _VelocityEnabled;
        private MinMaxCurve _VelocityX;
        private ParticleSystemSimulationSpace _VelocitySpace;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public MainModule main { get { return new MainModule(this); } }

        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        public partial struct MinMaxCurve
        {
            /// <summary>
            /// Only a constant value is held here, while Unity's MinMaxCurve also has a mode,
            /// minimum and maximum constants and curves, so no random range or curve can be set
            /// through this struct.
            /// </summary>
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public partial struct EmissionModule
        {
            private readonly ParticleSystem _System;

            internal EmissionModule(ParticleSystem system) { _System = system; }

            public bool enabled { get { return _System._EmissionEnabled; } set { _System._EmissionEnabled = value; } }

            public MinMaxCurve rateOverTime { get { return _System._RateOverTime; } set { _System._RateOverTime = value; } }
        }

        public partial struct MainModule
        {
            private readonly ParticleSystem _System;

            internal MainModule(ParticleSystem system) { _System = system; }

            public MinMaxCurve startRotation { get { return _System._StartRotation; } set { _System._StartRotation = value; } }
        }

        public partial struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem _System;

            internal VelocityOverLifetimeModule(ParticleSystem system) { _System = system; }

            public bool enabled { get { return _System._VelocityEnabled; } set { _System._VelocityEnabled = value; } }

            public MinMaxCurve x { get { return _System._VelocityX; } set { _System._VelocityX = value; } }

            public ParticleSystemSimulationSpace space { get { return _System._VelocitySpace; } set { _System._VelocitySpace = value; } }
        }
    }
}
