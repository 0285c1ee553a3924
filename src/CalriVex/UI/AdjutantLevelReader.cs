/*
 * Loads adjutant level data from the "Data/AdjutantUp" text resource into a list of id/level/value
 * records, and answers lookups against that list by linear search. Load fills the list only once,
 * and GetValue returns 0 until it has run.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CalriVex
{
    class AdjutantLevelReader : Singleton<AdjutantLevelReader>
    {
        private List<AdjutantValue> adj;

        public AdjutantLevelReader()
        {
            adj = new List<AdjutantValue>();
        }

        public void Load()
        {
            // A non-empty list means the data is already loaded, so repeated calls do nothing.
            if (adj.Count != 0)
            {
                return;
            }

            TextAsset txtAss = ResourcesManager.GetInstance().Load("Data/AdjutantUp") as TextAsset;
            string[] lines = txtAss.text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].Trim();
                if (string.IsNullOrEmpty(lines[i]))
                { continue; }
                if (lines[i].StartsWith("#") == false)
                { continue; }
                // Splits on runs of whitespace; index 0 holds the "#" token and fields 1 to 3 are
                // id, level and value, so a short line throws.
                string[] splits = Regex.Split(lines[i], @"\s+");

                AdjutantValue cvt = new AdjutantValue() ;
                cvt.id = int.Parse(splits[1]);
                // A level above 65535 makes ushort.Parse throw, even though the field is uint.
                cvt.level = ushort.Parse(splits[2]);
                cvt.value = uint.Parse(splits[3]);
                adj.Add(cvt);
            }
        }
        /// <summary>
        /// Returns the first record matching both id and level, or 0 when nothing matches.
        /// </summary>
        public uint GetValue(uint id, uint level)
        {
            foreach (var cvt in adj)
            {
                if (cvt.id == id && cvt.level == level)
                {
                    return cvt.value;
                }
            }
            return 0;
        }
    }

    public class AdjutantValue
    {
        public int id;
        public uint level;
        public uint value;
    }
}
