// 屏蔽字表: Resources/Data/QNMLGB.txt, 每行一个屏蔽字, # 开头的行为注释
using System.Collections.Generic;

namespace CalriVex
{
    public class QNMLGB : Singleton<QNMLGB>
    {
        /// <summary>
        /// Holds the first column of each row from Data/QNMLGB.
        /// </summary>
        private List<string> listWord = new List<string>();

        public void Load()
        {
            // Reading happens only once something has been loaded, so an empty table is read again
            // on the next call.
            if (listWord.Count > 0)
            {
                return;
            }
            foreach (string[] values in GoodsReader.ReadRows("Data/QNMLGB"))
            {
                listWord.Add(values[0]);
            }
        }

        // 是否含屏蔽字
        public bool IsQNMLGB(string text)
        {
            for (int i = 0; i < listWord.Count; i++)
            {
                // Uses a plain case-sensitive substring match, so a word anywhere in the text
                // counts. With an empty list the result is false.
                if (text.Contains(listWord[i]))
                {
                    return true;
                }
            }
            return false;
        }

        // 屏蔽字换成 *
        public string QNMLGB2HEHE(string text)
        {
            for (int i = 0; i < listWord.Count; i++)
            {
                // Words are replaced in list order, each by as many asterisks as it has
                // characters. For example, a two-character word becomes **.
                text = text.Replace(listWord[i], new string('*', listWord[i].Length));
            }
            return text;
        }
    }
}
