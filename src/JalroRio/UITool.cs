using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace JalroRio
{
	/// <summary>
	/// UI 도우미 : 자식 찾기, 버튼/게이지 설정, 시간/숫자/유닛 능력치 글자 만들기.
	/// FindComponent / FindGameObject 는 Transform, GameObject, Component 에 확장으로도 쓴다.
	/// </summary>
	public static class UITool
	{
		/// <summary>
		/// 시간 글자의 단위 : NONE 은 있는 단위 모두, NONE_ONE 은 가장 큰 단위 하나, NONE_TWIN 은 큰 단위 둘.
		/// HOUR / MINUTE / SECOND 는 그 단위를 가장 큰 단위로 삼는다 (일은 시간으로, 시간은 분으로 접는다).
		/// </summary>
		public enum ETIME_BASE_PART
		{
			NONE,
			NONE_ONE,
			NONE_TWIN,
			HOUR,
			MINUTE,
			SECOND,
		}

		/// <summary>
		/// The digit form never splits out days. Only the unit form with NONE, NONE_ONE or
		/// NONE_TWIN has a day part.
		/// </summary>
		private const int kSecondsPerMinute = 60;
		private const int kSecondsPerHour = 3600;
		private const int kSecondsPerDay = 86400;

		#region Find
		/// <summary>root 자신에서 T 를 찾는다.</summary>
		public static T FindComponent<T>(this Component root)
		{
			// Unity's == treats a destroyed object as null too. Either way the result is
			// default(T), so calls can be chained without checks.
			if (root == null)
			{
				return default(T);
			}
			return root.GetComponent<T>();
		}

		/// <summary>root 아래 path("a/b") 의 자식에서 T 를 찾는다.</summary>
		public static T FindComponent<T>(this Component root, string path)
		{
			if (root == null)
			{
				return default(T);
			}
			// FindTransform hands back root itself for a null or empty path, so an empty path
			// searches root's own components.
			return FindComponent<T>(FindTransform(root.transform, path));
		}

		public static T FindComponent<T>(this GameObject root)
		{
			if (root == null)
			{
				return default(T);
			}
			return root.GetComponent<T>();
		}

		public static T FindComponent<T>(this GameObject root, string path)
		{
			if (root == null)
			{
				return default(T);
			}
			return FindComponent<T>(root.transform, path);
		}

		/// <summary>root 의 오브젝트</summary>
		public static GameObject FindGameObject(this Component root)
		{
			return root != null ? root.gameObject : null;
		}

		/// <summary>root 아래 path("a/b") 의 자식 오브젝트</summary>
		public static GameObject FindGameObject(this Component root, string path)
		{
			if (root == null)
			{
				return null;
			}
			Transform target = FindTransform(root.transform, path);
			return target != null ? target.gameObject : null;
		}

		public static GameObject FindGameObject(this GameObject root, string path)
		{
			if (root == null)
			{
				return null;
			}
			return FindGameObject(root.transform, path);
		}

		/// <summary>
		/// A null root gives null. A null or empty path means root itself. Any other path is a
		/// "/"-separated chain of child names, and FindChild gives null when no child matches.
		/// </summary>
		private static Transform FindTransform(Transform root, string path)
		{
			if (root == null)
			{
				return null;
			}
			if (string.IsNullOrEmpty(path))
			{
				return root;
			}
			return root.FindChild(path);
		}

		public static T GetComponentInChildren<T>(Component root, bool includeInactive)
		{
			if (root == null)
			{
				return default(T);
			}
			return root.GetComponentInChildren<T>(includeInactive);
		}

		public static T GetComponentInChildren<T>(GameObject root, bool includeInactive)
		{
			if (root == null)
			{
				return default(T);
			}
			return root.GetComponentInChildren<T>(includeInactive);
		}

		/// <summary>
		/// A null root or an unmatched path yields a null Transform. The Component overload turns
		/// that into default(T).
		/// </summary>
		public static T GetComponentInChildren<T>(Component root, string path, bool includeInactive)
		{
			return GetComponentInChildren<T>(FindTransform(root != null ? root.transform : null, path), includeInactive);
		}

		public static T[] GetComponentsInChildren<T>(Component root, bool includeInactive)
		{
			// Returns an empty array rather than null, so callers can foreach over the result
			// directly.
			if (root == null)
			{
				return new T[0];
			}
			return root.GetComponentsInChildren<T>(includeInactive);
		}

		public static T[] GetComponentsInChildren<T>(GameObject root, bool includeInactive)
		{
			if (root == null)
			{
				return new T[0];
			}
			return root.GetComponentsInChildren<T>(includeInactive);
		}

		public static T[] GetComponentsInChildren<T>(Component root, string path, bool includeInactive)
		{
			// A missing path also ends up as an empty array, never null.
			return GetComponentsInChildren<T>(FindTransform(root != null ? root.transform : null, path), includeInactive);
		}

		/// <summary>두 곳(앞의 것 먼저)에서 모은다.</summary>
		public static T[] GetComponentsInChildren<T>(Transform first, Transform second, bool includeInactive)
		{
			// second may be null, since Collect skips null roots.
			return GetComponentsInChildren<T>(first, new Transform[] { second }, includeInactive);
		}

		/// <summary>
		/// root 와 나머지들(subRoots, 순서대로)에서 모은다.
		/// includeInactive 가 false 면 그 안에서 꺼 둔 것(activeSelf)만 뺀다: 그것을 가진 화면이 아직 꺼져 있어도
		/// (전투 화면의 모듈은 화면이 켜지기 전에 초기화된다) 켜 둔 것은 모은다.
		/// </summary>
		public static T[] GetComponentsInChildren<T>(Transform root, Transform[] subRoots, bool includeInactive)
		{
			// Order is root's subtree first, then each subRoot in array order, each walked
			// depth-first with an object's own components before its children. Nothing removes
			// duplicates: a subRoot lying under root, or listed twice, adds its components again.
			List<T> result = new List<T>();
			Collect<T>(root, includeInactive, result);
			if (subRoots != null)
			{
				for (int i = 0; i < subRoots.Length; ++i)
				{
					Collect<T>(subRoots[i], includeInactive, result);
				}
			}
			return result.ToArray();
		}

		private static void Collect<T>(Transform tr, bool includeInactive, List<T> result)
		{
			// An object switched off by activeSelf cuts off its whole subtree, including children
			// that are active themselves.
			if (tr == null || (includeInactive == false && tr.gameObject.activeSelf == false))
			{
				return;
			}
			result.AddRange(tr.GetComponents<T>());
			for (int i = 0; i < tr.childCount; ++i)
			{
				Collect<T>(tr.GetChild(i), includeInactive, result);
			}
		}

		/// <summary>
		/// UI 프리팹(path)을 parent 아래에 만들고 그 T 를 돌려준다.
		/// </summary>
		public static T LoadPrefab<T>(Transform parent, string path) where T : Component
		{
			GameObject obj = ResourceLoader.GetInstance(ResourceLoader.DATA.UI, path);
			if (obj == null)
			{
				// A failed load returns null instead of throwing.
				return null;
			}

			// Setting parent this way keeps the world position. The local resets must come after
			// it so the object sits at the parent's origin with unit scale.
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			if (parent != null)
			{
				// Only the root takes the parent's layer. Children keep the layers set in the
				// prefab.
				obj.layer = parent.gameObject.layer;
			}

			T component = obj.GetComponent<T>();
			if (component == null)
			{
				// When the prefab lacks T, one is added rather than returning null.
				component = obj.AddComponent<T>();
			}
			return component;
		}

		/// <summary>
		/// 아래 위젯들 중 카메라에 붙는(비어 있는) 앵커를 UI 카메라에 붙인다.
		/// </summary>
		public static void SetAnchorCamera(Transform target)
		{
			if (target == null)
			{
				return;
			}

			Transform camera = null;
			// Prefers the first NGUI UICamera and falls back to Camera.main. With neither camera,
			// no anchor is touched.
			if (UICamera.list.Count > 0 && UICamera.list[0] != null)
			{
				camera = UICamera.list[0].transform;
			}
			else if (Camera.main != null)
			{
				camera = Camera.main.transform;
			}
			if (camera == null)
			{
				return;
			}

			// Inactive widgets are included, so they are already anchored when shown later.
			foreach (UIRect rect in target.GetComponentsInChildren<UIRect>(true))
			{
				SetAnchorTarget(rect.leftAnchor, camera);
				SetAnchorTarget(rect.rightAnchor, camera);
				SetAnchorTarget(rect.bottomAnchor, camera);
				SetAnchorTarget(rect.topAnchor, camera);
			}
		}

		private static void SetAnchorTarget(UIRect.AnchorPoint point, Transform camera)
		{
			// Only an anchor with no target but a non-zero relative or absolute offset gets the
			// camera. An anchor with both offsets at zero counts as unused, and an existing target
			// is never replaced.
			if (point != null && point.target == null && (point.relative != 0f || point.absolute != 0))
			{
				point.target = camera;
			}
		}
		#endregion

		#region Widget
		/// <summary>
		/// 버튼을 켜고 끈다. isChangeColor 면 버튼 아래 위젯들도 꺼질 때 회색, 켜질 때 흰색으로 칠한다.
		/// </summary>
		public static void SetButtonEnable(UIButton button, bool isEnable, bool isChangeColor = false)
		{
			if (button == null)
			{
				return;
			}

			button.isEnabled = isEnable;

			if (isChangeColor)
			{
				// Overwrites the colour of every widget under the button, inactive ones and its
				// own included. Enabling sets white, not whatever colour the widgets had before.
				Color color = isEnable ? Color.white : Color.gray;
				foreach (UIWidget widget in button.GetComponentsInChildren<UIWidget>(true))
				{
					widget.color = color;
				}
			}
		}

		/// <summary>토글을 켜고 끈다 (같은 오브젝트의 버튼도 함께)</summary>
		public static void SetButtonEnable(this UIToggle toggle, bool isEnable)
		{
			if (toggle == null)
			{
				return;
			}

			toggle.enabled = isEnable;
			// The paired button goes through SetButtonEnable without recolouring. A toggle without
			// a UIButton only has the toggle component switched.
			SetButtonEnable(toggle.GetComponent<UIButton>(), isEnable);
		}

		/// <summary>게이지 : value / max (0~1)</summary>
		public static void SetValue(UIProgressBar bar, float value, float max)
		{
			if (bar == null)
			{
				return;
			}
			// A max of zero or less gives an empty bar instead of dividing by zero. For example
			// 30/120 gives 0.25, and 150/120 is clamped to 1.
			bar.value = max > 0f ? Mathf.Clamp01(value / max) : 0f;
		}

		/// <summary>채우기 스프라이트 : 0~1</summary>
		public static void SetValue(UIBasicSprite sprite, float value)
		{
			if (sprite == null)
			{
				return;
			}
			sprite.fillAmount = Mathf.Clamp01(value);
		}

		/// <summary>리그 아이콘 (리그 테이블의 아틀라스, 스프라이트)</summary>
		public static void SetLeagueImage(UISprite sprite, int leagueIdx)
		{
			if (sprite == null)
			{
				return;
			}

			TablePVPLeague.Data data = GetLeagueData(leagueIdx);
			if (data == null)
			{
				// An unknown league clears the sprite name so no stale icon remains.
				sprite.spriteName = string.Empty;
				return;
			}

			// An empty atlas keeps the sprite's current atlas, and only the sprite name changes.
			if (string.IsNullOrEmpty(data.atlas) == false)
			{
				sprite.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(data.atlas);
			}
			sprite.spriteName = data.sprite;
		}

		/// <summary>리그 이름</summary>
		public static void SetLeagueName(UILabel label, int leagueIdx)
		{
			if (label == null)
			{
				return;
			}

			TablePVPLeague.Data data = GetLeagueData(leagueIdx);
			label.text = data != null ? data.name : string.Empty;
		}

		private static TablePVPLeague.Data GetLeagueData(int leagueIdx)
		{
			TablePVPLeague table = SingletonBase<TableManager>.Instance.Get<TablePVPLeague>();
			if (table == null || table.IsContainsKey(leagueIdx) == false)
			{
				return null;
			}
			return table.GetData(leagueIdx);
		}

		/// <summary>아바타 얼굴 : 코스튬이 있으면 코스튬, 없으면 유닛 테이블의 그림</summary>
		public static void SetAvatarImage(UISprite sprite, int avatarIdx, int costumeIdx)
		{
			if (sprite == null)
			{
				return;
			}

			string atlas = string.Empty;
			string spriteName = string.Empty;

			TableUnitCostume tableCostume = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>();
			// A costume found in the costume table wins. Any costume index missing from that table
			// falls back to the unit's picture.
			if (tableCostume != null && tableCostume.IsContainsKey(costumeIdx))
			{
				TableUnitCostume.Data costume = tableCostume.GetData(costumeIdx);
				atlas = costume.atlas;
				spriteName = costume.sprite_name;
			}
			else
			{
				TableUnit.Data unit = GlobalFunction.GetTableUnit(avatarIdx);
				if (unit != null)
				{
					atlas = unit.atlas;
					spriteName = unit.sprite_name;
				}
			}

			// If neither table gives an atlas, the atlas is kept and the sprite name may end up
			// empty.
			if (string.IsNullOrEmpty(atlas) == false)
			{
				sprite.atlas = SingletonBase<AtlasManager>.Instance.GetAtlas(atlas);
			}
			sprite.spriteName = spriteName;
		}
		#endregion

		#region Text
		/// <summary>레벨 글자 "Lv.N" (digitType 은 라벨 종류 : 모두 같은 모양)</summary>
		public static string GetLevelString(int level, int digitType = 0)
		{
			return string.Format("Lv.{0}", level);
		}

		/// <summary>숫자를 천 단위 쉼표로</summary>
		public static string ConvertNumberValue(int value)
		{
			// Uses the current culture's group separator, so 1234567 shows as "1,234,567" where
			// that separator is a comma.
			return value.ToString("#,0");
		}

		/// <summary>
		/// 남은 초를 글자로. isDigit 이면 "시:분:초" 모양 (basePart 가 MINUTE 면 "분:초", SECOND 면 "초"),
		/// 아니면 "1d 2h 3m 4s" 모양. textId 가 있으면 그 문자열의 {0} 에 넣는다.
		/// </summary>
		public static string ConvertTimeText(int seconds, bool isDigit = false, int textId = 0, ETIME_BASE_PART basePart = ETIME_BASE_PART.NONE_TWIN)
		{
			if (seconds < 0)
			{
				// Past times clamp to zero so no part of the text turns negative.
				seconds = 0;
			}

			string text = isDigit ? ConvertDigitTime(seconds, basePart) : ConvertUnitTime(seconds, basePart);

			// textId 0, or a text that is missing or empty, leaves the bare time text.
			if (textId != 0)
			{
				string format = GlobalFunction.GetString(textId);
				if (string.IsNullOrEmpty(format) == false)
				{
					text = string.Format(format, text);
				}
			}
			return text;
		}

		/// <summary>지금(로컬 시간)부터 goalTime 까지 남은 시간 글자</summary>
		public static string ConvertTimeText(DateTime goalTime, bool isDigit = false)
		{
			// The seconds cast truncates, so 59.9 s left shows as 59. basePart stays at the
			// default NONE_TWIN.
			return ConvertTimeText((int)(goalTime - GlobalBase<TimeManager>.Instance.LocalDateTime).TotalSeconds, isDigit);
		}

		private static string ConvertDigitTime(int seconds, ETIME_BASE_PART basePart)
		{
			switch (basePart)
			{
				case ETIME_BASE_PART.SECOND:
					// Total seconds, padded to at least two digits; 125 shows as "125".
					return seconds.ToString("00");
				case ETIME_BASE_PART.MINUTE:
					// Minutes do not wrap at 60; 3725 shows as "62:05".
					return string.Format("{0:00}:{1:00}", seconds / kSecondsPerMinute, seconds % kSecondsPerMinute);
				default:
					// Hours do not wrap at 24; 90061 shows as "25:01:01".
					return string.Format("{0:00}:{1:00}:{2:00}", seconds / kSecondsPerHour, (seconds % kSecondsPerHour) / kSecondsPerMinute, seconds % kSecondsPerMinute);
			}
		}

		private static string ConvertUnitTime(int seconds, ETIME_BASE_PART basePart)
		{
			int[] values;
			string[] units;

			switch (basePart)
			{
				case ETIME_BASE_PART.HOUR:
					// Days fold into hours; 90061 becomes 25h 1m 1s.
					values = new int[] { seconds / kSecondsPerHour, (seconds % kSecondsPerHour) / kSecondsPerMinute, seconds % kSecondsPerMinute };
					units = new string[] { "h", "m", "s" };
					break;
				case ETIME_BASE_PART.MINUTE:
					values = new int[] { seconds / kSecondsPerMinute, seconds % kSecondsPerMinute };
					units = new string[] { "m", "s" };
					break;
				case ETIME_BASE_PART.SECOND:
					values = new int[] { seconds };
					units = new string[] { "s" };
					break;
				default:
					values = new int[] { seconds / kSecondsPerDay, (seconds % kSecondsPerDay) / kSecondsPerHour, (seconds % kSecondsPerHour) / kSecondsPerMinute, seconds % kSecondsPerMinute };
					units = new string[] { "d", "h", "m", "s" };
					break;
			}

			// maxParts counts slots from the first non-zero unit, zero units in between included.
			// With NONE_TWIN, 3601 gives "1h" because the zero minutes fill the second slot. 90061
			// gives "1d 1h". With NONE, 3601 gives "1h 1s".
			int maxParts = values.Length;
			if (basePart == ETIME_BASE_PART.NONE_ONE)
			{
				maxParts = 1;
			}
			else if (basePart == ETIME_BASE_PART.NONE_TWIN)
			{
				maxParts = 2;
			}

			// 0 이 아닌 가장 큰 단위부터 maxParts 개의 자리 (0 인 자리는 쓰지 않는다)
			StringBuilder sb = new StringBuilder();
			int count = 0;
			for (int i = 0; i < values.Length && count < maxParts; ++i)
			{
				// Leading zero units do not use up a slot.
				if (count == 0 && values[i] == 0)
				{
					continue;
				}
				++count;
				// A zero unit inside the window uses its slot but prints nothing.
				if (values[i] == 0)
				{
					continue;
				}
				if (sb.Length > 0)
				{
					sb.Append(' ');
				}
				sb.Append(values[i]).Append(units[i]);
			}
			// When every part is zero, the text is "0" with the smallest unit, e.g. "0s".
			if (sb.Length == 0)
			{
				sb.Append(0).Append(units[units.Length - 1]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// 날짜를 글자로 : textId 문자열에 {0}년 {1}월 {2}일 {3}시 {4}분 {5}초 를 넣는다. 문자열이 없으면 "yyyy-MM-dd HH:mm".
		/// </summary>
		public static string ConvertDateTimeText(DateTime dateTime, int textId)
		{
			string format = GlobalFunction.GetString(textId);
			if (string.IsNullOrEmpty(format))
			{
				return dateTime.ToString("yyyy-MM-dd HH:mm");
			}
			// The text may use any of {0} to {5}. A higher placeholder index throws
			// FormatException. The year is unpadded; the other parts are pre-padded to two digits.
			return string.Format(format, dateTime.Year, dateTime.Month.ToString("00"), dateTime.Day.ToString("00")
				, dateTime.Hour.ToString("00"), dateTime.Minute.ToString("00"), dateTime.Second.ToString("00"));
		}

		/// <summary>직업(클래스 아이콘 이름)의 글자</summary>
		public static string GetJobString(string jobType)
		{
			return ToDisplayName(jobType, string.Empty);
		}

		/// <summary>공격 분류 (Global.DEF_ATTACK_TYPE)</summary>
		public static string GetAttackTypeString(byte attackType)
		{
			// A byte with no named enum member prints as its number.
			return ToDisplayName(((Global.DEF_ATTACK_TYPE)attackType).ToString(), "DEF_ATTACK_TYPE_");
		}

		public static string GetAttackTypeString(TableUnitSkill.Data unitSkillData)
		{
			if (unitSkillData == null)
			{
				return string.Empty;
			}
			return GetAttackTypeString(unitSkillData.attack_type);
		}

		/// <summary>공격 대상 (Global.DEF_ATTACK_TARGET_TYPE)</summary>
		public static string GetTargetTypeString(byte targetType)
		{
			return ToDisplayName(((Global.DEF_ATTACK_TARGET_TYPE)targetType).ToString(), "DEF_ATTACK_TARGET_TYPE_");
		}

		/// <summary>스킬 지정 대상 (Global.DEF_UNIT_SKILL_TARGET_TYPE)</summary>
		public static string GetSkillTargetSubTypeString(TableUnitSkill.Data unitSkillData)
		{
			if (unitSkillData == null)
			{
				return string.Empty;
			}
			return ToDisplayName(((Global.DEF_UNIT_SKILL_TARGET_TYPE)unitSkillData.skill_target_sub_type).ToString(), "DEF_UNIT_SKILL_TARGET_TYPE_");
		}

		/// <summary>AI 탐색 대상 하나</summary>
		public static string GetTargetAIString(Global.SearchType searchType)
		{
			return ToDisplayName(searchType.ToString(), string.Empty);
		}

		/// <summary>AI 탐색 순서 : "A > B > C"</summary>
		public static string GetTargetAIString(Global.SearchType[] searchTypes)
		{
			if (searchTypes == null)
			{
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < searchTypes.Length; ++i)
			{
				// NONE entries are skipped, so a null array or one that is all NONE gives an empty
				// string.
				if (searchTypes[i] == Global.SearchType.NONE)
				{
					continue;
				}
				if (sb.Length > 0)
				{
					sb.Append(" > ");
				}
				sb.Append(GetTargetAIString(searchTypes[i]));
			}
			return sb.ToString();
		}

		/// <summary>
		/// 유닛 AI 의 탐색 대상들을 targetString 에 앞에서부터 채운다 (AI 테이블의 1차 탐색).
		/// 추가 항목(addTitle, addString)은 비운다.
		/// </summary>
		public static void GetAITargetString(TableUnit.Data dataUnit, ref string[] targetString, ref string addTitle, ref string addString)
		{
			addTitle = string.Empty;
			addString = string.Empty;

			if (targetString == null)
			{
				// A null array is replaced by a one-slot array, which the caller receives through
				// ref.
				targetString = new string[1];
			}
			for (int i = 0; i < targetString.Length; ++i)
			{
				// Every slot is cleared first, so slots past the last found target end up empty,
				// including on the early return.
				targetString[i] = string.Empty;
			}

			TableAI tableAI = SingletonBase<TableManager>.Instance.Get<TableAI>();
			if (dataUnit == null || tableAI == null || tableAI.IsContainsKey(dataUnit.ai_idx) == false)
			{
				return;
			}

			TableAI.Data dataAI = tableAI.GetData(dataUnit.ai_idx);
			int index = 0;
			// NONE entries take no slot. Targets beyond the array length are dropped.
			for (int i = 0; i < dataAI.search_1.Length && index < targetString.Length; ++i)
			{
				if (dataAI.search_1[i] == Global.SearchType.NONE)
				{
					continue;
				}
				targetString[index++] = GetTargetAIString(dataAI.search_1[i]);
			}
		}

		/// <summary>"ENUM_NAME" 를 "Enum Name" 으로</summary>
		private static string ToDisplayName(string name, string prefix)
		{
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}
			// The prefix is removed only when the name starts with it.
			if (prefix.Length > 0 && name.StartsWith(prefix))
			{
				name = name.Substring(prefix.Length);
			}

			// Empty pieces are dropped, so doubled or edge underscores leave no blank words:
			// "FOO__BAR_" becomes "Foo Bar".
			string[] words = name.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < words.Length; ++i)
			{
				// Invariant casing keeps the result the same on every device locale.
				words[i] = words[i].Substring(0, 1).ToUpperInvariant() + words[i].Substring(1).ToLowerInvariant();
			}
			return string.Join(" ", words);
		}
		#endregion

		#region Unit status
		private static string AddSign(string text, bool isAdd)
		{
			return isAdd ? "+" + text : text;
		}

		/// <summary>체력</summary>
		public static string GetHPString(int value, bool isAdd = false)
		{
			return AddSign(value.ToString("#,0"), isAdd);
		}

		/// <summary>그 레벨의 체력 + addValue</summary>
		public static string GetHPString(TableUnit.Data dataUnit, int level, int addValue)
		{
			return GetHPString(GetUnitHP(dataUnit, level) + addValue, false);
		}

		/// <summary>공격력</summary>
		public static string GetDamageString(int value, bool isAdd = false)
		{
			return AddSign(value.ToString("#,0"), isAdd);
		}

		/// <summary>그 레벨의 공격력 + addValue</summary>
		public static string GetDamageString(TableUnit.Data dataUnit, int level, int addValue)
		{
			return GetDamageString(GetUnitDamage(dataUnit, level) + addValue, false);
		}

		/// <summary>공격 속도(초)</summary>
		public static string GetAttackSpeedString(float value, bool isAdd = false)
		{
			return AddSign(value.ToString("0.##"), isAdd);
		}

		/// <summary>value 에 버프로 더해진 addValue 를 더한 공격 속도</summary>
		public static string GetAttackSpeedString(float value, float addValue)
		{
			return GetAttackSpeedString(value + addValue, false);
		}

		public static string GetAttackSpeedString(TableUnitSkill.Data unitSkillData, float addValue)
		{
			return GetAttackSpeedString(GetSkillAttackSpeed(unitSkillData) + addValue, false);
		}

		/// <summary>사거리(m)</summary>
		public static string GetAttackRangeString(float value, bool isAdd = false)
		{
			return AddSign(value.ToString("0.##"), isAdd);
		}

		public static string GetAttackRangeString(float value, float addValue)
		{
			return GetAttackRangeString(value + addValue, false);
		}

		public static string GetAttackRangeString(TableUnitSkill.Data unitSkillData, float addValue)
		{
			return GetAttackRangeString(GetSkillAttackRange(unitSkillData) + addValue, false);
		}

		/// <summary>이동 속도(m/s)</summary>
		public static string GetMoveSpeedString(float value, bool isAdd = false)
		{
			return AddSign(value.ToString("0.##"), isAdd);
		}

		public static string GetMoveSpeedString(TableUnit.Data dataUnit, float addValue)
		{
			return GetMoveSpeedString(GetUnitMoveSpeed(dataUnit) + addValue, false);
		}

		/// <summary>아바타 최대 레벨 (군대 건물의 생산량 칸) + addValue</summary>
		public static string GetAvatarMaxLevelString(int value, float addValue)
		{
			// addValue is truncated before adding: 30 plus 2.9 shows "Lv.32".
			return GetLevelString(value + (int)addValue);
		}

		/// <summary>컬렉션 효과로 더해지는 체력</summary>
		public static int UnitAddStatus_HP(TableUnit.Data dataUnit, int level)
		{
			// The percent applies to the base HP at that level and is truncated, then the flat
			// bonus is added. Base 1000 with 15 percent and flat 20 gives 170.
			return (int)(GetUnitHP(dataUnit, level) * GetCollection(dataUnit, Global.COLLECTIONTYPE.UCol_HPPct) * 0.01f)
				+ GetCollection(dataUnit, Global.COLLECTIONTYPE.UCol_HP);
		}

		/// <summary>컬렉션 효과로 더해지는 공격력</summary>
		public static int UnitAddStatus_Damage(TableUnit.Data dataUnit, int level)
		{
			return (int)(GetUnitDamage(dataUnit, level) * GetCollection(dataUnit, Global.COLLECTIONTYPE.UCol_AtkPct) * 0.01f)
				+ GetCollection(dataUnit, Global.COLLECTIONTYPE.UCol_Atk);
		}

		/// <summary>컬렉션 효과로 더해지는 공격 속도(초, 빨라지면 음수)</summary>
		public static float UnitAddStatus_AttackSpeed(TableUnit.Data dataUnit, TableUnitSkill.Data unitSkillData)
		{
			// The result is negative because a bonus shortens the attack interval. The flat value
			// is in milliseconds. A 2 s interval with 10 percent and flat 100 gives -0.3.
			return -(GetSkillAttackSpeed(unitSkillData) * GetCollection(dataUnit, Global.COLLECTIONTYPE.UCol_AtkSpdPct) * 0.01f
				+ GetCollection(dataUnit, Global.COLLECTIONTYPE.UCol_AtkSpd) * 0.001f);
		}

		/// <summary>컬렉션 효과로 더해지는 사거리</summary>
		public static float UnitAddStatus_AtkRange(TableUnit.Data dataUnit, TableUnitSkill.Data unitSkillData)
		{
			// Range has only a percent bonus, with no flat term.
			return GetSkillAttackRange(unitSkillData) * GetCollection(dataUnit, Global.COLLECTIONTYPE.UCol_AtkRanPct) * 0.01f;
		}

		/// <summary>컬렉션 효과로 더해지는 이동 속도</summary>
		public static float UnitAddStatus_MoveSpeed(TableUnit.Data dataUnit)
		{
			// The flat move bonus is in hundredths, the same scale as move_speed.
			return GetUnitMoveSpeed(dataUnit) * GetCollection(dataUnit, Global.COLLECTIONTYPE.UCol_MovePct) * 0.01f
				+ GetCollection(dataUnit, Global.COLLECTIONTYPE.UCol_Move) * 0.01f;
		}

		private static int GetUnitHP(TableUnit.Data dataUnit, int level)
		{
			if (dataUnit == null)
			{
				return 0;
			}
			// Level 1 or below is the base value, and each level above adds one increase. hp 500
			// with an increase of 50 at level 3 gives 600.
			return dataUnit.hp + dataUnit.hp_increase * Mathf.Max(0, level - 1);
		}

		private static int GetUnitDamage(TableUnit.Data dataUnit, int level)
		{
			if (dataUnit == null)
			{
				return 0;
			}
			return dataUnit.ap + dataUnit.ap_increase * Mathf.Max(0, level - 1);
		}

		private static float GetUnitMoveSpeed(TableUnit.Data dataUnit)
		{
			// The table stores hundredths: 350 becomes 3.5.
			return dataUnit != null ? dataUnit.move_speed * 0.01f : 0f;
		}

		private static float GetSkillAttackSpeed(TableUnitSkill.Data unitSkillData)
		{
			// The cooltime is stored in milliseconds: 1500 becomes 1.5 s.
			return unitSkillData != null ? unitSkillData.skill_cooltime * 0.001f : 0f;
		}

		private static float GetSkillAttackRange(TableUnitSkill.Data unitSkillData)
		{
			return unitSkillData != null ? unitSkillData.attack_distance * 0.01f : 0f;
		}

		/// <summary>유닛 종류(아바타/미니언)에 맞는 사용자 컬렉션 효과 값</summary>
		private static int GetCollection(TableUnit.Data dataUnit, Global.COLLECTIONTYPE type)
		{
			// A null unit makes every bonus zero. Avatars read the avatar collection; every other
			// unit type reads the minion collection.
			if (dataUnit == null)
			{
				return 0;
			}

			UserDataManager user = GlobalBase<UserDataManager>.Instance;
			Dictionary<Global.COLLECTIONTYPE, CodeStage.AntiCheat.ObscuredTypes.ObscuredInt> dic =
				dataUnit.unit_type == (byte)Global.DEF_UNIT_TYPE.DEF_UNIT_TYPE_AVATAR ? user.dicAvatarCollectionData : user.dicMinionCollectionData;

			CodeStage.AntiCheat.ObscuredTypes.ObscuredInt value;
			if (dic != null && dic.TryGetValue(type, out value))
			{
				return value;
			}
			return 0;
		}
		#endregion
	}
}
