/*
 * Plays the result screen's star reveal: for each earned star, in turn, its particle effect starts
 * and its icon switches from the back sprite to the filled one, and all particles are paused a
 * little later.
 */
using UnityEngine;
using System.Collections;

namespace UI_Result
{
	public class Result_Star : MonoBehaviour
	{
		private UISprite[] starIcons;
		private ParticleSystem[] starParticles;

		private void Init()
		{
			Transform root = this.transform;

			// Looked up again on every SetStar, and every icon is reset to the empty back sprite.
			starIcons = new UISprite[3] { root.FindChild("1").GetComponent<UISprite>(), root.FindChild("2").GetComponent<UISprite>(), root.FindChild("3").GetComponent<UISprite>() };
			starParticles = new ParticleSystem[3] { root.FindChild("1/FX_UI_result_star/star_b").GetComponent<ParticleSystem>(), root.FindChild("2/FX_UI_result_star/star_b").GetComponent<ParticleSystem>(), root.FindChild("3/FX_UI_result_star/star_b").GetComponent<ParticleSystem>() };

			if (starIcons != null)
			{
				for (int i = 0; i < starIcons.Length; i++)
				{
					starIcons[i].spriteName = "Icon_Star_big_Back";
				}
			}

			if (starParticles != null)
			{
				for (int i = 0; i < starParticles.Length; i++)
				{
					starParticles[i].gameObject.SetActive(false);
				}
			}
		}

		public void SetStar(int star_cnt)
		{
			Init();

			OnReset();

			// Stops an earlier reveal still in progress before starting a new one.
			StopAllCoroutines();
			StartCoroutine(StarEffectPlay(star_cnt));
		}

		public void OnReset()
		{
			if (starParticles != null)
			{
				for (int i = 0; i < starParticles.Length; i++)
				{
					starParticles[i].gameObject.SetActive(false);
				}
			}
		}

		private IEnumerator StarEffectPlay(int starcnt)
		{
			int cnt = 0;
			while (true)
			{
				if (cnt < starcnt)
				{
					starParticles[cnt].gameObject.SetActive(true);
					StartCoroutine(ChangeStar(cnt));
					cnt++;
					// With 2 stars, particles start at 0 and 0.5 seconds and icons fill at 0.9 and
					// 1.4 seconds; PauseStar runs 2.2 seconds after the loop ends at 1.0, i.e. at
					// 3.2.
					yield return YieldInsturctionCache.WaitForSeconds(0.5f);
				}
				else
				{
					Invoke("PauseStar", 2.2f);
					yield break;
				}
			}
		}

		private IEnumerator ChangeStar(int arraynum)
		{
			yield return YieldInsturctionCache.WaitForSeconds(0.9f);

			starIcons[arraynum].spriteName = "Icon_Star_big";
		}

		protected void PauseStar()
		{
			if (starParticles != null)
			{
				for (int i = 0; i < starParticles.Length; i++)
				{
					starParticles[i].Pause(true);
				}
			}
		}

		public void OnRelease()
		{
			starParticles = null;
		}
	}
}
