/*
 * Handles the recruitment, device-report, guide, loading and shop traffic between the client and
 * the game server. Incoming recruitment replies are read field by field into the shared
 * conscription data of the RecruitReader singleton, and then the NewHirePage is redrawn if it is
 * open. Outgoing requests build a UMessage from a command id plus any fields in a fixed order and
 * send it through the socket. Shop bill info fills the Platform's product and subscription lists
 * and then sorts them.
 */
using System;
using UnityEngine;
using USocket.Cmd;
using USocket.Messages;
using System.IO;
using BaseDef;

using USocket.Net;
namespace CalriVex
{
    public partial class NetManager : MonoBehaviour
    {
        //======招募相关
        /// <summary>
        /// 收到招募信息后的处理
        /// </summary>
        /// <param name="msg"></param>
        public void OnConscriptionMessage(UMessage msg)
        {
            // The message type, cast to Command, picks the branch; unlisted types reach default
            // and are ignored.
            Command cmd = (Command)msg.GetMsgType();
            switch (cmd)
            {
                case Command.MSG_S2C_CONSCRIPTION_INFO:
                    // The singleton's conscription object is changed in place, so any view that
                    // reads it later sees these values.
                    ConscriptionData conscription = Singleton<RecruitReader>.GetInstance().conscription;
                    conscription.isQuestConscription = true;

                    // The fields must be read in exactly this order: short, uint, uint, byte,
                    // ushort. Reading them in any other order shifts every later value.
                    conscription.leftTime4B = msg.ReadShort();
                    // Each uint time from the server passes through CPlusTime2CSharp before it is
                    // stored in a DateTime field.
                    conscription.nextFreeTime4B = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());          //下一次免费时间
                    conscription.nextFreeTime4C = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());          //下一次免费时间

