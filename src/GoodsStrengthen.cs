/*
 * Drives an item-upgrade panel. Init finds the panel's child widgets, loads the level-up and
 * power-up effect textures, and routes every button to one click handler. UpdatePage fills the
 * panel from a goods record: name and level, each shown attribute's current and next value, and
 * the gold and material cost of the next level. It also decides whether upgrading is allowed.
 * OnClick sends a single or batch upgrade request, using the troop-equipment message when the item
 * is equipped. Init must run before UpdatePage.
 */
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

		/// <summary>
		/// Level seen by the previous UpdatePage call. With bResult, a new level above it plays the
		/// level-up effect (fx001); otherwise the power-up effect (fx002) plays.
		/// </summary>
		private int                     preLevel;
		/// <summary>
		/// Cost row for the next level. At max level it holds the row for the level below instead,
		/// so UpdateMoneyColor still has a gold amount to compare.
		/// </summary>
		private GoodsCostData           gcd;

		private UIDataManager textManager;
		private Texture tex01;
		private Texture tex01_a;
		private Texture tex02;
		private Texture tex02_a;
		//特效FX
		private GameObject              fx001;
		private GameObject              fx002;
		/// <summary>
		/// Cleared at max level or when gold or a material is short. Both upgrade buttons check it,
		/// and Back resets it to true.
		/// </summary>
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
			// The gold label is child I0 of Items, so hiding Items at max level also hides the
			// gold cost.
			money               = strengthenPage.transform.Find( "Items/I0" ).GetComponent<UILabel>();
			items               = strengthenPage.transform.Find( "Items" );
			
			goodsDetail 		= uiPage.transform.Find("GoodsDetail").gameObject;
			fx001 = strengthenPage.transform.Find("Effect/fx1/fx001").gameObject;
			fx002 = strengthenPage.transform.Find("Effect/fx2/fx002").gameObject;
			
			tex01 = ResourcesManager.GetInstance().Load("Texture/Effect/LevelUp") as Texture;
			tex01_a = ResourcesManager.GetInstance().Load("Texture/Effect/LevelUp_a") as Texture;
			tex02 = ResourcesManager.GetInstance().Load("Texture/Effect/PowerUp") as Texture;
			tex02_a = ResourcesManager.GetInstance().Load("Texture/Effect/PowerUp_a") as Texture;

			// All five clickable objects share OnClick, which dispatches on the clicked object's
			// name, so these names must match the strings tested there.
			UIEventListener.Get( strengthenPage.transform.Find( "Strengthen" ).gameObject ).onClick = OnClick;
			UIEventListener.Get( strengthenPage.transform.Find( "Strengthen1" ).gameObject ).onClick = OnClick;
			UIEventListener.Get( strengthenPage.transform.Find( "Back" ).gameObject ).onClick = OnClick;
			UIEventListener.Get( uiPage.transform.Find( "Info" ).gameObject ).onClick = OnClick;
			
			UIEventListener.Get( goodsDetail.transform.Find("Collider4GoodsDetail").gameObject ).onClick = OnClick;
		}
		// 显示要强化的物品: 等级, 属性, 强化到下一级的消耗; bResult 为服务器返回强化结果时, 播放等级或属性提升的特效
		public void UpdatePage( tagGoods goods, bool bEquip = false, System.Guid owner = default(System.Guid), bool bResult = false )
		{
			isEquip = bEquip;
			ownerGuid = owner;
			goodsGuid = goods.guid;
			int grade = (int)goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY ).lValue1;
			int et = (int)goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE ).lValue1;
			int nLevel = (int)goods.goods.GetAttrEx( BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL ).lValue1;
			if( bResult )
			{
				bool bLevelUp = nLevel > preLevel;
				GameObject fx = bLevelUp ? fx001 : fx002;
				UITexture effect = fx.GetComponent<UITexture>();
				effect.mainTexture = bLevelUp ? tex01 : tex02;
				effect.alphaTexture = bLevelUp ? tex01_a : tex02_a;
				fx.SetActive( true );
			}
			preLevel = nLevel;

			icon.spriteName = goods.goods.strImage;
			level.text = GoodsReader.GetInstance().GetGoodsNameColor( grade ) + goods.goods.strName + " +" + nLevel;

			// 属性: 当前值与强化后的值
			int num = 0;
			foreach( KeyValuePair<uint, Goods.tagGoodsAttriTExtro> item in goods.goods.mapExtroAttr )
			{
				// Attributes beyond the number of label slots under Attri are skipped. The loop
				// after this one hides any unused slots.
				if( !IsNeedShowAttri( item ) || num >= attri.childCount )
					continue;
				// Each attribute grows linearly: the base lValue1 plus lValue2 per level. For
				// example, base 10, step 2 and level 3 give 16 now and 18 next.
				float fNow = item.Value.lValue1 + item.Value.lValue2 * nLevel;
				float fNext = fNow + item.Value.lValue2;
				// If either value has a fractional part, both are shown as percentages with one
				// decimal, so 0.05 and 0.07 display as 5.0% and 7.0%.
				bool bPercent = (int)fNow != fNow || (int)fNext != fNext;
				attri.GetChild( num ).gameObject.SetActive( true );
				attri.GetChild( num ).GetComponent<UILabel>().text = GoodsReader.GetInstance().FindAttrExtro( item.Key ) + " " + ( bPercent ? ( fNow * 100 ).ToString( "F1" ) + "%" : fNow.ToString() )
					+ " [54ff00]-> " + ( bPercent ? ( fNext * 100 ).ToString( "F1" ) + "%" : fNext.ToString() );
				num++;
			}
			for( ; num < attri.childCount; num++ )
				attri.GetChild( num ).gameObject.SetActive( false );

			// 消耗: 金币与两种材料, 已满级时没有下一级的消耗 (gcd 留最后一级的, 给 UpdateMoneyColor)
			GoodsCostData next = GoodsStrengthenDataReader.GetInstance().GetCostData( grade, (BaseDef.EQUIP_TYPE)et, nLevel );
			gcd = next ?? GoodsStrengthenDataReader.GetInstance().GetCostData( grade, (BaseDef.EQUIP_TYPE)et, nLevel - 1 );
			canStren = next != null;
			items.gameObject.SetActive( canStren );
			if( !canStren )
				return;
			money.transform.Find( "Icon" ).GetChild( 0 ).GetComponent<UILabel>().text = CloverUtils.FormatShow( gcd.money );
			uint[] dwGoods = { gcd.dwGoods1, gcd.dwGoods2 };
			uint[] dwCount = { gcd.dwCount1, gcd.dwCount2 };
			// Materials 1 and 2 fill rows I1 and I2. A row whose required count is zero is hidden
			// and does not affect canStren.
			for( int i = 0; i < 2; i++ )
			{
				Transform item = items.Find( "I" + ( i + 1 ) );
				item.gameObject.SetActive( dwCount[i] > 0 );
				if( dwCount[i] == 0 )
					continue;
				uint dwHave = Game.GetInstance().mainShape.GetGoodsTotalNum( dwGoods[i] );
				item.Find( "Icon" ).GetComponent<UISprite>().spriteName = GoodsReader.GetInstance().FindGoods( dwGoods[i] ).strImage;
				item.Find( "Icon" ).GetChild( 0 ).GetComponent<UILabel>().text = dwHave + "/" + dwCount[i];
				// Once any material is short (for example 3/5), canStren stays false for this
				// update.
				canStren = canStren && dwHave >= dwCount[i];
			}
			// Runs last so its gold check can also clear canStren after the material checks.
			UpdateMoneyColor();
		}

		// 可以強化時顏色顯示
		public void UpdateMoneyColor()
		{
			// Compares the amount held for item 50000 with the cost in gcd. If the amount is
			// short, the label turns red and upgrading is blocked; otherwise the label is white.
			// This relies on UpdatePage having set gcd first.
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
				// When upgrading is blocked, only the tip text (string 11, 41) is shown and no
				// request is sent.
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
				
				// goodsSelect is optional. When it is set, it is told to refresh after each
				// request.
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
				
				// Batch upgrade has an extra gate: when CloverUtils.IsOpen rejects this button
				// name, nothing is sent.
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
				// Both effects are hidden so they don't reappear on the next open. canStren is
				// reset before the selection list is refreshed.
				fx001.SetActive(false);
				fx002.SetActive(false);
				uiPage.SetActive( false );
				canStren = true;
				if( goodsSelect != null )
					goodsSelect.UpdateView();
			}
		}
		
		#endregion
		/// <summary>
		/// Keeps attribute keys 7 to 22 and 31 to 34, inclusive. Any other key, such as 25 or 40,
		/// is hidden.
		/// </summary>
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
