/*
 * Drives one troop card that the player drags on the battle layout, and an aim line from it toward
 * the nearest enemy. A press records the pointer, lifts the card, raises its draw depth, turns off
 * its light slot through DragCardsOn3D and clears canDrag. Update then moves the card by each
 * pointer delta, and any real movement hides the aim line. On release, a card outside fixed local
 * bounds tweens back to its fightPos slot, and otherwise DragCardsOn3D.DecideWhere2Go handles it.
 * Init must run before any press, and InitLine must run before the card is held still.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
	public class TroopMeDrag : UIEventTrigger
	{
		private float factorX;
		private float factorZ;
		private float deltaX;
		private float deltaZ;
		private Vector3 startPos;
		private Vector3 endPos;
		private bool isMove = false;
		public emBattleTroopData troopData;
		
		private DragCardsOn3D dragCardsOn3D;
		
		/// 显示线的部分
		private TrailRenderer renderer;
		private bool bInit   = false;
		
		/// <summary>
		/// 记录每个坐标的部队
		/// </summary>
		private List<KeyValuePair<Vector3, Troop>> listEnenmyInfo;
		
		
		// 这部分为了呈现出朝目标移动的效果
		private float fTime  = 0;
		/// <summary>
		/// 转圈角度
		/// </summary>
		private float fDelta = Mathf.PI;
		private float fDelta_0  = 0;
		
		public void Init(GameObject dragPage, emBattleTroopData data)
		{
			dragCardsOn3D = dragPage.GetComponent<DragCardsOn3D>();
			this.troopData = data;
			
			// Converts screen pixels to a 1280x720 reference; on a 2560-wide screen factorX is
			// 0.5, so a 100-pixel drag moves the card 50 units in local x.
			this.factorX = (float)1280 / Screen.width;
			this.factorZ = (float)720 / Screen.height;
			
			this.renderer = gameObject.transform.Find("Line").GetComponent<TrailRenderer>();
		}
		
		
		public void InitLine(List<KeyValuePair<Vector3, Troop>> listPos)
		{
			this.listEnenmyInfo = listPos;
			this.renderer.gameObject.SetActive(true);
			this.bInit = false;
		}
		
		
		private void OnPress(bool isPress)
		{
			// Set before the canDrag check, so the aim line follows the press even when dragging
			// is refused.
			bInit = isPress;
			// Clearing the trail and resetting both arc angles and the timer makes the next hold
			// start a fresh arc.
			if (!isPress)
			{
				// 清空拖尾
				this.renderer.time = 0;
				this.fDelta = Mathf.PI;
				this.fDelta_0 = 0;
				this.fTime = 0;
			}
			
			if (isPress && this.dragCardsOn3D.canDrag)
			{
				if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				{
					this.startPos = Input.GetTouch(0).position;
				}
				else
				{
					this.startPos = Input.mousePosition;
				}
				
				this.gameObject.transform.localPosition += new Vector3(0, 5, 0);
				this.gameObject.transform.Find("AM/R_X90/Card_Effect").gameObject.SetActive(true);
				// Depth 8 draws the dragged card above resting cards, which Back2Wait sets to
				// depth 4.
				this.SetTextureDepth(8);
				this.dragCardsOn3D.TurnLightState(this.troopData.fightPos, false);
				this.dragCardsOn3D.canDrag = false; //开始拖动后，其它部队不再被拖动
				this.isMove = true;
			}
			else
			{
				// 在拖动结束时，也要检测当前是否在界面边缘上。若超出边缘，应回到原始位置
				this.isMove = false;
				float x = this.gameObject.transform.localPosition.x;
				float z = this.gameObject.transform.localPosition.z;
				// Resting area is local x from -255 to 200 and z from 290 to 800; a release at x =
				// -300 tweens back to the slot with depth 6 and the effect shown. This branch also
				// runs on a press when canDrag is false.
				if (x < -255 || x > 200 || z < 290 || z > 800)
				{
					this.MoveToNewPos(true, 6);
				}
				else
				{
					this.dragCardsOn3D.DecideWhere2Go(gameObject);
				}
			}
		}

		/// <summary>
		/// Moves to new position.
		/// </summary>
		/// <param name="selected">If set to <c>true</c> selected.</param>
		/// <param name="depth">Depth.</param>
		public void MoveToNewPos(bool selected, ushort depth)
		{
			// Adds a fresh 0.2 s TweenPosition from the current position to the slot of fightPos,
			// and hooks Back2Wait to its finish. The object is renamed to its fightPos.
			this.SetTextureDepth(depth);
			this.gameObject.name = this.troopData.fightPos.ToString();
			this.gameObject.transform.Find("AM/R_X90/Card_Effect").gameObject.SetActive(selected);
			
			TweenPosition tweenPos = this.gameObject.AddComponent<TweenPosition>();
			tweenPos.from = this.gameObject.transform.localPosition;
			tweenPos.to = this.dragCardsOn3D.GetTargetPos(this.troopData.fightPos);
			tweenPos.duration = 0.2f;
			tweenPos.ResetToBeginning();
			
			EventDelegate.Add(tweenPos.onFinished, Back2Wait);
		}

		/// <summary>
		/// Gives every UITexture and UISprite under the card the same depth, so the whole card
		/// sorts as one layer.
		/// </summary>
		void SetTextureDepth(int depth)
		{
			UITexture[] textures = this.gameObject.GetComponentsInChildren<UITexture>();
			foreach (UITexture texture in textures)
			{
				texture.depth = depth;
			}
			UISprite[] sprites = this.gameObject.GetComponentsInChildren<UISprite>();
			foreach (UISprite sprite in sprites)
			{
				sprite.depth = depth;
			}
		}
		
		/// <summary>
		/// Backs to wait.位置已经到底目标位置了
		/// </summary>
		void Back2Wait()
		{
			// Unhooks and destroys the finished tween, so the next MoveToNewPos starts from a
			// single new component.
			TweenPosition tweenPos = this.gameObject.GetComponent<TweenPosition>();
			if (tweenPos != null)
			{
				EventDelegate.Remove(tweenPos.onFinished, Back2Wait);
				Destroy(tweenPos);
			}
			
			// Lets any card be dragged again, then snaps the card to its slot one unit up at
			// resting depth 4.
			this.dragCardsOn3D.canDrag = true;
			this.dragCardsOn3D.TurnLightState(this.troopData.fightPos, true);
			this.gameObject.transform.Find("AM/R_X90/Card_Effect").gameObject.SetActive(false);
			this.gameObject.transform.localPosition = 
				this.dragCardsOn3D.GetTargetPos(this.troopData.fightPos) + new Vector3(0, 1, 0);
			this.SetTextureDepth(4);
		}
		
		void Update()
		{
			if(bInit)
			{   
				this.UpdateState();
			}
			else
			{
				// 关闭拖拽线
				this.renderer.enabled = false;
			}
			
			// Frames with two or more touches do not move the card.
			if(isMove && Input.touchCount < 2)
			{
				if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				{
					this.endPos = Input.GetTouch(0).position;
				}
				else
				{
					this.endPos = Input.mousePosition;
				}
				
				// Moves under 2 pixels are ignored, so the aim line survives small jitter while
				// the card is held.
				if (Vector3.Distance(this.startPos, this.endPos) < 2)
				{
					return;
				}

				bInit = false;
				this.deltaX = endPos.x - startPos.x;
				// Screen y maps to local z, and startPos advances, so each frame adds only that
				// frame's delta.
				this.deltaZ = endPos.y - startPos.y;
				this.startPos = endPos;
				
				// 卡牌跟随拖动
				this.gameObject.transform.localPosition +=
					new Vector3(deltaX * factorX, 0, deltaZ * factorZ);
			}
		}
		
		/// <summary>
		/// Updates the state.
		/// </summary>
		private void UpdateState()
		{
			// Linear search for the entry with the smallest squared distance, which gives the same
			// order as true distance. With an empty list, index stays 99, the check below fails
			// and nothing changes.
			float minDistance = float.MaxValue;
			int index = 99;
			for(int i = 0; i < listEnenmyInfo.Count; i++)
			{
				var list = listEnenmyInfo[i];
				float magnitude =(list.Key - gameObject.transform.position).sqrMagnitude;
				if(magnitude < minDistance) // 更新离我距离最小的对手index
				{
					minDistance = magnitude;
					index = i;
				}
			}
			
			if(index >=0 && index < listEnenmyInfo.Count)
			{
				var list = listEnenmyInfo[index];
				Troop myTroop = list.Value;
				// GetAtkType takes the enemy type first and the own type second; a result of 99
				// hides the line.
				byte nType = CloverUtils.GetAtkType(myTroop.tagTPty.wType, this.troopData.troop.tagTPty.wType);
				if(99 == nType )
				{
					this.renderer.enabled = false;
					return;
				}
				
				this.renderer.enabled = true;
				
				var list1 = listEnenmyInfo[index];

				// fR is half the distance from the line's parent to the target, used as the arc
				// radius.
				float fR = (list1.Key - renderer.transform.parent.position).magnitude / 2;
				fTime += Time.deltaTime;
				if(nType == 0)
				{
					// For type 0 the angle falls from PI toward 0, in steps of deltaTime*0.7/fTime
					// that shrink as fTime grows. Below 0 it restarts at PI, and trail time 0
					// wipes the trail.
					fDelta -= Time.deltaTime * 2 * (0.35f / fTime);
					if(fDelta < 0)
					{
						fTime = 0;
						fDelta = Mathf.PI;
						this.renderer.time = 0;
					}
					else
					{
						this.renderer.time = 0.3f;
					}
				}
				else if(nType == 1)
				{
					// For type 1 the angle rises from 0 to PI and then restarts.
					fDelta_0 += Time.deltaTime * 2 * (0.35f / fTime);
					if(fDelta_0 > Mathf.PI)
					{
						fTime = 0;
						fDelta_0 = 0;
						this.renderer.time = 0;
					}
					else
					{
						this.renderer.time = 0.3f;
					}
				}
				
				float fDel = nType == 0 ? fDelta :fDelta_0;
				// At angle PI, x equals the parent's x; at angle 0 it equals the parent's x plus
				// 2*fR. World y bulges by at most 0.4.
				float fx = this.renderer.transform.parent.position.x + fR*Mathf.Cos(fDel) + fR; 
				float fz = this.renderer.transform.parent.position.y + 0.4f*Mathf.Sin(fDel);
				float nx = 0;
				if(nType == 0)
				{
					// z moves from the parent to the target as fTime goes from 0 to 1, and runs
					// the other way for other types; Lerp clamps fTime above 1.
					nx = Mathf.Lerp(this.renderer.transform.parent.position.z, listEnenmyInfo[index].Key.z, fTime);
				}
				else
				{
					nx = Mathf.Lerp(listEnenmyInfo[index].Key.z, this.renderer.transform.parent.position.z, fTime);
				}
				this.renderer.transform.position = new Vector3(fx, fz, nx);
			}
		}
	}
}
