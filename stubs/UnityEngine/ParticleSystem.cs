// Stand-in for UnityEngine's ParticleSystem: keeps the values set through its modules. Emits, simulates and draws
// nothing; as it never plays, isPlaying is false.
namespace UnityEngine
{
    /// <summary>
    /// The modules are structs that stand for the system they came from, as in the engine: a value set on any copy
    /// of a module is kept by the system, and read back through any other.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        private MinMaxGradient StartColor = new MinMaxGradient(Color.white);
        private float StartSizeMultiplier = 1f;
        private int MaxParticles = 1000;
        private MinMaxCurve RateOverTime = new MinMaxCurve(10f);
        private ParticleSystemShapeType ShapeType = ParticleSystemShapeType.Cone;
        private Vector3 ShapePosition = Vector3.zero;
        private Vector3 ShapeRotation = Vector3.zero;
        private Vector3 ShapeScale = Vector3.one;

        public bool isPlaying => false;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem System;

            internal MainModule(ParticleSystem system)
            {
                System = system;
            }

            public MinMaxGradient startColor
            {
                get => System.StartColor;
                set => System.StartColor = value;
            }

            public float startSizeMultiplier
            {
                get => System.StartSizeMultiplier;
                set => System.StartSizeMultiplier = value;
            }

            public int maxParticles
            {
                get => System.MaxParticles;
                set => System.MaxParticles = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem System;

            internal EmissionModule(ParticleSystem system)
            {
                System = system;
            }

            public MinMaxCurve rateOverTime
            {
                get => System.RateOverTime;
                set => System.RateOverTime = value;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem System;

            internal ShapeModule(ParticleSystem system)
            {
                System = system;
            }

            public ParticleSystemShapeType shapeType
            {
                get => System.ShapeType;
                set => System.ShapeType = value;
            }

            /// <summary>The shape's offset in the system's local space.</summary>
            public Vector3 position
            {
                get => System.ShapePosition;
                set => System.ShapePosition = value;
            }

            /// <summary>The shape's turn in the system's local space, as Euler angles in degrees.</summary>
            public Vector3 rotation
            {
                get => System.ShapeRotation;
                set => System.ShapeRotation = value;
            }

            public Vector3 scale
            {
                get => System.ShapeScale;
                set => System.ShapeScale = value;
            }
        }

        /// <summary>A value given as a constant (the only form the game gives).</summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }
        }

        /// <summary>A colour given as a constant (the only form the game gives).</summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
