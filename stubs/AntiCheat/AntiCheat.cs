// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat): obscured values hold their value plainly; detectors detect nothing.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat
    {
        private float _value;

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat { _value = value };
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value._value;
        }
    }
}

namespace CodeStage.AntiCheat.Detectors
{
    public static class ObscuredCheatingDetector
    {
        public static void StartDetection(Action callback)
        {
        }
    }
}
