/*
 * Represents one soldier of a troop as a GameObject on the UNIT layer, driven by a
 * DeifyAnimController. MoveTo sets a target, then repeated UpdateMove calls walk toward it. Speed
 * comes from the parent troop, and a per-type sensitivity sets both the animation delay and how
 * fast Swerve turns. Death tints the material gray and makes UpdateMove report done.
 */
using UnityEngine;

namespace CalriVex
{
	public class Unit
	{
		public GameObject	unitObj;

		private DeifyAnimController dac;
	
		public Troop parent;

		public UnitBehaviour behaviour;

		private Vector3		target;

		private TroopState	ts;

		private Vector3		troopDir;

		public float		speed;

		private float		sensitivity;

		private bool 		arrived;


		private float		fDelyTimer;

		private bool		isSwerve;

		public float		fDely;

		private bool 		death;

		public Unit(string unitName, Material material, Troop parent)
		{
			behaviour = new UnitBehaviour(this);
			
			this.parent = parent;

			speed = parent.tagTFPty.fMoveSpeed;

			// A zero move speed falls back to 5, so the unit still moves.
			if (speed == 0)
			{
				speed = 5;
			}

			sensitivity = CloverUtils.GenerateSensitivity((BaseDef.TROOP_TYPE)parent.tagTPty.wType);

			death = false;

			arrived = false;

			unitObj = new GameObject("Unit");
			unitObj.layer = LayerMask.NameToLayer("UNIT");

			dac = unitObj.AddComponent(typeof(DeifyAnimController)) as DeifyAnimController;
			// The delay is 0 to 0.4 plus 1/sensitivity; sensitivity 2 gives 0.5 to 0.9. This
			// staggers animation starts across units.
			fDely = Random.Range(0.0f, 0.4f) + 1.0f / sensitivity;
			dac.Init(unitName, material, fDely);

			unitObj.transform.localPosition = Vector3.zero;
			unitObj.transform.localRotation = Quaternion.identity;
			
			// Only when the max unit count is zero or less does the unit get a BoxCollider from
			// its renderer bounds, with the width doubled. UnitBehaviour's raycasts read this
			// collider's size.
			if (parent.armyData.cMaxUnitCount <= 0)
			{
				BoxCollider collider = unitObj.AddComponent<BoxCollider>();
				collider.center = unitObj.renderer.bounds.center;
				collider.size = unitObj.renderer.bounds.size;
				
				Vector3 vSize = new Vector3(collider.size.x * 2, collider.size.y, collider.size.z);
				collider.size = vSize;
			}
			
			fDelyTimer = 0.0f;
			isSwerve = true;
		}

		public void PlayAnim(AnimName aName)
		{
			dac.Play(aName);
		}
		
		public void PauseAnim()
		{
			dac.Pause();
		}
		
		public void PlayAnim()
		{
			dac.Play();
		}

		public void SetDeath(bool death)
		{
			this.death = death;
			if (death)
			{
				unitObj.renderer.material.color = Color.gray;
			}
			else
			{
				unitObj.renderer.material.color = Color.white;
			}
		}

		public bool IsDied()
		{
			return death;
		}

		public void MoveTo(Vector3 target, TroopState ts, Vector3 troopDir)
		{
			this.target = target;
			this.ts = ts;
			this.troopDir = troopDir;
			arrived = false;
			PlayAnim(AnimName.Run);
		}

		public bool UpdateMove()
		{
			if (!death && !arrived)
			{
				Vector3 pos = unitObj.transform.position;
				// Heights are zeroed so steering and arrival use ground-plane distance only.
				pos.y = 0;
				target.y = 0;
				
				if (target != pos)
				{
					unitObj.transform.forward = (target - pos).normalized;
				}

				unitObj.transform.Translate(unitObj.transform.forward * Time.deltaTime * speed, Space.World);
				PlayAnim(AnimName.Run);

				float distance = Vector3.Distance(pos, target);
				// The arrival radius is redrawn each frame between 0.4 and 1.25, so units stop at
				// slightly different distances. On arrival the unit faces troopDir and idles.
				if (distance < Random.Range(0.4f, 1.25f))
				{
					arrived = true;
					unitObj.transform.forward = troopDir;
					PlayAnim(AnimName.Idle);
				}
			}
			else if (death)
			{
				return true;
			}
			
			return arrived;
		}

		public float GetSensitivity()
		{
			return sensitivity;
		}

		/// <summary>
		/// The timer resets while the unit already faces rotation. Otherwise turning starts only
		/// after 2/sensitivity seconds, which is 1 second at sensitivity 2, then lerps at a rate
		/// scaled by sensitivity.
		/// </summary>
		public void Swerve(Quaternion rotation)
		{
			if ( unitObj.transform.rotation == rotation )
			{	
				isSwerve = false;
				fDelyTimer = 0; 
			}
			else
			{
				isSwerve = true;
			}
			
			if (isSwerve)
			{
				fDelyTimer += Time.deltaTime;
				if (fDelyTimer > 2.0f / sensitivity)
				{
					unitObj.transform.rotation = Quaternion.Lerp(unitObj.transform.rotation 
					                                             , rotation
					                                             , Time.deltaTime * sensitivity);
				}
			}
		}
	}
}
