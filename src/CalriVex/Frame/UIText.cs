/*
 * Turns a string with embedded brace-marked links into plain label text, then lays a clickable
 * button over each link. SetText keeps the raw string, FormatText strips every node out while
 * recording its event and its column and line position in TextNodeList, and FormatEventBtn builds
 * one button per recorded node. SetParentObj must run before SetText, because FormatText reads
 * CurUILabel.fontSize. A click finds the node by the button's name, runs its event, and closes the
 * owning page if the event reports success.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CalriVex
{

	public class UIText
	{
		/// <summary>
		/// Event data parsed from a node's header; EventType is cast to EM_TEXT_EVENT when the
		/// event runs.
		/// </summary>
		private struct TagEvent
		{
			public int EventType;
			public string Value1;
			public string Value2;
		}

		/// <summary>
		/// One parsed link: Index is its order in the text and also its button's name, and locPos
		/// is its label-local position in pixels.
		/// </summary>
		private struct TagTextNode
		{
			public ushort Index;
			public Vector2 locPos;
			public string NodeText;
			public UIText.TagEvent Event;
		}

		private GameObject m_PartentObj;
		private GameObject m_PageObj;
		private int FontSize;
		public UILabel CurUILabel;
		public bool bUpdate;
		public string StrText;
		/// <summary>
		/// Rebuilt on every SetText; FindEventNode searches it by Index.
		/// </summary>
		private List<UIText.TagTextNode> TextNodeList = new List<UIText.TagTextNode> ();
		/// <summary>
		/// Buttons from the last SetText; each is destroyed before new ones are built.
		/// </summary>
		private List<GameObject> NodeBtnObjList = new List<GameObject> ();
		public void InitPage ()
		{
		}
		
		public void DestroyPage ()
		{
		}
		
		public void SetText (string strText)
		{
			this.StrText = strText;
			strText = this.FormatText (strText);
			this.CurUILabel.text = strText;
			this.FormatEventBtn ();
		}
		
		public void SetParentObj (GameObject Parent, GameObject PageObj = null)
		{
			this.m_PartentObj = Parent;
			this.m_PageObj = PageObj;
			// The parent must have a child named "Label"; the null check only catches a missing
			// UILabel component on it.
			this.CurUILabel = this.m_PartentObj.transform.FindChild ("Label").gameObject.GetComponent<UILabel> ();
			if (this.CurUILabel == null) {
				DebugUtil.GetInstance ().Log ("CurUILabel is Null!!!");
			}
		}
		
		/// <summary>
		/// A node has the form {header}text}: header characters build strEvent until the first '}',
		/// then characters build strNodeText until the second '}'. Each node-text character adds
		/// four spaces to the shown text to leave room for the button. Example: "Go {e 3 a b}here}
		/// now" returns "Go " plus 16 spaces plus " now", and records one node at column 3 with
		/// text "here".
		/// </summary>
		private string FormatText (string strText)
		{
			this.TextNodeList.Clear ();
			this.ReleaseNodeBtnList ();
			// One font size is used for every glyph, so positions and collider widths are
			// character counts multiplied by this value.
			this.FontSize = this.CurUILabel.fontSize;
			bool bInNode = false;
			bool bInNodeText = false;
			bool bEventRead = false;
			UIText.TagTextNode item = default(UIText.TagTextNode);
			ushort wIndex = 0;
			string strShow = "";
			string strNodeText = "";
			string strEvent = "";
			int nLine = 0;
			int nColumn = 0;
			int i = 0;
			int length = strText.Length;
			while (i < length) {
				if (strText [i] != '{' && strText [i] != '}') {
					if (!bInNode) {
						strShow += strText [i];
						nColumn++;
						if (strText [i] == '\n') {
							nLine++;
							nColumn = 0;
						}
					} else {
						if (bInNodeText) {
							strNodeText += strText [i];
							nColumn++;
							strShow += "    ";
						} else {
							if (!bEventRead) {
								strEvent += strText [i];
							}
						}
					}
				} else {
					if (strText [i] == '{') {
						bInNodeText = false;
						if (!bInNode) {
							bInNode = true;
							item = default(UIText.TagTextNode);
							item.Index = wIndex;
							int nX = nColumn * this.FontSize;
							int nY = -nLine * this.FontSize;
							item.locPos = new Vector2 (nX, nY);
							strNodeText = "";
							strEvent = "";
							wIndex++;
						}
					} else {
						if (strText [i] == '}') {
							if (bInNode && !bEventRead) {
								bInNodeText = true;
								bEventRead = true;
							} else {
								if (bInNode && bEventRead) {
									bInNode = false;
									bEventRead = false;
									item.NodeText = strNodeText;
									// Fields 1 to 3 of the whitespace-split header are read, so a
									// header needs at least four fields; the first field is
									// skipped, and a non-numeric second field makes int.Parse
									// throw.
									string[] array = Regex.Split (strEvent, "\\s+");
									item.Event = new UIText.TagEvent {
										EventType = int.Parse (array [1]),
										Value1 = array [2],
										Value2 = array [3]
									};
									this.TextNodeList.Add (item);
								}
							}
						}
					}
				}
				i++;
			}
			return strShow;
		}
		
		private void FormatEventBtn ()
		{
			for (int i = 0; i < this.TextNodeList.Count; i++) {
				// The prefab is loaded again for each node; when it is missing, no buttons are
				// made.
				GameObject gameObject = Resources.Load ("UI/GameAtlas/FormatTextItem") as GameObject;
				if (null != gameObject) {
					GameObject gameObject2 = NGUITools.AddChild (this.m_PartentObj, gameObject);
					if (null != gameObject2) {
						this.NodeBtnObjList.Add (gameObject2);
						Transform child = gameObject2.transform.FindChild ("Text");
						Transform child2 = gameObject2.transform.FindChild ("Line");
						UILabel component = child.GetComponent<UILabel> ();
						UILabel component2 = child2.GetComponent<UILabel> ();
						component.text = this.TextNodeList [i].NodeText;
						int length = component.text.Length;
						// The underline is "__" repeated once per character plus one more time, so
						// 4 characters give 10 underscores.
						string text = "__";
						for (int j = 0; j < length; j++) {
							text += "__";
						}
						component2.text = text;
						gameObject2.transform.localPosition = new Vector3 (this.TextNodeList [i].locPos.x, this.TextNodeList [i].locPos.y, 0f);
						// OnItemClick parses this name back to find the node.
						gameObject2.name = this.TextNodeList [i].Index.ToString ();
						BoxCollider component3 = gameObject2.GetComponent<BoxCollider> ();
						if (null != component3) {
							// The collider spans the node text's width and is shifted by half of
							// it. Example: 5 characters at size 20 give width 100 and center x 50.
							int num = this.TextNodeList [i].NodeText.Length * this.FontSize;
							component3.center = new Vector3 (num / 2f, 0f, 0f);
							component3.size = new Vector3 (num, this.FontSize, 1f);
						}
						UIEventListener.Get (gameObject2).onClick = new UIEventListener.VoidDelegate (this.OnItemClick);
					}
				}
			}
		}
		
		private void ReleaseNodeBtnList ()
		{
			foreach (GameObject current in this.NodeBtnObjList) {
				UnityEngine.Object.Destroy (current);
			}
			this.NodeBtnObjList.Clear ();
		}
		
		/// <summary>
		/// Scans the whole list, so the last match wins; when nothing matches it returns a default
		/// node with EventType 0 and null values.
		/// </summary>
		private UIText.TagTextNode FindEventNode (ushort Index)
		{
			UIText.TagTextNode result = default(UIText.TagTextNode);
			foreach (UIText.TagTextNode current in this.TextNodeList) {
				if (current.Index == Index) {
					result = current;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Does nothing unless a page object was given to SetParentObj. Only Value1 is passed to
		/// RunEvent. A true result closes the page: through DestroyPage when the page object is
		/// named "GameAtlasPage", otherwise by destroying it.
		/// </summary>
		private void OnItemClick (GameObject go)
		{
			if (this.m_PageObj != null) {
				UIText.TagTextNode tagTextNode = this.FindEventNode (ushort.Parse (go.name));
				if (Singleton<TextEventManeger>.GetInstance ().RunEvent ((EM_TEXT_EVENT)tagTextNode.Event.EventType, tagTextNode.Event.Value1, "")) {
					if ("GameAtlasPage" == this.m_PageObj.name) {
						GameAtlasPage component = this.m_PageObj.GetComponent<GameAtlasPage> ();
						if (component) {
							component.DestroyPage ();
						}
					} else {
						UnityEngine.Object.Destroy (this.m_PageObj);
					}
				}
			}
		}
	}
}
