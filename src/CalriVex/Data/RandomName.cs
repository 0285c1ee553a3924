// 随机名字表: Resources/Data/RandomName.txt
// 列: type name, type 为 0 姓 1 男名 2 女名(同 cSex), 以空白分隔, # 开头的行为注释
using System.Collections.Generic;

namespace CalriVex
{
    public class RandomName : Singleton<RandomName>
    {
        /// <summary>
        /// Indexed by the type column. It is null until the first GetRandomName call, and again
        /// after Clear.
        /// </summary>
        private List<string>[] listName;

        private void Load()
        {
            listName = new List<string>[] { new List<string>(), new List<string>(), new List<string>() };
            foreach (string[] values in GoodsReader.ReadRows("Data/RandomName"))
            {
                // The type must parse as an int from 0 to 2, since it is used directly as the
                // array index.
                listName[int.Parse(values[0])].Add(values[1]);
            }
        }

        // 随机的姓 + 对应性别的名
        public string GetRandomName(byte cSex)
        {
            if (listName == null)
            {
                Load();
            }
            List<string> first = listName[0];
            // cSex is used as the index as it stands, so 0 would draw the second part from the
            // surname list as well.
            List<string> last = listName[cSex];
            // The int overload of Random.Range excludes the max, so each entry can be chosen. Both
            // lists must be non-empty.
            return first[UnityEngine.Random.Range(0, first.Count)] + last[UnityEngine.Random.Range(0, last.Count)];
        }

        // 创建角色后不再需要
        public void Clear()
        {
            // The next GetRandomName call reloads the file.
            listName = null;
        }
    }
}
