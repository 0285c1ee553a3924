/*
 * Declares two ranking records and a lazily created helper, ClientTool. ClientTool copies raw
 * bytes into a marshalled struct, finds tagged scene objects by name, and maps item grades 1–4 to
 * colors, markup tags and image ids. It also builds a trade number and extracts the digits from a
 * string. Its methods share no state beyond the single instance.
 */
using UnityEngine;
using System;
using BaseDef;

namespace BaseDef
{
    public class TagWorshipInfo
    {
        public byte type;
        public UInt16 count;
        public Guid guid;
        public string name;
        public UInt16 level;
        public UInt16 mLevel;
        public byte cSex;
        public UInt32 fight;
        public UInt32 nParam;
        public UInt16 wVip;
        public bool canWorship;	//是否能膜拜

    }

    public class tagRankInfo
    {
        public UInt16 nRank;
        public Guid guid;
        public string strPlayerName;
        public byte cSex;
        public UInt16 wMilitaryRank;
        public UInt32 nLevel;
        public UInt32 nParam;
        public UInt32 nParam1;
        public UInt32 nParam2;
    }
}

public class ClientTool
{
    /// <summary>
    /// Creates the instance on the first call and returns that same one afterwards. There is no
    /// locking, so simultaneous first calls could each create one.
    /// </summary>
    public static ClientTool getClientTool()
    {
        if (tool == null)
        {
            tool = new ClientTool();
        }
        return tool;
    }

    /// <summary>
    /// Copies exactly Marshal.SizeOf(strcutType) bytes from the start of bytes into unmanaged
    /// memory, then marshals them into a new boxed instance. bytes must hold at least that many
    /// bytes or Marshal.Copy throws. The finally frees the buffer even if either step throws.
    /// </summary>
    public object BytesToStruct(byte[] bytes, Type strcutType)
    {
        //得到结构体的大小
        int size = System.Runtime.InteropServices.Marshal.SizeOf(strcutType);
        //分配结构体大小的内存空间
        IntPtr structPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
        try
        {
            //将byte数组拷贝到分配好的内存空间
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, structPtr, size);
            //将内存空间转换为目标结构体
            //返回结构体
            return System.Runtime.InteropServices.Marshal.PtrToStructure(structPtr, strcutType);
        }
        finally
        {
            //释放内存空间
            System.Runtime.InteropServices.Marshal.FreeHGlobal(structPtr);
        }
    }

    public GameObject FindUI(string strName)
    {
        // Returns the first active UI-tagged object whose name matches exactly, or null.
        GameObject[] gb = GameObject.FindGameObjectsWithTag("UI");
        foreach (GameObject g in gb)
        {
            if (g.name == strName)
            {
                return g;
            }
        }
        return null;
    }

    public GameObject FindNPC(string strName)
    {
        // Same search as FindUI, over objects tagged "npc".
        GameObject[] gb = GameObject.FindGameObjectsWithTag("npc");
        foreach (GameObject g in gb)
        {
            if (g.name == strName)
            {
                return g;
            }
        }
        return null;
    }

    /// <summary>
    /// Channels are written as n/255 to fit Unity's 0–1 range, so 22/255 ≈ 0.086. Unknown grades
    /// give white when bGoods is true, otherwise gray at 34/255 ≈ 0.133.
    /// </summary>
    public UnityEngine.Color GetJinHunColor(int iGoodsGategory, bool bGoods = false)
    {
        if (iGoodsGategory == 1)
        {
            return new UnityEngine.Color(0, 255.0f / 255, 22.0f / 255);
        }
        else if (iGoodsGategory == 2)
        {
            return new UnityEngine.Color(0, 252.0f / 255, 255.0f / 255);
        }
        else if (iGoodsGategory == 3)
        {
            return new UnityEngine.Color(186.0f / 255, 0, 1);
        }
        else if (iGoodsGategory == 4)
        {
            return new UnityEngine.Color(1, 120.0f / 255, 0);
        }

        if (bGoods) return UnityEngine.Color.white;

        return new UnityEngine.Color(34.0f / 255f, 34.0f / 255f, 34.0f / 255f);
    }

    /// <summary>
    /// Hex tags match GetJinHunColor, so grade 1 "[00ff16]" is (0,255,22). Unknown grades give
    /// white, never the gray.
    /// </summary>
    public string GetJinHunColorEx(int iGoodsGategory)
    {
        if (iGoodsGategory == 1)
        {
            return "[00ff16]";
        }
        else if (iGoodsGategory == 2)
        {
            return "[00fcff]";
        }
        else if (iGoodsGategory == 3)
        {
            return "[ba00ff]";
        }
        else if (iGoodsGategory == 4)
        {
            return "[ff7800]";
        }

        return "[ffffff]";
    }

    public string GetQualityImage(int iGoodsGategory)
    {
        if (iGoodsGategory == 1)
        {
            return "50002285";
        }
        else if (iGoodsGategory == 2)
        {
            return "50002281";
        }
        else if (iGoodsGategory == 3)
        {
            return "50002284";
        }
        else if (iGoodsGategory == 4)
        {
            return "50002283";
        }

        return "50002286";
    }

    public string GetPaymentID()
    {
        System.Random random = new System.Random();
        // Tick count plus an unpadded value from 1 to 9999, so the length varies. For example,
        // ticks 638000000000000000 with 42 gives "63800000000000000042".
        string strTradeNo = System.DateTime.Now.Ticks.ToString() + random.Next(1, 10000).ToString();
        return strTradeNo;
    }

    /// <summary>
    /// Joins every ASCII digit in order and parses the result, so "Lv12a3" gives 123. If there are
    /// no digits, strRet stays null and int.Parse throws. Values above int.MaxValue throw
    /// OverflowException.
    /// </summary>
    public int GetMathByStr(string str)
    {
        int iRetNum = 0;
        string strRet = null;

        foreach (char ch in str)
        {
            if (ch >= '0' && ch <= '9')
            {
                strRet = strRet + ch;
            }
        }
        iRetNum = int.Parse(strRet);
        return iRetNum;
    }
    /// <summary>
    /// Backing field for getClientTool; it stays null until the first call.
    /// </summary>
    private static ClientTool tool = null;
}
