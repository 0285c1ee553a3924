using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;

namespace CalriVex
{
    public class ResourcesUtil : MonoBehaviour
    {
        private static ResourcesUtil instance = null;
        private static GameObject obj = null;
        private string strFixedURL;
        private string strSerlURL_Android;
        private string strSerlURL_IOS;
        private string strApk_URL;

        /// <summary>
        /// PC和OBB的区别，PC的游戏资源放在Build目录下面，未压缩，OBB是Androdi平台上的特有目录
        /// </summary>
        private string strAppURL = Application.streamingAssetsPath + "/";

        private bool isReleasing = true;
        private int nIndex = 0;
        private AssetBundle[] bundles;
        private WWW dataCache;
        private string strAssetName;
        /// <summary>
        /// 存储所有的动态加载的Prefab，用作查询
        /// </summary>
        private static Dictionary<string, int> ResDic;
        public static ResourcesUtil GetInstance()
        {
            if (instance == null)
            {
                obj = new GameObject();
                obj.name = "ResourcesUtil";
                instance = obj.AddComponent(typeof(ResourcesUtil)) as ResourcesUtil;
                DontDestroyOnLoad(obj);
            }

            return instance;
        }

        private ResourcesUtil()
        {
            ResDic = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
            isDone = false;
            bIDontCare = false;
        }

        
        public void Init()
        {
            StartCoroutine(InitPathes());
        }

        private IEnumerator InitPathes()
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                strFixedURL = PatcherConfig.GetInstance().strSerlURL_Android;
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                strFixedURL = PatcherConfig.GetInstance().strSerlURL_IOS;
            }
            else
            {
                strFixedURL = "file:///" + Application.dataPath + "/patch/";
            }
            
            WWW downloadVersion = null;
            if (PatcherConfig.GetInstance().bCDN)
                downloadVersion = new WWW(strFixedURL + "Version.txt?" + DateTime.Now.Ticks);
            else
                downloadVersion = new WWW(strFixedURL + "Version.txt");
            yield return downloadVersion;

            if (!string.IsNullOrEmpty(downloadVersion.error))
            {
                ShowError(downloadVersion.error, 4);
                yield break;
            }

            string strApkVersion = null;
            Dictionary<string, PacthInfo> versionDic = PatcherUtils.GetInstance().ReadVersion(downloadVersion.text, out strApkVersion);
            nAssetCount = versionDic.Count;
            if (Application.platform != RuntimePlatform.Android)
                strAppURL = "file:///" + strAppURL;
            WWW localVersion = new WWW(strAppURL + "Version.txt");
            yield return localVersion;

            string strLocalApkVersion = null;
            Dictionary<string, PacthInfo> localVersionDic = PatcherUtils.GetInstance().ReadVersion(localVersion.text, out strLocalApkVersion);
            string strFilter = null;
            Dictionary<string, PacthInfo> localCache = PatcherUtils.GetInstance().ReadLocalVersion(out strFilter);

            isReleasing = true;
            foreach (KeyValuePair<string, PacthInfo> kv in versionDic)
            {
                dataCache = null;
                if (localVersionDic.ContainsKey(kv.Key) && localVersionDic[kv.Key].nVer == versionDic[kv.Key].nVer)
                {
                    if (Caching.IsVersionCached(strAppURL + kv.Key, kv.Value.nVer) == false)
                    {
                        strAssetName = kv.Key;
                        dataCache = WWW.LoadFromCacheOrDownload(strAppURL + kv.Key, kv.Value.nVer);
                        yield return dataCache;
                    }
                    
                }
                if (dataCache != null)
                {
                    if (!string.IsNullOrEmpty(dataCache.error))
                    {
                        DebugUtil.GetInstance().Log(dataCache.error);
                        strError = PatcherConfig.GetInstance().listTextRes[5];
                    }
                    dataCache.Dispose();
                }
                nIndex++;
            }
            nIndex = 0;
            if (localCache.Count == 0)
                localCache = localVersionDic;

            isReleasing = false;
            // 不同的版本不一样
            if (Application.platform == RuntimePlatform.Android && strApkVersion != strLocalApkVersion)
            {
                string str = GetAssetSize(PatcherConfig.GetInstance().strApk_URL);
                str = String.Format(PatcherConfig.GetInstance().listTextRes[6], str);

                CloverUtils.OpenMessageBox(str, BaseDef.MSGBOX_TYPE.NORMAL, DownloadNewApk, null);

                strError = str;
                yield break;
            }

