/*
 * Places a troop's living units onto a formation shape read from text files, then tracks their
 * movement until they all arrive. Transform maps the formation type and the troop's cMaxUnitCount
 * to a file name. It decodes that file once into a static cache shared by all instances, turns its
 * segments into evenly spaced world points, and sends the nearest unassigned unit to each point.
 * UpdateFormation is then called repeatedly; it returns true once every unit captured by Transform
 * finishes moving, and it switches the troop back to FREE.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CalriVex
{
	/// <summary>
	/// 阵型
	/// </summary>
	public class Formation
	{
		private class FormationData
		{
			public class Segment
			{
				public Vector3 vec0;
				public Vector3 vec1;
				public int num;
			}
			
			public List<Segment> segList;
						
			public FormationData()
			{
				segList = new List<Segment>();
			}
		}
		
		
		/// <summary>
		/// Keyed by the resource name built in Transform, in the form count/fmt_name. Each file is
		/// decoded at most once per process.
		/// </summary>
		static Dictionary<string,FormationData> formationDic = new Dictionary<string,FormationData>();
		
		private Troop		troop;
		private List<Unit>	liveUnitList;
		
		/// <summary>
		/// Marks which entries of liveUnitList already have a slot during one Transform call; its
		/// indexes match liveUnitList.
		/// </summary>
		private bool[]	flag;
				
		public bool 	transforming;
		
		public FmtType 	m_eType;
		
		public Formation( Troop troop ) 
		{
			this.troop = troop;
			this.transforming = false;
			m_eType = FmtType.FMT_NORMAL;
		}
		
		void Decode( string name )
		{
			TextAsset txt = ResourcesManager.GetInstance().Load( "Formation/"+name, typeof(TextAsset) ) as TextAsset;
			if(txt == null)
				Debug.LogError("没有阵型文件:"+name);
			
			string[] line = txt.text.Split('\n');
						
			bool 	isODD			= bool.Parse(line[0]);
			int		segmentCount	= int.Parse(line[1]);
									
			Vector3[] vecs = new Vector3[segmentCount];
			int i;
			for( i = 0 ; i < segmentCount ; ++i ) {
				string[] nums = line[i+2].Split(',');
				vecs[i] = new Vector3( float.Parse(nums[0], CultureInfo.InvariantCulture), 0.0f, float.Parse(nums[1], CultureInfo.InvariantCulture) );
			}
			
			int segCount;
			// When the bool is true, the points form a chain and each neighbouring pair is a
			// segment, so 4 points give 3 segments. Otherwise the points are taken in separate
			// pairs, so 4 points give 2 segments.
			if(isODD)
				segCount = segmentCount - 1;
			else
				segCount = segmentCount/2;
			
			int[] segs = new int[segCount];
			
			for( i = 0 ; i < segCount ; ++i ) {
				
				segs[i] = int.Parse( line[i+2+segmentCount] );
			}
			
			FormationData fd = new FormationData();
			
			for( i = 0 ; i < segCount ; ++i ) {
				FormationData.Segment seg = new FormationData.Segment();
				if(isODD) {
					seg.vec0	= vecs[i];
					seg.vec1	= vecs[i+1];
				}
				else {
					seg.vec0	= vecs[i*2];
					seg.vec1	= vecs[i*2+1];
				}
				
				seg.num		= segs[i];
				
				fd.segList.Add(seg);
			}
						
			// Add throws if the name is already present; Transform calls Decode only after
			// ContainsKey fails.
			formationDic.Add(name, fd);
			
			Resources.UnloadAsset( txt );
		}
		
		private string FmtType2Name( FmtType eType )
		{
			switch( eType ) {
			case FmtType.FMT_NORMAL:
				return "fmt_normal";
                case FmtType.FMT_ATT:
                return "fmt_att";
          	  case FmtType.FMT_LONGATT:
          		  return "fmt_att_long";
			default:
				DebugUtil.GetInstance().Log( "没有该阵型:" + eType );
				break;
			}
			
			return null;
			
		}
		
		public void Transform( FmtType eType, float offset = 0.0f )
		{
			m_eType = eType;
			string name = troop.armyData.cMaxUnitCount + "/" + FmtType2Name( eType );

			if( !formationDic.ContainsKey( name ) )
				Decode( name );
			
			FormationData fd = formationDic[name];
						
			liveUnitList	= troop.GetLiveUnitList();
			int unitIndex		= 0;
			
			bool flagOut = false;
					
			flag = null;
			flag = new bool[liveUnitList.Count];
			
			for( int f = 0 ; f < flag.Length ; ++f )
				flag[f] = false;

			Vector3 pivot = troop.position;
			
			for( int i = 0 ; !flagOut && i < fd.segList.Count ; ++i )
			{
				Vector3 start	= troop.GetRotation() * fd.segList[i].vec0 + pivot + troop.forward * offset;
				Vector3 end		= troop.GetRotation() * fd.segList[i].vec1 + pivot + troop.forward * offset;
																	
				Vector3 tempVec = Vector3.zero;
				// Spacing places num points on the segment, including both ends. For example,
				// start (0,0,0), end (4,0,0) and num 3 give a step of 2 and points at 0, 2 and 4.
				// With num 1 the step stays zero and the single point is the start.
				if( fd.segList[i].num > 1 )
					tempVec = (end - start) / (fd.segList[i].num - 1);
				
				for( int j = 0 ; !flagOut && j < fd.segList[i].num ; ++j )
				{
					// Stops once every live unit has a slot, so extra slots stay empty. If there
					// are fewer slots than units, the leftover units are not moved.
					if(unitIndex >= liveUnitList.Count) {
						flagOut = true;
						break;
					}
					
					Vector3	vf = start + tempVec * j;
					// Greedy matching: each slot, in file order, takes the closest unit not yet
					// assigned, so earlier slots get first pick.
					int index = FindNearestUnitAtPoint( vf, liveUnitList );
					liveUnitList[index].MoveTo( vf, troop.armyData.eArmyState, troop.forward );
					++unitIndex;
				}
			}
			
			flag = null;
			
			this.transforming = true;
			// The state changes only after the loop, so each MoveTo above received the state the
			// troop had before Transform.
			troop.armyData.eArmyState = TroopState.TRANSFORM;
			troop.SetPlayingAnim( AnimName.NULL );
			troop.tagTFPty.fMoveSpeed = 0.0f;
		}


        /// <summary>
        /// Calls UpdateMove on every unit captured by Transform, each time it runs. It returns true
        /// only on the call where all of them report done; later calls return false because
        /// transforming has been cleared.
        /// </summary>
        public bool UpdateFormation()
		{
            if( transforming )
			{
                int count = 0;
				
				for( int i = 0 ; i < liveUnitList.Count ; ++i )
				{
					if( liveUnitList[i].UpdateMove() )
					{
						count++;
					}
				}
				
				if( count == liveUnitList.Count )
				{
					transforming = false;
					//TroopState eState,切换为自由状态
					troop.armyData.eArmyState = TroopState.FREE;
					return true;
				}
            }
			return false;
		}
		
		/// <summary>
		/// Returns a permutation of 0..segCount-1 built from segCount/2 random swaps. Random.Range
		/// with int arguments excludes its maximum, so both picks stay in range, and equal picks
		/// are skipped.
		/// </summary>
		private int[] RandomSegment( int segCount ) 
		{
			int[] 	randomSegArray = new int[segCount];
			
			for( int i = 0 ; i < segCount ; ++i )
				randomSegArray[i] = i;
			
			for( int i = 0 ; i < segCount / 2 ; ++i ) {
				int 	index		= UnityEngine.Random.Range( 0, segCount );
				int 	randomNum 	= UnityEngine.Random.Range( 0, segCount );
				if(index != randomNum) {
					int temp = randomSegArray[index];
					randomSegArray[index] = randomSegArray[randomNum];
					randomSegArray[randomNum] = temp;
				}
			}
			return randomSegArray;
		}
		
		/// <summary>
		/// Uses the same shuffle as RandomSegment, applied to unit indices.
		/// </summary>
		private int[] RandomUnit( int unitCount )
		{
			int[] 	randomUnitArray = new int[unitCount];
			
			for(int i = 0; i < unitCount; i++)
				randomUnitArray[i] = i;
			
			for(int i  = 0; i < unitCount / 2; i++) {
				int 	index		= UnityEngine.Random.Range( 0, unitCount );
				int 	randomNum	= UnityEngine.Random.Range( 0, unitCount );
				if(index != randomNum) {
					int temp = randomUnitArray[index];
					randomUnitArray[index] = randomUnitArray[randomNum];
					randomUnitArray[randomNum] = temp;
				}
			}
			
			return randomUnitArray;
		}
		
		/// <summary>
		/// Measures distance on the ground plane by zeroing y on both sides. The strict less-than
		/// keeps the lowest index on ties. Transform never requests more points than there are live
		/// units, so an unflagged unit always remains.
		/// </summary>
		int FindNearestUnitAtPoint( Vector3 point, List<Unit> list )
		{
			point.y = 0.0f;
			
			float	miniDist = float.MaxValue;
			
			int	index = 0;
			
			for( int i = 0 ; i < list.Count ; ++i ) 
			{
				Vector3 tempVec = list[i].unitObj.transform.position;
				tempVec.y = 0.0f;
				float dist = Vector3.Distance( point, tempVec );
				
				if( !flag[i] && dist < miniDist )
				{
					miniDist = dist;
					index = i;
				}				
			}
			
			flag[index] = true;
			
			return index;
		}
	}
}
