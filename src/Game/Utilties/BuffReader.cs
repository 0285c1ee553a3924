/*
 * Loads the buff table once into an id-keyed dictionary and hands out copies on request. Load must
 * run before GetBuff; a later Load returns early once anything is loaded.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

namespace CalriVex
{
   public class BuffReader : Singleton<BuffReader> 
    {

      private Dictionary<uint, BuffData> buffDic = new Dictionary<uint, BuffData>();

        public void Load()
        {
            if (buffDic.Count != 0)
            {
                return;
            }

            UnityEngine.TextAsset textAssert = (UnityEngine.TextAsset)ResourcesManager.GetInstance().Load("Data/BuffData");
            string[] str = textAssert.text.Split('\n');

            for (int i = 0; i < str.Length; i++)
            {
                if (!string.IsNullOrEmpty(str[i]))
                {
                    // Columns split on whitespace: 0 is the id, 1 is "effectType,value", 4 the
                    // icon name and 5 a string id in the buff string file; columns 2 and 3 are not
                    // read.
                    string[] tempData = Regex.Split(str[i], "\\s+");

                    BuffData tempBuffData = new BuffData();
                    tempBuffData.id = uint.Parse(tempData[0]);
                    string[] tempEffect = tempData[1].Split(',');
                    tempBuffData.value = float.Parse(tempEffect[1], CultureInfo.InvariantCulture);
                    tempBuffData.effectType = uint.Parse(tempEffect[0]);
                    tempBuffData.lastRound = 0;
                    tempBuffData.surplusRound = tempBuffData.lastRound;
                    tempBuffData.buffIcon = tempData[4];
                    tempBuffData.buffDesc = StringUtil.GetInstance().GetString((uint)StringFile.Buff, uint.Parse(tempData[5]));

                    buffDic.Add(tempBuffData.id, tempBuffData);                  
                }

            }

        } 

        public BuffData GetBuff(uint id)
        {
            // Returns the Clone() result rather than the stored entry, or null with a log line for
            // unknown ids.
            if (buffDic.ContainsKey(id))
            {
                return buffDic[id].Clone() as BuffData;
            }
            UnityEngine.Debug.Log("can't find buff id:" + id);
            return null;
        }

       
    }

        

   }
