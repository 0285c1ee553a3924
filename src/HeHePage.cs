/*
 * Plays a scene of dialogue lines shown on a left or right side. SetHeHeData stores the lines and
 * shows the first; each click on the collider advances to the next. After the last line, the page
 * destroys itself and tells Battlefield the scene has ended. ShowPage waits the given delay, then
 * hides the battle UI and shows this page, which InitPage leaves hidden.
 */
namespace CalriVex
{
	using System.Collections.Generic;
	using UnityEngine;

	public class HeHePage : UIPage 
	{	
		private UITexture texL;
		private UITexture texR;
		private UILabel labelL;
		private UILabel labelR;

		private List<HeHeItem> listContent;
		private int nIndex;
		
		private byte cSex;
		
		public override void InitPage()
		{
			data.InitDM(gameObject);
			
			texL = data.GetUIElem<UITexture>("TextureL");
			texR = data.GetUIElem<UITexture>("TextureR");
			labelL = data.GetUIElem<UILabel>("LabelL");
			labelR = data.GetUIElem<UILabel>("LabelR");
			
			UIEventListener.Get( data.GetUIObject("Collider") ).onClick = OnClick;
			
			// The player's sex is read once here. Next uses it to replace the portrait ids
			// Texture/HeHe/1 and /2.
			cSex = Game.GetInstance().mainShape.tagPPty.btSex;
			gameObject.SetActive(false);
		}

		public override void DestroyPage()
		{
			Object.Destroy(gameObject);
		}

		public void ShowPage( float fDely )
		{
			// Invoke by name calls the parameterless ShowPage after fDely seconds.
			Invoke("ShowPage", fDely);
		}
		
		void ShowPage()
		{
			Battlefield.GetInstance().battleUI.gameObject.SetActive(false);
			gameObject.SetActive(true);
		}
		
		void OnClick( GameObject go )
		{
			if( go.name == "Collider" )
			{
				Next();
			}
		}
		
		void Next()
		{
			// An index at or past the end finishes the scene. An empty list finishes it on the
			// first call from SetHeHeData.
			if( nIndex >= listContent.Count )
			{
				DestroyPage();
				Battlefield.GetInstance().OnHeHeEnd();
				return ;
			}
				
			HeHeItem item = listContent[nIndex];
			string imageId = item.strImageID;
			// Either placeholder portrait becomes the path plus the sex number; for example, sex 2
			// loads Texture/HeHe/2.
			if( "Texture/HeHe/1" == imageId || "Texture/HeHe/2" == imageId )
				imageId = "Texture/HeHe/" + cSex;
			
			// cPos 0 uses the left side and 1 the right. Any other value changes nothing on
			// screen, but the index still advances. An image id of "0" clears that side's
			// textures.
			if( item.cPos == 0 )
			{
				texR.gameObject.SetActive(false);
				texL.gameObject.SetActive(true);

				if( imageId == "0" )
				{
					texL.mainTexture = null;
					texL.alphaTexture = null;
				}
				else
				{
					texL.mainTexture = ResourcesManager.GetInstance().Load(imageId) as Texture;
					texL.alphaTexture = ResourcesManager.GetInstance().Load(imageId + "_a") as Texture;
				}
				labelL.text = StringUtil.GetInstance().GetString(12, item.dwStrID);
			}
			else if( item.cPos == 1 )
			{
				texL.gameObject.SetActive(false);
				texR.gameObject.SetActive(true);
				
				if( imageId == "0" )
				{
					texR.mainTexture = null;
					texR.alphaTexture = null;
				}
				else
				{
					texR.mainTexture = ResourcesManager.GetInstance().Load(imageId) as Texture;
					texR.alphaTexture = ResourcesManager.GetInstance().Load(imageId + "_a") as Texture;
				}
				labelR.text = StringUtil.GetInstance().GetString(12, item.dwStrID);
			}
			
			++nIndex;
		}

		public void SetHeHeData(List<HeHeItem> list)
		{
			listContent = list;
			nIndex = 0;
			
			Next();
		}
	}
}
