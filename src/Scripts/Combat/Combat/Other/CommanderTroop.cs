/*
 * Builds and owns one scene object for a commander. It instantiates a model, or an empty object
 * when the model string is "0", then places, rotates and hides it and keeps a SkillController for
 * it. PlayAnim and GetCenter work on the children of obj, and Destroy removes the whole root.
 */
using UnityEngine;

namespace CalriVex
{
	/// <summary>
	/// 主将部队
	/// </summary>
	public class CommanderTroop
	{
		GameObject		root;
		
		public GameObject	obj;
		
		SkillController sc;
		
		public CommanderTroop( Vector3 pos, float fY, string model )
		{
			sc = new SkillController();
		    if( model != "0" ) {
                root = GameObject.Instantiate( ResourcesManager.GetInstance().Load("Model/" + model) ) as GameObject;
            }
		    else {
                root = new GameObject();
            }
			
			root.transform.position = pos;
			root.transform.eulerAngles	= new Vector3( 0.0f, fY, 0.0f );
			
			SetActive( false );
			
			// With exactly one child, obj is that child, so animations and the centre use its
			// children; otherwise obj is the root itself.
			if( 1 == root.transform.childCount )
				obj = root.transform.GetChild(0).gameObject;
			else
				obj = root;
		}
		
		public void PlayAnim( string name )
		{
			for( int i = 0 ; i < obj.transform.childCount ; ++i )
				obj.transform.GetChild(i).animation.Play( name );
		}

		public Vector3 GetCenter()
		{
			int count = obj.transform.childCount;
			

			// Needs at least one child; the first child seeds both corners. Only x and z are
			// widened, so the result keeps the first child's y. For example, children at x 0, 4
			// and 2 give min 0, max 4 and a centre x of 2.
			Vector3		min	= obj.transform.GetChild( 0 ).position;
			Vector3		max	= min;
			
			for( int i = 1 ; i < count ; ++i ) {
				
				Vector3 p = obj.transform.GetChild( i ).transform.position;
					
				if( p.x < min.x )
					min.x	= p.x;
				else if( p.x > max.x )
					max.x	= p.x;
				
				if( p.z < min.z )
					min.z	= p.z;
				else if( p.z > max.z )
					max.z	= p.z;
				
			}
			
			Vector3		halfVec	= max - min;

			return min + halfVec / 2.0f;
		}
		
		public SkillController GetSkillController()
		{
			return sc;
		}
		
		public void SetActive( bool value ) {
			root.SetActive( value );
		}

		public void Destroy()
		{
			GameObject.Destroy( root );
		}
	}
}