                    conscription.state4C = msg.ReadByte();
                    conscription.needTime4Surprise = msg.ReaduShort();                    //大招募所需次数
                    // With no B attempts left, the count is clamped to 0 and the next free time
                    // becomes midnight of the next server day, replacing the value just read. For
                    // example, server time 15:20 on the 3rd gives 00:00 on the 4th.
                    if (conscription.leftTime4B <= 0)
                    {
                        conscription.leftTime4B = 0;
                        DateTime now = Game.GetInstance().GetServerTime();
                        DateTime tomorrow = now.AddDays(1);
                        conscription.nextFreeTime4B = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 0, 0, 0);
                    }
                    // The page is redrawn only after every field is set, so it never shows a
                    // half-updated state.
                    RefreshNewHirePage();
                    break;
                case Command.MSG_S2C_CONSCRIPTION_DIAMOND:
                    {
                        //钻石招募
                        ConscriptionData data = Singleton<RecruitReader>.GetInstance().conscription;
                        data.nextFreeTime4B = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());   //下一次免费时间
                        // Only a state of 1 uses up an attempt; any other value leaves leftTime4B
                        // unchanged.
                        byte state = msg.ReadByte();
                        if (state == 1)
                        {
                            --data.leftTime4B;
                        }
                        // This is the same clamp as in the info case. A decrement from 1, or one
                        // that goes below 0, ends at 0 and sets the next free time to the
                        // following midnight.
                        if (data.leftTime4B <= 0)
                        {
                            data.leftTime4B = 0;
                            DateTime tomorrow = Game.GetInstance().GetServerTime().AddDays(1);
                            data.nextFreeTime4B = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day,0, 0, 0);
                        }
                        RefreshNewHirePage();
                    }
                    break;
                case Command.MSG_S2C_CONSCRIPTION_FREE_DIAMOND:
                    {
                        //免费招募
                        ConscriptionData data = Singleton<RecruitReader>.GetInstance().conscription;
                        // Only the C timer and the counter toward the big recruitment change here;
                        // leftTime4B is left as it was.
                        data.nextFreeTime4C = CloverUtils.CPlusTime2CSharp(msg.ReadUInt());   //下一次免费时间
                        data.needTime4Surprise = msg.ReaduShort();                         //大招募所需次数
                        RefreshNewHirePage();
                    }
                    break;
                case Command.MSG_S2C_CONSCRIPTION_LARGE_DIAMOND:
                    //金券招募
                    ConscriptionData data2 = Singleton<RecruitReader>.GetInstance().conscription;
                    // The single gold-voucher reply carries only the updated counter toward the
                    // big recruitment.
                    data2.needTime4Surprise = msg.ReaduShort();                         //大招募所需次数
                    RefreshNewHirePage();
                    break;
                default:
                    break;
            }
        }

        void RefreshNewHirePage()
        {
            // The page is looked up by name, and Unity's bool test on the object skips the refresh
            // when the page is absent. The data stays stored, so the page can read it when it next
            // opens.
            GameObject page = CloverUtils.GetUIObjByName("NewHirePage");
            if (page)
            {
                page.GetComponent<NewHirePage>().UpdateView();
            }
        }

        /// <summary>
        /// 请求服务器关于招募的信息
        /// </summary>
        public void Quest4ConscriptionInfo()
        {
            // The request carries only the command id, with no payload.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_CONSCRIPTION_INFO);
            socket.Send(msg);
        }
        /// <summary>
        /// 请求服务器进行钻石招募
        /// </summary>
        public void DoShuffleA()
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_CONSCRIPTION_DIAMOND);
            socket.Send(msg);
        }
        /// <summary>
        /// /请求服务器进行免费招募
        /// </summary>
        public void DoShuffleB()
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_CONSCRIPTION_FREE_DIAMOND);
            socket.Send(msg);
        }
        /// <summary>
        /// 请求服务器金券招募1次
        /// </summary>
        public void DoShuffleCOnce()
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_CONSCRIPTION_LARGE_DIAMOND);
            socket.Send(msg);
        }
        /// <summary>
        /// 请求服务器金券招募10次
        /// </summary>
        public void DoShuffleCTen()
        {
            // This differs from the single draw only by its command id.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_CONSCRIPTION_LARGE_DIAMOND_TEN);
            socket.Send(msg);
        }

        //////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////
        /*
         *发送手机类型到GameWorld
         */
        public void SendPhoneInfo()
        {
            /*伪：获取手机机型-deviceModel
             *	  操作系统类型：Android2.3-operatingSystem
             *    手机网卡
             *    手机mac地址
             */
            string deviceModel = SystemInfo.deviceModel;    //手机机型
            string operatingSystem = SystemInfo.operatingSystem;    //操作系统类型
            // An empty string fills the unique-identifier slot. The real device identifier is sent
            // later as its own field.
            string uniqueIentifier = "";                            //手机唯一标识
            string mac_address = GetNetCardMacAddress();           //手机网卡mac地址
            string distribution_channelID = Singleton<PatcherConfig>.GetInstance().strChannel;    //分销渠道ID
            // The server reads the fields in this order: model, OS, empty identifier, MAC,
            // channel, device identifier, platform ushort.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_PHONE_INFO);//发送给游戏服务端
            msg.Add(deviceModel);
            msg.Add(operatingSystem);
            msg.Add(uniqueIentifier);
            msg.Add(mac_address);
            msg.Add(distribution_channelID);
            msg.Add(SystemInfo.deviceUniqueIdentifier);

            // Android is the default for every runtime that is not IPhonePlayer. On iPhone, the
            // Platform jailbreak check chooses between the two iOS values.
            ushort platform = (ushort)DevicePlatform.PLATFORM_ANDROID;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (Platform.GetInstance().IsJailBreak())
                {
                    platform = (ushort)DevicePlatform.PLATFORM_IOS_BREAK;
                }
                else
                {
                    platform = (ushort)DevicePlatform.PLATFORM_IOS;
                }
            }

            msg.Add(platform);
            socket.Send(msg);
        }
        /*
         *发送引导步骤
         */
        public void SendGuideStep(ushort wID, ushort wStep)
        {
            // Guide steps are reported only while the main character's level is 5 or lower. At
            // higher levels the call sends nothing.
            if (Game.GetInstance().mainShape.tagPPty.wLevel <= 5)
            {
                UMessage msg = new UMessage((uint)Command.MSG_C2S_GUIDE_STEP);//发送给游戏服务端
                msg.Add(wID);
                msg.Add(wStep);
                socket.Send(msg);
            }
        }
        /*
         *发送完成read大厅loading
         */
        public void SendLoadingInfo(byte loadingCount, byte loadingType)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_LOADING_COUNT);//发送给游戏服务端
            msg.Add(loadingCount);
            msg.Add(loadingType);
            socket.Send(msg);
        }

        /*
         * 手机网卡mac地址
         */
        private String GetNetCardMacAddress()
        {
            // This always returns an empty string, so SendPhoneInfo always sends an empty MAC
            // field.
            string strMacAddress = "";
            return strMacAddress;
        }

        /// <summary>
        /// IOS 是否越狱
        /// </summary>
        /// <returns></returns>
        private bool IsIphoneJailBreak()
        {
            // These are file paths whose presence the check treats as a sign of a jailbroken
            // device.
            string[] broken_path = new string[]
            {
			    "/Applications/Cydia.app",
			    "/Library/MobileSubstrate/MobileSubstrate.dylib",
			    "/bin/bash",
			    "/usr/sbin/sshd",
			    "/etc/apt"
            };

            // The loop returns true at the first path File.Exists finds and false when none exist.
            for (int j = 0; j < broken_path.Length; j++)
            {
                if (File.Exists(broken_path[j]))
                {
                    return true;
                }
            }
            return false;
        }

        public void OnShopMessage(UMessage msg)
        {
            Command cmd = (Command)msg.GetMsgType();
            switch (cmd)
            {
                case Command.MSG_S2C_SHOP_BILLINFO:
                    {
                        // The billing mode is read once and applies to every entry in this
                        // message.
                        ushort mode = msg.ReaduShort();  //用户充值模式
                        eBillMode type = (eBillMode)mode;
                        ushort num = msg.ReaduShort();
                        // Each of the num entries is read as string, string, uint, uint, float.
                        // When num is 0, nothing is added, but the lists are still sorted.
                        for (int i = 0; i < (int)num; ++i)
                        {
                            ProductionInfo info = new ProductionInfo();
                            info.strProductId = msg.ReadString();
                            info.strMoney = msg.ReadString();
                            info.dwGoodsID = msg.ReadUInt();
                            info.dwNum = msg.ReadUInt();
                            info.fPercent = msg.ReadSingle();
                            // A nonzero goods id sends the entry to the product list; a goods id
                            // of 0 sends it to the subscription list.
                            if (info.dwGoodsID != 0)
                            {
                                // 消耗性商品列表
                                Platform.GetInstance().AddProduct(type, info);
                            }
                            else
                            {
                                // 非消耗性商品列表
                                Platform.GetInstance().AddSubscribe(type, info);
                            }
                        }
                        // Sorting happens once, after every entry has been added. Any command
                        // other than BILLINFO falls through the switch with no effect.
                        Platform.GetInstance().SortAllProduct();
                        return;
                    }
            }
        }

        /// <summary>
        /// 发送购买 扣款
        /// </summary>
        public void Purchase(eBillMode type, string var0, string var1 = "")
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_SHOP_GET_ITEM);
            // The mode always goes first as a ushort. Google then adds two strings, iOS adds one,
            // and any other mode adds nothing more.
            msg.Add((ushort)type);
            if (type == eBillMode.BM_GOOGLE)
            {
                msg.Add(var0);
                msg.Add(var1);
            }
            else if (type == eBillMode.BM_IOS)
            {
                msg.Add(var0);
            }
            socket.Send(msg);
        }

        /// <summary>
        /// 请求充值点数据
        /// </summary>
        public void QuestBillInfo(eBillMode mode)
        {
            /*
             * 充值方式 int
             */ 
            if (mode == 0)
            {
                // An enum value of 0 is replaced with BM_GOOGLE before the mode is written as a
                // ushort.
                mode = eBillMode.BM_GOOGLE;
            }
            UMessage msg = new UMessage((uint)Command.MSG_C2S_SHOP_BILL_INFO);
            msg.Add((ushort)mode);
            socket.Send(msg);
        }
    }
}
