// Stand-in for Unity's AnimationCurve and Keyframe: real Hermite evaluation between keys, clamped outside them.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		float m_time;
		float m_value;
		float m_inTangent;
		float m_outTangent;

		public Keyframe(float time, float value)
		{
			m_time = time;
			m_value = value;
			m_inTangent = 0f;
			m_outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_time = time;
			m_value = value;
			m_inTangent = inTangent;
			m_outTangent = outTangent;
		}

		public float time { get { return m_time; } set { m_time = value; } }
		public float value { get { return m_value; } set { m_value = value; } }
		public float inTangent { get { return m_inTangent; } set { m_inTangent = value; } }
		public float outTangent { get { return m_outTangent; } set { m_outTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		// A copy of the keys, sorted by time.
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set
			{
				m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_keys, (p, q) => p.time.CompareTo(q.time));
			}
		}

		/// <summary>
		/// Outside the keys the curve always holds the first or last key's value. Unity does the
		/// same by default, but its preWrapMode and postWrapMode, which this stub lacks, can also
		/// make the curve loop or ping-pong.
		/// </summary>
		public float Evaluate(float time)
		{
			if (m_keys.Length == 0)
			{
				return 0f;
			}
			Keyframe first = m_keys[0];
			Keyframe last = m_keys[m_keys.Length - 1];
			if (time <= first.time)
			{
				return first.value;
			}
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 1;
			while (m_keys[i].time < time)
			{
				i++;
			}
			Keyframe k0 = m_keys[i - 1];
			Keyframe k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				// A stepped key holds its value up to the next key.
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
