/*
 * Holds the fields of one tip: label, icon, count, a time value and display flags.
 */
using CalriVex;
using UnityEngine;

namespace BaseDef
{
	public class TipsData
	{
		public string label;
		public string icon;
		public int count;
		public float lastTime;
		public bool show = false;
		public bool forcePlay = false;
		public bool bPlayed = false;
    }
}