            bundles = new AssetBundle[versionDic.Count];

            foreach (KeyValuePair<string, PacthInfo> kv in versionDic)
            {
                dataCache = null;
                strAssetName = kv.Key;

                if (localVersionDic.ContainsKey(kv.Key) && localVersionDic[kv.Key].nVer == versionDic[kv.Key].nVer)
                    dataCache = WWW.LoadFromCacheOrDownload(strAppURL + kv.Key, kv.Value.nVer);
                else
                {
                    if (localCache.ContainsKey(kv.Key) && localCache[kv.Key].nVer != versionDic[kv.Key].nVer)
                    {
                       DelOldCache(kv.Key, localCache[kv.Key].nVer);
                    }
                    if (PatcherConfig.GetInstance().bCDN)
                        dataCache = WWW.LoadFromCacheOrDownload(strFixedURL + kv.Key + "?" + DateTime.Now.Ticks, kv.Value.nVer, kv.Value.dwCRC);
                    else
                        dataCache = WWW.LoadFromCacheOrDownload(strFixedURL + kv.Key, kv.Value.nVer, kv.Value.dwCRC);
                }

                yield return dataCache;

                if (dataCache != null && string.IsNullOrEmpty(dataCache.error))
                {
                    bundles[nIndex++] = dataCache.assetBundle;
                }
                else
                {
                    ShowError(dataCache.error, 1);
                    yield break;
                }
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                TextAsset xmlAsset = (TextAsset)bundles[nIndex - 1].mainAsset;
                doc.Load(new System.IO.StringReader(xmlAsset.text));
                XmlNode nodeResources = doc.SelectSingleNode("Resources");

                XmlNodeList nodeLst = nodeResources.ChildNodes;
                foreach (XmlElement element in nodeLst)
                {
                    ResDic.Add(element.Attributes["name"].Value, int.Parse(element.Attributes["patch"].Value));
                }

                PatcherUtils.GetInstance().SaveVersion2SD(downloadVersion.text);
            }
            catch(Exception e)
            {
                DebugUtil.GetInstance().Log(e.ToString());
                strError = PatcherConfig.GetInstance().listTextRes[10];
                yield break;
            }
            
            string strServerList = null ;
            if(Application.platform == RuntimePlatform.Android)
            {
                strServerList = PatcherConfig.GetInstance().serverlist_Android;
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                strServerList = PatcherConfig.GetInstance().serverlist_ios;
            }
            else
            {
                strServerList = "file:///" + Application.dataPath + "/patch/ServerList.txt";
            }
            
            WWW downloadServerList = null;
            if (PatcherConfig.GetInstance().bCDN)
                downloadServerList = new WWW(strServerList + "?" + DateTime.Now.Ticks);
            else
                downloadServerList = new WWW(strServerList);
            yield return downloadServerList;

            if (downloadServerList.error != null)
            {               
                ShowError(downloadServerList.error, 1);
                yield break;
            }
            else
            {
                GlobalConfig.GetInstance().LoadServerList(downloadServerList.text);
            }
           
