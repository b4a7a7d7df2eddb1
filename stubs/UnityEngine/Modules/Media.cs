// Stand-in for Unity's audio, animation and particle types: they hold what the game sets and what it asked to play; nothing is heard or moved.
// A clip plays for its `length` in engine time (blank clips have length 0, so they end at once); looping sounds play until stopped.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		bool m_playing;
		float m_startTime;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;

		public bool isPlaying
		{
			get { return m_playing && clip != null && (loop || Time.time < m_startTime + clip.length); }
		}

		public void Play()
		{
			m_playing = true;
			m_startTime = Time.time;
		}

		public void Stop()
		{
			m_playing = false;
		}
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	// Legacy animation: remembers what was asked to play and for how long.
	public class Animation : Behaviour
	{
		float m_endTime = float.NegativeInfinity;
		public AnimationClip clip;
		public string playingName;

		public bool isPlaying
		{
			get { return Time.time < m_endTime; }
		}

		public bool Play()
		{
			return Play(clip != null ? clip.name : null);
		}

		public bool Play(string animation)
		{
			playingName = animation;
			float length = clip != null && clip.name == animation ? clip.length : 0f;
			m_endTime = Time.time + length;
			return true;
		}

		public void Stop()
		{
			m_endTime = float.NegativeInfinity;
		}
	}

	public enum AnimatorUpdateMode
	{
		Normal,
		AnimatePhysics,
		UnscaledTime
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;

		// True for the bare state name and for the "Layer.State" form.
		public bool IsName(string name)
		{
			return m_name != null && (name == m_name || name.EndsWith("." + m_name));
		}
	}

	// Mecanim animator: holds the current state name and the parameters the game sets.
	public class Animator : Behaviour
	{
		public string stateName;
		public AnimatorUpdateMode updateMode;
		public RuntimeAnimatorController runtimeAnimatorController;

		public void Play(string stateName)
		{
			this.stateName = stateName;
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			this.stateName = stateName;
		}

		public void Play(int stateNameHash)
		{
			stateName = stateNameHash.ToString();
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			this.stateName = stateName;
		}

		public void Stop()
		{
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_name = stateName };
		}
	}

	public enum ParticleSystemScalingMode
	{
		Hierarchy,
		Local,
		Shape
	}

	public class ParticleSystem : Component
	{
		ParticleSystemScalingMode m_scalingMode = ParticleSystemScalingMode.Local;
		public bool isPlaying;
		public bool isPaused;

		// Writes through to its particle system, as Unity's module structs do.
		public struct MainModule
		{
			readonly ParticleSystem m_system;

			internal MainModule(ParticleSystem system)
			{
				m_system = system;
			}

			public ParticleSystemScalingMode scalingMode
			{
				get { return m_system.m_scalingMode; }
				set { m_system.m_scalingMode = value; }
			}
		}

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public void Play()
		{
			isPlaying = true;
			isPaused = false;
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			isPlaying = false;
			isPaused = true;
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
		}
	}
}
