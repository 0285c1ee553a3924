/*
 * Guide overlay drawn on the Topmost layer, with an arrow, a text label and a head image. The head
 * image appears only when the global bVip flag is set.
 */
using UnityEngine;

namespace CalriVex
{	
	public class GuidePage : UIPage
	{
		public GameObject point;
		public UILabel text;
		public UITexture head;
		public GameObject black;
		
		public override void InitPage()
		{
			data.InitDM( gameObject );
			gameObject.layer = LayerMask.NameToLayer( "Topmost" );
			point = data.GetUIObject( "Arrow" );
			text = data.GetUIElem<UILabel>( "Text");
			head = data.GetUIElem<UITexture>( "Head" );
			black = data.GetUIObject( "Sprite" );
			
			head.gameObject.SetActive(Singleton<GlobalConfig>.GetInstance().bVip);
		}

		public override void DestroyPage()
		{
			if(gameObject)
				Destroy( gameObject );
		}
		
		/// <summary>
		/// Arrow and text follow value together. The head follows value only when bVip is true;
		/// otherwise it stays hidden.
		/// </summary>
		public void SetActive( bool value )
		{
			point.SetActive(value);
			text.gameObject.SetActive(value);
			
			if (Singleton<GlobalConfig>.GetInstance().bVip)
			{
				head.gameObject.SetActive(value);
			}
			else
			{
				head.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Hides the whole page, then Invoke calls the parameterless SetActive after dely seconds
		/// to show it again. A zero or negative delay does nothing.
		/// </summary>
		public void DelyActive( float dely)
		{
			if( dely > 0)
			{
				gameObject.SetActive( false );
				Invoke( "SetActive", dely );
			}
		}
		
		void SetActive()
		{
			gameObject.SetActive( true );
		}
	}
}
