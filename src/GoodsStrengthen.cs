namespace CalriVex
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class GoodsStrengthen
	{
		public GameObject               uiPage;
		public GoodsSelectPage          goodsSelect;
		public UISprite                 icon;
		public UILabel                  level;
		public Transform                attri;
		public UILabel                  money;
		public Transform                items;

		private bool                    isEquip;
		private System.Guid             ownerGuid;
		public System.Guid              goodsGuid;

		private int                     preLevel;
		private GoodsCostData           gcd;

		private UIDataManager textManager;
		private Texture tex01;
		private Texture tex01_a;
		private Texture tex02;
		private Texture tex02_a;
		//特效FX
		private GameObject              fx001;
		private GameObject              fx002;
		private bool canStren = true;
		
		// 物品詳細
		private GameObject goodsDetail;
		
		public GoodsStrengthen()
		{	
			textManager = new UIDataManager();
		}

		public void Init( GameObject strengthenPage )
		{
			uiPage = strengthenPage;
			
			//添加UI图片的数据, 用于切换
			textManager.InitText( uiPage );
			
			icon                = strengthenPage.transform.Find( "Icon" ).GetComponent<UISprite>();
			level               = strengthenPage.transform.Find( "Level" ).GetComponent<UILabel>();
			attri               = strengthenPage.transform.Find( "Attri" );
			money               = strengthenPage.transform.Find( "Items/I0" ).GetComponent<UILabel>();
			items               = strengthenPage.transform.Find( "Items" );
			
			goodsDetail 		= uiPage.transform.Find("GoodsDetail").gameObject;
			fx001 = strengthenPage.transform.Find("Effect/fx1/fx001").gameObject;
			fx002 = strengthenPage.transform.Find("Effect/fx2/fx002").gameObject;
			
			tex01 = ResourcesManager.GetInstance().Load("Texture/Effect/LevelUp") as Texture;
			tex01_a = ResourcesManager.GetInstance().Load("Texture/Effect/LevelUp_a") as Texture;
			tex02 = ResourcesManager.GetInstance().Load("Texture/Effect/PowerUp") as Texture;
			tex02_a = ResourcesManager.GetInstance().Load("Texture/Effect/PowerUp_a") as Texture;

			UIEventListener.Get( strengthenPage.transform.Find( "Strengthen" ).gameObject ).onClick = OnClick;
			UIEventListener.Get( strengthenPage.transform.Find( "Strengthen1" ).gameObject ).onClick = OnClick;
			UIEventListener.Get( strengthenPage.transform.Find( "Back" ).gameObject ).onClick = OnClick;
			UIEventListener.Get( uiPage.transform.Find( "Info" ).gameObject ).onClick = OnClick;
			
			UIEventListener.Get( goodsDetail.transform.Find("Collider4GoodsDetail").gameObject ).onClick = OnClick;
		}
		// 可以強化時顏色顯示
		public void UpdateMoneyColor()
		{
			if(
				Game.GetInstance().mainShape.FindGoodsINResPkg(50000) < gcd.money)
			{
				money.transform.Find("Icon").GetChild(0).GetComponent<UILabel>().color = Color.red;
				canStren = false;
			}
			else
				money.transform.Find("Icon").GetChild(0).GetComponent<UILabel>().color = Color.white;
		}
		#region UIMethod

		private void OnClick( GameObject go )
		{
			// 强化按钮
			if( "Strengthen" == go.name )
			{
				if( !canStren )
				{
					Game.GetInstance().ShowTips( StringUtil.GetInstance().GetString( 11, 41 ), null, 0, true, 0.8f );
					return;
				}
				if( isEquip )
				{
					NetManager.getInstance().SendTroopEquiptUpdateMsg( ownerGuid, goodsGuid );
				}
				else
				{
					NetManager.getInstance().SendUpdateEquiptMsg( goodsGuid );
				}
				
				if( goodsSelect != null )
					goodsSelect.DelyUpdate();
			}
			// 批量强化按钮
			else if( "Strengthen1" == go.name )
			{
				if( !canStren )
				{
					Game.GetInstance().ShowTips( StringUtil.GetInstance().GetString( 11, 41 ), null, 0, true, 0.8f );
					return;
				}
				
				if( !CloverUtils.IsOpen(go.name, true) )
					return;
				
				if( isEquip )
				{
					NetManager.getInstance().SendTroopEquiptUpdateAllMsg( ownerGuid, goodsGuid );
				}
				else
				{
					NetManager.getInstance().SendUpdateAllEquiptMsg( goodsGuid );
				}
				
				if( goodsSelect != null )
					goodsSelect.DelyUpdate();
			}
			// 显示详细信息按钮
			else if( "Info" == go.name )
			{
				goodsDetail.SetActive( true );
			}
			// 返回按钮 
			else if( "Collider4GoodsDetail" == go.name )
			{
				goodsDetail.SetActive( false );
			}
			// 返回按钮 
			else if( "Back" == go.name )
			{
				fx001.SetActive(false);
				fx002.SetActive(false);
				uiPage.SetActive( false );
				canStren = true;
				if( goodsSelect != null )
					goodsSelect.UpdateView();
			}
		}
		
		#endregion
		private bool IsNeedShowAttri(KeyValuePair<uint, Goods.tagGoodsAttriTExtro> item)
		{
			if( item.Key < 7 || item.Key > 22 )
			{
				if( item.Key < 31 )
					return false;
				
				if( item.Key > 34 )
					return false;
			}
			
			return true;
		}
	}
}
