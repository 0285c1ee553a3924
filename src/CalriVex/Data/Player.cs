/*
 * Fills a region player's identity, position, level, rank and follower from a shape-add message,
 * and picks the model from military rank and sex. DecodeFormData4Display reads the fields in a
 * fixed order, derives the model ID through GetDisplayData and then initialises beyonetta with
 * this player as owner. ChangeModel repeats the same lookup after rank or sex changes and rebuilds
 * the model.
 */
using UnityEngine;
using USocket.Messages;

namespace CalriVex
{
    // 区域中的玩家(他人与主角)
    public class Player : Shape
    {
        public Beyonetta beyonetta = new Beyonetta();       // 跟随的副官

        // 区域中其他玩家的显示数据(MSG_S2C_RGN_ADDSHAPE)
        public void DecodeFormData4Display(UMessage msg)
        {
            // Each read advances the message, so this order must match the sender exactly;
            // reordering shifts every later value.
            ID = msg.ReadGuid();
            name = msg.ReadString();
            float x = msg.ReadSingle();
            float z = msg.ReadSingle();
            SetPosition(x, z);
            tagPPty.btSex = msg.ReadByte();
            tagPPty.wLevel = msg.ReaduShort();
            tagPPty.wVIP = msg.ReaduShort();
            tagPPty.wMilitaryRank = msg.ReaduShort();
            uint dwAdjutant = msg.ReadUInt();
            // Needs btSex and wMilitaryRank, which are read above.
            SetDisplayID(GetDisplayData().strModelID);
            beyonetta.Init(dwAdjutant, this);
        }

        // 军衔与性别对应的形象
        public Militaryrank.DisplayData GetDisplayData()
        {
            // A sex of 0 falls back to key 1. For example, btSex 0 looks up dicDisplay[1] and
            // btSex 2 looks up dicDisplay[2].
            byte cSex = tagPPty.btSex == 0 ? (byte)1 : tagPPty.btSex;
            return Singleton<MilitaryrankReader>.GetInstance().GetMilitaryrank(tagPPty.wMilitaryRank).dicDisplay[cSex];
        }

        public void ChangeModel(ushort wMilitaryRank, byte btSex)
        {
            tagPPty.wMilitaryRank = wMilitaryRank;
            tagPPty.btSex = btSex;
            ChangeModel();
        }

        // 按当前军衔重建模型
        public void ChangeModel()
        {
            SetDisplayID(GetDisplayData().strModelID);
            if (obj)
            {
                // When a model already exists, its current position is copied into target before
                // InitModel runs.
                target = obj.transform.position;
            }
            InitModel();
        }
    }
}
