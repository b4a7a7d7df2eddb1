/*
 * Hands out standing spots around its object to attacking units and tracks how full each spot is.
 * CalculateSurroundPositions fills 25 rings of grid nodes around the object's cells. The Approach
 * variants then search the rings from an outer index inward through GetNearestNode, which returns
 * the closest node with room and an offset inside it. The caller then deducts the unit's volume
 * from that node. A node holds 2 by default, or 1 when the next slot in its ring is empty. A unit
 * of SizeType 0 takes 1 and a unit of SizeType 1 takes 2. Capacities are kept across
 * CalculateSurroundPositions calls.
 */
using Pathfinding;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using JalroRio;

public class ObjectSurroundPositions : MonoBehaviour {
	/// <summary>
	/// Index = ring number, with 0 the ring closest to the object. Each list holds that ring's
	/// nodes in order, and the next index counts as the neighbouring node.
	/// </summary>
	private List<GridNode>[] surroundPositions;
	private Dictionary<GridNode, byte> surroundRemainVolume;		// byte -> 2비트 이진수로 표시 ex) 10 -> 1번칸 1, 2번칸 0
	private List<Transform> attackers;		// 공격하는 녀석들
	private Transform tr;
	private ObjectBase objectBase;

	void Awake() {
		this.surroundPositions		= new List<GridNode>[25];
		for (int i=0 ; i<this.surroundPositions.Length ; i++) {
			this.surroundPositions[i] = new List<GridNode>();
		}

		this.surroundRemainVolume = new Dictionary<GridNode, byte>();
		this.attackers	= new List<Transform>();
		this.tr			= this.transform;
		this.objectBase	= GetComponent<ObjectBase>();
	}

