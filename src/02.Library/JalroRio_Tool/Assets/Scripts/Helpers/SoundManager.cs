/*
 * Plays background music on one lazily added AudioSource and sound effects on a pool of
 * AudioSources on the same object that only grows. A per-sound volume from the caller or the sound
 * table is multiplied by a static global volume for music or effects. Per-sound volumes are kept
 * so ApplyVolume can rescale every source when a global volume changes. Delayed or callback
 * effects run through PlayRoutine, and their sources are marked pending so GetIdleSFXSource does
 * not hand them out again before they start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalroRio;

/// <summary>
/// 배경음과 효과음 재생.
/// 소리 파일 정보(볼륨, 지연, 반복)는 사운드 테이블(TableSoundFile)에서, 파일은 패치 번들 또는 Resources 의 "Sound/..." 에서 읽는다.
/// 배경음은 AudioSource 하나, 효과음은 AudioSource 여러 개(쉬는 것을 다시 쓴다)로 튼다.
/// </summary>
public class SoundManager : GlobalBaseDontDestroy<SoundManager>
{
	/// <summary>
	/// Global volumes in 0..1, set only through the clamping setters; every source volume is its
	/// own volume times one of these.
	/// </summary>
	private static float s_volumeMusic = 1f;
	private static float s_volumeSFX = 1f;

	/// <summary>
	/// Stays null until the first PlayBGM, so StopBGMProc and ApplyVolume check for null.
	/// </summary>
	private AudioSource m_bgmSource = null;
	private float m_bgmVolume = 1f;
	private List<AudioSource> m_sfxSources = new List<AudioSource>();
	/// <summary>
	/// Index-aligned with m_sfxSources, because GetIdleSFXSource adds to both together: entry i is
	/// source i's volume before s_volumeSFX.
	/// </summary>
	private List<float> m_sfxVolumes = new List<float>();
	/// <summary>
	/// Each source's tag from its latest play; a reused source gets the new tag or null, so an old
	/// cap is dropped.
	/// </summary>
	private Dictionary<AudioSource, string> m_cappedIDs = new Dictionary<AudioSource, string>();
	/// <summary>
	/// Sources waiting out a delay are not yet playing, but this set keeps them from counting as
	/// idle.
	/// </summary>
	private HashSet<AudioSource> m_pendingSources = new HashSet<AudioSource>();

	#region static
	/// <summary>배경음 볼륨 (0~1)</summary>
	public static void SetVolumeMusic(float volume)
	{
		// For example, 1.5 becomes 1 and -0.2 becomes 0; ApplyVolume then rescales the live music
		// source at once.
		s_volumeMusic = Mathf.Clamp01(volume);
		Instance.ApplyVolume();
	}

	/// <summary>효과음 볼륨 (0~1)</summary>
	public static void SetVolumeSFX(float volume)
	{
		s_volumeSFX = Mathf.Clamp01(volume);
		Instance.ApplyVolume();
	}

	/// <summary>배경음을 바꾼다 (같은 것이 나오고 있으면 그대로)</summary>
	public static void PlayBGM(Global.SOUND_BGM bgm)
	{
		Instance.PlayBGMProc(bgm.ToString());
	}

	/// <summary>배경음을 멈춘다.</summary>
	public static void Stop()
	{
		Instance.StopBGMProc();
	}

	/// <summary>
	/// 효과음 재생. volume, pitch 가 float.MaxValue 면 사운드 테이블의 볼륨(없으면 1)을 쓴다.
	/// runOnEndFunction 은 소리가 끝나면 부른다. 덕킹(배경음 줄이기)은 하지 않는다.
	/// </summary>
	public static void PlaySFX(string clipName, bool looping = false, float delay = 0f, float volume = float.MaxValue, float pitch = float.MaxValue
		, Vector3 location = default(Vector3), System.Action runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck
		, float duckVolume = 0f, float duckPitch = 1f)
	{
		Instance.PlaySFXProc(clipName, looping, delay, volume, null, runOnEndFunction);
	}

	/// <summary>같은 cappedID 의 효과음이 나오고 있으면 틀지 않는다.</summary>
	public static void PlayCappedSFX(string clipName, string cappedID)
	{
		Instance.PlaySFXProc(clipName, false, 0f, float.MaxValue, cappedID, null);
	}

	/// <summary>나오는 효과음을 모두 멈춘다.</summary>
	public static void StopSFX()
	{
		Instance.StopSFXProc();
	}
	#endregion

	#region BGM
	private void PlayBGMProc(string bgmName)
	{
		TableSoundFile table = SingletonBase<TableManager>.Instance.Get<TableSoundFile>();
		TableSoundFile.Data data = table != null ? table.GetBGMData(bgmName) : null;

		// With no table row, the enum name itself is the file name.
		string fileName = data != null ? data.fileName : bgmName;
		AudioSource source = GetBGMSource();
		// LoadClip renames Resources clips to their file name, so this check can match music
		// already playing and leave it uninterrupted.
		if (source.isPlaying && source.clip != null && source.clip.name == fileName)
		{
			return;
		}

		AudioClip clip = LoadClip(Global.SOUND_CATEGORY.BGM, fileName);
		// A missing clip leaves the current music untouched.
		if (clip == null)
		{
			return;
		}

		// With table volume 0.5 and s_volumeMusic 0.8, the source plays at 0.4.
		m_bgmVolume = data != null ? data.volume : 1f;
		source.Stop();
		source.clip = clip;
		source.loop = true;
		source.volume = m_bgmVolume * s_volumeMusic;
		source.Play();
	}

	private void StopBGMProc()
	{
		if (m_bgmSource != null)
		{
			m_bgmSource.Stop();
		}
	}

	private AudioSource GetBGMSource()
	{
		if (m_bgmSource == null)
		{
			m_bgmSource = gameObject.AddComponent<AudioSource>();
			m_bgmSource.playOnAwake = false;
		}
		return m_bgmSource;
	}
	#endregion

	#region SFX
	private void PlaySFXProc(string clipName, bool looping, float delay, float volume, string cappedID, System.Action onEnd)
	{
		if (string.IsNullOrEmpty(clipName))
		{
			return;
		}

		// Only a tagged source that is still playing blocks, so a finished effect frees its cap
		// without cleanup.
		if (string.IsNullOrEmpty(cappedID) == false)
		{
			foreach (KeyValuePair<AudioSource, string> pair in m_cappedIDs)
			{
				if (pair.Value == cappedID && pair.Key.isPlaying)
				{
					return;
				}
			}
		}

		TableSoundFile table = SingletonBase<TableManager>.Instance.Get<TableSoundFile>();
		TableSoundFile.Data data = table != null ? table.GetData(clipName) : null;

		// With no table row, the clip name is looked up as a file in the UI_SOUND folder.
		Global.SOUND_CATEGORY category = data != null ? data.category : Global.SOUND_CATEGORY.UI_SOUND;
		AudioClip clip = LoadClip(category, data != null ? data.fileName : clipName);
		if (clip == null)
		{
			return;
		}

		// float.MaxValue means no caller volume; any other value overrides the table's.
		if (volume == float.MaxValue)
		{
			volume = data != null ? data.volume : 1f;
		}
		if (data != null)
		{
			// Table delay adds to the caller's (0.5 + 0.2 = 0.7), and the table can turn looping
			// on but never off.
			delay += data.delayTime;
			looping |= data.isLoop;
		}

		int index = GetIdleSFXSource();
		AudioSource source = m_sfxSources[index];
		// Overwrites the slot's previous volume so ApplyVolume rescales the right value.
		m_sfxVolumes[index] = volume;
		m_cappedIDs[source] = cappedID;

		source.clip = clip;
		source.loop = looping;
		source.volume = volume * s_volumeSFX;

		// The coroutine is used only when something has to wait; otherwise the clip starts this
		// frame.
		if (delay > 0f || onEnd != null)
		{
			StartCoroutine(PlayRoutine(source, delay, onEnd));
		}
		else
		{
			source.Play();
		}
	}

	private IEnumerator PlayRoutine(AudioSource source, float delay, System.Action onEnd)
	{
		if (delay > 0f)
		{
			m_pendingSources.Add(source);
			yield return YieldInsturctionCache.WaitForSeconds(delay);
			m_pendingSources.Remove(source);
		}
		source.Play();

		if (onEnd != null)
		{
			// Polled every frame; a looping clip stays playing until stopped, so its onEnd runs
			// only after a stop.
			while (source.isPlaying)
			{
				yield return null;
			}
			onEnd();
		}
	}

	private void StopSFXProc()
	{
		for (int i = 0; i < m_sfxSources.Count; ++i)
		{
			m_sfxSources[i].Stop();
		}
	}

	private int GetIdleSFXSource()
	{
		for (int i = 0; i < m_sfxSources.Count; ++i)
		{
			// The first source that is neither playing nor pending is reused.
			if (m_sfxSources[i].isPlaying == false && m_pendingSources.Contains(m_sfxSources[i]) == false)
			{
				return i;
			}
		}

		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		m_sfxSources.Add(source);
		// Placeholder volume; PlaySFXProc overwrites it right after.
		m_sfxVolumes.Add(1f);
		return m_sfxSources.Count - 1;
	}
	#endregion

	private void ApplyVolume()
	{
		if (m_bgmSource != null)
		{
			m_bgmSource.volume = m_bgmVolume * s_volumeMusic;
		}
		for (int i = 0; i < m_sfxSources.Count; ++i)
		{
			m_sfxSources[i].volume = m_sfxVolumes[i] * s_volumeSFX;
		}
	}

	/// <summary>소리 파일 : 패치 번들에 있으면 번들에서, 없으면 Resources 의 카테고리 폴더에서.</summary>
	private AudioClip LoadClip(Global.SOUND_CATEGORY category, string fileName)
	{
		PatchManager patch = GlobalBaseDontDestroy<PatchManager>.Instance;
		// A clip in the patch bundle takes precedence over the copy in Resources.
		if (patch.isContainKey(fileName))
		{
			return patch.Load_File_Sync<AudioClip>(fileName);
		}

		// The path is the category folder from PatchManager plus the file name.
		AudioClip clip = Resources.Load<AudioClip>(patch.Get_SFXPath(category) + fileName);
		if (clip != null)
		{
			clip.name = fileName;
		}
		return clip;
	}
}

/// <summary>
/// 붙은 오브젝트가 시작할 때 효과음(filename)을 한 번 튼다.
/// </summary>
public class SoundComponentSFX : MonoBehaviour
{
	public string filename = string.Empty;

	private void Start()
	{
		SoundManager.PlaySFX(filename);
	}
}
