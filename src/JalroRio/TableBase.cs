using System;
using UnityEngine;

namespace JalroRio
{
	/// <summary>
	/// 모든 테이블의 바탕. TableManager 가 게임 오브젝트에 붙이고,
	/// 복호화한 CSV 텍스트를 Load 로 넘기면 CSVLoader 로 읽어 Read 에 맡긴다.
	/// </summary>
	public abstract class TableBase : MonoBehaviour
	{
		#region variable

		private bool m_isLoaded = false;

		#endregion

		#region property

		public bool IsLoaded
		{
			get { return m_isLoaded; }
		}

		#endregion

		/// <summary>
		/// CSV 텍스트를 읽는다. 읽지 못하면 false.
		/// </summary>
		public bool Load(string text)
		{
			// Cleared first, so a failed reload leaves IsLoaded false even though Read may already
			// have filled part of the data.
			m_isLoaded = false;

			if (string.IsNullOrEmpty(text))
			{
				return false;
			}

			try
			{
				CSVLoader csvLoader = new CSVLoader(text);
				Read(csvLoader);
			}
			catch (Exception e)
			{
				// Errors from parsing or Read are logged and reported as false, not thrown.
				Debug.LogError(GetType().Name + " : " + e.Message);
				return false;
			}

			m_isLoaded = true;
			return true;
		}

		/// <summary>
		/// 테이블마다 행을 읽어 자기 자료를 채운다.
		/// </summary>
		public abstract void Read(CSVLoader csvLoader);
	}
}