            try
            {
                strError = "";
                isDone = true;
                Game.GetInstance();
            }
            catch (Exception e)
            {
                DebugUtil.GetInstance().Log(e.ToString());
                strError = e.ToString();
            }          
        }


        public bool isDone = false;
        private int nAssetCount = 0;
        public string strError;

        /// <summary>
        /// 一直转的等待，当鼠标点击屏幕的时候，直接退出
        /// </summary>
        /// <returns></returns>
        private IEnumerator Wait4Continue()
        {
            while(!bIDontCare);
            yield break;
        }

        /// <summary>
        /// 删除指定版本之前的缓存
        /// </summary>
        private void DelOldCache(string strPatch, int nVer)
        {
            uint nCount = 1;
            WWW.LoadFromCacheOrDownload(strFixedURL + strPatch, nVer, nCount);
        }

        /// <summary>
        /// Loads the specified name by change to this.
        /// </summary>
        /// <returns>The specified name.</returns>
        /// <param name="name">Name.</param>
        public UnityEngine.Object Load(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            
            if (ResDic.ContainsKey(name))
            {
                return bundles[ResDic[name]].Load(name);
            }
            else
            {
                return Resources.Load(name);
            }
            
        }
        
        public UnityEngine.Object Load(string name, System.Type type)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            
            if (ResDic.ContainsKey(name))
            {
                return bundles[ResDic[name]].Load(name, type);
            }
            else
            {
                return Resources.Load(name, type);
            }
        }

        /// <summary>
        /// 获取比较短的描述信息
        /// </summary>
        /// <returns>The process.</returns>
        public string GetProcess()
        {
            try
            {
                if (dataCache != null)
                {
                    return (isReleasing ? PatcherConfig.GetInstance().listTextRes[8] : PatcherConfig.GetInstance().listTextRes[9]) + strAssetName + ": " + dataCache.progress;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                DebugUtil.GetInstance().Log(e.ToString());
                return "";
            }
            
        }

        /// <summary>
        /// 坑爹的Unity内置进度条！！！10% 50%的进度条完全不服用
        /// </summary>
        /// <returns></returns>
        public float GetProgress0()
        {
            if (nAssetCount == 0)
                return 0;
            return (nIndex + 1) / (float)nAssetCount;
        }

        /// <summary>
        /// 获取指定的资源包
        /// </summary>
        /// <returns>The asset bundle.</returns>
        public AssetBundle GetAssetBundle(int index)
        {
            return bundles[index];
        }

        #region 
        /// <summary>
        /// 获取文件大小，如果小于1M，字符串返回多少K
        /// </summary>
        /// <param name="url">URL is Android down URL</param>
        /// <returns>The formatted size.</returns>
        private string GetAssetSize(string url)
        {
            try
            {
                System.Net.WebRequest webRequest = System.Net.WebRequest.Create(url);
                webRequest.Method = "HEAD";
                System.Net.WebResponse webRes = webRequest.GetResponse();
                long lSize = 0;
                string strSize = "0M";
                if (long.TryParse(webRes.Headers.Get("Content-Length"), out lSize))
                {
                    strSize = FromartAssetSize(lSize);
                }
                else
                {
                    strSize = "0M";
                }
                return strSize;

            }
            catch (Exception)
            {
                
                return "0M";
            }
        }

        private long GetAssetByteSize(string url)
        {
            try
            {
                System.Net.WebRequest webRequest = System.Net.WebRequest.Create(url);
                webRequest.Method = "HEAD";
                System.Net.WebResponse webRes = webRequest.GetResponse();
                long lSize = 0;
                long.TryParse(webRes.Headers.Get("Content-Length"), out lSize);
                return lSize;              
            }
            catch (Exception)
            {
                return 0;
            }
           
        }

        private string FromartAssetSize(long size)
        {
            string strSize = "";
            if (size < 1024 * 1024)
            {
                float fSize = size / 1024f;
                strSize = fSize.ToString("0.00") + " kb";
            }
            else
            {
                strSize = (size / 1024f / 1024f).ToString("0.00") + " M";
            }

            return strSize;              
        }

        private void DownloadNewApk()
        {
            if (PatcherConfig.GetInstance().bCDN)
                Application.OpenURL(PatcherConfig.GetInstance().strApk_URL + "?" + DateTime.Now.Ticks);
            else
                Application.OpenURL(PatcherConfig.GetInstance().strApk_URL);
            Application.Quit();
            #if UNITY_ANDROID
            AndroidUtils.GetInstance().Log("DownLoad New Apk!");
            #endif
        }

        private bool bIDontCare = false;

        /// <summary>
        /// 强制下跪，点击任意键
        /// </summary>
        private void DownloadAssetDontCare()
        {
            bIDontCare = true;
        }


        private void ByeBye()
        {
            Application.Quit();
        }

        void ShowError(string str, int nTextIndex)
        {
            if (str.Contains("host"))
            {
                strError = PatcherConfig.GetInstance().listTextRes[17];
                CloverUtils.OpenMessageBox(strError, BaseDef.MSGBOX_TYPE.MSG_OK, ByeBye, null);
            }
            else
                strError = PatcherConfig.GetInstance().listTextRes[nTextIndex];
#if UNITY_ANDROID
            AndroidUtils.GetInstance().Log(str);
#endif
            DebugUtil.GetInstance().Log(str);
        }
        #endregion
    }
}