	public void SearchNextTarget() {
		for (int i=0 ; i<this.attackers.Count ; i++) {
			// Destroyed attackers compare equal to null in Unity and are skipped. The list can
			// hold the same attacker more than once, because each Approach call adds it again.
			if (this.attackers[i] == null) {
				continue;
			}
			this.attackers[i].SendMessage("SearchTarget", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Reset() {
		for (int i=0 ; i<this.surroundPositions.Length ; i++) {
			this.surroundPositions[i].Clear();
		}
	}

	private void ResetSurroundRemainVolume() {
		this.attackers.Clear();
		this.surroundRemainVolume.Clear();
	}

	public void CalculateSurroundPositions() {		// 건물의 최외곽 grid , 5x5 건물의 경우 16개 grid
		this.Reset();
		// The rings must be filled before any Approach call. If they are empty, every search finds
		// no node and the call fails.
		GlobalBase<PathNodeManager>.Instance.GetNodeAroundRegion(this.objectBase.CellPosX, this.objectBase.CellPosZ, this.objectBase.CellSizeX, this.objectBase.CellSizeZ, this.surroundPositions);
	}

	public void Approach(Transform attackerTransform) {
		this.attackers.Add(attackerTransform);
	}

	public bool ApproachNew(Transform attackerTransform, float range, out Vector3 surroundPosition) {
		surroundPosition = Vector3.zero;

		// 4가지 시야칸 중, 어디에 길이가 4인 유닛이 들어갈 자리가 남아있는지 찾고, 남은 자리를 저장
		UnitAttribute attr = attackerTransform.GetComponent<UnitAttribute>();

		// SizeType 0 gives volume 1 and SizeType 1 gives volume 2, matching the 1-or-2 capacity of
		// a node.
		byte unitVolume = (byte)(1 << attr.SizeType);
		GridNode surroundNode = null;
		// For range 1.5 this gives 4. The loop then tries rings 3, 2, 1 and 0 until a node with
		// room is found.
		int packet_range = Mathf.RoundToInt(range * 2) + 1;
		float offset = 10.5f;

		//packet_range를 벗어나면 무조건 -와 +area 반환하므로 결국 해당 그리드 중에 아무곳에 뿌려짐.
		float x = Random.Range(-offset, offset);
		float y = Random.Range(-0.5f, 0.5f);
		float z = Random.Range(-offset, offset);

		Vector3 randomOffset = VVector3.GetVec3(x, y, z);

		// GetNearestNode first sets the ref offset to zero, so after this loop randomOffset holds
		// only the in-node offset it computed.
		while(surroundNode == null && packet_range > 0) {
			surroundNode = GetNearestNode(attackerTransform, --packet_range, unitVolume, ref randomOffset);
		}

		if (surroundNode != null) {
			surroundPosition = (Vector3)surroundNode.position + randomOffset;
			// The node was registered in the dictionary during the search, so this indexer finds
			// it. A full node reaches 0 and is rejected by later searches.
			this.surroundRemainVolume[surroundNode] -= unitVolume;
			this.attackers.Add(attackerTransform);
			return true;
		}

		return false;
	}
	public bool Approach_Out(Transform attackerTransform, float range, out Vector3 surroundPosition) {
		// 4가지 시야칸 중, 어디에 길이가 4인 유닛이 들어갈 자리가 남아있는지 찾고, 남은 자리를 저장
		UnitAttribute attr = attackerTransform.GetComponent<UnitAttribute>();

		byte unitVolume = (byte)(1 << attr.SizeType);
		// The attacker is registered before the search, so SearchNextTarget reaches it even if no
		// spot is found.
		this.attackers.Add(attackerTransform);

		GridNode surroundNode = null;
		int packet_range = Mathf.RoundToInt(range * 2) + 1;
		// surroundPosition 최대 범위 24f
		packet_range = Mathf.Clamp(packet_range, 1, 24);

		// A small horizontal jitter of up to 0.3 per axis. It is kept apart from nodeOffset
		// because GetNearestNode resets the offset it is passed.
		float offset = 0.3f;

		//packet_range를 벗어나면 무조건 -와 +area 반환하므로 결국 해당 그리드 중에 아무곳에 뿌려짐.
		float x = Random.Range(-offset, offset);
		float y = Random.Range(-0.5f, 0.5f);
		float z = Random.Range(-offset, offset);

		Vector3 randomOffset = VVector3.GetVec3(x, 0.0f, z);

		Vector3 nodeOffset = Vector3.zero;
		while(surroundNode == null && packet_range > 0) {
			surroundNode = GetNearestNode(attackerTransform, --packet_range, unitVolume, ref nodeOffset);
		}

		if (surroundNode != null) {
			surroundPosition = (Vector3)surroundNode.position + nodeOffset + randomOffset;
			this.surroundRemainVolume[surroundNode] -= unitVolume;
			return true;
		}

		surroundPosition = Vector3.zero;
		return false;
	}
	public bool Approach(Transform attackerTransform, float range, ref Vector3 surroundPosition) {
		// 4가지 시야칸 중, 어디에 길이가 4인 유닛이 들어갈 자리가 남아있는지 찾고, 남은 자리를 저장
		UnitAttribute attr = attackerTransform.GetComponent<UnitAttribute>();

		byte unitVolume = (byte)(1 << attr.SizeType);
		this.attackers.Add(attackerTransform);

		GridNode surroundNode = null;
		// Unity's integer Random.Range excludes the upper bound, so one or two rings are added.
		// For range 1 the search starts at ring 2 or 3.
		int packet_range = Mathf.RoundToInt(range * 2) + Random.Range(1, 3);
		float offset = 10.5f;

		//packet_range를 벗어나면 무조건 -와 +area 반환하므로 결국 해당 그리드 중에 아무곳에 뿌려짐.
		float x = Random.Range(-offset, offset);
		float y = Random.Range(-0.5f, 0.5f);
		float z = Random.Range(-offset, offset);

		Vector3 randomOffset = VVector3.GetVec3(x, y, z);

		while(surroundNode == null && packet_range > 0) {
			surroundNode = GetNearestNode(attackerTransform, --packet_range, unitVolume, ref randomOffset);
		}

		if (surroundNode != null) {
			// On failure surroundPosition is left as the caller passed it, unlike the other
			// variants, which write Vector3.zero.
			surroundPosition = (Vector3)surroundNode.position + randomOffset;
			this.surroundRemainVolume[surroundNode] -= unitVolume;
			return true;
		}
		
		return false;
	}

	// range 번째 시야칸에서 가장 가까운 node를 찾는다.
	// 이때 사이즈 체크를 한다.
	private GridNode GetNearestNode(Transform attackerTransform, int range, byte volume, ref Vector3 offsetPosition) {
		GridNode nearestNode = null;
		GridNode nextNode = null;
		float nearestDis = float.MaxValue;
		int noVolumeCount = 0;		// volume 조건을 만족하는 node가 없을 경우를 위해

		offsetPosition = Vector3.zero;

		float distance_sqrMagnitude;
		// The object-to-attacker distance serves as the cutoff. In outer rings, only nodes no
		// farther from the attacker than the object's own position are kept, so units stay on
		// their side of the object.
		Vector3 distance = tr.position - attackerTransform.position;
		distance_sqrMagnitude = distance.sqrMagnitude;

		for(int idx_node = 0; idx_node < surroundPositions[range].Count; ++idx_node) {
			if ( this.surroundPositions[range][idx_node] == null ) {
				continue;
			}
			
			float n_distance_sqrMagnitude;
			Vector3 n_distance = (Vector3)this.surroundPositions[range][idx_node].position - attackerTransform.position;
			n_distance_sqrMagnitude = n_distance.sqrMagnitude;

			// Ring 0 has no such filter, so the nearest ring can always be used from any side.
			if ( range > 0 && distance_sqrMagnitude < n_distance_sqrMagnitude ) {
				continue;
			}

			byte nodeVolume = 1;
			// The ring wraps around, so the last node's neighbour is the first one.
			GridNode tempNextNode = (idx_node == (this.surroundPositions[range].Count - 1)? this.surroundPositions[range][0] : this.surroundPositions[range][idx_node + 1]);

			if(this.surroundRemainVolume.ContainsKey(this.surroundPositions[range][idx_node]) == false) {
				// Capacity is set the first time a node is seen. It is 2 when a neighbour exists
				// for a second unit to stand toward, and 1 when the next slot is empty.
				nodeVolume = tempNextNode == null ? (byte)1 : (byte)2;

				this.surroundRemainVolume.Add(this.surroundPositions[range][idx_node], nodeVolume);
			}
			else {
				nodeVolume = this.surroundRemainVolume[this.surroundPositions[range][idx_node]];
			}

			// A large unit (volume 2) also needs a non-empty neighbour, because it stands between
			// the two nodes.
			if(nodeVolume < volume || (tempNextNode == null && volume > 1)) {
				++noVolumeCount;
				continue;
			}

			float dis_sqrMagnitude;
			Vector3 d_distance = (Vector3)this.surroundPositions[range][idx_node].position - attackerTransform.position;
			dis_sqrMagnitude = d_distance.sqrMagnitude;

			if ( nearestDis > dis_sqrMagnitude) {
				nearestDis = dis_sqrMagnitude;
				nearestNode = this.surroundPositions[range][idx_node];
				nextNode = tempNextNode;
			}
		}

		if ( nearestNode != null ) {
			// Without a neighbour, the offset is a 0.1 step toward the object's centre. Otherwise
			// it is half the way to the next node.
			Vector3 nextOffset = nextNode == null ? (tr.position - (Vector3)nearestNode.position).normalized * 0.1f : ((Vector3)nextNode.position - (Vector3)nearestNode.position) / 2;
			// With remaining capacity 2, this gives (2 - 1) % 2 = 1, so the first unit stands
			// halfway to the neighbour. With capacity 1, it gives 2 % 2 = 0, so the second unit
			// stands on the node itself.
			int localVolume = 2 - (this.surroundRemainVolume[nearestNode] - 1);
			localVolume %= 2;
			offsetPosition += (nextOffset * localVolume);
		}
		else if ( range == 0 && noVolumeCount == this.surroundPositions[range].Count ) {
			for ( int i=0 ; i<this.surroundPositions[range].Count ; i++ ) {
				float dis_sqrMagnitude;
				Vector3 d_distance = (Vector3)this.surroundPositions[range][i].position - attackerTransform.position;
				dis_sqrMagnitude = d_distance.sqrMagnitude;

				if ( nearestDis > dis_sqrMagnitude ) {
					nearestDis = dis_sqrMagnitude;
					nearestNode = this.surroundPositions[range][i];
				}

				this.surroundRemainVolume[this.surroundPositions[range][i]] = (byte)2;
			}
		}

		return nearestNode;
	}
}
