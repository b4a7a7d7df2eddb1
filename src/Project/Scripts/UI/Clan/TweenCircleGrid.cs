// Game tween (its source is missing): spreads the active children evenly on an arc around the object; the arc's start and finish angles (degrees) tween from/to.
using UnityEngine;

public class TweenCircleGrid : UITweener
{
	public float fromStartAngle;
	public float toStartAngle;
	public float fromFinishAngle;
	public float toFinishAngle;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		float startAngle = Mathf.Lerp(fromStartAngle, toStartAngle, factor);
		float finishAngle = Mathf.Lerp(fromFinishAngle, toFinishAngle, factor);

		Transform tran = transform;
		int count = 0;
		for (int i = 0; i < tran.childCount; ++i)
		{
			if (tran.GetChild(i).gameObject.activeSelf)
				++count;
		}

		int index = 0;
		for (int i = 0; i < tran.childCount; ++i)
		{
			Transform child = tran.GetChild(i);
			if (child.gameObject.activeSelf == false)
				continue;

			// 각 자식은 지금의 반지름을 지키고 각도만 바꾼다
			float radius = new Vector2(child.localPosition.x, child.localPosition.y).magnitude;
			float angle = count > 1 ? Mathf.Lerp(startAngle, finishAngle, (float)index / (count - 1)) : startAngle;
			float rad = angle * Mathf.Deg2Rad;
			child.localPosition = new Vector3(Mathf.Cos(rad) * radius, Mathf.Sin(rad) * radius, child.localPosition.z);
			++index;
		}
	}
}
