/*
 * Steers a Unit around other units toward a target transform. Each RunBehaviour call raycasts up
 * to ScanDist on the UNIT layer; on a box hit it picks the corner of the struck face nearer the
 * target as an intermediate step, otherwise it heads straight for the target. The unit then turns
 * toward the step and moves one frame, clamped to the terrain. Arrival latches only near the
 * target itself, after which RunBehaviour returns at once.
 */
using UnityEngine;

namespace CalriVex
{
	public class UnitBehaviour
	{
		private const float 	ScanDist = 5;
		
		private Unit 			controledUnit;

		private bool 			arrived;

		private bool			calculateStep;

		private Vector3 		stepPosition;

		private Vector3 		stepDir;

		public UnitBehaviour(Unit unit)
		{
			controledUnit = unit;
			arrived = false;
			calculateStep = false;
		}


		public void RunBehaviour(Transform target)
		{

			if (arrived) return;

			// The mask limits the ray to the UNIT layer.
			LayerMask mask = 1 << LayerMask.NameToLayer("UNIT");

			RaycastHit hit;

			if (Physics.Raycast(new Ray(controledUnit.unitObj.transform.position, 
			                            target.position - controledUnit.unitObj.transform.position), out hit, ScanDist,  (int)mask))
			{
				// The hit object must carry a BoxCollider; its local half-extents describe the
				// struck face.
				BoxCollider boxCollider = hit.transform.GetComponent<BoxCollider>();
				float boundsHalfForward = boxCollider.size.z / 2;
				float boundsHalfRight = boxCollider.size.x / 2;
				Vector3 hitPointInBounds = hit.transform.InverseTransformPoint(hit.point);


				Vector3 p1 = Vector3.zero;
				
				Vector3 p2 = Vector3.zero;

				// Equals is this class's 0.5-tolerance compare, so a hit within 0.5 of a face
				// counts as that face. Faces are tested back, front, left, right, and p1 and p2
				// become that face's two corners.
				if (Equals(hitPointInBounds.z, -boundsHalfForward))	// 后
				{
					p1 = new Vector3(-boundsHalfRight, 0, -boundsHalfForward);
					p2 = new Vector3(boundsHalfRight, 0, -boundsHalfForward);
				}
				else if (Equals(hitPointInBounds.z, boundsHalfForward)) // 前
				{
					p1 = new Vector3(-boundsHalfRight, 0, boundsHalfForward);
					p2 = new Vector3(boundsHalfRight, 0, boundsHalfForward);
				}
				else if (Equals(hitPointInBounds.x, -boundsHalfRight)) // 左
				{
					p1 = new Vector3(-boundsHalfRight, 0, boundsHalfForward);
					p2 = new Vector3(-boundsHalfRight, 0, -boundsHalfForward);
				}
				else if (Equals(hitPointInBounds.x, boundsHalfRight)) // 右
				{
					p1 = new Vector3(boundsHalfRight, 0, -boundsHalfForward);
					p2 = new Vector3(boundsHalfRight, 0, boundsHalfForward);
				}
				else
				{
					// If no face matches, both corners stay at the box's local origin.
					Debug.LogError(hitPointInBounds);
					Debug.LogError("靠");
				}

				p1 = hit.transform.TransformPoint(p1);
				p2 = hit.transform.TransformPoint(p2);

				Vector3 w2p1 = target.position - p1;

				float distance1 = w2p1.sqrMagnitude;

				float distance2 = (target.position - p2).sqrMagnitude;

				// Squared distances rank the corners the same as true distances, so no square root
				// is needed.
				if (distance1 < distance2)
				{
					stepPosition = p1;
					stepDir = p1 - controledUnit.unitObj.transform.position;
				}
				else
				{
					stepPosition = p2;
					stepDir = p2 - controledUnit.unitObj.transform.position;
				}

				stepDir.Normalize();
				stepDir.y = 0;

				// Pushes the step two units further along its direction. If that point lands
				// inside the box, the step moves two units back instead.
				if (!InsideCollider(stepPosition + stepDir * 2, hit))
				{
					stepPosition += stepDir * 2;
				}
				else
				{
					stepPosition -= stepDir * 2;
				}
			}
			else
			{
				stepPosition = target.position;

				stepDir = (target.position - controledUnit.unitObj.transform.position);
				stepDir.Normalize();
				stepDir.y = 0;
			}

			// Facing lerps at a speed-scaled rate while UpdateMove translates along stepDir, so
			// facing can lag the movement for a few frames.
			Quaternion rotat = Quaternion.LookRotation(stepDir);


			controledUnit.unitObj.transform.rotation = Quaternion.Lerp(
				controledUnit.unitObj.transform.rotation,
				rotat,
				Time.deltaTime * controledUnit.speed);


			calculateStep = true;

			UpdateMove(target);
		}

		/// <summary>
		/// Tests only local x and z against the box extents and ignores height. Points exactly on
		/// an edge count as outside.
		/// </summary>
		public bool InsideCollider(Vector3 pos, RaycastHit hit)
		{
			pos = hit.transform.InverseTransformPoint(pos);
			BoxCollider boxCollider = hit.transform.GetComponent<BoxCollider>();
			float boundsHalfForward = boxCollider.size.z / 2;
			float boundsHalfRight = boxCollider.size.x / 2;

			if (pos.x < boundsHalfRight && pos.x > -boundsHalfRight && pos.z < boundsHalfForward && pos.z > -boundsHalfForward)
			{
				return true;
			}

			return false;
		}
		
		private void UpdateMove(Transform target)
		{
			if (!arrived)
			{
				controledUnit.PlayAnim(AnimName.Run);
				controledUnit.unitObj.transform.Translate(stepDir * Time.deltaTime * controledUnit.speed, Space.World);

				controledUnit.unitObj.transform.position = CloverUtils.ClampToTerrain(controledUnit.unitObj.transform.position);

				float dis = Vector3.Distance(controledUnit.unitObj.transform.position, stepPosition);
				
				// Within 0.5 of the step, the step is done. Arrival latches only when the step
				// equals the target position exactly, as it does on the no-obstacle branch.
				if (dis < 0.5f)
				{
					if (System.Object.Equals(stepPosition, target.position))
					{
						arrived = true;
					}
					
					calculateStep = false;
				}
			}
		}

		/// <summary>
		/// Tolerance compare |a − b| &lt; 0.5: 1.9 and 2.3 match, but 1.9 and 2.5 do not.
		/// </summary>
		private bool Equals(float first, float second)
		{
			return Mathf.Abs(first - second) < 0.5f;
		}
	}
}
