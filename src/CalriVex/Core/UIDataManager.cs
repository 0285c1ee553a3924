/*
 * Caches a UI page's descendant GameObjects by name. InitDM must run first: it sets the root and
 * fills the cache. GetUIObject and GetUIElem then answer from the cache, or search under the root
 * and cache what they find. InitText separately replaces marked label text with string-table
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    //缓存一个界面的所有控件，用名字做索引
    public class UIDataManager
    {
        private GameObject root;
        private Dictionary<string, GameObject> dicUIObj = new Dictionary<string, GameObject>();

        public void InitDM(GameObject go)
        {
            root = go;
            dicUIObj.Clear();
            Cache(go.transform);
        }

        private void Cache(Transform tr)
        {
            for (int i = 0; i < tr.childCount; ++i)
            {
                Transform child = tr.GetChild(i);
                // The walk is depth-first, parent before children, and the first object seen under
                // a name wins: if children A and B each hold an X, the X under A is cached.
                if (!dicUIObj.ContainsKey(child.name))
                {
                    dicUIObj.Add(child.name, child.gameObject);
                }
                Cache(child);
            }
        }

        //没有缓存的控件到界面下面去找（名字或路径），找到后缓存
        public GameObject GetUIObject(string strName)
        {
            GameObject go;
            // A cached object that Unity has destroyed compares equal to null, so it falls through
            // to a fresh search and is cached again.
            if (dicUIObj.TryGetValue(strName, out go) && go != null)
            {
                return go;
            }
            Transform tr = CloverUtils.FindChild(root.transform, strName);
            if (tr == null)
            {
                // This fallback treats strName as a path relative to root, and the result is
                // cached under that same string.
                tr = root.transform.Find(strName);
            }
            if (tr == null)
            {
                return null;
            }
            dicUIObj[strName] = tr.gameObject;
            return tr.gameObject;
        }

        public T GetUIElem<T>(string strName) where T : Component
        {
            GameObject go = GetUIObject(strName);
            return go == null ? null : go.GetComponent<T>();
        }

        //固定文字：文字为 "#文件号,编号" 的UILabel换成文字表里的文字
        public void InitText(GameObject go)
        {
            UILabel[] labels = go.GetComponentsInChildren<UILabel>(true);
            for (int i = 0; i < labels.Length; ++i)
            {
                string text = labels[i].text;
                if (!string.IsNullOrEmpty(text) && text.StartsWith("#"))
                {
                    // The text after # must hold two comma-separated unsigned integers; otherwise
                    // Parse or the indexing throws.
                    string[] ss = text.Substring(1).Split(',');
                    labels[i].text = StringUtil.GetInstance().GetString(uint.Parse(ss[0]), uint.Parse(ss[1]));
                }
            }
        }
    }
}
